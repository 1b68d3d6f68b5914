/*
 * Converts positions between world space, this object's local space and grid units, one grid unit
 * being Unit local units, and rebuilds a flat occupancy list from BoundManager's building bounds.
 * Awake sets Size to 130 by -105, so the second grid axis runs negative.
 */
using System.Collections.Generic;
using UnityEngine;

public class GridCoordinate : MonoBehaviour
{
    public static GridCoordinate Instance;

    public Vector2 Size = new Vector2(20f, 20f);
    public float Unit = 0.5f;
    public Vector2 offset = new Vector2(0.3f, 0.4f);

    private List<bool> _gridList;

    private void Awake()
    {
        Instance = this;
        Size = new Vector2(130, -105f);
    }

    void OnDestroy()
    {
        Instance = null;
    }



    public Vector3 Local2Grid(Vector3 pos)
    {
        // With Unit 0.5, local x 1.2 becomes grid x 2.4; y passes through unscaled and nothing is
        // rounded.
        var x = pos.x / Unit;
        var z = pos.z / Unit;
        var result = new Vector3(x, pos.y, z);
        return result;
    }

    public Vector3 Grid2Local(Vector3 gridPos)
    {
        var x = gridPos.x * Unit;
        var z = gridPos.z * Unit;
        var result = new Vector3(x, gridPos.y, z);
        return result;
    }
    public Vector3 World2Grid(Vector3 pos)
    {
        return Local2Grid(transform.InverseTransformPoint(pos));
    }
    public Vector3 GetGrid4World(Vector3 pos)
    {
        // Flooring happens in world space before the inverse transform, so with an identity
        // transform and Unit 0.5, world x 3.7 floors to 3 and becomes grid x 6.
        int x = Mathf.FloorToInt(pos.x);
        int y = Mathf.FloorToInt(pos.y);
        int z = Mathf.FloorToInt(pos.z);

        return Local2Grid(transform.InverseTransformPoint(new Vector3(x, y, z)));
    }

    void DrawGrid()
    {
        Vector3 p1, p2;

        for (int i = 0; i < Size.x + 1; i++)
        {
            p1 = transform.TransformPoint(Grid2Local(new Vector3(i, 1f, 0)));
            p2 = transform.TransformPoint(Grid2Local(new Vector3(i, 1f, Size.y)));
            Debug.DrawLine(p1, p2, Color.red);
        }
        for (int i = Mathf.FloorToInt(Size.y); i <= 0; i++)
        {
            p1 = transform.TransformPoint(Grid2Local(new Vector3(0, 1f, i)));
            p2 = transform.TransformPoint(Grid2Local(new Vector3(Size.x, 1f, i)));
            Debug.DrawLine(p1, p2, Color.red);
        }
    }

    public bool ValidPoint(Vector2 point)
    {
        // Accepts x in [0, Size.x) and y in (Size.y, 0]; with 130 by -105, (0, 0) passes while
        // (130, 0) and (0, -105) fail.
        if (point.x >= 0 && point.x < Size.x && point.y <= 0 && point.y > Size.y)
        {
            return true;
        }
        return false;
    }

    public void RefreshGridList(List<BuildingBound> ignoreList = null)
    {
        if (_gridList == null)
        {
            _gridList = new List<bool>();
        }
        _gridList.Clear();

        // Abs keeps the count positive despite the negative Size.y: 130 times -105 gives 13650
        // cells, all reset to free.
        for (int i = 0; i < (int)Mathf.Abs(Size.x * Size.y); i++)
        {
            _gridList.Add(false);
        }

        foreach (var bound in BoundManager.Instance.boundList)
        {
            // Skipped bounds leave their cells free.
            if (ignoreList != null && ignoreList.Contains(bound))
            {
                continue;
            }

            for (int i = 0; i < bound.totalSize.x; i++)
            {
                for (int j = 0; j < bound.totalSize.x; j++)
                {
                    _gridList[(int)(bound.TotalRect.x + i + (bound.TotalRect.y + j) * Size.y)] = true;
                }
            }
        }
    }
}
