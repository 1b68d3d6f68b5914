/// <summary>
/// NPC基地配置（Data/MapZoneIndex、NPCConfig）
/// </summary>
public class NPC
{
    /// <summary>
    /// NPC标识，也是其基地地图文件 Data/Maps/{Name}
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 基地适用的岛屿样式
    /// </summary>
    public string BaseLevelFile { get; set; }

    /// <summary>
    /// 战斗胜利系数（等级）
    /// </summary>
    public int ExpLevel { get; set; }

    /// <summary>
    /// 显示的名字
    /// </summary>
    public string Taskname { get; set; }

    /// <summary>
    /// 掠夺奖励基数，下标1~4依次为金、木、石、铁（LootGen）
    /// </summary>
    public int[] Loot { get; set; }
}
