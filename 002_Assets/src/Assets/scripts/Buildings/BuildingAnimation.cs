/*
 * Animates a building's sprite. Start shows normalSprite if one is set; otherwise it treats
 * sprites as a full turn of directional frames and precomputes an angle threshold for each frame.
 * Update does nothing while the parent's core data is missing, upgrading or building, or while
 * IsInvalid or NotPlay is set. With Loop off and status around, it turns one frame every 0.2 s
 * toward a random target and then waits; with Loop on, it sweeps back and forth through the
 * frames. Attack, LookAt and Around switch the status, Fire and Die spawn effects, and Die also
 * hides the object.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildingAnimation : MonoBehaviour
{
    public enum BuildStatus
    {
        around,
        attack,
        die,
        lookat
    }
    public Sprite[] sprites;
    public Sprite normalSprite;
    public bool Loop;
    public bool NotPlay;
    public InteractController Parent;
    /// <summary>
    /// Frame shift added to the matched index in Attack: -5, or -7 when the parent's type is
    /// 1000024.
    /// </summary>
    int _offset = -5;
    BuildStatus _buildStatus;
    int _angle;
    int _finAngle;
    int _spriteCount;
    float _waitTime;
    float _gameTime;
    List<float> _frameAngles;
    float _angleStep;
    GameObject _effect;
    SpriteRenderer _spriteRenderer;

    public SpriteRenderer SpriteRenderer
    {
        get { return _spriteRenderer; }
    }
    bool _clockwise;
    int _currentFrameIndex;
    public bool IsInvalid
    {
        get;
        set;
    }
    float _waitASecond;
    bool _isBurning;

    void Start()
    {
        _spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        if (_spriteRenderer == null)
        {
            _spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
        }
        if (Parent != null)
        {
            if (Parent.Properties.Type == 1000024)
            {
                _offset = -7;
            }
        }
        if (normalSprite != null)
        {
            _spriteRenderer.sprite = normalSprite;
        }
        else if (sprites != null && sprites.Length > 0)
        {
            _spriteCount = sprites.Length;
            _spriteRenderer.sprite = sprites[0];
            // Each frame covers 2π/N radians; with 16 frames the thresholds are about 0.393, 0.785
            // … 6.283.
            _angleStep = Mathf.PI * 2 / _spriteCount;
            _frameAngles = new List<float>();
            for (int i = 0; i < _spriteCount; i++)
            {
                _frameAngles.Add(_angleStep * (i + 1));
            }
        }
        else
            return;
        // Integer Random.Range excludes its max, so waits are whole seconds from 0 to 14.
        _waitTime = Random.Range(0, 15);
        // Rolls of 51–99 out of 0–99 pick clockwise, slightly under half the time.
        _clockwise = Random.Range(0, 100) > 50;
        if (Loop)
        {
            // Loop mode starts by sweeping forward.
            _clockwise = true;
        }
    }
    void Update()
    {
        if (Parent == null||Parent.Properties==null||Parent.Properties.CoreJson==null)
            return;
        if (IsInvalid || NotPlay || Parent.Properties.CoreJson.IsUpgrading || Parent.Properties.CoreJson.IsBuilding)
            return;
        if (!Loop)
        {
            if (_buildStatus == BuildStatus.around)
            {
                if (sprites != null && sprites.Length > 0)
                {
                    if (_angle != _finAngle)
                    {
                        _gameTime += Time.deltaTime;
                        // At most one frame per 0.2 s; the timer is zeroed rather than reduced, so
                        // leftover time is dropped.
                        if (_gameTime > 0.2f)
                        {
                            _gameTime = 0;
                            // Steps wrap at both ends; for example, clockwise from the last frame
                            // goes to 0.
                            if (_clockwise)
                            {
                                _angle += 1;
                                if (_angle == sprites.Length)
                                    _angle = 0;
                            }
                            else
                            {
                                _angle -= 1;
                                if (_angle < 0)
                                    _angle = sprites.Length - 1;
                            }
                            _spriteRenderer.sprite = sprites[_angle];
                        }
                    }
                    else
                    {
                        _waitTime -= Time.deltaTime;
                        if (_waitTime < 0)
                        {
                            _waitTime = Random.Range(0, 15);
                            _gameTime = 0;
                            // Because the max is excluded, the last frame is never the target;
                            // with one sprite the target is always 0.
                            _finAngle = Random.Range(0, sprites.Length - 1);
                        }
                    }
                }
            }
        }
        else
        {
            if (_waitASecond > 0)
            {
                _waitASecond -= Time.deltaTime;
                return;
            }
            _gameTime += Time.deltaTime;
            if (_gameTime > 0.2f)
            {
                // Subtracting keeps the leftover time, so the sweep rate stays steady.
                _gameTime -= 0.2f;
                if (_clockwise)
                {
                    _currentFrameIndex++;
                    // Overshooting flips direction and steps back, so each end frame is shown for
                    // two ticks.
                    if (_currentFrameIndex == sprites.Length)
                    {
                        _clockwise = false;
                        _currentFrameIndex--;
                        if (Parent == null)
                        {
                            _waitASecond = 2;
                        }
                    }
                }
                else
                {
                    _currentFrameIndex--;
                    if (_currentFrameIndex == -1)
                    {
                        _clockwise = true;
                        _currentFrameIndex++;
                        if (Parent == null)
                        {
                            _waitASecond = 4;
                        }
                    }
                }
                _spriteRenderer.sprite = sprites[_currentFrameIndex];
            }
        }
    }
    internal void Attack(float angle)
    {
        // Leaving around status stops the idle rotation in Update.
        this._buildStatus = BuildStatus.attack;
        if (_frameAngles != null)
        {
            for (int i = 0; i < _frameAngles.Count; i++)
            {
                // Takes the first frame whose threshold reaches the angle, shifts it by _offset
                // and wraps negative results. Example with 16 frames and offset -5: angle 1.0
                // matches i=2, and -3 wraps to sprite 13. Angles above 2π match nothing and leave
                // the sprite unchanged.
                if (angle <= _frameAngles[i])
                {
                    if (i + _offset < 0)
                    {
                        _spriteRenderer.sprite = sprites[i + _offset + _frameAngles.Count];

                    }
                    else
                    {
                        _spriteRenderer.sprite = sprites[i + _offset];
                    }
                    break;
                }
            }
        }
    }

    internal void Fire()
    {
        // Smoke spawns only on the first call, because _isBurning then blocks repeats; an earlier
        // effect, such as Die's explosion, is destroyed before it is replaced.
        if (!_isBurning)
        {
            if (_effect == null)
            {
                _effect = Instantiate(Resources.Load<GameObject>("Prefabs/Effects/Building/jidihouyan"), Parent.transform.position, Quaternion.identity) as GameObject;
                _effect.transform.localScale = new Vector3(3, 3, 3);
            }
            else
            {
                Destroy(_effect);
                _effect = Instantiate(Resources.Load<GameObject>("Prefabs/Effects/Building/jidihouyan"), Parent.transform.position, Quaternion.identity) as GameObject;
                _effect.transform.localScale = new Vector3(3, 3, 3);
            }
        }
        _isBurning = true;
    }

    internal void Die()
    {
        // The explosion spawns once, offset by Helper.GetTwoPositionDirection of the camera and
        // parent scaled by -5, and is removed after 2 s.
        if (_buildStatus != BuildStatus.die)
        {
            if (_effect == null)
            {
                _effect = Instantiate(Resources.Load<GameObject>("Prefabs/Effects/Ship/baozha"), Parent.transform.position + Helper.GetTwoPositionDirection(Camera.main.transform.position, Parent.transform.position) * -5, Quaternion.identity) as GameObject;
                Destroy(_effect, 2);
            }
            else
            {
                Destroy(_effect);
                _effect = Instantiate(Resources.Load<GameObject>("Prefabs/Effects/Ship/baozha"), Parent.transform.position + Helper.GetTwoPositionDirection(Camera.main.transform.position, Parent.transform.position) * -5, Quaternion.identity) as GameObject;
                Destroy(_effect, 2);
            }
        }
        _buildStatus = BuildStatus.die;
        // Deactivating the object also stops its Update.
        gameObject.SetActive(false);
    }

    internal void LookAt(float angle)
    {
        // The angle is not used; only the status changes, which stops the idle rotation.
        _buildStatus = BuildStatus.lookat;
    }

    internal void Around()
    {
        _buildStatus = BuildStatus.around;
    }

    public void SetState(int state)
    {
        // state is used directly as an index and must lie within sprites.
        _spriteRenderer.sprite = sprites[state];
    }
}
