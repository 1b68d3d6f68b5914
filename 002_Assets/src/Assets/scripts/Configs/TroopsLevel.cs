/// <summary>
/// Per-level troop stats: hit points, damage, healing per attack, training and research costs,
/// research time, armory level and XP.
/// </summary>
public class TroopLevel
{
    public int Level { get; set; }

    public float HitPoints { get; set; }

    public float DamagePerSecond { get; set; }

    public float DamagePerShoot { get; set; }

    public float HpHealedPerAttack { get; set; }

    public int TrainingCost { get; set; }

    public int ResearchCost { get; set; }

    public int ResearchTime { get; set; }

    public int Armory { get; set; }

    public int XpGain { get; set; }
}
