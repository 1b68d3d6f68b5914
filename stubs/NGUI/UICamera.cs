// Stand-in for the NGUI plug-in: UICamera, which turns the engine's mouse input into NGUI events.
// Each press or release (UnityEngine.Input.InputRaised) is handled on the main thread at the start of the
// next frame: it becomes currentTouch and is sent as OnPress, then OnClick on a release near the press
// point. Mouse moves while a button is held are sent as OnDrag. There is no hit test: the events go to
// fallThrough, the object that takes the touches no widget takes.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    /// <summary>The state of one mouse button or finger.</summary>
    public class MouseOrTouch
    {
        /// <summary>Where the touch is, in screen pixels.</summary>
        public Vector2 pos;
        /// <summary>How far it moved at its last update.</summary>
        public Vector2 delta;
        /// <summary>Seconds between its last two updates.</summary>
        public float deltaTime;

        internal bool down;
        internal Vector2 pressPos;
        internal float lastTime;
        internal GameObject pressed;
    }

    /// <summary>How far, in pixels, a release may be from its press and still click.</summary>
    private const float ClickThreshold = 10f;

    private static readonly List<UICamera> cameras = new List<UICamera>();
    private static readonly Dictionary<int, MouseOrTouch> touches = new Dictionary<int, MouseOrTouch>();

    /// <summary>The object that receives the events that no widget takes.</summary>
    public static GameObject fallThrough;

    /// <summary>The touch whose event is being sent (the last one sent, between events).</summary>
    public static MouseOrTouch currentTouch;

    /// <summary>Its id: mouse buttons 0, 1, 2 are -1, -2, -3.</summary>
    public static int currentTouchID = -1;

    static UICamera()
    {
        Input.InputRaised += (button, down, position) => Engine.Post(() => OnInput(button, down, position));
    }

    /// <summary>The camera of the first enabled UICamera.</summary>
    public static Camera mainCamera
    {
        get
        {
            UICamera first = First;
            return first == null ? null : first.GetComponent<Camera>();
        }
    }

    private static UICamera First
    {
        get { return cameras.FirstOrDefault(c => c != null && c.enabled && c.gameObject.activeInHierarchy); }
    }

    private void OnEnable()
    {
        if (!cameras.Contains(this)) cameras.Add(this);
    }

    private void OnDisable()
    {
        cameras.Remove(this);
    }

    private static void OnInput(int button, bool down, Vector3 position)
    {
        if (First == null) return;
        int id = -1 - button;
        if (!touches.TryGetValue(id, out MouseOrTouch touch)) touches[id] = touch = new MouseOrTouch();
        float now = Time.realtimeSinceStartup;
        Vector2 pos = position;
        currentTouch = touch;
        currentTouchID = id;
        if (down)
        {
            touch.down = true;
            touch.pos = touch.pressPos = pos;
            touch.delta = Vector2.zero;
            touch.deltaTime = 0f;
            touch.lastTime = now;
            touch.pressed = fallThrough;
            Send(touch.pressed, "OnPress", true);
        }
        else
        {
            if (!touch.down) return;
            touch.down = false;
            touch.delta = pos - touch.pos;
            touch.pos = pos;
            touch.deltaTime = now - touch.lastTime;
            touch.lastTime = now;
            GameObject target = touch.pressed;
            touch.pressed = null;
            Send(target, "OnPress", false);
            if ((pos - touch.pressPos).magnitude <= ClickThreshold) Send(target, "OnClick", null);
        }
    }

    private void Update()
    {
        if (First != this) return;
        Vector2 mouse = Input.mousePosition;
        float now = Time.realtimeSinceStartup;
        foreach (KeyValuePair<int, MouseOrTouch> pair in touches.ToArray())
        {
            MouseOrTouch touch = pair.Value;
            if (!touch.down || !Input.GetMouseButton(-1 - pair.Key)) continue;
            Vector2 delta = mouse - touch.pos;
            if (delta.sqrMagnitude < 1E-06f) continue;
            touch.delta = delta;
            touch.pos = mouse;
            touch.deltaTime = now - touch.lastTime;
            touch.lastTime = now;
            currentTouch = touch;
            currentTouchID = pair.Key;
            Send(touch.pressed, "OnDrag", delta);
        }
    }

    private static void Send(GameObject target, string message, object value)
    {
        if (target != null) target.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
    }
}
