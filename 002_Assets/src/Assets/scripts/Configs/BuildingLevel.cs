/// <summary>
/// One flat row of per-level building numbers. It combines the columns used by the economy,
/// defensive, support and natural-product level classes: costs, capacities, hourly rates, damage,
/// range, stun and a prefab name. It holds data only, with no checks, so any value is stored as
/// given, including zero or a negative.
/// </summary>
public class BuildingLevel
{
    public int Level { get; set; }

    public int XpGain { get; set; }

    public float HitPoints { get; set; }

    public int BuildCost { get; set; }

    /// <summary>
    /// These capacity, per-hour and Protected members are public fields rather than properties, so
    /// code that reflects over properties alone will not see them.
    /// </summary>
    public int GoldCapacity;

    public int WoodCapacity;

    public int StoneCapacity;

    public int IronCapacity;

    public float Protected;

    public int GoldPerHour;

    public int WoodPerHour;

    public int StonePerHour;

    public int IronPerHour;

    public int UpgradeCostGold { get; set; }

    public int UpgradeCostWood { get; set; }

    public int UpgradeCostStone { get; set; }

    public int UpgradeCostIron { get; set; }

    public int UpgradeTime { get; set; }

    public float DamagePerSecond { get; set; }

    public float DamagePerShoot { get; set; }

    public float TotalAfterBurnDamage{get;set;}

    public float RangeStart { get; set; }

    public float RangeEnd { get; set; }

    public float StunTime { get; set; }

    public int GoldCost { get; set; }

    public int GainedWood { get; set; }

    public int GainedStone { get; set; }

    public int TroopsCapacity { get; set; }

    public int EnergyCapacity { get; set; }

    public int ExplorableRegionsCumulative { get; set; }

    public int StatuesCapcity { get; set; }

    public int Headquarters { get; set; }

    public int XpLevel { get; set; }

    public string Prefab { get; set; }
}
