/*
 * Six public loaders each pick a title key and pass it to LoadCombat, which shows the attacker's
 * name and level, or to LoadIsland, which hides them. Both go through Load, which stores the click
 * callback and timestamp, localizes the title and shows the age. A click runs the stored callback
 * if there is one.
 */
using System;
using UnityEngine;

/// <summary>
/// 活动日志中的战斗卡片：基地或资源岛被攻打、岛屿被占领、博士入侵
/// </summary>
public class WorldLogAttackCard : MonoBehaviour
{
    public UILabel TitleLabel;
    public UILabel NameLabel;
    public UILabel LevelLabel;
    public UILabel TimeLabel;
    /// <summary>
    /// 新消息标记
    /// </summary>
    public GameObject NewObj;

    /// <summary>
    /// 日志时间，用于排序
    /// </summary>
    public int timeStamp;

    private Action _click;

    /// <summary>
    /// 基地被攻破
    /// </summary>
    public void LoadAttackFailed(ActiveLogMessage msg, Action click)
    {
        // A Revenge of 2 or more replaces the normal title: Revenge 1 on a lost base gives "Our
        // base was attacked by", while Revenge 2 gives "We got revenge".
        LoadCombat(msg, click, msg.CombatData.Revenge >= 2 ? "We got revenge" : "Our base was attacked by");
    }

    /// <summary>
    /// 基地防守成功
    /// </summary>
    public void LoadAttackSuccess(ActiveLogMessage msg, Action click)
    {
        LoadCombat(msg, click, msg.CombatData.Revenge >= 2 ? "We got revenge" : "We defended our base against");
    }

    /// <summary>
    /// 资源岛被攻占
    /// </summary>
    public void LoadResourceFailed(ActiveLogMessage msg, Action click)
    {
        LoadCombat(msg, click, "Resource base lost");
    }

    /// <summary>
    /// 资源岛防守成功
    /// </summary>
    public void LoadResourceSuccess(ActiveLogMessage msg, Action click)
    {
        LoadCombat(msg, click, "Resource base defended");
    }

    /// <summary>
    /// 免费岛屿被占领
    /// </summary>
    public void LoadLocalAttack(ActiveLogMessage msg, Action click)
    {
        LoadIsland(msg, click, "Evil army invasion");
    }

    /// <summary>
    /// 博士入侵
    /// </summary>
    public void LoadDoctorAttack(ActiveLogMessage msg, Action click)
    {
        LoadIsland(msg, click, "Terror Base!");
    }

    private void LoadCombat(ActiveLogMessage msg, Action click, string title)
    {
        Load(msg, click, title);
        NameLabel.text = msg.CombatData.AttackerName;
        LevelLabel.text = msg.CombatData.AttackerLevel.ToString();
        NameLabel.gameObject.SetActive(true);
        LevelLabel.gameObject.SetActive(true);
    }

    private void LoadIsland(ActiveLogMessage msg, Action click, string title)
    {
        Load(msg, click, title);
        // Both labels are switched on or off on every load, so their visibility depends only on
        // the last loader called.
        NameLabel.gameObject.SetActive(false);
        LevelLabel.gameObject.SetActive(false);
    }

    private void Load(ActiveLogMessage msg, Action click, string title)
    {
        _click = click;
        timeStamp = msg.Time;
        TitleLabel.text = DDayLocalization.GetString(title);
        // The age is the server's current UTC timestamp minus the log's Time, formatted by
        // Formatter.TimeToString and put into the localized "{0} ago" text; a log 300 behind
        // server time passes 300.
        TimeLabel.text = string.Format(DDayLocalization.GetString("{0} ago"), Formatter.TimeToString(GlobalContext.ServerTime.UtcTimestamp - msg.Time));
        NewObj.SetActive(msg.isNew);
    }

    void OnClick()
    {
        if (_click != null)
        {
            _click();
        }
    }
}
