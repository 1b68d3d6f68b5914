// Stand-in for the iTween plug-in: each tween is an iTween component added to its target. In Update it
// eases the target's position, scale, colour or rotation towards the end value over "time" seconds (1 by
// default), then sends "oncomplete" with "oncompleteparams" to "oncompletetarget" (or the target) and
// removes itself. A pingPong tween runs back and forth until stopped. A new tween of a kind replaces the
// target's running one of that kind. Argument names are read without regard to case.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeOutExpo, easeInOutCubic, easeOutBack, easeOutElastic }

    public enum LoopType { none, pingPong }

    private enum Kind { Move, Scale, Color, Shake }

    /// <summary>A colour the tween drives: how to set it and where it goes.</summary>
    private sealed class ColorTarget
    {
        public Action<Color> set;
        public Color from;
        public Color to;
    }

    private Kind _kind;
    private float _time = 1f;
    private float _elapsed;
    private EaseType _ease = EaseType.easeOutExpo;
    private LoopType _loop = LoopType.none;
    private bool _isLocal;
    private bool _reversed;
    private bool _stopped;
    private Vector3 _from;
    private Vector3 _to;
    private List<ColorTarget> _colors;
    private string _onComplete;
    private GameObject _onCompleteTarget;
    private object _onCompleteParams;

    /// <summary>Makes an argument table from name, value pairs.</summary>
    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable(StringComparer.OrdinalIgnoreCase);
        if (args.Length % 2 != 0)
        {
            Debug.LogError("iTween.Hash: needs name, value pairs");
            return table;
        }
        for (int i = 0; i < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        MoveTo(target, Hash("position", position, "time", time));
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        args = Clean(args);
        iTween tween = Launch(target, Kind.Move, args);
        tween._isLocal = args["islocal"] is bool local && local;
        tween._from = tween._isLocal ? target.transform.localPosition : target.transform.position;
        tween._to = args["position"] is Vector3 p ? p : tween._from;
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        ScaleTo(target, Hash("scale", scale, "time", time));
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        args = Clean(args);
        iTween tween = Launch(target, Kind.Scale, args);
        tween._from = target.transform.localScale;
        tween._to = args["scale"] is Vector3 s ? s : tween._from;
    }

    /// <summary>Sets the target's scale at once and tweens it back to what it was.</summary>
    public static void ScaleFrom(GameObject target, Vector3 scale, float time)
    {
        iTween tween = Launch(target, Kind.Scale, Hash("time", time));
        tween._to = target.transform.localScale;
        tween._from = scale;
        target.transform.localScale = scale;
    }

    /// <summary>Tweens the colour of the target's renderers (its children's too).</summary>
    public static void ColorTo(GameObject target, Color color, float time)
    {
        iTween tween = Launch(target, Kind.Color, Hash("time", time));
        tween._colors = ColorTargets(target, c => color);
    }

    /// <summary>Tweens the alpha of the target's renderers (its children's too).</summary>
    public static void FadeTo(GameObject target, Hashtable args)
    {
        args = Clean(args);
        iTween tween = Launch(target, Kind.Color, args);
        float alpha = args.ContainsKey("alpha") ? Convert.ToSingle(args["alpha"]) : 0f;
        tween._colors = ColorTargets(target, c => new Color(c.r, c.g, c.b, alpha));
    }

    /// <summary>Shakes the target's rotation by up to amount degrees, less and less, then puts it back.</summary>
    public static void ShakeRotation(GameObject target, Vector3 amount, float time)
    {
        iTween tween = Launch(target, Kind.Shake, Hash("time", time, "easetype", EaseType.linear));
        tween._from = target.transform.localEulerAngles;
        tween._to = amount;
    }

    /// <summary>Stops and removes every tween of the target.</summary>
    public static void Stop(GameObject target)
    {
        if (target == null) return;
        foreach (iTween tween in target.GetComponents<iTween>()) tween.Halt();
    }

    /// <summary>Draws the line through the points (a gizmo; the engine draws nothing).</summary>
    public static void DrawLine(Vector3[] line, Color color)
    {
        if (line == null) return;
        for (int i = 1; i < line.Length; i++) Debug.DrawLine(line[i - 1], line[i], color);
    }

    /// <summary>Draws the path through the points (a gizmo; the engine draws nothing).</summary>
    public static void DrawPath(Vector3[] path, Color color)
    {
        // iTween's DrawPath draws a smoothed curve through the points; this stub draws straight
        // segments between them, the same as DrawLine.
        DrawLine(path, color);
    }

    private static Hashtable Clean(Hashtable args)
    {
        var table = new Hashtable(StringComparer.OrdinalIgnoreCase);
        if (args != null) foreach (DictionaryEntry e in args) table[e.Key] = e.Value;
        return table;
    }

    private static iTween Launch(GameObject target, Kind kind, Hashtable args)
    {
        foreach (iTween running in target.GetComponents<iTween>())
            if (running._kind == kind) running.Halt();
        var tween = target.AddComponent<iTween>();
        tween._kind = kind;
        if (args.ContainsKey("time")) tween._time = Convert.ToSingle(args["time"]);
        if (args["easetype"] is EaseType ease) tween._ease = ease;
        else if (args["easetype"] is string easeName) tween._ease = Parse(easeName, tween._ease);
        if (args["looptype"] is LoopType loop) tween._loop = loop;
        else if (args["looptype"] is string loopName) tween._loop = Parse(loopName, tween._loop);
        tween._onComplete = args["oncomplete"] as string;
        tween._onCompleteTarget = args["oncompletetarget"] as GameObject;
        tween._onCompleteParams = args["oncompleteparams"];
        return tween;
    }

    private static T Parse<T>(string name, T fallback) where T : struct
    {
        if (Enum.TryParse(name, true, out T value)) return value;
        Debug.LogWarning("iTween: unknown " + typeof(T).Name + " " + name);
        return fallback;
    }

    private static List<ColorTarget> ColorTargets(GameObject target, Func<Color, Color> end)
    {
        var targets = new List<ColorTarget>();
        foreach (Renderer r in target.GetComponentsInChildren<Renderer>(true))
        {
            if (r is SpriteRenderer sprite)
                targets.Add(new ColorTarget { set = c => sprite.color = c, from = sprite.color, to = end(sprite.color) });
            else
                targets.Add(new ColorTarget { set = c => r.material.color = c, from = r.material.color, to = end(r.material.color) });
        }
        return targets;
    }

    private void Halt()
    {
        _stopped = true;
        Destroy(this);
    }

    private void Update()
    {
        if (_stopped) return;
        _elapsed += Time.deltaTime;
        float t = _time > 0f ? Mathf.Clamp01(_elapsed / _time) : 1f;
        Apply(_reversed ? 1f - t : t);
        if (t < 1f) return;
        if (_loop == LoopType.pingPong)
        {
            _reversed = !_reversed;
            _elapsed = 0f;
            return;
        }
        if (_kind == Kind.Shake) transform.localEulerAngles = _from;
        Halt();
        if (_onComplete != null)
        {
            GameObject receiver = _onCompleteTarget != null ? _onCompleteTarget : gameObject;
            receiver.SendMessage(_onComplete, _onCompleteParams, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void Apply(float t)
    {
        float e = Ease(_ease, t);
        switch (_kind)
        {
            case Kind.Move:
                Vector3 p = _from + (_to - _from) * e;
                if (_isLocal) transform.localPosition = p;
                else transform.position = p;
                break;
            case Kind.Scale:
                transform.localScale = _from + (_to - _from) * e;
                break;
            case Kind.Color:
                foreach (ColorTarget c in _colors)
                    c.set(new Color(c.from.r + (c.to.r - c.from.r) * e, c.from.g + (c.to.g - c.from.g) * e,
                        c.from.b + (c.to.b - c.from.b) * e, c.from.a + (c.to.a - c.from.a) * e));
                break;
            case Kind.Shake:
                float left = 1f - e;
                var shake = new Vector3(UnityEngine.Random.Range(-1f, 1f) * _to.x, UnityEngine.Random.Range(-1f, 1f) * _to.y,
                    UnityEngine.Random.Range(-1f, 1f) * _to.z);
                transform.localEulerAngles = _from + shake * left;
                break;
        }
    }

    /// <summary>The eased progress for a time fraction t in [0, 1]; may overshoot 1 on the way.</summary>
    private static float Ease(EaseType ease, float t)
    {
        switch (ease)
        {
            case EaseType.easeOutExpo:
                return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            case EaseType.easeInOutCubic:
                return t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 3f) / 2f;
            case EaseType.easeOutBack:
                const float s = 1.70158f;
                return 1f + (s + 1f) * Mathf.Pow(t - 1f, 3f) + s * Mathf.Pow(t - 1f, 2f);
            case EaseType.easeOutElastic:
                if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * (2f * Mathf.PI / 3f)) + 1f;
            default:
                return t;
        }
    }
}
