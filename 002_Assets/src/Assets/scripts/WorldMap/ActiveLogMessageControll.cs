using UnityEngine;

/// <summary>
/// 把日志卡片（或领奖按钮）和 UserBase.ActiveLogBox 中的日志对应起来
/// </summary>
public class ActiveLogMessageControll : MonoBehaviour
{
    /// <summary>
    /// 对应日志的Id（ActiveLogMessage.Id）
    /// </summary>
    public string LogId;
}
