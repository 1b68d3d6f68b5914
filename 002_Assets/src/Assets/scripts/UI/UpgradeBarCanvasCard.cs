/*
 * Keeps a UI progress card pinned over a world object. Each frame it projects the object's top or
 * bottom anchor from the main camera into the UI camera's space. SetStatus binds the card to an
 * InteractController, picks the icon from the action code and snaps the card into place.
 * UpdateProgress then fills the bar and shows the time left. Nothing moves until SetStatus has
 * supplied a target.
 */
using UnityEngine;

public class UpgradeBarCanvasCard : MonoBehaviour
{
    public UISprite ForceBar;

    public UISprite Icon;
    public Transform Panel;
    public UILabel
        Time;

    private readonly Vector2 _offset = new Vector2(0, 20);
    private int _action;

    private Vector3 _bottom;
    private InteractController _interactController;
    private bool _isTop;
    private Transform _target;
    private Vector3 _top;

    void Update()
    {
        Follow();
    }

    void GetTopAndBottom()
    {
        Transform top = _interactController.Top;
        Transform bottom = _interactController.Bottom;
        // Without both anchors, the card falls back to 40 UI units above or below the target's
        // projected centre.
        if (top == null || bottom == null)
        {
            Vector3 center = Camera.main.WorldToScreenPoint(_target.position);
            // Depth is zeroed so only the screen x and y carry into the UI camera's unprojection.
            center.z = 0;
            center = UICamera.mainCamera.ScreenToWorldPoint(center);
            _top = center + new Vector3(0, 40, 0);
            _bottom = center + new Vector3(0, -40, 0);
            return;
        }
        _top = Camera.main.WorldToScreenPoint(top.position);
        _top.z = 0;
        _top = UICamera.mainCamera.ScreenToWorldPoint(_top);

        _bottom = Camera.main.WorldToScreenPoint(bottom.position);
        _bottom.z = 0;
        _bottom = UICamera.mainCamera.ScreenToWorldPoint(_bottom);
    }

    void Follow()
    {
        if (_target == null || Camera.main == null)
        {
            return;
        }
        GetTopAndBottom();
        // A 60° field of view gives a scale of 0.1 and 30° gives 0.2, so the card grows as the
        // camera zooms in.
        float scale = 6/Camera.main.fieldOfView;
        Panel.position = _isTop ? _top : _bottom;
        Panel.localScale = new Vector3(scale, scale, 1);
        Panel.localEulerAngles = Vector3.zero;
    }

    internal void SetStatus(InteractController interactController, int action, int type)
    {
        _interactController = interactController;
        _target = interactController.transform;
        // Every binding starts on the top anchor until SwitchTopOrBottom changes it.
        _isTop = true;
        Follow();
        _action = action;

        switch (action)
        {
            // Codes 1 and any unlisted code show the building icon. Code 3 uses the type number as
            // the sprite name, so type 7 gives "7". Code 4 keeps the current sprite.
            case 1:
            default:
                Icon.spriteName = "Icon_Building_1";
                break;
            case 2:
                Icon.spriteName = "Icon_LevelUp_1";
                break;
            case 3:
                Icon.spriteName = type.ToString();
                break;
            case 4:
                break;
        }
    }

    internal void UpdateProgress(float progress, int leftTime)
    {
        ForceBar.fillAmount = progress;
        Time.text = Formatter.TimeToString(leftTime);
    }

    internal void SwitchTopOrBottom(bool top)
    {
        _isTop = top;
    }

    public void SetActive(bool visible)
    {
        gameObject.SetActive(visible);
    }
}
