// Stand-in for the Loom helper: actions queued from any thread run on the main thread, in the Update of
// the Loom component the game adds to a scene object.
using System;
using System.Collections.Concurrent;
using UnityEngine;

public class Loom : MonoBehaviour
{
    private static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();

    /// <summary>Queues the action to run on the main thread at the next Loom update.</summary>
    public static void QueueOnMainThread(Action action)
    {
        if (action != null) queue.Enqueue(action);
    }

    private void Update()
    {
        // Only what was queued before this update runs now; what the actions queue runs next frame.
        int count = queue.Count;
        for (int i = 0; i < count && queue.TryDequeue(out Action action); i++)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
