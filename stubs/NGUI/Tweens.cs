// Stand-in for the NGUI plug-in: the tweens (UITweener, TweenPosition, TweenColor). A tween plays once
// from its start each time it is enabled, moving its value from "from" to "to" over "duration" seconds
// of real time, then disables itself.
using UnityEngine;

/// <summary>Base of the tweens: runs a factor from 0 to 1 over duration.</summary>
public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;

    private float _elapsed;

    private void OnEnable()
    {
        _elapsed = 0f;
    }

    private void Update()
    {
        _elapsed += Time.unscaledDeltaTime;
        float factor = duration > 0f ? Mathf.Clamp01(_elapsed / duration) : 1f;
        OnUpdate(factor);
        if (factor >= 1f) enabled = false;
    }

    /// <summary>Sets the tweened value for a factor between 0 (from) and 1 (to).</summary>
    protected abstract void OnUpdate(float factor);
}

/// <summary>Tweens its object's local position.</summary>
public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor)
    {
        transform.localPosition = Vector3.Lerp(from, to, factor);
    }
}

/// <summary>Tweens the colour of its object's widget.</summary>
public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    protected override void OnUpdate(float factor)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null) widget.color = Color.Lerp(from, to, factor);
    }
}
