/// <summary>
/// Per-level numbers for a support building: hit points, upgrade time and costs, troop, energy and
/// statue capacities, required headquarters level, explorable regions, XP and prefab.
/// </summary>
public class SupportBuildingLevel
{
    public int Level { get; set; }

    public float HitPoints { get; set; }

    public int UpgradeTime { get; set; }

    public int UpgradeCostWood { get; set; }

    public int UpgradeCostStone { get; set; }

    public int UpgradeCostIron { get; set; }

    public int TroopsCapacity { get; set; }

    /// <summary>
    /// Named differently from BuildingLevel.EnergyCapacity, so a name-based copy between the two
    /// classes will not pair these members.
    /// </summary>
    public int EnergyCapcity { get; set; }

    public int StatuesCapcity { get; set; }

    public int Headquarters { get; set; }

    public int ExplorableRegionsCumulative { get; set; }

    public int XpGain { get; set; }

    public string Prefab { get; set; }
}
