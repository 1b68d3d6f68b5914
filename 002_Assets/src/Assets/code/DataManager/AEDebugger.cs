using UnityEngine;

/// <summary>
/// The game's log: information and errors go to the engine's log.
/// </summary>
public static class AEDebugger
{
    /// <summary>
    /// Accepts any object; the engine logs its text form.
    /// </summary>
    public static void Info(object message)
    {
        Debug.Log(message);
    }

    public static void Error(object message)
    {
        Debug.LogError(message);
    }
}
