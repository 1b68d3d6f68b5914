/*
 * Holds the grid of NavNode cells and answers path queries. Each node keeps links to its walkable
 * neighbours in eight directions, built by RefreshLinks, and FindPath follows only those links.
 * After any walkable change, RefreshNodeLinks or RefreshAll must run, or searches use stale links.
 * Search state lives inside the nodes and is invalidated by incrementing searchId instead of
 * clearing every node. The open list is a binary heap ordered by f.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 寻路网格：sizeX * sizeY 个格子，八方向相连，A* 寻路。
/// cutCorners 为 false 时，斜向移动要求两侧的直向格子都可通行。
/// </summary>
public class NavUnits
{
    /// <summary>
    /// Entries pair by index: the first four are straight steps and the last four are diagonal
    /// steps.
    /// </summary>
    private static readonly int[] dirX = { 1, -1, 0, 0, 1, 1, -1, -1 };
    private static readonly int[] dirY = { 0, 0, 1, -1, 1, -1, 1, -1 };
    private const float StraightCost = 1f;
    /// <summary>
    /// The square root of two.
    /// </summary>
    private const float DiagonalCost = 1.4142136f;

    private int sizeX;
    private int sizeY;
    private bool cutCorners;
    private NavNode[,] nodes;
    private List<NavNode> openList = new List<NavNode>();
    private int searchId;

    public NavUnits(int sizeX, int sizeY, bool cutCorners)
    {
        this.sizeX = sizeX;
        this.sizeY = sizeY;
        this.cutCorners = cutCorners;

        nodes = new NavNode[sizeX, sizeY];
        for (int x = 0; x < sizeX; x++)
        {
            for (int y = 0; y < sizeY; y++)
            {
                nodes[x, y] = new NavNode(x, y);
            }
        }
        RefreshAll();
    }

    /// <summary>
    /// 取坐标所在的格子；战场网格的 y（z 轴）为负，按绝对值取行。超出网格返回 null
    /// </summary>
    public NavNode GetNode(float x, float y)
    {
        // For example, (3.7, -5.2) maps to column 3, row 5. Only y is made positive, so a negative
        // x returns null.
        return GetNodeAt(Mathf.FloorToInt(x), Mathf.FloorToInt(Mathf.Abs(y)));
    }

    private NavNode GetNodeAt(int x, int y)
    {
        if (x < 0 || x >= sizeX || y < 0 || y >= sizeY)
        {
            return null;
        }
        return nodes[x, y];
    }

    /// <summary>
    /// 重新计算所有格子的相邻关系
    /// </summary>
    public void RefreshAll()
    {
        for (int x = 0; x < sizeX; x++)
        {
            for (int y = 0; y < sizeY; y++)
            {
                // Nodes are created walkable, so in the constructor every interior node gets all
                // eight links and border nodes get fewer.
                RefreshLinks(nodes[x, y]);
            }
        }
    }

    /// <summary>
    /// 格子通行状态改变后，重新计算它和周围格子的相邻关系
    /// </summary>
    public void RefreshNodeLinks(NavNode node)
    {
        RefreshLinks(node);
        // Neighbours are refreshed as well, because their links to this node depend on its
        // walkable flag. With cutCorners off, the diagonal links between two of its straight
        // neighbours also depend on it as a side cell.
        for (int i = 0; i < dirX.Length; i++)
        {
            var neighbour = GetNodeAt(node.x + dirX[i], node.y + dirY[i]);
            if (neighbour != null)
            {
                RefreshLinks(neighbour);
            }
        }
    }

    private void RefreshLinks(NavNode node)
    {
        // Only the neighbour's flag is checked, so an unwalkable node can still have outgoing
        // links.
        node.links.Clear();
        for (int i = 0; i < dirX.Length; i++)
        {
            var neighbour = GetNodeAt(node.x + dirX[i], node.y + dirY[i]);
            if (neighbour == null || !neighbour.walkable)
            {
                continue;
            }
            // For example, with cutCorners off, a step from (2,2) to (3,3) needs both (3,2) and
            // (2,3) to be walkable.
            if (dirX[i] != 0 && dirY[i] != 0 && !cutCorners)
            {
                var sideX = GetNodeAt(node.x + dirX[i], node.y);
                var sideY = GetNodeAt(node.x, node.y + dirY[i]);
                if (sideX == null || !sideX.walkable || sideY == null || !sideY.walkable)
                {
                    continue;
                }
            }
            node.links.Add(neighbour);
        }
    }

    /// <summary>
    /// A* 寻路。返回的路径从终点倒序排到起点之后的第一个格子（不含起点）；走不到时返回空列表
    /// </summary>
    public List<NavNode> FindPath(NavNode start, NavNode end)
    {
        var path = new List<NavNode>();
        if (start == null || end == null)
        {
            return path;
        }

        // The new searchId marks every node's stored state as stale. A node is reset the first
        // time this search touches it.
        searchId++;
        openList.Clear();
        Reset(start);
        start.g = 0;
        start.f = Heuristic(start, end);
        Push(start);

        while (openList.Count > 0)
        {
            var current = Pop();
            // The path is built by following parent links from end back towards start, and start
            // itself is not added. When start equals end, the result is therefore empty, just as
            // it is for an unreachable goal.
            if (current == end)
            {
                for (var node = end; node != start; node = node.parent)
                {
                    path.Add(node);
                }
                return path;
            }
            // A closed node is never reopened. This holds because the octile heuristic is
            // consistent with these step costs.
            current.closed = true;

            for (int i = 0; i < current.links.Count; i++)
            {
                var next = current.links[i];
                if (next.searchId != searchId)
                {
                    // A node reset here gets g = MaxValue, so any real cost replaces it.
                    Reset(next);
                }
                if (next.closed)
                {
                    continue;
                }

                // A step is diagonal when both coordinates change.
                float cost = current.g + (next.x != current.x && next.y != current.y ? DiagonalCost : StraightCost);
                // Only a strictly cheaper route updates the node, so on a tie the first parent
                // found is kept.
                if (cost >= next.g)
                {
                    continue;
                }
                next.g = cost;
                next.f = cost + Heuristic(next, end);
                next.parent = current;
                // A heapIndex of -1 means the node is not in the heap. A node already in the heap
                // had its f lowered, so sifting up is enough.
                if (next.heapIndex < 0)
                {
                    Push(next);
                }
                else
                {
                    SiftUp(next.heapIndex);
                }
            }
        }
        // The open list ran empty without reaching end, so the goal is unreachable and the empty
        // path is returned.
        return path;
    }

    private void Reset(NavNode node)
    {
        node.searchId = searchId;
        node.closed = false;
        node.g = float.MaxValue;
        node.f = float.MaxValue;
        node.parent = null;
        node.heapIndex = -1;
    }

    // 八方向距离
    private static float Heuristic(NavNode a, NavNode b)
    {
        int dx = Mathf.Abs(a.x - b.x);
        int dy = Mathf.Abs(a.y - b.y);
        // This is the octile distance. For example, with dx=3 and dy=1 it gives 4 + (1.4142 - 2) *
        // 1 ≈ 3.414.
        return StraightCost * (dx + dy) + (DiagonalCost - 2 * StraightCost) * Mathf.Min(dx, dy);
    }

    #region 二叉堆（按 f 排序的开放列表）
    private void Push(NavNode node)
    {
        // heapIndex always mirrors the node's slot, which lets FindPath re-sift a node in place.
        node.heapIndex = openList.Count;
        openList.Add(node);
        SiftUp(node.heapIndex);
    }

    private NavNode Pop()
    {
        var top = openList[0];
        int last = openList.Count - 1;
        // The last entry is moved to the root and then sifted down, keeping the heap shape. This
        // is done after removing the top.
        Swap(0, last);
        openList.RemoveAt(last);
        top.heapIndex = -1;
        if (openList.Count > 0)
        {
            SiftDown(0);
        }
        return top;
    }

    private void SiftUp(int index)
    {
        while (index > 0)
        {
            // The parent of slot i is (i-1)/2, and its children are 2i+1 and 2i+2.
            int parent = (index - 1) / 2;
            if (!Less(openList[index], openList[parent]))
            {
                break;
            }
            Swap(index, parent);
            index = parent;
        }
    }

    private void SiftDown(int index)
    {
        while (true)
        {
            int left = index * 2 + 1;
            int right = left + 1;
            int smallest = index;
            if (left < openList.Count && Less(openList[left], openList[smallest]))
            {
                smallest = left;
            }
            if (right < openList.Count && Less(openList[right], openList[smallest]))
            {
                smallest = right;
            }
            if (smallest == index)
            {
                break;
            }
            Swap(index, smallest);
            index = smallest;
        }
    }

    private static bool Less(NavNode a, NavNode b)
    {
        if (a.f != b.f)
        {
            return a.f < b.f;
        }
        // When f is equal, the larger g wins, which favours nodes further along their path.
        return a.g > b.g;
    }

    private void Swap(int i, int j)
    {
        var tmp = openList[i];
        openList[i] = openList[j];
        openList[j] = tmp;
        // Both swapped nodes record their new slots so that heapIndex stays accurate.
        openList[i].heapIndex = i;
        openList[j].heapIndex = j;
    }
    #endregion
}
