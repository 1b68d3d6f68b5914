/*
 * Chooses a battle destination for a unit and returns a grid path that ends there. Without slots,
 * it picks a random point in the rect; if the grid rejects that point, it shifts the rect until
 * its center is valid and uses that center. With slots, it aims the grid path at a point on a
 * circle around the rect center, then appends the slot that TroopSlots picks near that point.
 * QuadrantAlgorithm and its helpers pass results through fields, so GetPointQuadrant must run
 * before SetSlotRect, and SetSlotRect before PointToSegment.
 */
using System.Collections.Generic;
using UnityEngine;

public class NavPathFinder : MonoBehaviour {
    /// <summary>
    /// Assigned in Awake, so the component that woke last is the one callers reach.
    /// </summary>
    public static NavPathFinder Instance;
    /// <summary>
    /// Written by SetSlotRect and read by PointToSegment.
    /// </summary>
    private Rect slotRect;
    private bool isForward;
    /// <summary>
    /// Written together with isForward by GetPointQuadrant and read by PointToSegment.
    /// </summary>
    private int quadrant = 0;
    /// <summary>
    /// Overwritten in PointToSegment; GetPointQuadrant uses locals of the same names, which hide
    /// these fields.
    /// </summary>
    private Vector2 pointRD;
    private Vector2 pointLU;
    void Awake()
    {
        Instance = this;
    }
    //寻路AI 调用算法
    public List<Vector2> FindPathBattle(Rect rect, Vector2 startPos, float attackRange, TroopSlots slots, GameObject finder)
    {	
		Vector2 endPos = new Vector2(0, 0);
		if(slots == null)
        {
    		endPos = MathManager.Instance.RandomPosInRect(rect);
            if (!GridCoordinate.Instance.ValidPoint(endPos))
            {
                rect = FindRightGridRect(rect);
			endPos = rect.center;
            }
        }
		else
        {
		    //菱形算法
		    endPos = FindGridPathBattle(rect, startPos, attackRange, slots);
        }
        // The list's last element is appended after the grid path, so the final target can differ
        // from endPos when slots are used.
        List<Vector2> paths = PathMatrixGenerator.Instance.FindVectorPath(startPos, endPos);
		if(slots == null)
        {
		    paths.Add(endPos);
        }
		else
        {
            // Works out the same circle point as FindGridPathBattle, then swaps it for the slot
            // chosen around it.
            paths.Add(CircleAlgorithm(rect, startPos, attackRange, slots, finder));
        }
        return paths;
    }

    public Vector2 FindSlotPathBattle(Rect rect, Vector2 startPos, float attackRange, TroopSlots slots, GameObject finder)
    {
        return CircleAlgorithm(rect, startPos, attackRange, slots, finder);
    }

    public Vector2 FindGridPathBattle(Rect rect, Vector2 startPos, float attackRange, TroopSlots slots)
    {
        // The radius is half the building's TotalRect width plus the attack range; for example,
        // width 4 and range 1.5 give 3.5. The slots object must carry a BuildingBound.
        attackRange = slots.GetComponent<BuildingBound>().TotalRect.width / 2 + attackRange;
        List<Vector2> points = MathManager.Instance.LineToCirclePoint(startPos, new Vector2(rect.center.x, rect.center.y), new Vector2(rect.center.x, rect.center.y), attackRange);
        return points[0];
    }

    /// <summary>
    /// Each pass moves the center by 1 on any axis at or past the x range 0 to 130 or the y range
    /// -105 to 0, keeping the rect size. For example, a center at (132, 2) becomes (131, 1), then
    /// (130, 0), then (129, -1).
    /// </summary>
    public Rect FindRightGridRect(Rect rect)
    {
        Rect tempRect = rect;
        Vector2 centerPos = tempRect.center;
        while (true)
        {
            if(GridCoordinate.Instance.ValidPoint(tempRect.center))
            {
                return tempRect;
            }

            if(centerPos.x >= 130)
            {
                centerPos.x -= 1f;
            }

            if (centerPos.x <= 0)
            {
                centerPos.x += 1f;
            }

            if (centerPos.y >= 0.0)
            {
                centerPos.y -= 1f;
            }

            if (centerPos.y <= -105)
            {
                centerPos.y += 1f;
            }
            tempRect = new Rect(centerPos.x - tempRect.width / 2, centerPos.y - tempRect.height / 2,
                tempRect.width, tempRect.height);
        }
    }

  
    //同心圆算法 新算法
    private Vector2 QuadrantAlgorithm(Rect rect, Vector2 startPos, float attackRange)
    {
		Vector2 pos = new Vector2(0, 0);

        //同心圆范围
        GetPointQuadrant(rect, startPos);
        // Corner regions skip the expanded rect and return the rect center.
        if (isForward)
        {
			SetSlotRect(rect, attackRange);
			pos = PointToSegment(startPos);
        }
        else
        {
			pos = new Vector2(rect.center.x, rect.center.y);
        }
		return pos;
    }
    //菱形算法
    private Vector2 CircleAlgorithm(Rect rect, Vector2 startPos, float attackRange, TroopSlots slots , GameObject finder)
    {
        attackRange = slots.GetComponent<BuildingBound>().TotalRect.width / 2 + attackRange;
		List<Vector2> points = MathManager.Instance.LineToCirclePoint(startPos, new Vector2(rect.center.x, rect.center.y), new Vector2(rect.center.x, rect.center.y), attackRange);
        //choose 4 slot pos
        Vector2 slotPos = slots.SlotRand2Building(points[0], attackRange , finder);
        return slotPos;
    }
    //同心圆算法
    private void SetSlotRect(Rect rect, float range)
    {
		// Grows the rect by range on every side; rect (10, 20, 4, 6) with range 2 becomes (8, 18,
		// 8, 10).
		float x = rect.x - range;
		float y = rect.y - range;
		float width = rect.width + range * 2;
		float height = rect.height + range * 2;
		slotRect = new Rect (x, y, width, height);
    }
    //获取当前角色所在象限
    private void GetPointQuadrant(Rect rect, Vector2 startPos)
    {
		Vector2 pointLU = new Vector2(rect.x, rect.y);
		Vector2 pointRU = new Vector2(rect.xMax, rect.y);
		Vector2 pointRD = new Vector2(rect.xMax, rect.yMax);
		Vector2 pointLD = new Vector2(rect.x, rect.yMax);
        // Odd regions are corners, lying strictly outside the rect on both axes. Even regions are
        // side bands with inclusive bounds, so points on an edge line count as sides.
        if (startPos.x < pointLU.x && startPos.y < pointLU.y)
        {
            isForward = false;
            quadrant = 1;
        }
        else if (startPos.x >= pointLU.x && startPos.x <= pointRU.x && startPos.y <= pointLU.y)
        {
            isForward = true;
            quadrant = 2;
        }
        else if (startPos.x > pointRU.x && startPos.y < pointRU.y)
        {
            isForward = false;
            quadrant = 3;
        }
        else if (startPos.x >= pointRU.x && startPos.y >= pointRU.y && startPos.y <= pointRD.y)
        {
            isForward = true;
            quadrant = 4;
        }
        else if (startPos.x > pointRD.x && startPos.y > pointRD.y)
        {
            isForward = false;
            quadrant = 5;
        }
        else if (startPos.x >= pointLD.x && startPos.x <= pointRD.x && startPos.y >= pointRD.y)
        {
            isForward = true;
            quadrant = 6;
        }
        else if (startPos.x < pointLD.x && startPos.y > pointLD.y)
        {
            isForward = false;
            quadrant = 7;
        }
        else if (startPos.x <= pointLD.x && startPos.y >= pointLU.y && startPos.y <= pointLD.y)
        {
            isForward = true;
            quadrant = 8;
        }
        else
        {
            // Reached for points inside the rect. Quadrant 1 matches no case in PointToSegment,
            // which then returns (0, 0).
            Debug.Log(" Not In Quadrant !");
            isForward = true;
            quadrant = 1;
        }
    }
    //获取交点
    private Vector2 PointToSegment(Vector2 startPos)
    {
        // Each side region keeps one coordinate of startPos and snaps the other to an edge of
        // slotRect. For slotRect (8, 18, 8, 10) and a start of (11, 5) in region 2, the result is
        // (11, 18).
        pointRD = new Vector2(slotRect.xMax, slotRect.y);
        pointLU = new Vector2(slotRect.x, slotRect.yMax);

        Vector2 pos = new Vector2(0, 0);

        if (quadrant == 2)
        {
            pos.y = pointRD.y;
            pos.x = startPos.x;
        }
        else if (quadrant == 4)
        {
            pos.x = pointRD.x;
            pos.y = startPos.y;
        }
        else if (quadrant == 6)
        {
            pos.x = startPos.x;
            pos.y = pointLU.y;
        }
        else if (quadrant == 8)
        {
            pos.x = pointLU.x;
            pos.y = startPos.y;
        }
        return pos;
    }
}
