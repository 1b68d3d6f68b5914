/// <summary>
/// 兵种，数值即兵种类型（TypeManager 军队类型）
/// </summary>
public enum ArmyEnum
{
    Rifleman = TypeManager.Infantry,
    /// <summary>
    /// Names here differ from TypeManager's: the value TypeManager.Shield prints as HeavyGunner
    /// through ToString.
    /// </summary>
    HeavyGunner = TypeManager.Shield,
    RocketGunner = TypeManager.Miss1,
    Aborigines = TypeManager.Hammer,
    Sherman = TypeManager.Sherman,
    Medic = TypeManager.Medic
}
