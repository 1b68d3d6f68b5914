/*
 * A timestamped message with a title, content and an integer priority.
 */
using System;

public class ToastMessage
{
    public DateTime Time { get; set; }

    public string Content { get; set; }

    public string Title { get; set; }

    public int Priority { get; set; }
}
