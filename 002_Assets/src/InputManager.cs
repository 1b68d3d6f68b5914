/*
 * Singleton that receives UICamera fall-through press, drag and scroll events and forwards them to
 * the current InputHandler. It also owns the touch list and current touch that handlers share.
 */
using UnityEngine;
using System.Collections.Generic;

public class InputManager : MonoBehaviour
{
    public static InputManager Instance;

    // 当前有效输入模式
    public InputHandler currentHandler;

    // 输入模式
    private WorldMapModeHandler worldMapHandler;

    public TouchData CurrentTouch;
    public List<TouchData> Touchs = new List<TouchData>();

    public T GetCurrentHandler<T>() where T : InputHandler
    {
        // Returns null when the current handler is not a T.
        return currentHandler as T;
    }

    void Awake()
    {
        Instance = this;
        // As fallThrough, this object gets UICamera events that no other object receives.
        UICamera.fallThrough = gameObject;
        // The world map handler becomes active here without its Init being called; Init runs only
        // through SetMode.
        currentHandler = worldMapHandler = new WorldMapModeHandler();
    }

    void OnPress(bool isDown)
    {
        if (isDown)
        {
            currentHandler.OnTouchBegin();
        }
        else
        {
            currentHandler.OnTouchEnd();
        }
    }

    void OnDrag(Vector2 delta)
    {
        currentHandler.OnDrag(delta);
    }

    void OnScroll(float delta)
    {
        currentHandler.OnScroll(delta);
    }

    void Update()
    {
        if (currentHandler != null)
        {
            currentHandler.Update();
        }
    }

    public void SetMode(InputMode mode)
    {
        // Only WorldMap is handled; any other mode leaves the current handler unchanged.
        switch (mode)
        {
            case InputMode.WorldMap:
                currentHandler = worldMapHandler;
                currentHandler.Init();
                break;
        }
    }

    [System.Serializable]
    public class TouchData
    {
        public UICamera.MouseOrTouch touch;
        public float startTouchTime;
        public int touchId;
        public Vector3 lastHitGridPos;
    }
}
