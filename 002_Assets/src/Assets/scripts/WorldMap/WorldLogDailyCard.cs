/*
 * LoadDailyLog stores the click callback and the log's time, then sets the localized title and the
 * age, which is server UTC time minus msg.Time placed in the "{0} ago" text. OnClick runs the
 * stored callback only when one was given.
 */
using System;
using UnityEngine;

/// <summary>
/// 活动日志中的雷达每日报告卡片
/// </summary>
public class WorldLogDailyCard : MonoBehaviour
{
    public UILabel TitleLabel;
    public UILabel TimeLabel;

    /// <summary>
    /// 日志时间，用于排序
    /// </summary>
    public int timeStamp;

    private Action _click;

    public void LoadDailyLog(ActiveLogMessage msg, Action click)
    {
        _click = click;
        timeStamp = msg.Time;
        TitleLabel.text = DDayLocalization.GetString("Daily summary");
        TimeLabel.text = string.Format(DDayLocalization.GetString("{0} ago"), Formatter.TimeToString(GlobalContext.ServerTime.UtcTimestamp - msg.Time));
    }

    void OnClick()
    {
        if (_click != null)
        {
            _click();
        }
    }
}
