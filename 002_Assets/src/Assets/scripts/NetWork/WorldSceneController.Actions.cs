/*
 * Handles two world-map buttons: revenge against the attacker of the selected combat log entry,
 * and unlocking the selected island. A revenge click checks the selection, troops and gold. It
 * then charges the attack cost locally, or through a gold-lack confirm dialog.
 * BeginRevengeCombatAction then asks the server to start the combat and, on success, loads the
 * attacker's base through the LoadingCloud scene. The shared canclick flag is cleared while a
 * request is pending and set again only when the server rejects it. Unlocking compares the
 * island's LimitLevel with the player's radar level before calling GlobalContext.InvadeIslands.
 */
using UnityEngine;
using System.Linq;
using System;
using VelveNo.DDay.DataModels;

/// <summary>
/// 世界地图场景控制器：复仇与探索（按雷达等级解锁岛屿）
/// </summary>
public partial class WorldSceneController
{
    /// <summary>
    /// 复仇：攻打日志中进攻我们的玩家的基地
    /// </summary>
    public void OnRevengeClick()
    {
        // Nothing happens until a combat log entry has been selected.
        if (currentCombatData == null)
        {
            return;
        }
        // canclick is false while a revenge request is in flight, so repeated clicks are ignored.
        if (!canclick)
        {
            return;
        }
        string _userid = currentCombatData.Attacker;
        if (string.IsNullOrEmpty(_userid))
        {
            return;
        }
        // The open UI is cleared before the troop and gold checks, so it is gone even when they
        // stop the revenge.
        ClearUI();
        // no troop
        if (NetworkDataAcquisition.LogonUserJson.Troops.AvailableTroops.Sum(x => x.Value.Amount) == 0)
        {
            GlobalContext.WaringMessager.NewMessage(DDayLocalization.GetString("You need to train some troops first."));
            return;
        }
        //对方基地不在地图上：以被复仇那场战斗的记录ID作为出兵目标，服务器据此找到进攻者
        string combatId = currentCombatData.Id;
        // Convert.ToInt32 throws FormatException if Attacker is not a decimal integer.
        int attackerId = Convert.ToInt32(_userid);
        AEDebugger.Info("复仇玩家:" + attackerId);

        // Levels are 1-based, so level 1 reads ExpLevels[0].
        int cost = NetworkDataAcquisition.VariableConfigs.ExpLevels[NetworkDataAcquisition.LogonUserJson.UserBase.Level - 1].AttackCost;
        // Snapshot taken before any purchase; its difference from the value after the dialog is
        // passed on as the cost.
        var oldResourceExpress = ResourceExpress.CurrentResourceExpress;
        if (NetworkDataAcquisition.LogonUserJson.UserBase.Gold < cost)
        {
            string title = DDayLocalization.GetString("Spend Diamonds");
            string content = DDayLocalization.GetString("Buy the missing resources:");
            // Example: cost 500 with 320 gold offers to buy the missing 180 gold, priced in
            // diamonds by GoldExchangeDiamonds(180).
            int value = cost - NetworkDataAcquisition.LogonUserJson.UserBase.Gold;
            int rate = Expression.GoldExchangeDiamonds(value);
            if (WorldUIPanel.Instance != null)
            {
                // The world panel is marked closed while the dialog is open and reopened on any
                // answer.
                WorldUIPanel.Instance.SetClose(true);
            }
            ConfirmCanvasController.Confirm(ConfirmAction.GoldLack, title, content, value, rate, result =>
            {
                if (WorldUIPanel.Instance != null)
                {
                    WorldUIPanel.Instance.SetClose(false);
                }
                // Only the answer "1" starts the combat.
                if (result == "1")
                    BeginRevengeCombatAction(combatId, attackerId, oldResourceExpress - ResourceExpress.CurrentResourceExpress);
            }
            );
        }
        else
        {
            // With enough gold it is deducted locally at once, and the cost sent to the server is
            // gold only.
            NetworkDataAcquisition.LogonUserJson.UserBase.Gold -= cost;
            BeginRevengeCombatAction(combatId, attackerId, new ResourceExpress() { Gold = cost });
        }
    }

    /// <summary>
    /// 开始复仇战斗，成功后读取对方基地并进入战斗场景
    /// </summary>
    private void BeginRevengeCombatAction(string combatId, int attackerId, ResourceExpress cost)
    {
        // Stays false after success because the scene is left; only the failure branch below sets
        // it back.
        canclick = false;
        if (WaitPanel.Instance == null)
        {
            DynamicPanelController.Instance.CreatePanel("WaitPanel", CommonRoot.Instance.transform);
        }
        WaitPanel.Instance.Load();
        OnlineActionHelper.BeginIslandCombat(combatId, cost, GetTroopInfo(), content =>
        {
            // The reply is handled through Loom.QueueOnMainThread, so the Unity scene and UI calls
            // below run on the main thread.
            Loom.QueueOnMainThread(() =>
            {
                var common = JsonHelper.ToObjects<BeginIslandCombatResult>(content);
                if (common.ErrorCode == 0)
                {
                    // On success the combat id, plunder and target technology are stored in
                    // AttackScene and GlobalContext before any scene change.
                    AttackScene.CombatID = common.Result.CurrentCombat.Id;
                    GlobalContext.Current.Plunder = common.Result.CurrentCombat.Plunder;
                    GlobalContext.Current.IdolTechnologyInfos = common.Result.TargetTechnology;
                    AttackScene.NeedRecord = true;
                    AttackScene.NPCID = null;
                    ZoomIn();
                    GlobalContext.Current.IsIsland = false;
                    LoadingCloud.canCloseCloud = true;
                    // The cloud transition scene loads while the attacker's data is fetched;
                    // canOpenCloud is set only when that fetch returns.
                    Application.LoadLevelAsync("LoadingCloud");
                    NetworkDataAcquisition.GetOtherUserInfo(attackerId, result =>
                    {
                        LoadingCloud.canOpenCloud = true;
                        // With the attacker's data loaded, the next scene is the player base in
                        // Revenge mode; otherwise the world map is loaded again.
                        if (result)
                        {
                            AttackScene.IsVisitOtherUser = false;
                            Islands.CurrentLanding = LandingType.Revenge;
                            LoadingCloud.callback = AttackScene.LoadingCompleteCallBack;
                            LoadingCloud.NextScene = "newplayerbase";
                        }
                        else
                        {
                            LoadingCloud.NextScene = "WorldMap2D";
                        }
                    });
                    // Return skips the failure handling below.
                    return;
                }

                canclick = true;
                // Errors -100006 (owner online) and -100007 (being attacked) give back the gold
                // and diamonds held in cost and refresh the user panel.
                if (common.ErrorCode == -100006)
                {
                    GlobalContext.WaringMessager.NewMessage(DDayLocalization.GetString("Can't attack! Base owner is online."));
                    NetworkDataAcquisition.LogonUserJson.UserBase.Gold += (int)cost.Gold;
                    NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds += (int)cost.Diamond;
                    UserInfoPanel.Instance.Refresh();
                }
                else if (common.ErrorCode == -100007)
                {
                    GlobalContext.WaringMessager.NewMessage(DDayLocalization.GetString("Being Attacked!"));
                    NetworkDataAcquisition.LogonUserJson.UserBase.Gold += (int)cost.Gold;
                    NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds += (int)cost.Diamond;
                    UserInfoPanel.Instance.Refresh();
                }
                else
                {
                    // Any other error code only shows a retry message.
                    GlobalContext.WaringMessager.NewMessage(DDayLocalization.GetString("No response from server,please try again"));
                }
                if (WaitPanel.Instance != null)
                {
                    WaitPanel.Instance.SetActive(false);
                }
            });
        });
    }

    /// <summary>
    /// 探索：解锁选中的岛屿（点中的是岛上的前哨或火神基地时取其所在岛屿）。
    /// 岛屿按雷达等级解锁（MapIslandsConfig 的 LimitLevel）：等级不够时提示；够了就像 GlobalContext.InvadeIslands 那样解锁
    /// </summary>
    public void OnButtonUnlockClick()
    {
        ClearUI();
        // A selection whose name lacks Island_ is taken as a child of the island, so its parent is
        // used.
        GameObject island = Selection.name.Contains("Island_") ? Selection : Selection.transform.parent.gameObject;
        MapIslandsInfo info = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.FirstOrDefault(c => c.IslandId == island.name);
        // Unknown islands and islands that are already unlocked are ignored.
        if (info == null || info.UnLock)
        {
            return;
        }
        // Example: LimitLevel 3 with radar 2 shows "Radar Lv3 needed"; radar 3 or higher passes.
        if (info.LimitLevel > NetworkDataAcquisition.LogonUserJson.Radar)
        {
            GlobalContext.WaringMessager.NewMessage(string.Format(DDayLocalization.GetString("Radar Lv{0} needed"), info.LimitLevel));
            return;
        }
        GlobalContext.Current.InvadeIslands();
    }
}
