/// <summary>
/// 岛屿的占有者
/// </summary>
public enum OwnerType
{
    /// <summary>
    /// 自己
    /// </summary>
    User = 0,
    Mine = User,
    /// <summary>
    /// 普通NPC（含资源岛的NPC）
    /// </summary>
    NormalAI = 1,
    /// <summary>
    /// 火神（Boss）
    /// </summary>
    BossAI = 2,
    /// <summary>
    /// 其他玩家
    /// </summary>
    OtherPlayer = 3,
    /// <summary>
    /// 博士
    /// </summary>
    DrAI = 4,
    /// <summary>
    /// 无人占有
    /// </summary>
    None = 5
}
