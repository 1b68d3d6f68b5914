/*
 * Grid A* path finder with eight-way movement, plus helpers that map building footprints onto the
 * grid. AddObstacle and RemoveObstacle edit an int grid of obstacles. FindPath converts world
 * positions to grid points and calls GetResult, which resets the per-search state through Init.
 * SearchPath then runs AStar, and the path is rebuilt by following each cell's stored parent
 * direction back from the goal. Open cells sit in a 1-based binary min-heap keyed on F. Each
 * cell's record in openList keeps its heap slot, so the two structures must be updated together on
 * every swap. Movement costs 10 orthogonally and 14 diagonally, and the heuristic is 10 times the
 * Manhattan distance.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// PathFinder
/// </summary>
public class FishAStarPathFinder
{
    /// <summary>
    /// Cell flags shared by map (1 is an obstacle) and the ISEXIST slot of openList (1 means the
    /// cell is currently open).
    /// </summary>
    private const int EXIST = 1;
    private const int NOT_EXIST = 0;

    /// <summary>
    /// Indices into the third dimension of openList, which holds a six-field record for each cell.
    /// </summary>
    private const int ISEXIST = 0;
    private const int G = 1;
    private const int H = 2;
    private const int F = 3;
    private const int FATHER_DIR = 4;
    private const int BINARYHEAP_INDEX = 5;

    /// <summary>
    /// Field positions inside each openHeapList entry, stored as {f, x, y}.
    /// </summary>
    private const int HEAP_F = 0;
    private const int HEAP_X = 1;
    private const int HEAP_Y = 2;

    /// <summary>
    /// Direction codes 1 to 4 are orthogonal and 5 to 8 diagonal; GetG relies on this split to pick
    /// cost 10 or 14.
    /// </summary>
    public const int DIR_NULL = 0;
    public const int DIR_DOWN = 1;
    public const int DIR_UP = 2;
    public const int DIR_LEFT = 3;
    public const int DIR_RIGHT = 4;
    public const int DIR_UP_LEFT = 5;
    public const int DIR_UP_RIGHT = 6;
    public const int DIR_DOWN_LEFT = 7;
    public const int DIR_DOWN_RIGHT = 8;

    private int[,] map;
    private int map_w;
    private int map_h;

    private bool[,] closeList;
    private int[,,] openList;
    private int openListLength;
    /// <summary>
    /// Heap slot 0 is a placeholder, so the root is at 1, the parent of i is i &gt;&gt; 1 and its
    /// children are 2i and 2i + 1; openHeapListLength counts the placeholder too.
    /// </summary>
    private int[][] openHeapList;
    private int openHeapListLength;

    private int start_x;
    private int start_y;
    private int goal_x;
    private int goal_y;

    private int astar_counter;
    private bool isFound = false;

    private List<Vector3> positions = new List<Vector3>();

    /// <summary>
    //构造函数 （宽度， 高度）
    /// </summary>
    public FishAStarPathFinder(int w, int h)
    {
        //二维数组的形成与赋值
        map = new int[w, h];
        map_w = map.GetLength(0);
        map_h = map.GetLength(1);

        // Caps AStar at 5000 expansions per search; reaching the cap counts as not found.
        astar_counter = 5000;
    }

    /// <summary>
    /// IsObstacle
    /// 判断该位置是否可通过
    /// </summary>
    public bool IsObstacle(int x, int y)
    {
        if (!InGrid(x, y))
            return true;
        // Cells outside InGrid count as blocked.
        return map[x, y] == EXIST;
    }

    /// <summary>
    /// AddObstacle
    /// 增加地图障碍点
    /// </summary>
    public void AddObstacle(int x, int y)
    {
        if (!InGrid(x, y))
            return;
        map[x, y] = 1;
    }

    /// <summary>
    /// RemoveObstacle
    /// 移除地图障碍点
    /// </summary>
    public void RemoveObstacle(int x, int y)
    {
        if (!InGrid(x, y))
            return;
        map[x, y] = NOT_EXIST;

    }

    /// <summary>
    /// Rejects x or y equal to 0 as well as values at or past the width or height, so row and
    /// column 0 fail here even though IsCanPass accepts them.
    /// </summary>
    public bool InGrid(int x, int y)
    {
        return x < map_w && y < map_h && x > 0 && y > 0;
    }
    public bool InGrid(Vector3 pos)
    {
        Point p=Helper.ConvertPositionToPoint(pos);
        return InGrid(p.X, p.Y);
    }

    /// <summary>
    /// SearchPath
    /// 搜索路径
    /// </summary>
    public void SearchPath()
    {
        // The start must be put on the open list first, because AStar stops as soon as that list
        // is empty.
        AddOpenList(start_x, start_y);
        AStar(start_x, start_y);
    }

    /// <summary>
    /// AStar
    /// A*算法实现的核心代码
    /// </summary>
    private void AStar(int x, int y)
    {
        // Each pass closes the current cell, opens or improves its eight neighbours, and pops the
        // lowest-F open cell to examine next.
        for (int i = 0; i < astar_counter; i++)
        {
            //判断该点是否为结束点
            if (x == goal_x && y == goal_y)
            {
                isFound = true;
                return;
            }

            //如果OpenList为空保存起点和终点之间的障碍物联通 结束了这次搜寻
            if (openListLength == 0)
            {
                isFound = false;
                return;
            }

            //在OpenList中移除该点，并且增加该点为CloseList
            RemoveOpenList(x, y);
            AddCloseList(x, y);

            //分析该点四周块，将未经过的加入OpenList

            AddNewOpenList(x, y, x, y + 1, 2);
            AddNewOpenList(x, y, x, y - 1, 1);
            AddNewOpenList(x, y, x + 1, y, 4);
            AddNewOpenList(x, y, x - 1, y, 3);
            AddNewOpenList(x, y, x - 1, y + 1, 5);
            AddNewOpenList(x, y, x + 1, y + 1, 6);
            AddNewOpenList(x, y, x - 1, y - 1, 7);
            AddNewOpenList(x, y, x + 1, y - 1, 8);

            //从OpenList得到F最小的点作为考察对象
            Point p;
            p = new Point();
            GetMinFFromBinaryHeap(out p);
            x = (int)p.X;
            y = (int)p.Y;
        }
        // Used up the expansion budget without reaching the goal.
        isFound = false;
    }

    /// <summary>
    /// Init
    /// 初始化CloseList、OpenList、BinaryHeapList
    /// </summary>
    private void Init(Point start, Point goal)
    {
        start_x = start.X;
        start_y = start.Y;
        goal_x = goal.X;
        goal_y = goal.Y;

        InitCloseList();
        InitOpenList(goal.X, goal.Y);
    }

    //初始化每格均为未走过
    private void InitCloseList()
    {
        closeList = new bool[map_w, map_h];
        for (int i = 0; i < map_w; ++i)
        {
            for (int j = 0; j < map_h; ++j)
            {
                closeList[i, j] = false;
            }
        }
    }

    //初始化OpenList并为每格计算f，OpenList为空
    private void InitOpenList(int endX, int endY)
    {
        openList = new int[map_w, map_h, 6];
        for (int i = 0; i < map_w; ++i)
        {
            for (int j = 0; j < map_h; ++j)
            {
                openList[i, j, ISEXIST] = NOT_EXIST;
                // Each cell starts with G 10 (the orthogonal cost of DIR_NULL) and F = 10 + H; the
                // start cell keeps these values.
                openList[i, j, G] = GetG(DIR_NULL);
                openList[i, j, H] = GetH(i, j);
                openList[i, j, F] = openList[i, j, G] + openList[i, j, H];
                openList[i, j, FATHER_DIR] = DIR_NULL;
                openList[i, j, BINARYHEAP_INDEX] = 0;
            }
        }
        openListLength = 0;
        openHeapList = new int[map_w * map_h][];
        // Fills the unused slot 0 with a placeholder so the heap can start at index 1.
        openHeapList[0] = new int[1];
        openHeapListLength = 1;
    }

    //分析新块，OpenList中没有则加入，已经有则更新
    private void AddNewOpenList(int x, int y, int newX, int newY, int dir)
    {
        if (IsCanPass(newX, newY))
        {
            if (openList[newX, newY, ISEXIST] == EXIST)
            {
                if (openList[x, y, G] + GetG(dir) < openList[newX, newY, G])
                {
                    SetFatherDir(newX, newY, dir);
                    SetF(newX, newY, x, y, dir);
                    // The heap keeps its own copy of F, so it must be refreshed before sifting, or
                    // the heap would order by the old value.
                    openHeapList[openList[newX, newY, BINARYHEAP_INDEX]][HEAP_F] = openList[newX, newY, F];
                    UpdateFInBinaryHeap(openList[newX, newY, BINARYHEAP_INDEX]);
                }
            }
            else
            {

                SetFatherDir(newX, newY, dir);
                SetF(newX, newY, x, y, dir);
                AddOpenList(newX, newY);
            }
        }
    }

    //判断该点是否能够通过
    private bool IsCanPass(int x, int y)
    {
        //超出功能范围-
        if (x < 0 || x >= map_w || y < 0 || y >= map_h)
        {
            return false;
        }
        if (map[x, y] != NOT_EXIST)
        {
            //如果有障碍物
            return false;
        }
        if (IsInCloseList(x, y))
        {
            //如果该点已经经过
            return false;
        }
        return true;
    }

    //判断是否已经在CloseList中
    private bool IsInCloseList(int x, int y)
    {

        return closeList[x, y];
    }

    //在CloseList中加入点
    private void AddCloseList(int x, int y)
    {
        closeList[x, y] = true;
    }

    //在OpenList中加入点，包括加入OpenList和二叉堆
    private void AddOpenList(int x, int y)
    {
        // The ISEXIST check stops a cell from being pushed onto the heap twice.
        if (openList[x, y, ISEXIST] == NOT_EXIST)
        {
            openList[x, y, ISEXIST] = EXIST;
            openListLength++;

            AddFToBinaryHeap(x, y);
        }
    }

    //在OpenList中移除点，包括移除OpenList和二叉堆
    private void RemoveOpenList(int x, int y)
    {
        if (openList[x, y, ISEXIST] == EXIST)
        {
            openList[x, y, ISEXIST] = NOT_EXIST;
            openListLength--;
        }
    }

    //增加点的F
    private void SetF(int x, int y, int ex, int ey, int dir)
    {
        // G is the parent's G plus the step cost, e.g. a parent with G 20 and a diagonal step
        // gives 34.
        openList[x, y, G] = openList[ex, ey, G] + GetG(dir);
        openList[x, y, H] = GetH(x, y);
        openList[x, y, F] = openList[x, y, G] + openList[x, y, H];
    }

    //记录父节点方向
    private void SetFatherDir(int x, int y, int dir)
    {
        openList[x, y, FATHER_DIR] = dir;
    }

    //获得当前块到之前的路径累计值
    private int GetG(int dir)
    {
        // Codes 1 to 4 (orthogonal) cost 10 and codes 5 to 8 (diagonal) cost 14; DIR_NULL (0) also
        // costs 10.
        if (dir < DIR_UP_LEFT)
            return 10;
        else
            return 14;
    }

    //获得当前块到终点的曼哈顿距离
    private int GetH(int x, int y)
    {
        // e.g. cell (3, 4) with goal (0, 0) gives 10 * (3 + 4) = 70.
        return 10 * (System.Math.Abs(x - goal_x) + System.Math.Abs(y - goal_y));
    }

    //获得当前块的F,H+G
    private int GetF(int x, int y)
    {
        return openList[x, y, F];
    }



    #region 获得两个point之间的最佳路径
    /// <summary>
    /// Returns the path cells from the one after start up to and including the goal; the list is
    /// empty if the goal cell is blocked, if no path is found, or if start equals goal. The goal
    /// must index inside map.
    /// </summary>
    private List<Point> GetResult(Point start, Point goal)
    {

        List<Point> list = new List<Point>();
        if (map[goal.X, goal.Y] != NOT_EXIST)
        {
            return list;
        }
        Init(start, goal);
        SearchPath();
        if (!isFound)
        {
            return list;
        }
        int x = goal_x;
        int y = goal_y;
        // Walks back from the goal, moving opposite to each stored direction. DIR_UP means the
        // cell was reached from y - 1, so stepping to y - 1 returns to the parent.
        while (!((x == start_x) && (y == start_y)))
        {
            list.Add(new Point(x, y));

            switch (openList[x, y, FATHER_DIR])
            {
                case DIR_UP:
                    y = y - 1;
                    break;
                case DIR_DOWN:
                    y = y + 1;
                    break;
                case DIR_RIGHT:
                    x = x - 1;
                    break;
                case DIR_LEFT:
                    x = x + 1;
                    break;
                case DIR_UP_LEFT:
                    x = x + 1;
                    y = y - 1;
                    break;
                case DIR_UP_RIGHT:
                    x = x - 1;
                    y = y - 1;
                    break;
                case DIR_DOWN_LEFT:
                    x = x + 1;
                    y = y + 1;
                    break;
                case DIR_DOWN_RIGHT:
                    x = x - 1;
                    y = y + 1;
                    break;
                default:
                    break;
            }
        }
        // Points were collected goal first, so reversing puts them in walking order.
        list.Reverse();

        return list;
    }
    #endregion

    #region 获取路径 并且把路径转化成世界坐标
    /// <summary>
    /// Maps both world positions to grid points, searches, and turns every path point back into a
    /// world position.
    /// </summary>
    public List<Vector3> FindPath(Vector3 start, Vector3 end)
    {
        List<Vector3> list = new List<Vector3>();
        List<Point> olist = GetResult(Helper.ConvertPositionToPoint(start), Helper.ConvertPositionToPoint(end));
        foreach (Point p in olist)
        {
            list.Add(Helper.ConvertPointToPosition(p));
        }
        return list;
    }
    #endregion

    #region 获得建筑围绕点
    /// <summary>
    /// Returns stand points along the two sides of a building's footprint that face the army. The
    /// building's x and z are compared with the army's to pick the sides. The returned list is the
    /// shared positions field, so the next call clears it.
    /// </summary>
    public List<Vector3> GetBuildingAroundOpenPositions(Vector3 buildingPos, int tilecount, Vector3 armyPos)
    {
        positions.Clear();
        // Lower-left corner of the footprint, e.g. a 4-tile building at (10, 0, 10) gives (8, 0,
        // 8); p2 is the opposite corner in grid points.
        Vector3 leftdowncorner = buildingPos - new Vector3(tilecount * 1f / 2f, 0, tilecount * 1f / 2f);
        Point p = Helper.ConvertPositionToPoint(leftdowncorner);
        Point p2 = new Point(p.X + tilecount, p.Y + tilecount);
        if (armyPos.x >= buildingPos.x)
        {
            if (armyPos.z >= buildingPos.z)
            {//第一象限
                for (int i = 0; i < tilecount; i++)
                {
                    
                    Point rt = new Point(p.X + i, p2.Y);
                    Point td = new Point(p2.X, p.Y + i);
                    Vector3 rtv = Helper.ConvertPointToPosition(rt);
                    Vector3 tdv = Helper.ConvertPointToPosition(td);
                    // This inner loop runs once with m = 0, and m / 2 is integer 0, so only the
                    // literal 0.5f offsets change the positions.
                    for (int m = 0; m < 1; m ++)
                    {
                        positions.Add(new Vector3(rtv.x+m/2+0.5f, 0, rtv.z));
                        positions.Add(new Vector3(tdv.x, 0, tdv.z + m / 2 + 0.5f));
                    }
                }
            }
            else
            {//第四象限
                for (int i = 0; i < tilecount; i++)
                {
                    
                    Point rt = new Point(p.X + i, p.Y);
                    Point td = new Point(p2.X, p.Y + i);
                    Vector3 rtv = Helper.ConvertPointToPosition(rt);
                    Vector3 tdv = Helper.ConvertPointToPosition(td);
                    for (int m = 0; m < 1; m ++)
                    {
                        positions.Add(new Vector3(rtv.x + m/2 + 0.5f, 0, rtv.z));
                        positions.Add(new Vector3(tdv.x, 0, tdv.z + m/2 ));
                    }



                }
            }

        }
        else
        {
            if (armyPos.z >= buildingPos.z)
            {//第二象限
                for (int i = 0; i < tilecount; i++)
                {
                    Point rt = new Point(p.X + i, p2.Y);
                    Point td = new Point(p.X, p.Y + i);
                    Vector3 rtv = Helper.ConvertPointToPosition(rt);
                    Vector3 tdv = Helper.ConvertPointToPosition(td);
                    for (int m = 0; m < 1; m ++)
                    {
                        positions.Add(new Vector3(rtv.x+m/2, 0, rtv.z));
                        positions.Add(new Vector3(tdv.x, 0, tdv.z + m / 2+0.5f));
                    }

                }
            }
            else
            {//第三象限
                for (int i = 0; i < tilecount; i++)
                {
                    
                    Point rt = new Point(p.X + i, p.Y);
                    Point td = new Point(p.X, p.Y + i);
                    Vector3 rtv = Helper.ConvertPointToPosition(rt);
                    Vector3 tdv = Helper.ConvertPointToPosition(td);
                    for (int m = 0; m < 1; m ++)
                    {
                        positions.Add(new Vector3(rtv.x + m/2, 0, rtv.z));
                        positions.Add(new Vector3(tdv.x, 0, tdv.z + m/2));
                    }



                }
            }
        }
        return positions;
    }

    /// <summary>
    /// Returns only the interior grid points of a footprint, indices 1 to n - 1 on each axis, so a
    /// 3-tile building yields 2 * 2 = 4 points and leaves its edge walkable.
    /// </summary>
    public List<Point> GetBuildingObstaclePoints(Vector3 buildingpos, int buildingtilecount)
    {
        List<Point> plist = new List<Point>();
        Vector3 leftdownpos = new Vector3(buildingtilecount * 1f / 2f, 0, buildingtilecount * 1f / 2f);
        Point p = Helper.ConvertPositionToPoint(buildingpos - leftdownpos);
        for (int i = 1; i < buildingtilecount; i++)
        {
            for (int j = 1; j < buildingtilecount; j++)
            {
                Point ps = new Point(p.X + i, p.Y + j);
                plist.Add(ps);
            }
        }
        return plist;
    }
    /// <summary>
    /// Returns every grid point from the corner through corner + n on each axis, inclusive, e.g. a
    /// 3-tile building yields 4 * 4 = 16 points.
    /// </summary>
    public List<Point> GetBuildingAllPoints(Vector3 buildingpos, int buildingtilecount)
    {
        List<Point> plist = new List<Point>();
        Vector3 leftdownpos = new Vector3(buildingtilecount * 1f / 2f, 0, buildingtilecount * 1f / 2f);
        Point p = Helper.ConvertPositionToPoint(buildingpos - leftdownpos);
        for (int i = 0; i <= buildingtilecount; i++)
        {
            for (int j = 0; j <= buildingtilecount; j++)
            {
                Point ps = new Point(p.X + i, p.Y + j);
                plist.Add(ps);
            }
        }
        return plist;
    }
    /// <summary>
    /// False if any point is an obstacle or lies outside InGrid; an empty list returns true.
    /// </summary>
    public bool IsAllPointOpen(List<Point> points)
    {
        foreach (Point p in points)
        {
            if (IsObstacle(p.X, p.Y))
            {
                return false;
            }
        }
        return true;
    }
    #endregion

    #region 二叉堆算法实现
    /// <summary>
    /// Appends {F, x, y} at the end and sifts it up while its F is below its parent's. Each swap
    /// also swaps the BINARYHEAP_INDEX of both cells, e.g. an insert at slot 5 compares with slot 2
    /// and then slot 1.
    /// </summary>
    private void AddFToBinaryHeap(int x, int y)
    {
        int i = openHeapListLength;
        int f = openList[x, y, F];
        int[] list = { f, x, y };
        openHeapList[i] = list;
        openHeapListLength++;

        openList[x, y, BINARYHEAP_INDEX] = i;

        while (i > 1)
        {
            int j = i >> 1;
            if (openHeapList[i][HEAP_F] < openHeapList[j][HEAP_F])
            {
                int[] temp = openHeapList[i];
                int[] temp2 = openHeapList[j];
                openHeapList[i] = openHeapList[j];
                openHeapList[j] = temp;


                i = i >> 1;

                int temp3 = openList[temp[HEAP_X], temp[HEAP_Y], BINARYHEAP_INDEX];
                openList[temp[HEAP_X], temp[HEAP_Y], BINARYHEAP_INDEX] = openList[temp2[HEAP_X], temp2[HEAP_Y], BINARYHEAP_INDEX];
                openList[temp2[HEAP_X], temp2[HEAP_Y], BINARYHEAP_INDEX] = temp3;
            }
            else
            {
                break;
            }
        }
    }
    /// <summary>
    /// Pops the root into p and moves the last entry to slot 1. That slot's entry is then sifted
    /// down toward the smaller child until neither child is smaller. Slot indices in openList are
    /// kept in step.
    /// </summary>
    private void GetMinFFromBinaryHeap(out Point p)
    {
        p = new Point(openHeapList[1][HEAP_X], openHeapList[1][HEAP_Y]);
        int length = openHeapListLength - 1; ;
        openHeapList[1] = openHeapList[length];
        openList[openHeapList[1][HEAP_X], openHeapList[1][HEAP_Y], BINARYHEAP_INDEX] = 1;

        openHeapList[length] = new int[1];
        openHeapListLength--;

        length = openHeapListLength;
        int i = 1;
        while ((i << 1) < length)
        {
            int j = i << 1;
            int k = j + 1;


            // If k is past the end, only the left child exists; on equal F the right child is
            // chosen.
            int p2 = (k >= length || openHeapList[j][HEAP_F] < openHeapList[k][HEAP_F]) ? j : k;

            if (openHeapList[i][HEAP_F] > openHeapList[p2][HEAP_F])
            {
                int[] temp = openHeapList[i];
                int[] temp2 = openHeapList[p2];
                openHeapList[i] = openHeapList[p2];
                openHeapList[p2] = temp;

                i = p2;


                int temp3 = openList[temp[HEAP_X], temp[HEAP_Y], BINARYHEAP_INDEX];
                openList[temp[HEAP_X], temp[HEAP_Y], BINARYHEAP_INDEX] = openList[temp2[HEAP_X], temp2[HEAP_Y], BINARYHEAP_INDEX];
                openList[temp2[HEAP_X], temp2[HEAP_Y], BINARYHEAP_INDEX] = temp3;
            }
            else
                break;
        }
    }
    /// <summary>
    /// Sift-up for an entry whose F was just lowered in place; lowering F can only move an entry
    /// toward the root.
    /// </summary>
    private void UpdateFInBinaryHeap(int i)
    {
        while (i > 1)
        {
            int j = i >> 1;
            if (openHeapList[i][HEAP_F] < openHeapList[j][HEAP_F])
            {
                int[] temp = openHeapList[i];
                int[] temp2 = openHeapList[j];
                openHeapList[i] = openHeapList[j];
                openHeapList[j] = temp;

                i = i >> 1;

                int temp3 = openList[temp[HEAP_X], temp[HEAP_Y], BINARYHEAP_INDEX];
                openList[temp[HEAP_X], temp[HEAP_Y], BINARYHEAP_INDEX] = openList[temp2[HEAP_X], temp2[HEAP_Y], BINARYHEAP_INDEX];
                openList[temp2[HEAP_X], temp2[HEAP_Y], BINARYHEAP_INDEX] = temp3;
            }
            else
                break;
        }
    }

    #endregion
}

/// <summary>
/// Integer grid coordinate used as a pathfinding cell.
/// </summary>
public struct Point
{
    public int X;
    public int Y;

    public Point(int x, int y)
    {
        X = x;
        Y = y;
    }

    /// <summary>
    /// Euclidean distance between two points, e.g. (0, 0) and (3, 4) give 5.
    /// </summary>
    public static float Distance(Point a, Point b)
    {
        return Mathf.Sqrt((float)((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y)));
    }

    public override bool Equals(object obj)
    {
        // Equals and GetHashCode defer to the ValueType defaults, while == and != compare X and Y
        // directly.
        return base.Equals(obj);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public static bool operator ==(Point a, Point b)
    {
        return a.X == b.X && a.Y == b.Y;
    }

    public static bool operator !=(Point a, Point b)
    {
        return a.X != b.X || a.Y != b.Y;
    }
}
