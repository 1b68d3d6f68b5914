/// <summary>
/// Defensive buildings whose bullets behave apart, and the headquarters of the NPC bases,
/// under their building type ids (see TypeManager).
/// </summary>
public enum BuildingType
{
    RANDOMSKILLONE = TypeManager.Mortar,
    RANDOMSKILLTWO = TypeManager.MachineGun,
    RANDOMSKILLTHREE = TypeManager.SniperTower,
    RANDOMSKILLFOUR = TypeManager.RocketLauncher,
    RANDOMSKILLFIVE = TypeManager.Flamethrower,
    RANDOMSKILLSIX = TypeManager.MMG9000,
    DAMAGECOMPENSATEONE = TypeManager.SuperMortars,
    FUNCTIONONE = TypeManager.Cannon,
    CRITICALPROBABILITY = TypeManager.BoomCannon,
    HEALTH3 = TypeManager.ShockLauncher,
    HeadquarterMobile = TypeManager.BossHeadquarters
}
