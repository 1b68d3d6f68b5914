/*
 * Base for components ticked by FrameManager instead of Unity's Update. Initialize registers the
 * component before OnInit, and OnDestroy unregisters it.
 */
using System.Collections.Generic;

using UnityEngine;

public abstract class FrameBehaviour : MonoBehaviour
{
    public bool IsRegistered { get; set; }

    public void Initialize()
    {
        FrameManager.Instance.Add(this);
        OnInit();
    }

    public virtual void OnInit()
    { }

    public abstract void FrameUpdate();

    public void OnDestroy()
    {
        FrameManager.Instance.Remove(this);
    }
}
