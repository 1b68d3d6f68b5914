/*
 * Base class for the UI panels. Show and Hide toggle the GameObject, OnClose falls back to Hide,
 * and Delete is an empty hook that subclasses override. Init forwards to every active PanelBound
 * under the panel.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class PanelCommon : MonoBehaviour
{
    public  virtual void Delete()
    {
    }

    /// <summary>
    /// 显示Panel上的数据
    /// </summary>
    public virtual void Init()
    {
        List<PanelBound> bounds = this.gameObject.GetComponentsInChildren<PanelBound>().ToList();

        foreach (PanelBound bound in bounds)
        {
            bound.Init();
        }
    }

    /// <summary>
    /// 显示Panel
    /// </summary>
    public virtual void Show()
    {
        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// 隐藏Panel
    /// </summary>
    public virtual void Hide()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// 关闭Panel
    /// </summary>
    public virtual void OnClose()
    {
        Hide();
    }
}
