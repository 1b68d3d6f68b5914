/*
 * Table name and arguments of a failed tracking send, kept for retrying.
 */
using System.Collections.Generic;

/// <summary>
/// 发送失败、等待重发的统计数据
/// </summary>
public class TrackData
{
    public string tableName;
    public Dictionary<string, string> args;
    public int tryTime;
}
