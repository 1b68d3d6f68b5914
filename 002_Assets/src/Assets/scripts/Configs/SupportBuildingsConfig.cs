/// <summary>
/// Wraps the per-level table of SupportBuildingLevel entries.
/// </summary>
public class SupportBuildingsConfig
{
    public SupportBuildingLevel[] Levels { get; set; }
}
