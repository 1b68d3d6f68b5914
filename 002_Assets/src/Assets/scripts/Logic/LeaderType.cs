/// <summary>
/// 新手引导步骤
/// </summary>
public enum LeaderType
{
    //没有引导在显示，可以开始下一步引导
    None = 0,
    /// <summary>
    /// EnterHome and Invalid both equal None (0), so they compare equal to it and to each other.
    /// </summary>
    EnterHome = None,
    Invalid = None,

    /// <summary>
    /// FirstLogin is 1, because numbering resumes after the zero-valued aliases.
    /// </summary>
    FirstLogin,
    BuildTower,
    AttackAnimation,
    BuildArmy,
    BuildShip,
    LoadArmy,
    LeadWar,
    LeadInWar,
    LeadFinishWar,
    LeadBackIsland,
    FinishNewer,

    Update2LevelHeadquarters,
    DiscoverFirstResouceShip,
    Update3LevelHeadquarters,
    FirstFindOtherPlayer,
    FirstFindResourceIsland,
    FirstBeaten,
    FirstFindHellFire,
    FirstBeatHellFire
}
