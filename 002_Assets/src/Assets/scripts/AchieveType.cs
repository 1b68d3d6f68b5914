/// <summary>
/// 成就类型，数值即成就配置的编号（"Achievement" + 编号）和 UserAchievementInfo 的键
/// </summary>
public enum AchieveType
{
    DestroyBase = 1,
    GetVictoryPoint = 2,
    RobGold = 3,
    RobWood = 4,
    RobStone = 5,
    RobSteel = 6,
    ControllResourceLand = 7,
    KillHammerman = 8,
    //无损胜利：按岛屿等级 10/20/50 计
    VictoryNoLostIsland = 9,
    /// <summary>
    /// Both aliases carry value 9, so they share VictoryNoLostIsland's config number and key.
    /// ToString may return any of the three names.
    /// </summary>
    VictoryNoLost = VictoryNoLostIsland,
    BarrarsteggrabIcecream = VictoryNoLostIsland,
    DefineCommand = 10,
    RemoveStuff = 11
}
