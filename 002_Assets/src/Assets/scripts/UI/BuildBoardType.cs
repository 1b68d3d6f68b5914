/// <summary>
/// State of a building card in the building shop. Up to Lock the building cannot be built.
/// </summary>
public enum BuildBoardType
{
    Unlock,
    Max,
    Headquarters,
    Resource1,
    Resource2,
    Resource3,
    Mine,
    Lock = Headquarters
}
