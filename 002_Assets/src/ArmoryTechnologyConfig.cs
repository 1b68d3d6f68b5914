/*
 * Describes one armory technology. Display text and combat and energy figures are read from JSON,
 * while the JsonIgnore fields (unit stats, TrainingTime, Headquarters, Levels and Type) are
 * skipped by Newtonsoft.Json. Those ignored fields keep their defaults, with Levels null, until
 * code assigns them.
 */
using Newtonsoft.Json;

public class ArmoryTechnologyConfig
{
    public ArmoryTechnologyConfig() { }

    public string Group { get; set; }

    public string Name { get; set; }

    public string Summary { get; set; }

    public string Description { get; set; }

    [JsonIgnore]
    public int UnitSize { get; set; }

    [JsonIgnore]
    public float MovementSpeed { get; set; }

    [JsonIgnore]
    public float AttackRange { get; set; }

    [JsonIgnore]
    public float AttackSpeed { get; set; }

    [JsonIgnore]
    public int TrainingTime { get; set; }

    [JsonIgnore]
    public int Headquarters { get; set; }

    public float DamageRadius { get; set; }

    public float DamageTroopsRadius { get; set; }

    public float EnergyCost { get; set; }

    /// <summary>
    /// 会造成额外几倍的消耗
    /// </summary>
    public float EnergyCostAdd { get; set; }

    public float ShootingRadius { get; set; }

    public int Shoots { get; set; }

    public float RangeStart { get; set; }

    public float RangeEnd { get; set; }

    public int DamageType { get; set; }

    public int SpecialAbility { get; set; }

    [JsonIgnore]
    public ArmoryTechnologyLevel[] Levels { get; set; }

    [JsonIgnore]
    public int Type { get; set; }
}
