/// <summary>
/// 直线 y = kx + b；isX 时为竖直线 x = x
/// </summary>
public class MathLine
{
    public bool isX;
    public float x;
    public float k;
    public float b;
}
