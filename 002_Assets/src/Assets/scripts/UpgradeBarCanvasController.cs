/*
 * Keeps a progress panel with icon, fill bar and remaining-time text positioned above or below a
 * world object. SetStatus must be called first to bind the target, because Follow does nothing
 * until then. After that, Update repositions and rescales the panel every frame, UpdateProgress
 * refreshes the bar and time, and SwitchTopOrBottom picks which anchor is used.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeBarCanvasController : MonoBehaviour
{
    public Image ForceBar;
    public Image Icon;
    public RectTransform Panel;
    public Text Time;

    private Vector2 _bottom;
    private readonly Vector2 _offset = new Vector2(0, 20);
    private InteractController _interactController;
    private bool _isTop;
    private Transform _target;
    private Vector2 _top;

    private void Update()
    {
        Follow();
    }

    /// <summary>
    /// Converts the controller's Top and Bottom transforms to screen points; if either is missing,
    /// it falls back to 40 units above and below the panel's current position.
    /// </summary>
    private void GetTopAndBottom()
    {
        //Focu consider the _InteractController is not NULL.
        var top = _interactController.Top;
        var bottom = _interactController.Bottom;
        if (top == null || bottom == null)
        {
            _top = Panel.transform.position + new Vector3(0, 40, 0);
            _bottom = Panel.transform.position + new Vector3(0, -40, 0);
            return;
        }
        
        _top = Camera.main.WorldToScreenPoint(top.position);
        _bottom = Camera.main.WorldToScreenPoint(bottom.position);
    }

    private void Follow()
    {
        if (_target == null || Camera.main == null)
            return;
        GetTopAndBottom();
        // Scale shrinks as the field of view widens, e.g. 60 degrees gives 0.1.
        var fixSize = 6/Camera.main.fieldOfView;
        Panel.anchoredPosition = _isTop ? _top : _bottom;
        // Flattens depth so the panel stays on the canvas plane.
        Panel.anchoredPosition3D = new Vector3(Panel.anchoredPosition3D.x, Panel.anchoredPosition3D.y, 0);
        Panel.transform.localScale = new Vector3(fixSize, fixSize, 1);
        Panel.transform.localEulerAngles = Vector3.zero;
    }

    /// <summary>
    /// Binds the target, defaults to the top anchor and snaps into place at once. Fix and unknown
    /// actions get the building icon, Pinned uses the type as the sprite key (type 3 gives "3_1"),
    /// and HandedUp keeps the current icon.
    /// </summary>
    internal void SetStatus(InteractController interactController, int action, int type)
    {
        _interactController = interactController;
        _target = interactController.transform;
        _isTop = true;
        Follow();

        switch (action)
        {
            case (int) BugUpgradeStatus.Fix:
            default:
                Icon.sprite = BuildingUpgradeBarController.Instance.spriteInfo["Icon_Building_1"];
                break;
            case (int) BugUpgradeStatus.Upgrade:
                Icon.sprite = BuildingUpgradeBarController.Instance.spriteInfo["Icon_LevelUp_1"];
                break;
            case (int) BugUpgradeStatus.Pinned:
                Icon.sprite = BuildingUpgradeBarController.Instance.spriteInfo[type + "_1"];
                break;
            case (int) BugUpgradeStatus.HandedUp:
                break;
        }
    }

    internal void UpdateProgress(float progress, int leftTime)
    {
        // Expects a fraction from 0 to 1.
        ForceBar.fillAmount = progress;
        Time.text = Formatter.TimeToString(leftTime);
    }

    internal void SwitchTopOrBottom(bool top)
    {
        _isTop = top;
    }
}
