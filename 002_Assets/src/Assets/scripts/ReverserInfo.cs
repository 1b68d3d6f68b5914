/// <summary>
/// What a Reverser compares: the property name and the order.
/// </summary>
public struct ReverserInfo
{
    public enum Direction
    {
        Positive,
        DESC
    }

    public string name;

    public Direction direction;
}
