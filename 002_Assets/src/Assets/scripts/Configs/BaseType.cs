/// <summary>
/// 岛屿上基地的类型，数值与配置（MapIslandsConfig、ResourcesIslandLevelConfig）和服务器一致
/// </summary>
public enum BaseType
{
    /// <summary>
    /// 普通岛屿：玩家或NPC的基地所在，下面几个名字指的都是它
    /// </summary>
    FreeIsland = 0,
    Free = FreeIsland,
    FreeBase = FreeIsland,
    MainLand = FreeIsland,
    Neutral = FreeIsland,
    Player = FreeIsland,
    /// <summary>
    /// 资源岛：金、木、石、铁（地图文件 Data/Maps/resource{类型}_{阶段}）
    /// </summary>
    Gold = 1,
    Wood = 2,
    Stone = 3,
    Iron = 4,
    /// <summary>
    /// 钻石点
    /// </summary>
    DiamondPoint = 5,
    /// <summary>
    /// 博士岛
    /// </summary>
    DoctorAI = 6,
    /// <summary>
    /// 自己的大本营
    /// </summary>
    Headquarters = 7
}
