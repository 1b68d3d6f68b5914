/*
 * A grid cell holds the units covering it, a walkable flag and the neighbour links that NavUnits
 * computes. The internal fields are A* state for one search; NavUnits resets them lazily whenever
 * a node's searchId is out of date.
 */
using System.Collections.Generic;

/// <summary>
/// 寻路网格的一个格子：所有单元都可通行时格子可通行；links 为可走到的相邻格子
/// </summary>
public class NavNode
{
    public int x;
    public int y;
    public bool walkable = true;
    public List<NavUnit> units = new List<NavUnit>();
    public List<NavNode> links = new List<NavNode>();

    // A* 搜索状态
    internal int searchId;
    internal bool closed;
    internal float g;
    internal float f;
    internal NavNode parent;
    internal int heapIndex;

    public NavNode(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public void AddUnit(NavUnit unit)
    {
        units.Add(unit);
        // Walkable is recomputed from all units, so a single unpassable unit blocks the cell.
        RefreshWalkable();
    }

    /// <summary>
    /// Every unit and the cell are forced to the same state. Links are not refreshed here.
    /// </summary>
    public void UpdateUnit(bool passable)
    {
        for (int i = 0; i < units.Count; i++)
        {
            units[i].IsPassable = passable;
        }
        walkable = passable;
    }

    private void RefreshWalkable()
    {
        walkable = true;
        for (int i = 0; i < units.Count; i++)
        {
            if (!units[i].IsPassable)
            {
                walkable = false;
                break;
            }
        }
    }
}
