/// <summary>
/// 寻路网格上占据一个格子的单元
/// </summary>
public class NavUnit
{
    /// <summary>
    /// False blocks the cell for path finding. It defaults to false.
    /// </summary>
    public bool IsPassable;
}
