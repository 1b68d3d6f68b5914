/// <summary>
/// 战斗日志中建筑、兵、战舰的行为
/// </summary>
public enum ElementActionType
{
    /// <summary>
    /// The values are implicit and count from Move = 0 in declaration order, so inserting an entry
    /// renumbers every later one.
    /// </summary>
    Move,
    Stop,
    GuideMove,
    Attack,
    Hurt,
    Cure,
    Dead,
    LaunchMissile,
    LaunchGuideBullet,
    LaunchMedikit,
    LaunchStunGrenades,
    LaunchMultiBarrelRocketGun
}
