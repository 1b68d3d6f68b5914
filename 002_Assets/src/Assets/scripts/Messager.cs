/*
 * Shows text messages on screen, one per frame. Any code calls the static Show, which queues the
 * text on the most recently started instance. Each Update takes one message off the queue and
 * hands Loom.QueueOnMainThread a closure that builds a bold, centred UI Text object under this
 * object's first child.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Messager : MonoBehaviour
{
    private Queue<string> Messages;

    /// <summary>
    /// Set in Start, so Show calls made before any instance has started are silently dropped.
    /// </summary>
    private static Messager currentMessager;

    private void Start()
    {
        Messages = new Queue<string>();
        currentMessager = this;
    }

    private void Update()
    {
        if (Messages.Count == 0)
            return;

        // Only one message is taken per frame; a null entry is removed and discarded without
        // showing anything.
        var message = Messages.Dequeue();
        if (message != null)
            Loom.QueueOnMainThread(() =>
                                   {
                                       var go = new GameObject();
                                       var component = go.AddComponent<Text>();

                                       component.alignment = TextAnchor.MiddleCenter;
                                       component.font = Resources.Load<Font>("Fonts/ARIBLK");
                                       component.fontSize = 20;
                                       component.fontStyle = FontStyle.Bold;
                                       component.text = message;

                                       // Needs at least one child under this object, or
                                       // GetChild(0) throws.
                                       go.transform.parent = transform.GetChild(0).transform;
                                   });
    }

    public static void Show(string message)
    {
        if (currentMessager != null)
            currentMessager.Messages.Enqueue(message);
    }
}
