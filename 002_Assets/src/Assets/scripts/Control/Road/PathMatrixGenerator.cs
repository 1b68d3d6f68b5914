/*
 * Keeps a fixed navigation grid, marks rectangles of it passable or not, and turns grid paths into
 * vector waypoints. Init must run first, as it creates navUnits and gives each node one passable
 * unit; the Refresh methods update each cell in a rect before refreshing links, and FindVectorPath
 * wraps FindPath.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathMatrixGenerator:MonoBehaviour
{
    public static PathMatrixGenerator Instance { get; private set; }

    private int mapSizeX;
    private int mapSizeY;
    private NavUnits navUnits;

    void Awake()
    {
        Instance = this;
    }

    public void Init()
    {
        // Every x in 0..129 and y in 0..104 gets one unit; the null check skips any coordinate for
        // which GetNode returns nothing.
        mapSizeX = 130;
        mapSizeY = 105;

        navUnits = new NavUnits(mapSizeX, mapSizeY, false);
        for (int x = 0; x < mapSizeX; x++)
        {
            for (int y = 0; y < mapSizeY; y++)
            {
                var unit = new NavUnit();
                unit.IsPassable = true;
                var node = navUnits.GetNode(x, y);
                if (node != null)
                {
                    node.AddUnit(unit);
                }
            } 
        }
    }

    public List<Vector2> FindVectorPath(Vector2 startGridPos, Vector2 endGridPos)
    {
        List<Vector2> vectorPath = new List<Vector2>();
        List<NavNode> nodePath = FindPath(startGridPos, endGridPos);

        // Offset keeps the start's fractional part so waypoints sit at the same spot within each
        // cell: start (3.4, 7.25) gives offset (0.4, 0.25), and node (5, 8) becomes (5.4, 8.25).
        Vector2 offset = new Vector2(startGridPos.x - Mathf.FloorToInt(startGridPos.x), startGridPos.y - Mathf.FloorToInt(startGridPos.y));
        offset.x = Mathf.Abs(offset.x);
        offset.y = Mathf.Abs(offset.y);

        vectorPath.Add(startGridPos);
        if (nodePath != null && nodePath.Count > 0)
        {
            // Walks nodePath from last to first, after the start point itself has been added.
            for (int i = nodePath.Count - 1; i >= 0; i--)
            {
                var newVector = new Vector2((nodePath[i].x + offset.x), (nodePath[i].y + offset.y));
                // ValidPoint is asked with y negated; if the shifted point fails, the node's plain
                // integer coordinates are used instead.
                if (GridCoordinate.Instance.ValidPoint(new Vector2(newVector.x, -newVector.y)))
                {
                    vectorPath.Add(newVector);
                }
                else
                {
                    vectorPath.Add(new Vector2((nodePath[i].x), (nodePath[i].y)));
                }
            }
        }

        return vectorPath;
    }

    public List<NavNode> FindPath(Vector2 startGridPos, Vector2 endGridPos)
    {
        var startNode = navUnits.GetNode(startGridPos.x, startGridPos.y);
        var endNode = navUnits.GetNode(endGridPos.x, endGridPos.y);
        var nodePath = new List<NavNode>();
        // A missing or unwalkable end gives an empty list and no search; the start node is passed
        // on unchecked.
        if (endNode != null && endNode.walkable)
        {
            nodePath = navUnits.FindPath(startNode, endNode);
        }

        return nodePath;
    }

    //刷新网络 刷新范围内不能通行
    public void RefreshNodeUnitUnPassable(Rect rect)
    {
        // Floor on the origin but truncation on the size: rect (3.6, 4, 2.7, 2) covers x 3..4 and
        // y 4..5.
        int startX = Mathf.FloorToInt(rect.x);   
        int startY = Mathf.FloorToInt(rect.y);
        int width = (int)rect.width;
        int height = (int)rect.height;
       
        var nodeList = new List<NavNode>();

        //刷新范围   建筑范围
        for (int i = startX; i < startX + width; i++)
        {
            for (int j = startY; j < startY + height; j++)
            {
                nodeList.Add(RefreshNodeUnit(i, j, false));
               
            }
        }

        // Links are refreshed only after every cell is updated, so each refresh sees the whole
        // rect already changed.
        for (int i = 0; i < nodeList.Count; i++)
       {
            navUnits.RefreshNodeLinks(nodeList[i]); 
       }
    }
    //刷新网络 刷新范围内的所有能通行
    public void RefreshNodeUnitPassable(Rect rect)
    {
        int startX = Mathf.FloorToInt(rect.x);
        int startY = Mathf.FloorToInt(rect.y);
        int width = (int)rect.width;
        int height = (int)rect.height;

        var nodeList = new List<NavNode>();
        //刷新范围   建筑范围
        for (int i = startX; i < startX + width; i++)
        {
            for (int j = startY; j < startY + height; j++)
            {
                nodeList.Add(RefreshNodeUnit(i, j, true));
               
            }
        }
        for (int i = 0; i < nodeList.Count; i++)
        {
            navUnits.RefreshNodeLinks(nodeList[i]);
        }
    }

    public NavNode RefreshNodeUnit(int x,int y, bool tag)
    {
        var node = navUnits.GetNode(x, y);
        node.UpdateUnit(tag);
        return node;
    }

    public void RefreshAll()
    {
        navUnits.RefreshAll();
    }
}
