/*
 * Holds one pending callback; setting isActive to false marks it to be dropped.
 */
using System;

public class SchedulerObject {
    public int id;
    public float start;
    public float delay;
    public Action callback;

    public bool isActive = true;
}
