/// <summary>
/// 岛上的特殊物件，数值即建筑类型：地雷类与不可穿越的自然物
/// </summary>
public enum POIType
{
    /// <summary>
    /// Each value aliases a TypeManager building constant, so casts between the two keep the
    /// number.
    /// </summary>
    C4_Shard_POI = TypeManager.Mine,
    Magic_Hole_POI = TypeManager.BoomMine,
    TreeBlackDead = TypeManager.Stone,
    TreeWhiteDead = TypeManager.Boulder
}
