using Newtonsoft.Json;

/// <summary>
/// Describes a building type from JSON; Levels and Type are JsonIgnore, so they stay null and zero
/// until set in code.
/// </summary>
public class BuildingsConfig
{
    public BuildingsConfig() { }

    public int Size { get; set; }

    public string Group { get; set; }

    public string Name { get; set; }

    public string Summary { get; set; }

    public string Description { get; set; }

    public float AttackSpeed { get; set; }

    [JsonIgnore]
    public BuildingLevel[] Levels { get; set; }

    [JsonIgnore]
    public int Type { get; set; }
}
