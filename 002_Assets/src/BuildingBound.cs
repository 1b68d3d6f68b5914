/*
 * Gives footprint rectangles on the ground plane, centred on the GridTransform's XZ position and
 * sized by totalSize or buildSize. Init must run before any getter, because it fetches that
 * GridTransform, and it also registers the bound with BoundManager.
 */
using UnityEngine;

/// <summary>
/// 建筑在战场网格上的占地：totalSize 为总占地，buildSize 为建筑本体（不可通行部分），以建筑位置为中心
/// </summary>
public class BuildingBound : MonoBehaviour
{
    public Vector2 totalSize;
    public Vector2 buildSize;

    private GridTransform gridTransform;

    public Vector3 Center
    {
        get
        {
            return gridTransform.Position;
        }
    }

    public Vector2 CenterXZ
    {
        get
        {
            return gridTransform.PositionXZ;
        }
    }

    public Rect TotalRect
    {
        get
        {
            return GetRect(totalSize);
        }
    }

    public Rect BuildRect
    {
        get
        {
            return GetRect(buildSize);
        }
    }

    public void Init()
    {
        gridTransform = GetComponent<GridTransform>();
        BoundManager.Instance.AddBound(this);
    }

    private Rect GetRect(Vector2 size)
    {
        Vector2 center = CenterXZ;
        // The Rect's y holds world z: a centre of (10, 20) with size (4, 2) gives x 8, y 19, width
        // 4 and height 2.
        return new Rect(center.x - size.x / 2, center.y - size.y / 2, size.x, size.y);
    }
}
