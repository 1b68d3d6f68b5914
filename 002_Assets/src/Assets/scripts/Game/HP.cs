/*
 * Builds and drives a two-layer health bar under a given game object. Create runs the private
 * constructor, which parents a Root object holding a background and a foreground sprite renderer,
 * and then calls SetEnemy to pick the enemy sprite. SetFactor then narrows the foreground and, for
 * non-enemies, swaps its colour sprite by threshold. Reset mirrors the whole bar to face one side.
 */
using UnityEngine;

public class HP
{
    private GameObject _hpBackground;
    private GameObject _hpForeground;
    private SpriteRenderer _foreground;
    /// <summary>
    /// Indexed 0 background, 1 green, 2 yellow, 3 red and 4 purple; SetFactor and SetEnemy rely on
    /// this order.
    /// </summary>
    private Sprite[] _sprites;
    private Transform rootTransform;
    private bool _isEnemy;

    private HP(GameObject parent)
    {
        // Reads AttackScene.Current, so a current scene must exist before Create is called.
        _sprites = new Sprite[]{AttackScene.Current.HPBackground, AttackScene.Current.HPGreen, AttackScene.Current.HPYellow,
                                AttackScene.Current.HPRed, AttackScene.Current.HPPurple};
        Root = new GameObject();
        Root.name = "HP";
        Root.layer = parent.layer;
        Root.transform.parent = parent.transform;
        Root.transform.localScale = Vector3.one;
        Root.transform.localPosition = new Vector3();
        rootTransform = Root.transform;
        _hpBackground = new GameObject();
        _hpBackground.name = "Background";
        _hpBackground.layer = Root.layer;
        _hpBackground.transform.parent = Root.transform;
        _hpBackground.transform.localPosition = Vector3.zero;
        _hpBackground.transform.localScale = Vector3.one;
        //backgorund image
        var bg = _hpBackground.AddComponent<SpriteRenderer>();
        bg.sprite = _sprites[0];
        bg.sortingOrder = 5;

        _hpForeground = new GameObject();
        _hpForeground.name = "Foreground";
        _hpForeground.layer = Root.layer;
        _hpForeground.transform.parent = Root.transform;
        _hpForeground.transform.localPosition = Vector3.zero;
        _hpForeground.transform.localScale = Vector3.one;
        //foreground image
        _foreground = _hpForeground.AddComponent<SpriteRenderer>();
        _foreground.sprite = _sprites[1];
        // Order 6 draws the foreground above the background's order 5.
        _foreground.sortingOrder = 6;
    }

    public GameObject Root { get; set; }

    public static HP Create(GameObject parent, bool isEnemy = false)
    {
        return new HP(parent).SetEnemy(isEnemy);
    }

    public void SetFactor(float factor)
    {
        // A full bar, with a factor of 1 or more, is hidden rather than drawn.
        if (factor >= 1.0f)
        {
            Root.gameObject.SetActive(false);
        }
        else
        {
            // Enemy bars keep their purple sprite and are not hidden here; only their width
            // changes.
            if (!_isEnemy)
            {
                // Example: a factor of 0.4 fails the 0.5 test and passes the 0.3 test, so the
                // yellow sprite shows at 40% width.
                if (factor >= 0.5f)
                {
                    // Assigns the sprite only when it differs from the current one.
                    if (_foreground.sprite != _sprites[1])
                    {
                        _foreground.sprite = _sprites[1];
                    }
                }
                else if (factor < 0.5f && factor >= 0.3f)
                {
                    if (_foreground.sprite != _sprites[2])
                    {
                        _foreground.sprite = _sprites[2];
                    }
                }
                else if (factor < 0.3f)
                {
                    if (_foreground.sprite != _sprites[3])
                    {
                        _foreground.sprite = _sprites[3];
                    }
                }
                // At zero or below, the red sprite has already been chosen and the bar is then
                // hidden.
                if (factor <= 0)
                {
                    Root.SetActive(false);
                }
            }

            // Only the foreground's x scale changes, so the background stays at full width.
            _foreground.transform.localScale = new Vector3(factor, 1.0f, 1.0f);
        }
    }
    /// <summary>
    /// Returns this so that Create can chain the call after construction.
    /// </summary>
    private HP SetEnemy(bool isEnemy)
    {
        _isEnemy = isEnemy;
        if (isEnemy)
        {
            _foreground.sprite = _sprites[4];
        }
        return this;
    }
    /// <summary>
    /// A positive x makes the bar's x scale positive; zero or a negative x makes it negative, and
    /// the local x position is mirrored along with it. Example: with scale 1 and position 0.2,
    /// Reset(-1) gives scale -1 and position -0.2, and a second Reset(-1) changes nothing.
    /// </summary>
    public void Reset(int x)
    {
        if (x > 0)
        {
            if (rootTransform.localScale.x < 0)
            {
                rootTransform.localScale = new Vector3(-rootTransform.localScale.x, rootTransform.localScale.y, rootTransform.localScale.z);
                rootTransform.localPosition = new Vector3(-rootTransform.localPosition.x, rootTransform.localPosition.y, rootTransform.localPosition.z);
            }
        }
        else
        {

            if (rootTransform.localScale.x > 0)
            {
                rootTransform.localScale = new Vector3(-rootTransform.localScale.x, rootTransform.localScale.y, rootTransform.localScale.z);
                rootTransform.localPosition = new Vector3(-rootTransform.localPosition.x, rootTransform.localPosition.y, rootTransform.localPosition.z);
            }
        }
    }
}
