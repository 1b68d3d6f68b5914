/// <summary>
/// Shared attack settings for a defensive building, plus one DefensiveBuildingLevel entry per
/// level.
/// </summary>
public class DefensiveBuildingsConfig
{
    public float RangeStart { get; set; }

    public float RangeEnd { get; set; }

    public float AttackSpeed { get; set; }

    public int DamageType { get; set; }

    public int SpecialAbility { get; set; }

    public DefensiveBuildingLevel[] Levels { get; set; }
}
