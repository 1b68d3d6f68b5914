/*
 * Builds and sends the client's requests to the game server. Each method turns its arguments into
 * a JSON payload with JsonHelper.ToString, usually from a freshly built string-keyed dictionary,
 * or sends an empty string when there is nothing to send. It then passes the payload to
 * GlobalContext.DDayNetClient.SendCommand together with a DDayCommand value. The dictionary keys
 * are the field names the request carries, so renaming one changes what is sent. Several building
 * requests stamp ClientTime from GlobalContext.ServerTime.UtcTimestamp when the message is built.
 * A callback is either passed straight through to SendCommand, replaced by null, or left out by
 * using the overload without one; no method here reads a reply itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VelveNo.DDay.DataModels;
using GameServer;

public class OnlineActionHelper
{
    /// <summary>
    /// 检测绑定状态
    /// </summary>
    public static void GetBindStatus(string account, string deviceId, Delegate callback)
    {
        // Account and device id are trimmed, so surrounding whitespace is not sent. A null account
        // or deviceId throws NullReferenceException from Trim, and nothing is sent.
        Dictionary<string, string> msgObj = new Dictionary<string, string>() { { "Account", account.Trim() }, { "DeviceId", deviceId.Trim() } };
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.GetBindStatus, JsonHelper.ToString(msgObj), callback);
    }

    /// <summary>
    /// 账户绑定
    /// </summary>
    public static void Bind(string account, string dataId, string country, Delegate callback)
    {

        // Account and DataId are trimmed, but Country is sent exactly as given. Platform is the
        // integer value of the Application.platform enum written as a decimal string, not the enum
        // name.
        Dictionary<string, string> msgObj = new Dictionary<string, string>() { { "Account", account.Trim() }, { "DataId", dataId.Trim() }, { "Country", country }, { "Platform", ((int)Application.platform).ToString() } };
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.Binding, JsonHelper.ToString(msgObj), callback);
    }

    /// <summary>
    /// 向服务端发送登录命令
    /// </summary>
    public static void Login(string dataId, string country, string userIp, Delegate callback)
    {
        // Unlike Bind, DataId is not trimmed here. Version always comes from
        // UnityConfig.GameVersion, and Platform is encoded the same way as in Bind.
        Dictionary<string, string> msgObj = new Dictionary<string, string>() { { "DataId", dataId }, { "Version", UnityConfig.GameVersion }, { "Country", country }, { "Ip", userIp }, { "Platform", ((int)Application.platform).ToString() } };
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.Login, JsonHelper.ToString(msgObj), callback);
    }

    public static void LoadPlayer(int? dataId, Action<string> callback)
    {
        // The dictionary is typed int?, so a null dataId is still added under Id. How that null is
        // written out is left to JsonHelper.
        Dictionary<string, int?> msgObj = new Dictionary<string, int?>() { { "Id", dataId } };
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.LoadPlayer, JsonHelper.ToString(msgObj), callback);
    }

    /// <summary>
    /// 建造工程申请
    /// </summary>
    public static void ApplyBuild(string buildId, Point position, ResourceExpress resource, Delegate callback)
    {
        // The grid point becomes an AEVector3 with z fixed at 0; for example, Point (12, 7) is
        // sent as (12, 7, 0). ClientTime is read from the server clock at the moment the request
        // is built.
        Dictionary<string, object> msgObj = new Dictionary<string, object>() { { "ObjectId", buildId }, { "Cost", resource }, { "Position", new AEVector3(position.X, position.Y, 0) }, { "ClientTime", GlobalContext.ServerTime.UtcTimestamp } };
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.Create, JsonHelper.ToString(msgObj), callback);
    }

    /// <summary>
    /// 移除地图上的资源（建大楼或空水井的时候）
    /// </summary>
    public static void RemoveNaturalResource(int buildId, ResourceExpress resource, Delegate callback)
    {
        // The buildId argument is sent under the key ResourceId, not ObjectId, and no ClientTime
        // is attached.
        Dictionary<string, object> msgObj = new Dictionary<string, object>() { { "ResourceId", buildId }, { "Cost", resource } };
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.RemoveNaturalResource, JsonHelper.ToString(msgObj), callback);
    }

    /// <summary>
    /// 建造取消
    /// </summary>
    public static void CancelBuild(string buildId, Delegate callback)
    {
        Dictionary<string, object> msgObj = new Dictionary<string, object>() { { "ObjectId", buildId }, { "ClientTime", GlobalContext.ServerTime.UtcTimestamp } };
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.Cancel, JsonHelper.ToString(msgObj), callback);
    }

    /// <summary>
    /// 建造升级
    /// </summary>
    public static void ApplyUpgrade(string buildId, ResourceExpress cost, int collectTime, int resourceTime, bool quickComplete, ResourceExpress resource, Delegate callback)
    {
        // Diamond on the resource argument is set to 0 before serialisation, so the Resource field
        // carries no diamonds whatever the caller passed. The cost argument is serialised
        // untouched.
        resource.Diamond = 0;
        Dictionary<string, object> msgObj = new Dictionary<string, object>() {
                        { "ObjectId", buildId },
                        { "Cost", cost },
                        { "CollectTime", collectTime },
                        { "ResourceTime", resourceTime },
                        { "CompleteImmediately", quickComplete },
                        { "Resource", resource },
                        { "ClientTime", GlobalContext.ServerTime.UtcTimestamp }
                    };
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.Upgrade, JsonHelper.ToString(msgObj), callback);
    }

    /// <summary>
    /// 立即完成某个建造
    /// </summary>
    public static void CompleteBuildImmediately(string buildId, ResourceExpress cost, Delegate callback)
    {
        // Wraps the single id in a one-element array, so both overloads send the same CompleteIt
        // message with an ObjectIds array.
        var buildIds = new string[] { buildId };
        CompleteBuildImmediately(buildIds, cost, callback);
    }

    public static void CompleteBuildImmediately(string[] buildIds, ResourceExpress cost, Delegate callback)
    {
        // All ids in the array share one Cost value and one ClientTime taken when the message is
        // built.
        Dictionary<string, object> msgObj = new Dictionary<string, object>() {
                        { "ObjectIds", buildIds },
                        { "Cost", cost },
                        { "ClientTime", GlobalContext.ServerTime.UtcTimestamp } };
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.CompleteIt, JsonHelper.ToString(msgObj), callback);
    }

    /// <summary>
    /// 建筑收获
    /// </summary>
    public static void Gather(string buildId, int collectTime, int resourceTime, ResourceExpress resource, int clientTime, Delegate callback)
    {
        // ClientTime here comes from the caller rather than from GlobalContext.ServerTime, so the
        // caller decides which moment the gather is stamped with.
        Dictionary<string, object> msgObj = new Dictionary<string, object>() {
                        { "ObjectId", buildId },
                        { "CollectTime", collectTime },
                        { "ResourceTime", resourceTime },
                        { "Resource", resource },
                        { "ClientTime", clientTime }
                    };
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.Gather, JsonHelper.ToString(msgObj), callback);
    }

    /// <summary>
    /// 移动建筑
    /// </summary>
    public static void Move(string buildId, Point position, Delegate callback)
    {
        // Only the id and the new position are sent, again as an AEVector3 with z 0; there is no
        // ClientTime or cost.
        Dictionary<string, object> msgObj = new Dictionary<string, object>() {
                        { "ObjectId", buildId },
                        { "Position", new AEVector3(position.X, position.Y, 0) }
                    };
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.Move, JsonHelper.ToString(msgObj), callback);
    }


    /// <summary>
    /// 生成一只军队
    /// </summary>
    public static void CreateForce(string[] buildId, string[] troopName, int[] count, ResourceExpress cost, bool quickly, Delegate callback)
    {
        // The three arrays go out unchanged as LandingCraftIds, ForceIds and Counts, and nothing
        // here checks that their lengths agree.
        Dictionary<string, object> msgObj = new Dictionary<string, object>() {
                        { "LandingCraftIds", buildId },
                        { "ForceIds", troopName },
                        { "Counts", count } ,
                        { "Cost", cost },
                        { "CompleteImmediately", quickly }
                    };
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.CreateForce, JsonHelper.ToString(msgObj), callback);
    }

    /// <summary>
    /// 动态信息请求
    /// </summary>
    public static void DynamicInfoAction(Delegate callback)
    {
        // There are no arguments, so the payload is an empty string instead of JSON.
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.DynamicInfo, string.Empty, callback);
    }

    /// <summary>
    /// 收集资源
    /// </summary>
    public static void CollectResource(ResourceExpress resource, Delegate callback)
    {
        Dictionary<string, object> msgObj = new Dictionary<string, object>() { { "Resource", resource } };
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.CollectResource, JsonHelper.ToString(msgObj), callback);
    }

    /// <summary>
    /// 收集每日奖励
    /// </summary>
    public static void CollectDailyReward(int id, Delegate callback)
    {
        Dictionary<string, object> msgObj = new Dictionary<string, object>() { { "DailyRewardId", id } };
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.CollectDailyReward, JsonHelper.ToString(msgObj), callback);
    }

    /// <summary>
    /// 刷新敌人
    /// </summary>
    public static void RefreshEnemyPlayer(string islandId, ResourceExpress cost, Action<string> callback)
    {
        // The island id and the refresh cost are the only fields; the reply is handed to an
        // Action<string> rather than a general Delegate.
        Dictionary<string, object> msgObj = new Dictionary<string, object>() { { "IslandId", islandId }, { "Cost", cost } };
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.RefreshEnemyPlayer, JsonHelper.ToString(msgObj), callback);
    }

    /// <summary>
    /// 出兵攻略
    /// </summary>
    public static void BeginIslandCombat(string islandId, ResourceExpress cost, Dictionary<string, int> troopInfo, Action<string> callback)
    {
        // The troopInfo dictionary goes out as the Force field, next to the island id and the
        // cost.
        Dictionary<string, object> msgObj = new Dictionary<string, object>() { { "IslandId", islandId }, { "Cost", cost }, { "Force", troopInfo } };
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.BeginIslandCombat, JsonHelper.ToString(msgObj), callback);
    }

    /// <summary>
    /// 结束出兵
    /// </summary>
    public static void EndIslandCombatRequest(string combatId, Dictionary<string, int> troopInfo, bool result, Plunder plunder, Delegate callback)
    {
        // Here the troop dictionary is sent as LostForce, alongside the combat result flag and the
        // Plunder object.
        Dictionary<string, object> msgObj = new Dictionary<string, object>() { { "CombatId", combatId }, { "LostForce", troopInfo }, { "Result", result }, { "Plunder", plunder } };
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.EndIslandCombat, JsonHelper.ToString(msgObj), callback);
    }

    /// <summary>
    /// 侵略列表
    /// </summary>
    public static void GetCombatList(Delegate callback)
    {
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.GetCombatList, string.Empty, callback);
    }

    /// <summary>
    /// 地图探查
    /// </summary>
    public static void DetectIsland(string islandId, Action<string> callback)
    {
        Dictionary<string, object> msgObj = new Dictionary<string, object>() { { "IslandId", islandId } };
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.DetectIsland, JsonHelper.ToString(msgObj), callback);
    }

    /// <summary>
    /// 收取成就奖励
    /// </summary>
    public static void CollectAchievementReward(int id, int stepIndex, Delegate callback)
    {
        Dictionary<string, object> msgObj = new Dictionary<string, object>() { { "AchievementId", id }, { "StepIndex", stepIndex } };
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.CollectAchievementReward, JsonHelper.ToString(msgObj), callback);
    }

    /// <summary>
    /// 取得排行榜
    /// </summary>
    public static void DownloadRank(DDayRankType type, Delegate callback)
    {
        Dictionary<string, object> msgObj = new Dictionary<string, object>() { { "Type", type } };
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.DownloadRank, JsonHelper.ToString(msgObj), callback);
    }

    /// <summary>
    /// 刷新侵略记录状态
    /// </summary>
    public static void RefreshInvadeLogsStatus(Dictionary<string, List<string>> logIds)
    {
        // The caller's dictionary is serialised as the whole payload with no wrapping key, and
        // null is passed as the callback.
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.RefreshInvadeLogsStatus, JsonHelper.ToString(logIds), null);

    }

    /// <summary>
    /// 收集侵略记录的奖励
    /// </summary>
    public static void CollectInvadeLogAward(string logId, int reward, Delegate callback)
    {
        // The log id is sent under the key CombatId.
        Dictionary<string, object> msgObj = new Dictionary<string, object>() { { "CombatId", logId }, { "Reward", reward } };
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.CollectInvadeLogAward, JsonHelper.ToString(msgObj), callback);
    }

    /// <summary>
    /// 购买商品
    /// </summary>
    public static void BuyGoods(string productId, string payment, ResourceExpress resource)
    {
        Dictionary<string, object> msgObj = new Dictionary<string, object>() { { "ProductId", productId }, { "Payment", payment }, { "Resource", resource } };
        // The purchase request passes null as the callback, so this method gives its caller no
        // completion signal.
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.BuyGoods, JsonHelper.ToString(msgObj), null);
    }

    /// <summary>
    /// 收集岛屿钻石
    /// </summary>
    public static void CollectIslandDiamond(string islandId, int diamond)
    {
        Dictionary<string, object> msgObj = new Dictionary<string, object>() { { "IslandId", islandId }, { "Diamond", diamond } };
        // The diamond amount is sent as a plain integer under Diamond, and there is no callback.
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.CollectIslandDiamond, JsonHelper.ToString(msgObj), null);
    }

    public static void Logout()
    {
        // The logout command is issued first, and the client status is set to WaitConnecting
        // straight afterwards rather than on any reply.
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.Logout, string.Empty, null);
        GlobalContext.DDayNetClient.ClientStatus = ClientStatus.WaitConnecting;
    }

    public static void Leader(string leaderStep)
    {
        Dictionary<string, object> msgObj = new Dictionary<string, object>() { { "LeaderStep", leaderStep } };
        // From here on, requests use the SendCommand overload that takes no callback.
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.Leader, JsonHelper.ToString(msgObj));
    }

    /// <summary>
    /// 购买工人
    /// </summary>
    public static void BuyWorkers(int workers)
    {
        Dictionary<string, int> msgObj = new Dictionary<string, int>() { { "Worker", workers } };
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.BuyWorker, JsonHelper.ToString(msgObj));
    }

    /// <summary>
    /// 编辑用户名
    /// </summary>
    public static void EditPlayerName(string name)
    {
        Dictionary<string, string> msgObj = new Dictionary<string, string>() { { "PlayerName", name } };
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.EditPlayerName, JsonHelper.ToString(msgObj));
    }

    public static void RemoveNaturalResourceFromResourceIsland(ResourceExpress resource)
    {
        Dictionary<string, object> msgObj = new Dictionary<string, object>() { { "Resource", resource } };
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.RemoveNaturalResourceFromResourceIsland, JsonHelper.ToString(msgObj));
    }

    public static void RateUs()
    {
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.RateUs, string.Empty);
    }

    public static void ProductGem(int id, int endTime)
    {
        Dictionary<string, int> msgObj = new Dictionary<string, int>() { { "Id", id }, { "EndTime", endTime } };
        // Gem requests carry only integers, so they use Dictionary<string, int>. EndTime and
        // ClientTime are ints supplied by the caller.
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.ProductGem, JsonHelper.ToString(msgObj));
    }

    public static void CancelProductGem(int endTime, int clientTime)
    {
        Dictionary<string, int> msgObj = new Dictionary<string, int>() { { "EndTime", endTime }, { "ClientTime", clientTime } };
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.CancelProductGem, JsonHelper.ToString(msgObj));
    }

    public static void ImmediateProductGem(int endTime, int clientTime, int diamond)
    {
        Dictionary<string, int> msgObj = new Dictionary<string, int>() { { "EndTime", endTime }, { "ClientTime", clientTime }, { "Diamonds", diamond } };
        // This request is sent as DDayCommand.CompleteGem, with the diamond amount under Diamonds.
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.CompleteGem, JsonHelper.ToString(msgObj));
    }

    public static void OpenGemstone(int diamond)
    {
        Dictionary<string, int> msgObj = new Dictionary<string, int>() { { "Diamonds", diamond } };
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.OpenGemstone, JsonHelper.ToString(msgObj));
    }

    public static void CompoundGem(int targetId,  int targetCount)
    {
        // A count of zero or less returns before anything is built or sent; for example,
        // targetCount 0 sends no CompoundGem command.
        if (targetCount <= 0)
        {
            return;
        }

        Dictionary<string, int> msgObj = new Dictionary<string, int>() { { "TargetId", targetId }, { "TargetCount", targetCount } };
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.CompoundGem, JsonHelper.ToString(msgObj));
    }
    public static void UpgradeIdol(int idolId, int targetLevel, bool immediately, int costDiamond, Dictionary<int, int> costGem = null)
    {
        // costGem defaults to null and is still added under CostGems, so how a missing gem cost
        // appears depends on JsonHelper. The immediately flag is sent as UseDiamonds.
        Dictionary<string, object> msgObj = new Dictionary<string, object>() {
            { "TargetIdolId", idolId },
            { "UseDiamonds", immediately },
            { "CostDiamonds", costDiamond },
            { "CostGems", costGem },
            { "TargetIdolLevel", targetLevel }
        };
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.UpgradeIdol, JsonHelper.ToString(msgObj));
    }
}
