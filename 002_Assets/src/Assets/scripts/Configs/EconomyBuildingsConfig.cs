/// <summary>
/// Wraps the per-level table of EconomyBuildingLevel entries for a building.
/// </summary>
public class EconomyBuildingsConfig
{
    public EconomyBuildingLevel[] Levels { get; set; }
}
