/*
 * Pans and zooms the camera over hitPlane, which Awake sets to the plane through the origin facing
 * up. While a drag is active, LateUpdate moves the camera by the world-space difference between
 * the previous and current touch points on that plane, and records each step. StopMoving turns the
 * steps from the last 0.15 s into a velocity, which then decays frame by frame. Pinch and scroll
 * change orthographicSize within scaleMin..scaleMax, and ResizePosition shifts the camera so the
 * screen corners stay within bound. SetFieldAndFocus runs a frame-by-frame zoom-in that keeps an
 * object centred and calls back when done.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CameraOperation : MonoBehaviour
{
    public Vector2 rect = new Vector2(0, 0);
    public static CameraOperation Instance;

    private bool isMoving;
    private bool isVelocityMoving;
    /// <summary>
    /// When true and no drag is active, LateUpdate returns early and skips both inertia and
    /// ResizePosition.
    /// </summary>
    private bool stopMoving;

    private Vector2 lastTouchPos;
    private Vector3 lastDelta;
    private float lastDeltaTime;

    public Bounds bound;
    public Plane hitPlane;

    public float scaleMax = 28;
    public float scaleMin = 14;

    private float zoomSpeed;
    private Vector3 velocity;

    private Camera camera;

    private Vector2 scaleOldPos1;
    private Vector2 scaleOldPos2;

    /// <summary>
    /// Seconds of drag samples kept by MovingCamera, and the smallest time StopMoving divides by.
    /// </summary>
    private float velocityTime = .15f;
    private List<MoveData> moveDataSamples = new List<MoveData>();

    // panel scale 
    private float oldFieldView;
    private bool isPanelScale = false;
    private Action panelScaleAction;
    private Action panelScaleUpdateAction;

    void Awake()
    {
        CameraOperation.Instance = this;
        isMoving = false;
        stopMoving = false;
        isVelocityMoving = false;

        isPanelScale = false;
        panelScaleAction = null;

        lastDelta = new Vector3(0, 0, 0);
        lastDeltaTime = 0;

        hitPlane = new Plane(Vector3.up, 0);

        moveDataSamples = new List<MoveData>();

        camera = gameObject.GetComponent<Camera>();
    }

    void Update()
    {
        DrawRect();
    }

    void LateUpdate()
    {
        if (isPanelScale)
        {
            // Shrinks by 0.5 per frame, so going from the default 28 to 14 takes 28 frames.
            Camera.main.orthographicSize -= 0.5f;
            Camera.main.orthographicSize = Mathf.Clamp(Camera.main.orthographicSize, scaleMin, scaleMax);

            if (panelScaleUpdateAction != null)
            {
                panelScaleUpdateAction();
            }

            // Once the minimum is reached the animation ends, and panelScaleAction does the final
            // focus and callback.
            if (Camera.main.orthographicSize <= scaleMin)
            {
                isPanelScale = false;
                if (panelScaleAction != null)
                {
                    panelScaleAction();
                }

            }

        }

        if (isMoving)
        {
            if (InputManager.Instance.CurrentTouch != null)
            {
                MovingCamera(InputManager.Instance.CurrentTouch.touch.pos);
            }
        }
        else
        {
            if (stopMoving)
            {
                return;
            }

            // Inertia ends once speed drops below 0.1 units per second, which is 0.01 squared.
            if (velocity.sqrMagnitude < 0.01f)
            {
                isVelocityMoving = false;
                velocity = Vector3.zero;
            }
            else
            {
                isVelocityMoving = true;
                Vector3 preVelocity = velocity;

                // Removes a fraction of 2 × deltaTime of the speed each frame, about 3% per frame
                // at 60 fps.
                velocity = Vector3.Lerp(velocity, Vector3.zero, Time.deltaTime * 2);
                transform.position += velocity * Time.deltaTime;

                // Zeroes velocity when the lerp reaches zero, as when a frame of 0.5 s or more
                // clamps the lerp factor to 1.
                if (Vector3.Dot(preVelocity, velocity) <= 0)
                {
                    velocity = Vector3.zero;
                }
            }
        }
        // Runs after dragging or inertia, so the view is pulled back inside bound on every frame
        // that does not return early.
        ResizePosition();
    }

    private void DrawRect()
    {

        // Draws bound's outline as four red debug lines in the x-y plane at bound.min.z, once per
        // frame via Update.
        Vector3 m_min = bound.min;
        Vector3 m_max = new Vector3(bound.max.x, bound.min.y, bound.min.z);
        Debug.DrawLine(m_min, m_max, Color.red);

        Vector3 m_min2 = new Vector3(bound.max.x, bound.min.y, bound.min.z);
        Vector3 m_max2 = bound.max;
        Debug.DrawLine(m_min2, m_max2, Color.red);

        Vector3 m_min3 = bound.max;
        Vector3 m_max3 = new Vector3(bound.min.x, bound.max.y, bound.min.z);
        Debug.DrawLine(m_min3, m_max3, Color.red);

        Vector3 m_min4 = new Vector3(bound.min.x, bound.max.y, bound.min.z);
        Vector3 m_max4 = bound.min;
        Debug.DrawLine(m_min4, m_max4, Color.red);
    }

    public void StartMoving(Vector2 pos)
    {
        if (!isMoving)
        {
            isMoving = true;
            lastTouchPos = pos;
        }
    }

    public void StopVelocityMoving(bool tag)
    {
        // A running inertia is always stopped and stopMoving is forced true; otherwise stopMoving
        // just takes the value of tag.
        stopMoving = tag;
        if (isVelocityMoving)
        {
            stopMoving = true;
            isMoving = false;
            isVelocityMoving = false;
            velocity = Vector3.zero;
        }
    }

    public void StopMoving(Vector2 pos, float deltaTime)
    {
        var oldP = RayToLayer(pos);
        var newP = RayToLayer(lastTouchPos);
        lastDelta = newP - oldP;
        lastDeltaTime = deltaTime;

        // Applies the final step and records it as a sample before the velocity is computed.
        MovingCamera(pos);

        isMoving = false;
        if (moveDataSamples.Count == 0)
        {
            velocity = Vector3.zero;
        }
        else
        {
            float deltaTime1 = 0;
            Vector3 delta = Vector3.zero;
            for (int i = 0; i < moveDataSamples.Count; i++)
            {
                deltaTime1 += moveDataSamples[i].deltaTime;
                delta += moveDataSamples[i].delta;
            }
            // Short flicks are divided by at least 0.15 s: samples totalling (3,0,0) over 0.05 s
            // give a velocity of (20,0,0), not (60,0,0).
            if (deltaTime1 < velocityTime)
            {
                deltaTime1 = velocityTime;
            }
            velocity = delta / deltaTime1;
        }
        moveDataSamples.Clear();
    }

    /// <summary>
    /// change scene invoke
    /// </summary>
    public void EndMoving()
    {
        isMoving = false;
        velocity = Vector3.zero;
    }

    private void MovingCamera(Vector2 pos)
    {
        Vector3 oldP = RayToLayer(pos);
        Vector3 newP = RayToLayer(lastTouchPos);
        // Point under the previous touch minus point under the new one; adding this to the camera
        // keeps the same ground point under the finger.
        Vector3 result = newP - oldP;
        transform.position += result;

        lastTouchPos = pos;

        MoveData data = new MoveData();
        data.delta = result;
        data.deltaTime = Time.deltaTime;
        data.time = Time.time;
        moveDataSamples.Add(data);
        // Drops samples older than velocityTime, so StopMoving only sees the last 0.15 s of
        // movement.
        moveDataSamples.RemoveAll((x) => x.time + velocityTime <= Time.time);
    }

    public void SetScaleOldPosition(Vector2 pos1, Vector2 pos2)
    {
        scaleOldPos1 = pos1;
        scaleOldPos2 = pos2;
    }

    public void TouchScale(Vector2 touch1, Vector2 touch2)
    {
        var delta = isEnlarge(scaleOldPos1, scaleOldPos2, touch1, touch2);

        // isEnlarge gives the old finger distance minus the new one, so fingers closing by 50
        // pixels add 2 to orthographicSize (zoom out) before clamping.
        OnScroll(-delta / 50);
        scaleOldPos1 = touch1;
        scaleOldPos2 = touch2;
        ResizePosition();
    }

    public void OnScroll(float delta)
    {
        // A positive delta shrinks the size by 2 × delta (zooms in); the result is clamped to
        // scaleMin..scaleMax.
        camera.orthographicSize = Mathf.Clamp(camera.orthographicSize - 2 * delta, scaleMin, scaleMax);
    }

    public void ResizePosition()
    {
        var rect = new Vector3[2];

        // World points under the bottom-left and top-right screen corners; this local array hides
        // the public rect field.
        rect[0] = RayToLayer(new Vector2(0, 0));
        rect[1] = RayToLayer(new Vector2(Screen.width, Screen.height));

        if (rect[0].x - bound.min.x <= 0)
        {
            // The left edge is past bound.min.x, so the camera shifts right by the overshoot.
            transform.position -= new Vector3(rect[0].x - bound.min.x, 0, 0);
        }
        else
            if (rect[1].x - bound.max.x >= 0)
            {
                // Shifts left by the right overshoot, but no more than the left slack: a left
                // slack of 2 and an overshoot of 3 give a shift of 2, so a view wider than bound
                // stays aligned to its min edge.
                var offset = Mathf.Max(Mathf.Min(rect[0].x - bound.min.x, rect[1].x - bound.max.x), 0);
                transform.position -= new Vector3(offset, 0, 0);
            }

        if (rect[0].y - bound.min.y <= 0)
        {
            transform.position -= new Vector3(0, rect[0].y - bound.min.y, 0);
        }
        else
            if (rect[1].y - bound.max.y >= 0)
            {
                var offset = Mathf.Max(Mathf.Min(rect[0].y - bound.min.y, rect[1].y - bound.max.y), 0);
                transform.position -= new Vector3(0, offset, 0);
            }
    }

    /// <summary>
    /// 聚焦object
    /// </summary>
    /// <param name="obj"></param>
    public void FocusObject(GameObject obj)
    {
        Vector2 focusPos = new Vector2(Screen.width / 2f, Screen.height / 2f);
        Vector3 focusPtInWorld = this.RayToLayer(focusPos);
        // This shift puts obj at the ground point under the screen centre; its z part is dropped
        // before the camera moves.
        var offset = obj.transform.position - focusPtInWorld;
        offset.z = 0;
        transform.position += offset;
    }

    public void FocusObject(GameObject obj, Vector3 offset)
    {
        Vector2 focusPos = new Vector2(Screen.width / 2f, Screen.height / 2f);
        Vector3 focusPtInWorld = this.RayToLayer(focusPos);
        Vector3 newOffset = obj.transform.position - focusPtInWorld + offset;
        newOffset.z = 0;
        transform.position += newOffset;
    }

    public Vector3 FocusObjectOffset(GameObject obj, Vector3 offset)
    {
        Vector2 focusPos = new Vector2(Screen.width / 2f, Screen.height / 2f);
        Vector3 focusPtInWorld = this.RayToLayer(focusPos);
        Vector3 newOffset = obj.transform.position - focusPtInWorld + offset;
        newOffset.z = 0;
        return newOffset;
    }

    public void SetFieldAndFocus(float size, GameObject obj, Action action, Vector3 offset)
    {
        panelScaleAction = null;

        isPanelScale = true;
        oldFieldView = Camera.main.orthographicSize;

        // Runs once from LateUpdate when the zoom reaches scaleMin; action is called without a
        // null check, so it must be non-null.
        panelScaleAction = () =>
        {
            FocusObject(obj, offset);
            ResizePosition();

            action();
        };

        panelScaleUpdateAction = () =>
        {
            FocusObject(obj, offset);
        };
    }

    public Vector3 RayToLayer(Vector2 pos)
    {
        Ray ray = Camera.main.ScreenPointToRay(pos);
        float hitDist = 0;
        // The bool result is ignored; for a ray parallel to the plane Unity sets hitDist to 0, so
        // the ray origin is returned.
        hitPlane.Raycast(ray, out hitDist);
        return ray.GetPoint(hitDist);
    }

    private float isEnlarge(Vector2 op1, Vector2 op2, Vector2 np1, Vector2 np2)
    {
        float oldLen = Mathf.Sqrt((op1.x - op2.x) * (op1.x - op2.x) + (op1.y - op2.y) * (op1.y - op2.y));
        float newLen = Mathf.Sqrt((np1.x - np2.x) * (np1.x - np2.x) + (np1.y - np2.y) * (np1.y - np2.y));
        float len = oldLen - newLen;
        return len;
    }
}
