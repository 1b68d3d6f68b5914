/*
 * Event data carrying one flag that says whether something may be shown.
 */
using System;

public class EventAKeyArgs : EventArgs
{
    public bool CanShow;
}
