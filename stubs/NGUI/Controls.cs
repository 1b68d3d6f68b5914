// Stand-in for the NGUI plug-in: EventDelegate and the controls (UIButton, UIInput, UIProgressBar).
// A button runs its onClick delegates when clicked; the host or a test clicks it with OnClick().
using System.Collections.Generic;
using UnityEngine;

/// <summary>A callback kept in a control's event list.</summary>
public class EventDelegate
{
    public delegate void Callback();

    private readonly Callback _callback;

    public EventDelegate(Callback call)
    {
        _callback = call;
    }

    /// <summary>Runs the callback; false when there is none.</summary>
    public bool Execute()
    {
        if (_callback == null) return false;
        _callback();
        return true;
    }

    /// <summary>Adds a callback to the list unless it is already there.</summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        if (list == null || callback == null) return null;
        foreach (EventDelegate existing in list)
            if (existing != null && existing._callback == callback) return existing;
        var d = new EventDelegate(callback);
        list.Add(d);
        return d;
    }

    /// <summary>Runs every callback of the list, in order.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate d in list.ToArray()) d?.Execute();
    }
}

/// <summary>A clickable button: it tints its widget by state and runs onClick when clicked.</summary>
public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();
    public Color hover = new Color(0.9f, 0.9f, 0.9f, 1f);
    public Color pressed = new Color(0.7f, 0.7f, 0.7f, 1f);
    public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);

    private Color? _defaultColor;
    private string _normalSprite;
    private bool _interactive = true;

    private UIWidget Widget { get { return GetComponent<UIWidget>(); } }

    /// <summary>The tint when idle; the widget's own colour until set.</summary>
    public Color defaultColor
    {
        get
        {
            if (!_defaultColor.HasValue) _defaultColor = Widget != null ? Widget.color : Color.white;
            return _defaultColor.Value;
        }
        set
        {
            _defaultColor = value;
            ShowState(false);
        }
    }

    /// <summary>The sprite shown when idle; the sprite widget's own until set.</summary>
    public string normalSprite
    {
        get
        {
            if (_normalSprite == null)
            {
                UISprite sprite = GetComponent<UISprite>();
                if (sprite != null) _normalSprite = sprite.spriteName;
            }
            return _normalSprite;
        }
        set
        {
            _normalSprite = value;
            UISprite sprite = GetComponent<UISprite>();
            if (sprite != null) sprite.spriteName = value;
        }
    }

    /// <summary>Whether the button takes clicks; a disabled button shows disabledColor.</summary>
    public bool isEnabled
    {
        get { return enabled && _interactive && (collider == null || collider.enabled); }
        set
        {
            _interactive = value;
            if (collider != null) collider.enabled = value;
            ShowState(false);
        }
    }

    /// <summary>Called by UICamera when the button is clicked: runs the onClick delegates.</summary>
    public void OnClick()
    {
        if (!isEnabled) return;
        EventDelegate.Execute(onClick);
    }

    private void OnPress(bool isPressed)
    {
        if (isEnabled) ShowState(isPressed);
    }

    private void ShowState(bool isPressed)
    {
        UIWidget widget = Widget;
        if (widget == null) return;
        Color idle = defaultColor;
        widget.color = !isEnabled ? disabledColor : isPressed ? pressed : idle;
    }
}

/// <summary>A text input field.</summary>
public class UIInput : MonoBehaviour
{
    private string _value = string.Empty;

    public string value
    {
        get { return _value; }
        set { _value = value ?? string.Empty; }
    }
}

/// <summary>A progress bar whose value runs from 0 to 1.</summary>
public class UIProgressBar : MonoBehaviour
{
    private float _value = 1f;

    public float value
    {
        get { return _value; }
        set { _value = Mathf.Clamp01(value); }
    }
}
