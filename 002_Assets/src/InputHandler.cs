/*
 * Base input mode that turns touches into camera commands. The touch list and current touch live
 * on InputManager.Instance, so all handlers share them. currentCommond moves between None, MoveMap
 * and Scale as OnCameraDrag, OnCameraUpdate and OnTouchEnd run. WorldMapModeHandler calls
 * OnCameraBegin on press, OnCameraDrag on drag, OnCameraUpdate every frame and OnCameraEnd on
 * release.
 */
using System.Collections.Generic;
using UnityEngine;

public class InputHandler
{
    public enum CurrentCommond
    {
        None, // no command, no touch or single short click

        MoveMap, // map moving
        MoveBuilding, // building moving
        Scale,
    }


    /// <summary>
    /// Reads and writes go straight to InputManager.Instance, so it must exist before any handler
    /// method runs.
    /// </summary>
    protected InputManager.TouchData currentTouch { get { return InputManager.Instance.CurrentTouch; } set { InputManager.Instance.CurrentTouch = value; } }
    protected List<InputManager.TouchData> touchs { get { return InputManager.Instance.Touchs; } }

    protected CurrentCommond currentCommond;

    private Vector3 lastPos;

    public virtual void Init()
    {

    }

    #region touch event
    public virtual void OnTouchBegin()
    {
        currentTouch = new InputManager.TouchData()
        {
            touch = UICamera.currentTouch,
            touchId = UICamera.currentTouchID,
            startTouchTime = Time.time
        };

        // Touches are appended, so the newest touch is always last in the list.
        touchs.Add(currentTouch);
    }

    public virtual void OnTouchEnd()
    {
        // Removes every entry for the released touch. The newest remaining touch becomes current,
        // or null when none remain.
        touchs.RemoveAll(x => x.touch == UICamera.currentTouch);
        if (touchs.Count > 0)
        {
            currentTouch = touchs[touchs.Count - 1];
        }
        else
        {
            currentTouch = null;
        }

        // Releasing one finger of a pinch, leaving one down, ends camera movement; the command is
        // reset to None in every case.
        if (currentCommond == CurrentCommond.Scale && touchs.Count == 1)
        {
            CameraOperation.Instance.EndMoving();
        }

        currentCommond = CurrentCommond.None;
    }

    public virtual void OnDrag(Vector2 screenDelta)
    {

    }

    public virtual void OnScroll(float delta)
    {
        CameraOperation.Instance.OnScroll(delta);
    }

    public virtual void OnLongPress()
    {

    }
    #endregion

    public virtual void Update()
    {
    }

    #region common methods

    public void OnCameraDrag()
    {
        // A pan starts only from a single touch with no command active, so a drag during or after
        // a pinch does not start one.
        if (touchs.Count == 1 && currentCommond == CurrentCommond.None)
        {
            currentCommond = CurrentCommond.MoveMap;
            CameraOperation.Instance.StartMoving(currentTouch.touch.pos);
        }
    }

    public void OnCameraBegin()
    {
        CameraOperation.Instance.StopVelocityMoving(true);
    }

    public void OnCameraEnd()
    {
        CameraOperation.Instance.StopVelocityMoving(false);
        // Only a single-finger pan is handed to StopMoving; a release while scaling skips it.
        if (touchs.Count == 1 && currentCommond == CurrentCommond.MoveMap)
        {
            CameraOperation.Instance.StopMoving(currentTouch.touch.pos, currentTouch.touch.deltaTime);
        }
    }

    public void OnCameraUpdate()
    {
        // 缩放判断
        if (currentCommond == CurrentCommond.None || currentCommond == CurrentCommond.MoveMap)
        {
            // A second finger turns an idle or panning state into Scale and records both positions
            // as the pinch start.
            if (touchs.Count == 2)
            {
                currentCommond = CurrentCommond.Scale;
                CameraOperation.Instance.SetScaleOldPosition(touchs[0].touch.pos, touchs[1].touch.pos);
            }
        }

        // 触控缩放
        if (currentCommond == CurrentCommond.Scale)
        {
            if (touchs.Count == 2)
            {
                CameraOperation.Instance.TouchScale(touchs[0].touch.pos, touchs[1].touch.pos);
            }
            else
            {
                // Losing the second finger drops back to MoveMap, not None. OnCameraDrag therefore
                // will not restart a pan until OnTouchEnd resets the command.
                currentCommond = CurrentCommond.MoveMap;
            }
        }
    }


    #endregion
}
