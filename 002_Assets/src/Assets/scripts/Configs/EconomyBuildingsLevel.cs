/// <summary>
/// Per-level numbers for an economy building: hit points, upgrade time and costs, resource
/// capacities, hourly output, the Protected value, required headquarters level, XP and prefab.
/// </summary>
public class EconomyBuildingLevel
{
    public int Level { get; set; }

    public float HitPoints { get; set; }

    public int UpgradeTime { get; set; }

    public int UpgradeCostWood { get; set; }

    public int UpgradeCostStone { get; set; }

    public int UpgradeCostIron { get; set; }

    public int GoldCapacity { get; set; }

    public int WoodCapacity { get; set; }

    public int StoneCapacity { get; set; }

    public int IronCapacity { get; set; }

    public int GoldPerHour { get; set; }

    public int WoodPerHour { get; set; }

    public int StonePerHour { get; set; }

    public int IronPerHour { get; set; }

    /// <summary>
    /// A float, unlike the integer capacities, so it can hold a fractional value.
    /// </summary>
    public float Protected { get; set; }

    public int Headquarters { get; set; }

    public int XpGain { get; set; }

    public string Prefab { get; set; }
}
