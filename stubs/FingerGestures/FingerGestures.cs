// Stand-in for the FingerGestures plug-in: the global finger events, raised from the engine's mouse input
// (UnityEngine.Input.InputRaised) on the main thread at the start of the next frame. A press raises
// OnFingerDown; a release near its press point raises OnFingerTap. The finger index is the mouse button.
using System.Collections.Generic;
using UnityEngine;

public static class FingerGestures
{
    public delegate void FingerDownEventHandler(int fingerIndex, Vector2 fingerPos);

    public delegate void FingerTapEventHandler(int fingerIndex, Vector2 fingerPos);

    /// <summary>How far, in pixels, a release may be from its press and still tap.</summary>
    private const float TapRadius = 10f;

    private static readonly Dictionary<int, Vector2> pressPositions = new Dictionary<int, Vector2>();

    public static event FingerDownEventHandler OnFingerDown;

    public static event FingerTapEventHandler OnFingerTap;

    static FingerGestures()
    {
        Input.InputRaised += (button, down, position) => Engine.Post(() => OnInput(button, down, position));
    }

    private static void OnInput(int finger, bool down, Vector3 position)
    {
        Vector2 pos = position;
        if (down)
        {
            pressPositions[finger] = pos;
            OnFingerDown?.Invoke(finger, pos);
            return;
        }
        if (!pressPositions.TryGetValue(finger, out Vector2 pressPos)) return;
        pressPositions.Remove(finger);
        if (Vector2.Distance(pressPos, pos) <= TapRadius) OnFingerTap?.Invoke(finger, pos);
    }
}
