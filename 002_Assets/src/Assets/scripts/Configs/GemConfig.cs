/// <summary>
/// A gem of the gem workshop: its production and the gems it is compounded from.
/// </summary>
public class GemConfig
{
    public string Name;

    public int Level;

    public string IconName;

    public int ProductTime;

    public int DiamondCost;

    /// <summary>
    /// RequireId and RequireCount name the gem, and how many of it, that this gem is compounded
    /// from.
    /// </summary>
    public int RequireId;

    public int RequireCount;
}
