/// <summary>
/// Per-level numbers for a defensive building: damage, afterburn, stun, hit points, build and
/// upgrade costs, required levels, XP and prefab.
/// </summary>
public class DefensiveBuildingLevel
{
    public int Level { get; set; }

    public float DamagePerShoot { get; set; }

    public float TotalAfterBurnDamage { get; set; }

    /// <summary>
    /// Stored as given; nothing here derives it from DamagePerShoot, so the two values must be kept
    /// consistent in the data itself.
    /// </summary>
    public float TypicalDamagePerSecond { get; set; }

    public float StunTime { get; set; }

    public float HitPoints { get; set; }

    public int BuildCost { get; set; }

    public int UpgradeTime { get; set; }

    public int UpgradeCostGold { get; set; }

    public int UpgradeCostWood { get; set; }

    public int UpgradeCostStone { get; set; }

    public int UpgradeCostIron { get; set; }

    public int Armory { get; set; }

    public int Headquarters { get; set; }

    public int XpGain { get; set; }

    public string Prefab { get; set; }
}
