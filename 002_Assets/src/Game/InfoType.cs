/// <summary>
/// Kinds of values shown on the troop and research cards (keys of their icon and description tables).
/// </summary>
public enum InfoType
{
    Hp,
    Damage,
    DamagePerSecond,
    Cure,
    AttackRange,
    Speed,
    Space,
    Duration,
    Time,
    Exp,
    TrainningCost,
    TrainningTime
}
