/// <summary>
/// 活动日志的种类（ActiveLogMessage.Type）
/// </summary>
public enum ActiveLogType
{
    /// <summary>
    /// 战斗记录
    /// </summary>
    Other,
    /// <summary>
    /// 雷达每日报告
    /// </summary>
    DailyLog,
    /// <summary>
    /// 失去免费岛屿
    /// </summary>
    LostFreeIsland,
    /// <summary>
    /// 博士入侵
    /// </summary>
    DoctorInvade
}
