/*
 * Static helpers compare floats exactly through float.Equals, building greater-or-equal and
 * less-or-equal from a strict comparison plus that equality check, with no tolerance applied.
 */
using UnityEngine;

public class MathOperation {
    public MathOperation()
    {

    }

    //判断精度是否一致
    public static bool FloatIsEqual(float value1, float value2)
    {
        return value1.Equals(value2);
    }
    //判断是否大于或者等于 f1 >= f2
    public static bool FloatIsGreaterAndEqual(float value1, float value2)
    {
        return (value1 > value2 || value1.Equals(value2));
    }
    ///判断是否小于或者等于 f1 <= f2
    public static bool FloatIsLessAndEqual(float value1, float value2)
    {
        return (value1 < value2 || value1.Equals(value2));
    }
}
