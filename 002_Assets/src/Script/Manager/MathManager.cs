/*
 * Provides 2D geometry helpers for other scripts through the static Instance that Awake assigns,
 * so a call made before this component's Awake finds it unset. The circle and rectangle tests take
 * a segment from a start point to an end point. The rectangle test checks that segment against
 * each of the rectangle's four edges through SegmentToSegmentPoint. Segment and line intersection
 * both turn each point pair into slope-intercept form with CreateLine, which treats equal x values
 * as a vertical line. Their results come back as a one-entry dictionary whose key says whether a
 * usable point was found.
 */
using UnityEngine;
using System.Collections.Generic;

public class MathManager : MonoBehaviour
{

    /// <summary>
    /// The current instance
    /// </summary>
    public static MathManager Instance;

    private void Awake()
    {
        // The last MathManager to run Awake overwrites Instance, and no earlier value is checked.
        Instance = this;
    }

    //调用方法，直线起始点（Vector2类型），圆心(这里是石头中心)（Vector2类型），半径
    //返回 直线与圆的交点
    //如果直线与圆没有交点，返回的列表是空的;如果线段上没有交点，返回的列表只有LStart一个元素;
    //如果有两个交点，离起点较近的点在前

    public List<Vector2> LineToCirclePoint(Vector2 LStart, Vector2 LEnd, Vector2 circle, float r)
    {
        List<Vector2> point = new List<Vector2>();
        //直线的长度
        float LineLength = Mathf.Sqrt((LEnd.x - LStart.x) * (LEnd.x - LStart.x) + (LEnd.y - LStart.y) * (LEnd.y - LStart.y));
        //单位化的方向向量
        Vector2 Direction = new Vector2(0f, 0f);
        // Direction has unit length, so m and the m1 values below are distances along the segment
        // measured from LStart.
        Direction.x = (LEnd.x - LStart.x) / LineLength;
        Direction.y = (LEnd.y - LStart.y) / LineLength;
        //由起点指向圆心的向量
        Vector2 OS = new Vector2(circle.x - LStart.x, circle.y - LStart.y);

        //起点指向圆心的向量与方向向量的内积（点积）
        float m = OS.x * Direction.x + OS.y * Direction.y;
        // 	点积的平方
        float m2 = m * m;
        //由起点指向圆心的向量的长度的平方
        float OS2 = OS.x * OS.x + OS.y * OS.y;
        //半径的平方
        float r2 = r * r;
        //大于零有相交, 小于零不相交,等于零相切
        //判断半径^2-起点指向圆心的向量长度^2+点积^2的值
        if (r2 - OS2 + m2 < 0)
        {
            // r2 - OS2 + m2 is the squared half chord. A negative value means even the infinite
            // line misses the circle, so the empty list is returned.
            Debug.Log(" There don't have point :" + point.Count);
            return point;
        }
        //相交求出弦
        //半弦长
        float q = Mathf.Sqrt(r2 - OS2 + m2);
        //第一个相交点沿着方向向量方向走的长度           
        float m1 = m - q;
        // m - q is never larger than m + q, so the nearer crossing is added first. Example: LStart
        // (0,0), LEnd (10,0), circle (5,0) and r 2 give m 5 and q 2, so the points are (3,0) then
        // (7,0). When q is 0 and the touch point lies on the segment, both tests pass and the same
        // point is added twice.
        if (m1 >= 0 & m1 <= LineLength)//如果位于线段上
        {
            Vector2 p = new Vector2(0f, 0f);
            p.x = LStart.x + m1 * Direction.x;
            p.y = LStart.y + m1 * Direction.y;
            point.Add(p);//add to the point list
        }

        //第二个相交点沿着方向向量方向走的长度
        m1 = m + q;
        if (m1 >= 0 & m1 <= LineLength)//如果位于线段上
        {
            Vector2 p = new Vector2(0f, 0f);
            p.x = LStart.x + m1 * Direction.x;
            p.y = LStart.y + m1 * Direction.y;

            point.Add(p);//add to the point
        }

        //线段上不存在交点
        if (point.Count == 0)
        {
            // Reached when the line meets the circle but neither crossing lies between LStart and
            // LEnd. One example is a segment lying wholly inside the circle.
            point.Add(LStart);
        }
        return point;
    }

    /// <summary>
    /// 调用方法，直线起点Vector2，直线终点Vector2，矩形Rect返回 直线与矩形的交点
    /// </summary>
    public List<Vector2> LineToRectPoint(Vector2 start, Vector2 end, Rect rect)
    {
        List<Vector2> point = new List<Vector2>();
        // The corners go round the rectangle in order, so each pair passed below is one edge, and
        // point4 back to point1 closes it.
        Vector2 point1 = new Vector2(rect.x, rect.y);
        Vector2 point2 = new Vector2(rect.x + rect.width, rect.y);
        Vector2 point3 = new Vector2(rect.x + rect.width, rect.y + rect.height);
        Vector2 point4 = new Vector2(rect.x, rect.y + rect.height);

        Dictionary<bool, Vector2> 元素1 = SegmentToSegmentPoint(start, end, point1, point2);
        Dictionary<bool, Vector2> 元素2 = SegmentToSegmentPoint(start, end, point2, point3);
        Dictionary<bool, Vector2> 元素3 = SegmentToSegmentPoint(start, end, point3, point4);
        Dictionary<bool, Vector2> 元素4 = SegmentToSegmentPoint(start, end, point4, point1);
        // Each dictionary holds one entry, and only an entry keyed true carries a point that lies
        // on both the segment and that edge.
        foreach (var item in 元素1)
        {
            if (item.Key)
                point.Add(item.Value);
        }
        foreach (var item in 元素2)
        {
            if (item.Key)
                point.Add(item.Value);
        }
        foreach (var item in 元素3)
        {
            if (item.Key)
                point.Add(item.Value);
        }
        foreach (var item in 元素4)
        {
            if (item.Key)
                point.Add(item.Value);
        }
        // A segment that crosses two edges, or that touches a corner shared by two edges, yields
        // more than one point. The list keeps them in edge order, not by distance from start.
        if (point.Count > 1)
            Debug.LogWarning(" The line to rect point count : " + point.Count);

        return point;
    }
    /// <summary>
    /// 两线段 交点
    /// </summary>
    /// <param name="start1">线段1 起点坐标</param>
    /// <param name="end1">线段1 终点坐标</param>
    /// <param name="start2">线段2 起点坐标</param>
    /// <param name="end2">线段2 终点坐标</param>
    public Dictionary<bool, Vector2> SegmentToSegmentPoint(Vector2 start1, Vector2 end1, Vector2 start2, Vector2 end2)
    {
        Dictionary<bool, Vector2> dic = new Dictionary<bool, Vector2>();
        bool isPointSegment = true;
        Vector2 point = new Vector2(0, 0);

        MathLine line1 = CreateLine(start1, end1);
        MathLine line2 = CreateLine(start2, end2);

        // Two vertical lines give a false key, with point left at (0,0).
        if (line1.isX)
        {
            if (line2.isX)
                isPointSegment = false;
            else
            {
                isPointSegment = true;
                point.x = line1.x;
                point.y = line2.k * line1.x + line2.b;
            }
        }
        else
        {
            if (line2.isX)
            {
                isPointSegment = true;
                point.x = line2.x;
                point.y = line1.k * line2.x + line1.b;
            }
            else
            {
                isPointSegment = true;
                // Solves k1 x + b1 = k2 x + b2. Example: (0,0)-(2,2) gives k 1 and b 0, and
                // (0,2)-(2,0) gives k -1 and b 2, so x = (0-2)/(-2) = 1 and y = (0-2)/(-2) = 1.
                // Equal slopes make the divisor zero, which gives an infinite or NaN coordinate.
                point.x = (line1.b - line2.b) / (line2.k - line1.k);
                point.y = (line2.k * line1.b - line1.k * line2.b) / (line2.k - line1.k);
            }
        }

        if (isPointSegment)
        {
            // The point already sits on both lines, so lying inside both segments' bounding boxes
            // puts it on both segments. Infinite or NaN coordinates fail these comparisons, so
            // parallel non-vertical segments end as false.
            float minx11 = Mathf.Min(start1.x, end1.x);
            float maxx11 = Mathf.Max(start1.x, end1.x);
            float minx22 = Mathf.Min(start2.x, end2.x);
            float maxx22 = Mathf.Max(start2.x, end2.x);
            float miny11 = Mathf.Min(start1.y, end1.y);
            float maxy11 = Mathf.Max(start1.y, end1.y);
            float miny22 = Mathf.Min(start2.y, end2.y);
            float maxy22 = Mathf.Max(start2.y, end2.y);

            if (minx11 <= point.x && maxx11 >= point.x && minx22 <= point.x && maxx22 >= point.x
                && miny11 <= point.y && maxy11 >= point.y && miny22 <= point.y && maxy22 >= point.y)
                isPointSegment = true;
            else
                isPointSegment = false;

        }
        dic.Add(isPointSegment, point);
        return dic;
    }
    /// <summary>
    /// 两直线交点
    /// </summary>
    /// <param name="start1">直线1上的一个点坐标</param>
    /// <param name="end1">直线1上的另一个点坐标</param>
    /// <param name="start2">直线2上的一个点坐标</param>
    /// <param name="end2">直线2上的另一个点坐标</param>
    public Dictionary<bool, Vector2> LineToLinePoint(Vector2 start1, Vector2 end1, Vector2 start2, Vector2 end2)
    {
        // Solves the same way as SegmentToSegmentPoint but without the range check. The key is
        // therefore false only when both lines are vertical, and parallel non-vertical lines
        // return true with an infinite or NaN point.
        Dictionary<bool, Vector2> dic = new Dictionary<bool, Vector2>();
        bool isPointSegment = true;
        Vector2 point = new Vector2(0, 0);

        MathLine line1 = CreateLine(start1, end1);
        MathLine line2 = CreateLine(start2, end2);

        if (line1.isX)
        {
            if (line2.isX)
                isPointSegment = false;
            else
            {
                isPointSegment = true;
                point.x = line1.x;
                point.y = line2.k * line1.x + line2.b;
            }
        }
        else
        {
            if (line2.isX)
            {
                isPointSegment = true;
                point.x = line2.x;
                point.y = line1.k * line2.x + line1.b;
            }
            else
            {
                isPointSegment = true;
                point.x = (line1.b - line2.b) / (line2.k - line1.k);
                point.y = (line2.k * line1.b - line1.k * line2.b) / (line2.k - line1.k);
            }
        }

        dic.Add(isPointSegment, point);
        return dic;
    }

    /// <summary>
    /// 数字计算出两线端交点辅助方法
    /// </summary>
    private MathLine CreateLine(Vector2 start, Vector2 end)
    {
        MathLine line = new MathLine();

        // Exact float equality decides verticality. A vertical line keeps only its x, and k and b
        // are left unset.
        if (start.x == end.x)
        {
            line.isX = true;
            line.x = start.x;
        }
        else
        {
            line.isX = false;
            line.k = (end.y - start.y) / (end.x - start.x);
            // b is the y intercept, y1 - k x1, rewritten over one denominator.
            line.b = (start.y * end.x - end.y * start.x) / (end.x - start.x);
        }

        return line;
    }

    /// <summary>
    /// 随机一个在rect里的点
    /// </summary>
    public Vector2 RandomPosInRect(Rect rect)
    {
        Vector2 vector = new Vector2(0, 0);
        // Half the size is scaled by 10 and truncated, so offsets come in steps of 0.1 and are
        // centred on rect.x and rect.y. For example, width 3 gives 15, and RandomInt(-15, 15) / 10
        // spans about ±1.5. Whether the ends are reachable depends on RandomInt.
        int width = (int)((rect.width /2)*10);
        int height = (int)((rect.height / 2) *10);
        float newX = rect.x + BattleManager.Instance.RandomInt(-width, width) / 10f;
        float newY = rect.y+BattleManager.Instance.RandomInt(-height, height) / 10f;
        vector.x = newX;
        vector.y = newY;
        return vector;
    }
}
