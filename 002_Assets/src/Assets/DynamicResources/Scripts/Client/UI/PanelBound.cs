/*
 * Measures, once, the box that every UIWidget under the panel covers, hidden ones included, as
 * offsets from the panel's world position. ResetBound adds the panel's current position to both
 * offsets, projects the two corners through the UI camera and reports whether either corner lies
 * off screen. Init must run before ResetBound, and again whenever widgets change, because the
 * offsets are stored and not recomputed.
 */
using UnityEngine;

/// <summary>
/// 弹出面板的边界：量出面板上控件所占的范围，判断面板是否超出屏幕
/// </summary>
public class PanelBound : MonoBehaviour
{
    /// <summary>
    /// 控件范围相对面板位置的偏移（世界坐标）
    /// </summary>
    private Vector3 _min;
    private Vector3 _max;

    /// <summary>
    /// 量出面板上所有控件（包括隐藏的）所占的范围
    /// </summary>
    public void Init()
    {
        // With no widgets both offsets stay zero, so the box shrinks to the panel's own point.
        _min = Vector3.zero;
        _max = Vector3.zero;
        bool first = true;
        foreach (UIWidget widget in GetComponentsInChildren<UIWidget>(true))
        {
            // Each widget's position is taken as its centre. For example, a width of 200 at a
            // lossy scale of 0.01 gives a half extent of 1 world unit.
            Vector3 half = Vector3.Scale(new Vector3(widget.width, widget.height, 0f) * 0.5f, widget.transform.lossyScale);
            Vector3 center = widget.transform.position - transform.position;
            if (first)
            {
                _min = center - half;
                _max = center + half;
                first = false;
            }
            else
            {
                _min = Vector3.Min(_min, center - half);
                _max = Vector3.Max(_max, center + half);
            }
        }
    }

    /// <summary>
    /// 面板在当前位置是否超出屏幕，超出时需要移动摄像机重新摆放
    /// </summary>
    public bool ResetBound()
    {
        Camera uiCamera = UICamera.mainCamera;
        Vector3 lowerLeft = uiCamera.WorldToScreenPoint(transform.position + _min);
        Vector3 upperRight = uiCamera.WorldToScreenPoint(transform.position + _max);
        return lowerLeft.x < 0f || lowerLeft.y < 0f || upperRight.x > Screen.width || upperRight.y > Screen.height;
    }
}
