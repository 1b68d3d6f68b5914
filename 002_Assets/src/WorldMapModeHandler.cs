/*
 * World map input mode. Drags and scrolls move the camera and clear map UI, but only while
 * GlobalContext's ShowLeaderType is None. On release the handler ends camera motion, raycasts for
 * an island and clears the scene controller and any open panels. It selects the island only if no
 * camera command was active during the touch.
 */
using UnityEngine;

public class WorldMapModeHandler : InputHandler
{
    WorldSceneController worldSceneController;


    /// <summary>
    /// Reassigned on every release, and set to null when the touch hits no island.
    /// </summary>
    public GameObject currentIsland { get; private set; }

    public override void Init()
    {
        base.Init();
        worldSceneController = Camera.main.GetComponent<WorldSceneController>();
    }

    #region touch event
    public override void OnTouchBegin()
    {
        OnCameraBegin();
        base.OnTouchBegin();
    }

    public override void OnTouchEnd()
    {

        OnCameraEnd();

        currentIsland = GetHitObject();

        worldSceneController.ClearUI();
        if (UserInfoPanel.Instance != null)
        {
            UserInfoPanel.Instance.ClearUI();
        }

        if (WorldLogPanel.Instance != null)
        {
            WorldLogPanel.Instance.ClearUI();
        }
        if (WorldMapUIPanel.Instance != null)
        {
            WorldMapUIPanel.Instance.ClearUI();
        }
        // currentCommond still holds this touch's command here, because base.OnTouchEnd resets it
        // to None only afterwards.
        if (currentIsland != null && currentCommond == CurrentCommond.None)
        {
            worldSceneController.SetSelection(currentIsland);
            CameraOperation.Instance.EndMoving();
        }
        base.OnTouchEnd();
    }

    public override void OnDrag(Vector2 delta)
    {
        if (GlobalContext.Current.ShowLeaderType == LeaderType.None)
        {
            base.OnDrag(delta);
            worldSceneController.ClearUI();
            if (UserInfoPanel.Instance != null)
            {
                UserInfoPanel.Instance.ClearUI();
            }

            if (WorldLogPanel.Instance != null)
            {
                WorldLogPanel.Instance.ClearUI();
            }
            if (WorldMapUIPanel.Instance != null)
            {
                WorldMapUIPanel.Instance.ClearUI();
            }
            OnCameraDrag();
        }
    }

    public override void OnScroll(float delta)
    {
        if (GlobalContext.Current.ShowLeaderType == LeaderType.None)
        {
            // The controller is looked up lazily, so a scroll before Init still works; if
            // Camera.main has none, the scroll is skipped.
            if (worldSceneController == null)
            {
                worldSceneController = Camera.main.GetComponent<WorldSceneController>();
            }

            if (worldSceneController != null)
            {
                worldSceneController.ClearUI();
                base.OnScroll(delta);
            }
        }
    }

    public override void OnLongPress()
    {
        base.OnLongPress();
    }

    #endregion

    public override void Update()
    {
        // Runs pinch detection and scaling every frame, independent of touch events.
        OnCameraUpdate();
        base.Update();
    }

    public GameObject GetHitObject()
    {
        var worldP = UICamera.currentTouch.pos;
        var ray = Camera.main.ScreenPointToRay(new Vector2(worldP.x, worldP.y));
        // The ray runs up to 1000 units and tests only colliders on the Island layer.
        var hits = Physics.RaycastAll(ray, 1000f, 1 << LayerMask.NameToLayer("Island"));
        if (hits.Length != 0)
            return hits[0].collider.gameObject;
        return null;
    }

}
