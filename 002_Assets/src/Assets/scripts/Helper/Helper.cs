using System.Globalization;
using UnityEngine;

/// <summary>
/// Position, grid and text helpers of the islands and battles.
/// An island cell (Point) is one unit wide: cell (X, Y) covers x in [X, X + 1) and z in [Y, Y + 1).
/// </summary>
public static class Helper
{
    private const string BonusColor = "[00960E]";

    public static Point ConvertPositionToPoint(Vector3 position)
    {
        return new Point(Mathf.FloorToInt(position.x), Mathf.FloorToInt(position.z));
    }

    public static Vector3 ConvertPointToPosition(Point point)
    {
        return new Vector3(point.X, 0f, point.Y);
    }

    /// <summary>
    /// The centre of a building of size x size cells whose first cell is point.
    /// </summary>
    public static Vector3 ConvertPointToPosition(Point point, int size)
    {
        return new Vector3(point.X + size / 2f, 0f, point.Y + size / 2f);
    }

    /// <summary>
    /// The unit vector pointing from one position to another.
    /// </summary>
    public static Vector3 GetTwoPositionDirection(Vector3 from, Vector3 to)
    {
        return (to - from).normalized;
    }

    public static float GetTwoPositionDistance(Vector3 a, Vector3 b)
    {
        return Vector3.Distance(a, b);
    }

    /// <summary>
    /// The next brightness of a flashing (stunned) sprite: it alternates between full and half.
    /// </summary>
    public static float GetFlashingValue(float current)
    {
        return current < 1f ? 1f : 0.5f;
    }

    /// <summary>
    /// A value followed by the bonus the idols give it, in the bonus colour, when there is one.
    /// </summary>
    public static string IdolString(string value, float bonus)
    {
        int extra = Mathf.FloorToInt(bonus);
        return extra > 0 ? value + " " + BonusColor + "+" + extra + "[-]" : value;
    }

    public static string Vector3ToString(Vector3 vector)
    {
        return vector.x.ToString(CultureInfo.InvariantCulture) + "," +
               vector.y.ToString(CultureInfo.InvariantCulture) + "," +
               vector.z.ToString(CultureInfo.InvariantCulture);
    }

    public static Vector3 Vector3FromString(string text)
    {
        string[] parts = text.Split(',');
        return new Vector3(float.Parse(parts[0], CultureInfo.InvariantCulture),
                           float.Parse(parts[1], CultureInfo.InvariantCulture),
                           float.Parse(parts[2], CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// A random scale for the pieces of a click effect.
    /// </summary>
    public static Vector3 GetRandomVector3()
    {
        float scale = Random.Range(0.5f, 1.5f);
        return new Vector3(scale, scale, scale);
    }
}
