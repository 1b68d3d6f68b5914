/*
 * A one-shot confirmation dialog. Load stores a confirm callback and a cancel callback. Whichever
 * button is pressed runs its callback if one is set, clears both, then deactivates and destroys
 * the dialog's GameObject.
 */
using UnityEngine;
using System;

public class PopupPanel : MonoBehaviour
{
    public static PopupPanel Instance;

    Action confirmCallback;
    Action cancelCallback;

    void Awake()
    {
        Instance = this;
    }

    public void Load(Action _confirmCallback, Action _cancelCallback)
    {
        confirmCallback = _confirmCallback;
        cancelCallback = _cancelCallback;
    }

    /// <summary>
    /// “确定”按钮响应
    /// </summary>
    public void OnConfirm()
    {
        if (confirmCallback != null)
        {
            confirmCallback();
        }
        // Both references are dropped before destruction, so neither callback can run a second
        // time.
        confirmCallback = null;
        cancelCallback = null;

        gameObject.SetActive(false);
        GameObject.Destroy(gameObject);
    }

    /// <summary>
    /// “取消”按钮响应
    /// </summary>
    public void OnCancel()
    {
        if (cancelCallback != null)
        {
            cancelCallback();
        }
        confirmCallback = null;
        cancelCallback = null;

        gameObject.SetActive(false);
        GameObject.Destroy(gameObject);
    }
}
