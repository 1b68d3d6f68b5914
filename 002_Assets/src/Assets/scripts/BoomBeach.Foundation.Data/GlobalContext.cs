/*
 * Holds the game client's shared session state in one persistent MonoBehaviour and drives the
 * session from it: connection and reconnection, idle and kick handling, staged config loading,
 * periodic uploads, activity logs, simulated attacks on free islands, resource-island owners,
 * tutorial prompts, ranks, purchases and saved reminder messages. Current creates the instance on
 * first use. Activate must run before the static client, clock and warning objects are used,
 * because it creates them. Most network replies arrive as callbacks and are handed to
 * Loom.QueueOnMainThread before they touch NetworkDataAcquisition.LogonUserJson, the player data
 * that nearly every method reads or changes. Two queues, WaitOtherPlayerInvadeIsland and
 * _islandIds, are consumed from the front, one entry per reply, so their order must match the
 * order of the requests.
 */
using VelveNo.DDay.DataModels;
using BoomBeach;
using GameServer;
using GameServer.DataObjects;
using GameServer.Requests;
using GameServer.Responses;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using CombatData = GameServer.DataObjects.CombatData;

//全局变量，主程序入口
public class GlobalContext : MonoBehaviour
{
    /// <summary>
    /// Daily online allowance in seconds: 4 * 60 * 60 = 14400. FormatOnLineTimeText_Time compares
    /// TodayOnLineTime against it once per second.
    /// </summary>
    private const int _allowTotalTime = 4 * 60 * 60;//当日允许在线时间
    /// <summary>
    /// Width of the countdown window before the allowance runs out: 1800 seconds, so the countdown
    /// text appears once TodayOnLineTime passes 12600.
    /// </summary>
    private const int _beginCountdown = 30 * 60;    //倒计时30分钟开始
    /// <summary>
    /// Seconds per simulated attack round in Invade. For example, 3700 seconds since LastInvadeTime
    /// gives 3 rounds. GetOtherPlayerInfo also uses it to back-date InvadedTime and log times by
    /// round index.
    /// </summary>
    private const int invadeFrequency = 1200;       //自动进攻的间隔时间
    /// <summary>
    /// Tells the Current getter whether it has already built the instance; marked volatile so reads
    /// on any thread see the latest write.
    /// </summary>
    private static volatile bool _initailized;
    /// <summary>
    /// Guards Activate's one-time setup (components, net client, clock, warning canvas, event
    /// wiring), so later calls only fetch the address again.
    /// </summary>
    private static volatile bool _activated;
    /// <summary>
    /// Set when the app is paused. A resume reloads the Loading scene only if this is set, so a
    /// resume without an earlier pause does nothing.
    /// </summary>
    private static volatile bool _deactivated;
    private static GlobalContext _current;
    internal Dictionary<int, int> BuildingsLeftCount = new Dictionary<int, int>();
    public bool IsIsland;
    public string LoadName;
    /// <summary>
    /// Set true by both log download paths once their records are merged into ActiveLogBox; this
    /// class never sets it back to false.
    /// </summary>
    public bool getActiveLog = false;
    public bool AchievementShowRefresh;//Achievement界面推荐奖励是否发生改变
    public Vector3 WorldMapCameraPosition = new Vector3(0.3f, 0.49f, -20);
    public string TestID = "<TEST_DEVICE_ID>";
    //是否是开发中的测试机，这个只有开发时才能用，其他地方不能用。当时控制是否是测试机被提审用的
    public static string LastSelectIsland = "Island_1";
    public static bool initMapIslands = false;

    /// <summary>
    /// Built in Start from the device identifier; BoomBeachNetClient_Connected sends BindDeviceId
    /// when it logs in again after a reconnect.
    /// </summary>
    public BindState UserBindState;//绑定状态

    public PlayerData[] LocalRankList;
    public PlayerData[] GlobalRankList;
    /// <summary>
    /// Own rank per board. The JSON rank callbacks create the dictionary when it is missing, but
    /// GetLocalRank and GetGlobalRank index it directly, so it must exist before those run.
    /// </summary>
    public Dictionary<DDayRankType, PlayerData> MyRank;
    /// <summary>
    /// Request-in-flight flags used by GetRank so a board is not requested twice. The JSON
    /// callbacks clear them before parsing, so a failed reply still allows a retry.
    /// </summary>
    public bool GettingLocalRankList;
    public bool GettingGlobalRankList;

    #region 引导信息
    /// <summary>
    /// Last tutorial type started by CheckLeader or CheckBattleGuide.
    /// </summary>
    public LeaderType currentLeader = LeaderType.EnterHome;
    #endregion

    #region 剩余计算
    public Plunder Plunder;
    public Dictionary<int, int> IdolTechnologyInfos;
    #endregion

    /// <summary>
    /// Raised from BoomBeachNetClient_Connected only while loading is unfinished (Progress &lt; 1).
    /// Whether it has any subscriber also decides if a reconnect logs in again or shows the
    /// lost-connection warning.
    /// </summary>
    internal event DDayNetClientConncetedEventHandler Connected;
    public event EventHandler Checkout;
    public event EventHandler CheckPurchaseStatus;
    public event EventHandler<SendEmailEventArgs> SendEmailEvent;
    public event EventHandler QuitEvent;
    public event EventHandler FbLogin;
    public event EventHandler RateEvent;
    public event EventHandler ProductsLoaded;
    public event EventHandler TransactionCompleted;

    /// <summary>
    /// Lazily creates a GameObject with this component and marks it DontDestroyOnLoad, so the same
    /// instance survives the frequent reloads of the Loading scene; every later read returns that
    /// instance.
    /// </summary>
    internal static GlobalContext Current
    {
        get
        {
            if (!_initailized)
            {
                var go = new GameObject("GlobalContext");
                _current = go.AddComponent<GlobalContext>();
                DontDestroyOnLoad(go);
                _initailized = true;
            }

            return _current;
        }
    }
    
    public bool IsTest = false;
    public string Country;
    
    /// <summary>
    /// These four statics are assigned only in Activate and stay null before it runs.
    /// </summary>
    internal static DDayNetClient DDayNetClient { get; private set; }
    internal static NetworkTime ServerTime { get; private set; }
    internal static WarningMessage WaringMessager { get; private set; }
    internal static LeaderController _leaderController { get; private set; }

    /// <summary>
    /// While true, OnApplicationPause ignores pause and resume, so a purchase flow that sends the
    /// app to the background does not dispose the connection or reload the scene.
    /// </summary>
    public bool isPurchase;

    //是否允许被攻击
    private static bool TipsAllow
    {
        get { return _tipsAllow; }
        set
        {
            // Turning this on builds the text from referenceTime minus the current server time, so
            // referenceTime has to be assigned before the setter runs, as
            // FormatOnLineTimeText_Time does.
            _tipsAllow = value;

            if (_tipsAllow)
            {
                TipsText = string.Format(DDayLocalization.GetString("Your game can be interrupted by enemy attack for {0}"),
                                         Formatter.TimeToString(referenceTime - ServerTime.UtcTimestamp));
            }
            else
            {
                TipsText = DDayLocalization.GetString("Time until you can be attacked, even if you're online!");
            }
        }
    }
    private static bool _tipsAllow = false;
    public static string FormatOnLineTimeText = string.Empty;
    /// <summary>
    /// Initial tip text; it matches what the setter produces for false.
    /// </summary>
    public static string TipsText = DDayLocalization.GetString("Time until you can be attacked, even if you're online!");
    /// <summary>
    /// -1 means the day's online time is not known yet; FormatOnLineTimeText_Time returns an empty
    /// string until another part of the program sets a real value.
    /// </summary>
    public int TodayOnLineTime = -1;
    /// <summary>
    /// Reading this getter has a side effect: each read adds one second to TodayOnLineTime. Update
    /// reads it once per elapsed second, and nothing else here should read it, or the counter runs
    /// fast.
    /// </summary>
    private string FormatOnLineTimeText_Time
    {
        get
        {
            //当已经获取了当前用户玩了多长时间后，开始计时
            if (TodayOnLineTime == -1)
            {
                return string.Empty;
            }

            //每次多加1
            TodayOnLineTime++;

            string result = string.Empty;

            // Seconds left in the allowance. For example, TodayOnLineTime 13000 gives 14400 -
            // 13000 = 1400, which lies in (0, 1800], so a 1400-second countdown is returned.
            int upgradeEndTime = _allowTotalTime - TodayOnLineTime;

            //少于30分钟开始提示时间
            if (upgradeEndTime > 0 && upgradeEndTime <= _beginCountdown)
            {
                result = Formatter.TimeToString(_allowTotalTime - TodayOnLineTime);
            }
            else if (TodayOnLineTime > _allowTotalTime)
            {
                //上面时间已经达到了，允许攻击与反击了
                referenceTime = ConvertHelper.ToZeroTimestamp(ServerTime.UtcTimestamp) + 86400;
                
                // referenceTime was just set to ConvertHelper.ToZeroTimestamp of the current
                // server time plus 86400 seconds. The TipsAllow setter reads that value, so the
                // two assignments must stay in this order.
                TipsAllow = true;

                // Past the allowance (for example TodayOnLineTime 14401), the text counts down to
                // referenceTime instead of to the end of the allowance.
                result = Formatter.TimeToString(referenceTime - ServerTime.UtcTimestamp);

            }

            // Empty while TodayOnLineTime is at most 12600, and also at exactly 14400, where
            // upgradeEndTime is 0 and the second test is still false.
            return result;
        }
    }

    //在线时间到倒计时开始的间隔时间
    private static int referenceTime = 0;

    public bool showFairworks;
    /// <summary>
    /// Stops the online timer in Update and stops the periodic uploads; it also makes the
    /// disconnect handler do nothing. It is cleared by OnButtonAFKClick and on every successful
    /// connect callback.
    /// </summary>
    public bool kickOutUser;    //被踢掉，踢掉后UI界面中的button、动态创建，获取用户数据，彻底消失 
    public bool LoginGame = false;  //判断进入游戏
    /// <summary>
    /// Idle limit in seconds (5 * 60 = 300) before Update logs the player out.
    /// </summary>
    private const float _noActiveTime = 5 * 60;
    /// <summary>
    /// Idle seconds, added from Time.deltaTime in Update and reset by any finger-down through
    /// ClearAFK.
    /// </summary>
    private float _AFKTime = 0;
    /// <summary>
    /// When true, Update returns at once, which freezes the online timer, the idle check and the
    /// loading steps until the update prompt's button clears it.
    /// </summary>
    private bool updategame = false;
    /// <summary>
    /// Loading state machine read by Update: each odd value from 1 to 37 starts one download and
    /// moves the value to the next even number.
    /// </summary>
    public int Step;
    /// <summary>
    /// Allows one automatic reconnect. Once set, OnLog and the disconnect handler show the
    /// lost-connection warning instead of reconnecting; this class only ever sets it to true.
    /// </summary>
    public bool tryconnect;
    /// <summary>
    /// Counts failed reconnects after the single automatic attempt; only the first two of them
    /// reload the Loading scene.
    /// </summary>
    private int trytime;

    /// <summary>
    /// Diamond products, filled by OnProductsLoaded. OnTransactionCompleted searches this array
    /// first and then Workers.
    /// </summary>
    internal GoodsModel[] Diamonds;
    /// <summary>
    /// Worker products, built in Start from UnityConfig.WorkerPrice.
    /// </summary>
    internal GoodsModel[] Workers;

    public NetAddress NetAddress;

    private MapIslandsInfo _currentSelectedBaseUser;

    public NPC CurrentSelectedNPC;

    public List<NPC> NPCs;
    public List<MapIslandsInfo> WaitOtherPlayerInvade;
    public List<GameObject> WaitOtherPlayerInvadeObject;

    public MapIslandsInfo CurrentSelectedBaseUser
    {
        get
        {
            return _currentSelectedBaseUser;
        }
        set
        {
            // The NPC is refreshed only for AI-owned islands. For any other owner
            // CurrentSelectedNPC keeps whatever it held before.
            _currentSelectedBaseUser = value;

            //更新当前选定的NPC信息
            if (_currentSelectedBaseUser.OwnerType == OwnerType.NormalAI || _currentSelectedBaseUser.OwnerType == OwnerType.BossAI)
            {
                // For AI islands InvadePlayerId holds the NPC's Name (RefreshNpcInvade writes it
                // that way), and that Name is matched against NPCs loaded in Start.
                CurrentSelectedNPC = NPCs.FirstOrDefault(c => c.Name == _currentSelectedBaseUser.InvadePlayerId);
            }
        }
    }

    #region 获取活动日志

    //活动日志的标识符刷新
    public Dictionary<string, List<string>> RefreshInvadeLogsStatusList;

    //获取战斗日志
    public void GetCombatList()
    {
        //获取最近3天log，3天后后台会将log删除

        int startTime = ServerTime.ToTimestamp(ServerTime.UtcTime.AddDays(-3));
        // By default the request covers the last three days (server time minus three days). When
        // the log box has entries, it starts instead at the first entry that has combat data, or
        // at the last entry's time if none has any.
        if (NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox.Count != 0)
        {
            // Takes the first match in list order. After SortActiveLogBox, which sorts newest
            // first, this is the newest combat entry, so only newer combats are requested.
            var am = NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox.FirstOrDefault(c => c.CombatData != null);
            if (am != null)
            {
                startTime = am.Time;
            }
            else
            {
                //没有战斗记录，直接取最后一个，然后下拉刷新时这个时间在分析
                startTime = NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox.Last().Time;
            }
        }

        // The reply is delivered to GetActiveLog on the client's thread; GetActiveLog moves the
        // work to the main thread.
        DDayNetClient.SendCommand(DDayCommand.GetCombatList,
                                  new DownloadCombatListRequest()
                                  {
                                      StartTimestamp = startTime,
                                      EndTimestamp = ServerTime.UtcTimestamp
                                  },
                                  new Action<DownloadCombatListResponse, Exception>(GetActiveLog));
    }
    /// <summary>
    /// Same log download through OnlineActionHelper's JSON path. Unlike GetActiveLog, the handler
    /// GetCombatListActionCallback skips ids that are already in the box.
    /// </summary>
    public void GetCombatListAction()
    {
        OnlineActionHelper.GetCombatList(GetCombatListActionCallback);
    }
    /// <summary>
    /// Merges combat and daily-report records into ActiveLogBox on the main thread. Only
    /// DDayError.None changes data; Unknown, other codes and exceptions are only logged. This path
    /// does not check for duplicates.
    /// </summary>
    private void GetActiveLog(DownloadCombatListResponse x, Exception e)
    {
        Loom.QueueOnMainThread(() =>
        {
            if (e == null)
            {
                switch (x.ErrorCode)
                {
                    case DDayError.Unknown:
                        AEDebugger.Info("获取活动日志 - 未知错误！");
                        break;
                    case DDayError.None:
                        #region 添加战斗记录
                        foreach (var item in x.CombatList)
                        {
                            // A ResourceIsland of -1 with a Fail or Terminate result counts one
                            // DefineCommand achievement step per record.
                            if (item.ResourceIsland == -1)
                            {
                                //失败了，要增加成就
                                if (item.Result == DDayCombatResult.Fail || item.Result == DDayCombatResult.Terminate)
                                {
                                    //成就，完成50次战斗
                                    NetworkDataAcquisition.LogonUserJson.UserAchievement.AddAchievement(AchieveType.DefineCommand, 1);
                                }
                            }

                            // Each record is added as new with its combat begin time, so it sorts
                            // by that time below.
                            NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox.Add(new ActiveLogMessage()
                            {
                                CombatData = item,
                                Time = item.BeginTime,
                                Type = ActiveLogType.Other,
                                isNew = true
                            });
                        }
                        #endregion

                        #region 添加雷达记录
                        foreach (var item in x.DailyReportList)
                        {
                            NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox.Add(new ActiveLogMessage()
                            {
                                DailyReportData = item,
                                Time = item.ReportTime,
                                Type = ActiveLogType.DailyLog,
                                isNew = true
                            });
                        }
                        #endregion
                        // Sorting after the merge also removes entries older than three days.
                        SortActiveLogBox();
                        getActiveLog = true;
                        AEDebugger.Info("获取活动日志成功！");
                        break;
                    default:
                        AEDebugger.Info("获取活动日志 - 未知错误！");
                        break;
                }
            }
            else
            {
                AEDebugger.Info("获取活动日志错误" + e.Message);
            }
        });
    }
    /// <summary>
    /// Parses the JSON log list on the main thread and adds island-loss records, combat records and
    /// daily reports, each skipped when its id is already in ActiveLogBox. Any parse failure, a
    /// nonzero ErrorCode or a null Result stops before anything is changed.
    /// </summary>
    private void GetCombatListActionCallback(string content)
    {
        Loom.QueueOnMainThread(() =>
        {
            string returnInfo = content;

            CombatListResult getActiveLogResult = JsonHelper.ToObjects<CombatListResult>(returnInfo);
            if (getActiveLogResult == null || getActiveLogResult.ErrorCode != 0 || getActiveLogResult.Result == null)
            {
                AEDebugger.Info("获取日志列表失败");
                return;
            }

            // The box can be null on this path, so it is created before the id checks below use
            // it.
            if (NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox == null)
            {
                NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox = new List<ActiveLogMessage>();
            }

            #region 添加跑商记录
            if (getActiveLogResult.Result.RefreshPlayerRecords != null)
            {
                for (int i = 0; i < getActiveLogResult.Result.RefreshPlayerRecords.Count; i++)
                {
                    // Duplicates are found by comparing ids as strings, so a numeric record id and
                    // a string log id with the same digits count as the same entry.
                    var ir = getActiveLogResult.Result.RefreshPlayerRecords[i];

                    //去掉相同的记录
                    if (NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox.Exists(c => c.Id.ToString() == ir.Id.ToString()))
                    {
                        continue;
                    }
                    // One island id gets the DoctorInvade type and every other id gets
                    // LostFreeIsland. isNew is the inverse of the server's HasRead flag, and
                    // RefreshTime is cast to int seconds.
                    NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox.Add(new ActiveLogMessage()
                    {
                        Id = ir.Id.ToString(),
                        Type = ir.IslandId == "Island_134" ? ActiveLogType.DoctorInvade : ActiveLogType.LostFreeIsland,
                        isNew = !ir.HasRead,
                        IslandID = ir.IslandId,
                        Time = (int)ir.RefreshTime,
                    });
                }
            }
            #endregion

            #region 添加战斗记录
            if (getActiveLogResult.Result.InvadeRecords != null)
            {
                for (int i = 0; i < getActiveLogResult.Result.InvadeRecords.Count; i++)
                {
                    var ir = getActiveLogResult.Result.InvadeRecords[i];

                    //去掉相同的记录
                    if (NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox.Exists(c => c.Id.ToString() == ir.CombatId.ToString()))
                    {
                        continue;
                    }


                    // A missing result becomes Terminate; true becomes Win and false becomes Fail.
                    DDayCombatResult cResult;
                    if (ir.Result.HasValue)
                    {
                        cResult = ir.Result.Value ? DDayCombatResult.Win : DDayCombatResult.Fail;
                    }
                    else
                    {
                        cResult = DDayCombatResult.Terminate;
                    }

                    // Troops are keyed by 2000000 plus a slot from 1 to 6 chosen by troop id. An
                    // unrecognised id falls back to slot 1, the same key as InfantryForce.
                    Dictionary<int, TroopData> troops = new Dictionary<int, TroopData>();

                    if (ir.TroopInfo != null)
                    {
                        for (int j = 0; j < ir.TroopInfo.Count; j++)
                        {
                            int index = 2000000 + 1;
                            switch (ir.TroopInfo[j].Id)
                            {
                                case "InfantryForce": //GIRL_1
                                    index = 2000000 + 1;
                                    break;
                                case "ArmourForce": //boy1
                                    index = 2000000 + 2;
                                    break;
                                case "CannoneerForce":
                                    index = 2000000 + 3;
                                    break;
                                case "HammerForce":
                                    index = 2000000 + 4;
                                    break;
                                case "TankForce":
                                    index = 2000000 + 5;
                                    break;
                                case "MedicForce":
                                    index = 2000000 + 6;
                                    break;
                                default:
                                    break;
                            }

                            // Dictionary.Add throws ArgumentException on a repeated key, so each
                            // record's troop ids must map to distinct slots; for example,
                            // InfantryForce together with an unrecognised id would collide on
                            // 2000001.
                            troops.Add(index, ir.TroopInfo[j]);
                        }
                    }

                    // Lost and its Resource are replaced with zero amounts, so the int casts in
                    // the CombatData below always have a value to read.
                    if (ir.Lost == null)
                    {
                        ir.Lost = new Plunder()
                        {
                            Resource = ResourceExpress.Zero
                        };
                    }
                    if (ir.Lost.Resource == null)
                    {
                        ir.Lost.Resource = ResourceExpress.Zero;
                    }

                    //战斗记录
                    CombatData getactivelog = new CombatData
                    {
                        BeginTime = (int)ir.BeginTime,
                        Attacker = ir.InvadeId.ToString(),
                        AttackerLevel = ir.InvadeLevel,
                        AttackerName = ir.InvadeName,
                        AttackerMedal = ir.InvadeMedal,
                        Id = ir.CombatId.ToString(),
                        LostGold = (int)ir.Lost.Resource.Gold,
                        LostWood = (int)ir.Lost.Resource.Wood,
                        LostStone = (int)ir.Lost.Resource.Stone,
                        LostIron = (int)ir.Lost.Resource.Steel,
                        Result = cResult,
                        Troops = troops
                    };

                    // The combat id becomes the log id, which is what the duplicate check above
                    // and RefreshInvadeLogsStatusAction use.
                    NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox.Add(new ActiveLogMessage()
                    {
                        Id = getactivelog.Id,
                        Type = ActiveLogType.Other,
                        Time = (int)ir.BeginTime,
                        isNew = !ir.HasRead,
                        IslandID = ir.IslandId,
                        GetReward = ir.HasAward,
                        CombatData = getactivelog,
                        Reward = ir.DiamondAward,
                    });
                }
            }
            #endregion

            #region 添加雷达记录
            // Daily reports from this path are always added as already read and tied to the fixed
            // island id shown.
            if (getActiveLogResult.Result.DailyReports != null)
            {
                foreach (var item in getActiveLogResult.Result.DailyReports)
                {
                    var daily = item;

                    //去掉相同的记录
                    if (NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox.Exists(c => c.Id.ToString() == daily.Id.ToString()))
                    {
                        continue;
                    }
                    NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox.Add(new ActiveLogMessage()
                    {
                        Id = daily.Id,
                        DailyReportData = daily,
                        Time = daily.ReportTime,
                        Type = ActiveLogType.DailyLog,
                        isNew = false,
                        IslandID = "Island_1"
                    });
                }
            }
            #endregion
            // Set even when every record was a duplicate or every list was empty, so it means "a
            // reply was processed", not "new data arrived".
            Current.getActiveLog = true;
        });
    }

    //排序记录
    public void SortActiveLogBox()
    {
        // An empty box returns at once; the sort below needs at least one element.
        if (NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox.Count == 0)
        {
            return;
        }

        // 剔除三天前的记录
        for (int i = 0; i < NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox.Count; i++)
        {
            var log = NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox[i];

            // Age in whole days by integer division: 259200 seconds gives 3 and the entry is
            // removed, while 259199 seconds gives 2 and the entry is kept.
            if ((ServerTime.UtcTimestamp - log.Time) / (24 * 60 * 60) >= 3)
            {
                NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox.RemoveAt(i);
                // Stepping the index back after RemoveAt keeps the element that shifted into slot
                // i from being skipped.
                i--;
            }
        }
        // The purge can empty the list, and the Reverser below reads the type of element 0, so it
        // checks for empty again.
        if (NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox.Count == 0)
        {
            return;
        }
        // 按照时间排序（降序）
        Reverser<ActiveLogMessage> reverser = new Reverser<ActiveLogMessage>(NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox[0].GetType(), "Time", ReverserInfo.Direction.DESC);
        // Sorts newest first by the property named "Time", found on the runtime type of the first
        // element. List.Sort is not stable, so entries with equal times can change order.
        NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox.Sort(reverser);
    }

    //战斗刷新响应
    public void RefreshInvadeLogsStatusAction(string logId, ActiveLogType type)
    {
        // Queues a log id to be marked read on the server. Null or empty ids are ignored.
        if (string.IsNullOrEmpty(logId))
        {
            return;
        }

        // Both batch keys are created with null lists, and each list is made on the first id of
        // its kind.
        if (RefreshInvadeLogsStatusList == null)
        {
            RefreshInvadeLogsStatusList = new Dictionary<string, List<string>> 
            {
                { "RefreshPlayerRecords",null},
                {"InvadeRecords",null}
            };
        }

        // Island-loss and doctor logs go to RefreshPlayerRecords and combat logs to InvadeRecords;
        // every other type, such as DailyLog, is not queued. An id already in its list is not
        // added again.
        switch (type)
        {
            case ActiveLogType.LostFreeIsland:
            case ActiveLogType.DoctorInvade:
                if (this.RefreshInvadeLogsStatusList["RefreshPlayerRecords"] == null)
                {
                    this.RefreshInvadeLogsStatusList["RefreshPlayerRecords"] = new List<string> { logId };
                }
                else if (!this.RefreshInvadeLogsStatusList["RefreshPlayerRecords"].Contains(logId))
                {
                    this.RefreshInvadeLogsStatusList["RefreshPlayerRecords"].Add(logId);
                }
                break;
            case ActiveLogType.Other:

                if (this.RefreshInvadeLogsStatusList["InvadeRecords"] == null)
                {
                    this.RefreshInvadeLogsStatusList["InvadeRecords"] = new List<string> { logId };
                }
                else if (!this.RefreshInvadeLogsStatusList["InvadeRecords"].Contains(logId))
                {
                    this.RefreshInvadeLogsStatusList["InvadeRecords"].Add(logId);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Sends the queued batch and drops it right away, whatever the reply, so the same ids are
    /// never sent twice; the next id starts a new batch.
    /// </summary>
    public void RefreshInvadeLogsStatusAction()
    {
        if (RefreshInvadeLogsStatusList == null)
        {
            return;
        }

        OnlineActionHelper.RefreshInvadeLogsStatus(RefreshInvadeLogsStatusList);
        //为了安全考虑的，无论返回值如何，这个刷新状态信息都不会在发送第二次
        RefreshInvadeLogsStatusList = null;
    }

    #endregion

    #region 刷新博士岛
    /// <summary>
    /// Requests dynamic info; RefreshDrIslandCallback applies the daily rewards and the doctor
    /// island's state.
    /// </summary>
    public void RefreshDrIsland()
    {
        OnlineActionHelper.DynamicInfoAction(RefreshDrIslandCallback);
    }

    private void RefreshDrIslandCallback(string content)
    {
        Loom.QueueOnMainThread(() =>
        {
            // A nonzero ErrorCode is logged and nothing else is applied.
            DynamicInfoResult dynamicInfoResult = JsonHelper.ToObjects<DynamicInfoResult>(content);
            if (dynamicInfoResult.ErrorCode != 0)
            {
                AEDebugger.Error("动态信息出错:" + dynamicInfoResult.ErrorCode);
                return;
            }

            // Daily rewards are copied only when the resource map is present. Keys are cast to
            // AwardsType and values to double.
            var dailyRewards = dynamicInfoResult.Result.DailyRewards;
            if (dailyRewards != null && dailyRewards.Resources != null)
            {
                NetworkDataAcquisition.LogonUserJson.UserBase.YesterdayMedalMax = dailyRewards.Medal;
                NetworkDataAcquisition.LogonUserJson.UserBase.DaliyRewardItemList = dailyRewards.Resources.ToDictionary(r => (AwardsType)r.Key, r => (double)r.Value);
            }

            // Below level 4 the doctor island is left untouched, although the daily rewards above
            // are still applied.
            if (NetworkDataAcquisition.LogonUserJson.UserBase.Level < 4)
            {
                return;
            }

            var dr = dynamicInfoResult.Result.Dr;
            if (dr != null)
            {
                // The doctor island is the first island whose BaseType is DoctorAI; without one,
                // the doctor data is ignored.
                MapIslandsInfo drIsland = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.FirstOrDefault(c => c.BaseType == BaseType.DoctorAI);
                if (drIsland == null)
                {
                    return;
                }

                // The doctor holds the island only while Step is at most 12 and EndTime is still
                // in the future. For example, step 13, or an EndTime already past, hands the
                // island back to the user in the else branch.
                if (dr.Step <= 12 && dr.EndTime > ServerTime.UtcTimestamp)
                {
                    drIsland.InvadeId = dr.Step;
                    drIsland.OwnerType = OwnerType.DrAI;
                    drIsland.InvadeLevel = dr.Level;
                    drIsland.InvadeName = dr.Name;
                    // StartTime is converted with the invariant culture, so its parsing does not
                    // depend on the device locale.
                    drIsland.InvadedTime = Convert.ToInt32(dr.StartTime, CultureInfo.InvariantCulture);
                    drIsland.InvadePlayerId = dr.Detail;
                    if (dr.Plunder == null)
                    {
                        drIsland.CurrentLoot = null;
                    }
                    else
                    {
                        // Loot layout: gold, wood, stone, steel, medals, then four zeros, nine
                        // values in all.
                        drIsland.CurrentLoot = new int[]
                        {
                            (int)dr.Plunder.Resource.Gold,
                            (int)dr.Plunder.Resource.Wood,
                            (int)dr.Plunder.Resource.Stone,
                            (int)dr.Plunder.Resource.Steel,
                            dr.Plunder.Medal,
                            0, 0, 0, 0
                        };
                    }
                    // BossLevel follows the doctor's current step.
                    NetworkDataAcquisition.LogonUserJson.UserBase.BossLevel = dr.Step;
                }
                else
                {
                    // An inactive doctor leaves the island to the user without clearing the other
                    // invader fields.
                    drIsland.OwnerType = OwnerType.User;
                }
            }
        });
    }
    #endregion

    #region DEBUG

    /// <summary>
    /// Expects the target under the key "gameObject" in the table. Unity's Destroy takes effect at
    /// the end of the frame.
    /// </summary>
    public void DestroyObj(Hashtable param)
    {
        GameObject gameObject = (GameObject)param["gameObject"];
        if (gameObject != null)
            Destroy(gameObject);
    }
    #endregion

    /// <summary>
    /// 等待添加钻石 diamondcount  metalcount
    /// </summary>
    /// <param name="param"></param>
    public void WaitAddDiamond(
        Hashtable param)
    {
        // Starts the coroutine by its name, which lets Unity's StopCoroutine with the same string
        // cancel it.
        StartCoroutine("waitAddDiamond", param);
    }
    /// <summary>
    /// Two seconds after the call, adds diamonds and medals taken from the table and refreshes the
    /// menu.
    /// </summary>
    IEnumerator waitAddDiamond(
        Hashtable param)
    {
        yield return new WaitForSeconds(2);
        // The values are unboxed with (int), so both keys must hold boxed ints; a missing key or
        // any other numeric type throws here.
        int metalcount = (int)param["metalcount"];
        int diamondcount = (int)param["diamondcount"];
        NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds += diamondcount;
        // Tracking receives the diamond count negated, so a gain is reported as a negative cost.
        TrackingHelper.DiamondCost("23", -diamondcount);
        // Medals and the GetVictoryPoint achievement are updated only for a positive medal count.
        if (metalcount > 0)
        {
            NetworkDataAcquisition.LogonUserJson.UserBase.Medal += metalcount;
            NetworkDataAcquisition.LogonUserJson.UserAchievement.SetAchievement(AchieveType.GetVictoryPoint, NetworkDataAcquisition.LogonUserJson.UserBase.Medal, true);
        }

        Menu.Refresh();
    }


    #region 自动进攻
    //刷新最近进攻岛的时间 自动进攻!
    private float _lastInvadeTime;
    /// <summary>
    /// Islands waiting for a RefreshEnemyPlayer reply, kept in send order. The matching entries of
    /// WaitOtherPlayerInvadeIslandTime hold each island's round index. GetOtherPlayerInfo consumes
    /// index 0 of both lists per reply, so replies must come back in request order.
    /// </summary>
    private List<MapIslandsInfo> WaitOtherPlayerInvadeIsland;
    private List<int> WaitOtherPlayerInvadeIslandTime;
    /// <summary>
    /// Simulates other players taking the user's free islands for each full invadeFrequency period
    /// since LastInvadeTime, asks the server for an enemy for each island taken, then stores the
    /// new time and uploads.
    /// </summary>
    public void Invade()
    {
        // Below level 5 no attack happens, but the clock is still moved to now, so time spent
        // below level 5 never builds up rounds.
        if (NetworkDataAcquisition.LogonUserJson.UserBase.Level < 5)
        {
            NetworkDataAcquisition.LogonUserJson.UserBase.LastInvadeTime = ServerTime.UtcTimestamp;
            return;
        }
        // The old timestamp is kept so GetOtherPlayerInfo can date each log entry as this time
        // plus its round index times 1200.
        _lastInvadeTime = NetworkDataAcquisition.LogonUserJson.UserBase.LastInvadeTime;
        // The first call only starts the clock; the difference below is then 0 and the method
        // returns.
        if (NetworkDataAcquisition.LogonUserJson.UserBase.LastInvadeTime == 0)
        {
            NetworkDataAcquisition.LogonUserJson.UserBase.LastInvadeTime = ServerTime.UtcTimestamp;
        }
        int _invadI = 0;//刷新次数
        // Full rounds elapsed. For example, 3700 seconds gives 3 rounds; 1199 seconds gives 0 and
        // returns without changing LastInvadeTime.
        _invadI = (int)((ServerTime.UtcTimestamp - NetworkDataAcquisition.LogonUserJson.UserBase.LastInvadeTime) / invadeFrequency);

        if (_invadI >= 1)
        {
        }
        else
        {
            return;
        }

        // Taken once; islands picked below are removed from this list so one batch never picks the
        // same island twice.
        List<MapIslandsInfo> freeIslands = GetFreeIslandForUser();//获取当前自由岛屿
        int _seed = 0;
        for (int j = 0; j < _invadI; j++)
        {
            // Capacity and current count are read again each round, but an island marked
            // OtherPlayer in this loop only counts once its BaseType is 0, which
            // GetFreeIslandForUser also requires.
            int _freeIP = GetMaxInvade();//最大进攻
            int _freeIC = GetCurrentInvade();//已经进攻的数量
            int _seedC = 0;
            if (_freeIC < _freeIP)//小于最大值可以进攻
            {
                // Chance tiers by islands already held: 0 to 5 gives 40, 6 to 10 gives 30, and so
                // on down to 10 for 26 to 30, and 0 above 30.
                if (_freeIC <= 5)
                    _seedC = 40;
                else if (_freeIC <= 10)
                    _seedC = 30;
                else if (_freeIC <= 15)
                    _seedC = 25;
                else if (_freeIC <= 20)
                    _seedC = 20;
                else if (_freeIC <= 25)
                    _seedC = 15;
                else if (_freeIC <= 30)
                    _seedC = 10;
                else
                    _seedC = 0;

                // The int overload excludes the upper bound, so the draw is 1 to 99 and a tier of
                // 40 succeeds on 39 of 99 values.
                int _seeds = UnityEngine.Random.Range(1, 100);//获取一个随机数

                if (_seeds < _seedC)//成功拿到这个岛屿
                {
                    if (WaitOtherPlayerInvadeIsland == null)
                    {
                        WaitOtherPlayerInvadeIsland = new List<MapIslandsInfo>();
                        WaitOtherPlayerInvadeIslandTime = new List<int>();
                    }
                    // With no free island left, the round is skipped, but the loop keeps running
                    // through the remaining rounds.
                    if (freeIslands.Count == 0)
                        continue;

                    _seed = UnityEngine.Random.Range(0, freeIslands.Count);

                    MapIslandsInfo islandinfo = freeIslands[_seed];

                    WaitOtherPlayerInvadeIsland.Add(islandinfo);

                    // The round index j is stored so the reply handler can back-date the capture
                    // by j * 1200 seconds.
                    WaitOtherPlayerInvadeIslandTime.Add(j);

                    // The island is marked as player-owned before the reply arrives; a failed
                    // reply turns it back to User.
                    islandinfo.OwnerType = OwnerType.OtherPlayer;
                    DDayNetClient.SendCommand(
                        DDayCommand.RefreshEnemyPlayer,
                        new RefreshEnemyPlayerRequest
                        {
                            ExcludePlayerIds = Current.GetAllOtherPlayers(),
                        },
                        new Action<RefreshEnemyPlayerResponse, Exception>(GetOtherPlayerInfo));

                    freeIslands.RemoveAt(_seed);
                }
            }
            else
                break;
        }

        // Only whole rounds count: with 3700 seconds elapsed, the leftover 100 seconds are dropped
        // because the clock is set to now.
        NetworkDataAcquisition.LogonUserJson.UserBase.LastInvadeTime = ServerTime.UtcTimestamp;
        // The coroutine waits one frame and then uploads the user data.
        Current.UploadDataImmediately(null);
    }
    /// <summary>
    /// 刷新其他玩家进攻
    /// </summary>
    private void RefreshOtherPlayerInvade()
    {
        // Single-island version of Invade's capture: no chance roll, no capacity check and round
        // index 1, so the reply back-dates the capture by 1200 seconds.
        List<MapIslandsInfo> freeIslands = GetFreeIslandForUser();//获取当前自由岛屿

        if (WaitOtherPlayerInvadeIsland == null)
        {
            WaitOtherPlayerInvadeIsland = new List<MapIslandsInfo>();
            WaitOtherPlayerInvadeIslandTime = new List<int>();
        }

        if (freeIslands.Count == 0)
            return;

        int _seed = UnityEngine.Random.Range(0, freeIslands.Count);

        MapIslandsInfo islandinfo = freeIslands[_seed];

        WaitOtherPlayerInvadeIsland.Add(islandinfo);

        WaitOtherPlayerInvadeIslandTime.Add(1);

        islandinfo.OwnerType = OwnerType.OtherPlayer;
        DDayNetClient.SendCommand(
            DDayCommand.RefreshEnemyPlayer,
            new RefreshEnemyPlayerRequest
            {
                ExcludePlayerIds = Current.GetAllOtherPlayers(),
            },
            new Action<RefreshEnemyPlayerResponse, Exception>(GetOtherPlayerInfo));
    }

    /// <summary>
    /// 刷新NPC进攻
    /// </summary>
    void RefreshNpcInvade()
    {
        // Hands a random free island to an NPC that matches its skin. It costs one medal and adds
        // an island-loss log entry; with no free island or no matching NPC nothing changes.
        List<MapIslandsInfo> freeIslands = GetFreeIslandForUser();//获取当前自由岛屿

        if (freeIslands.Count == 0)
            return;
        // Gives the FirstBeaten tutorial a chance to start before the island changes hands.
        Current.CheckLeader(LeaderType.FirstBeaten);
        int _seed = UnityEngine.Random.Range(0, freeIslands.Count);

        MapIslandsInfo islandinfo = freeIslands[_seed];

        // The skin name is lowercased to match the BaseLevelFile values that GetRandomNPC compares
        // against.
        NPC npcinfo = GetRandomNPC(islandinfo.IslandSkin.ToLower());

        if (npcinfo == null)
            return;

        // The log entry is dated at LastInvadeTime, not at the current time.
        NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox.Add(new ActiveLogMessage()
        {
            Type = ActiveLogType.LostFreeIsland,
            isNew = true,
            IslandID = islandinfo.IslandId,
            Time = (int)NetworkDataAcquisition.LogonUserJson.UserBase.LastInvadeTime
        });

        // InvadePlayerId is set to the NPC's Name so the CurrentSelectedBaseUser setter can find
        // this NPC again.
        islandinfo.OwnerType = OwnerType.NormalAI;
        islandinfo.CurrentLoot = null;
        islandinfo.InvadePlayerId = npcinfo.Name;
        islandinfo.InvadeLevel = npcinfo.ExpLevel;
        islandinfo.InvadeName = npcinfo.Taskname;

        //失去一个人品
        NetworkDataAcquisition.LogonUserJson.UserBase.Medal -= 1;
    }
    /// <summary>
    /// 其他玩家刷新事件
    /// </summary>
    /// <param name="x"></param>
    /// <param name="e"></param>
    void GetOtherPlayerInfo(RefreshEnemyPlayerResponse x, Exception e)
    {
        // Applies one RefreshEnemyPlayer reply to the oldest pending island on the main thread. On
        // success the island gets the enemy's data, a log entry and a one-medal cost; on any error
        // code or exception the island goes back to the user. Both paths remove the head of both
        // queues.
        Loom.QueueOnMainThread(() =>
        {
            if (e == null)
            {
                switch (x.ErrorCode)
                {
                    case DDayError.None:
                        if (WaitOtherPlayerInvadeIsland != null && WaitOtherPlayerInvadeIsland.Count > 0)
                        {
                            WaitOtherPlayerInvadeIsland[0].OwnerType = OwnerType.OtherPlayer;
                            WaitOtherPlayerInvadeIsland[0].InvadeId = x.Data.Id;
                            WaitOtherPlayerInvadeIsland[0].InvadePlayerId = x.Data.PlayerId;
                            WaitOtherPlayerInvadeIsland[0].CurrentLoot = null;
                            WaitOtherPlayerInvadeIsland[0].InvadeLevel = x.Data.Level;
                            WaitOtherPlayerInvadeIsland[0].InvadeName = x.Data.Name;

                            // Back-dated by the round index: round 2 with server time T gives
                            // InvadedTime T - 2400.
                            WaitOtherPlayerInvadeIsland[0].InvadedTime = ServerTime.UtcTimestamp - WaitOtherPlayerInvadeIslandTime[0] * invadeFrequency;
                            // Log time is the LastInvadeTime captured before the batch plus index
                            // * 1200, so the entries of one batch are spaced 20 minutes apart.
                            NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox.Add(new ActiveLogMessage()
                            {
                                Type = ActiveLogType.LostFreeIsland,
                                isNew = true,
                                IslandID = WaitOtherPlayerInvadeIsland[0].IslandId,
                                Time = (int)_lastInvadeTime + WaitOtherPlayerInvadeIslandTime[0] * invadeFrequency
                            });

                            // Both lists are shortened together so each island stays paired with
                            // its round index.
                            WaitOtherPlayerInvadeIsland.RemoveAt(0);
                            WaitOtherPlayerInvadeIslandTime.RemoveAt(0);

                            //失去一个人品
                            NetworkDataAcquisition.LogonUserJson.UserBase.Medal -= 1;
                            // Bumps the data version after the change.
                            NetworkDataAcquisition.LogonUserJson.Version++;
                        }
                        AEDebugger.Info("下载用户数据成功！");
                        break;
                    default:
                        // A failed lookup turns the island back to User; an empty queue only logs.
                        if (WaitOtherPlayerInvadeIsland != null && WaitOtherPlayerInvadeIsland.Count > 0)
                        {
                            WaitOtherPlayerInvadeIsland[0].OwnerType = OwnerType.User;
                            WaitOtherPlayerInvadeIsland.RemoveAt(0);
                            WaitOtherPlayerInvadeIslandTime.RemoveAt(0);
                        }
                        AEDebugger.Info("下载用户数据 - 未知错误！ 不显示该岛屿");
                        break;
                }
            }
            else
            {
                if (WaitOtherPlayerInvadeIsland != null && WaitOtherPlayerInvadeIsland.Count > 0)
                {
                    WaitOtherPlayerInvadeIsland[0].OwnerType = OwnerType.User;
                    WaitOtherPlayerInvadeIsland.RemoveAt(0);
                    WaitOtherPlayerInvadeIslandTime.RemoveAt(0);
                }
                AEDebugger.Info("下载用户数据错误 -" + e.Message);
            }

        });

    }
    /// <summary>
    /// 获取所有拿到的成功的其他用户的ID
    /// </summary>
    /// <returns></returns>
    public int[] GetAllOtherPlayers()
    {
        // Ids of enemies holding MainLand islands that have a non-empty InvadePlayerId; these are
        // sent as exclusions so the server picks a different enemy.
        var mapZones = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos
            .Where(zone => zone.OwnerType == OwnerType.OtherPlayer
                        && zone.BaseType == BaseType.MainLand
                        && !string.IsNullOrEmpty(zone.InvadePlayerId))
            .Select(zone => zone.InvadeId)
            .ToList();
        if (mapZones.Count == 0)
        {
            // Returns null rather than an empty array when there are none, so the request's
            // exclusion list is null.
            return null;
        }

        return mapZones.ToArray();
    }

    /// <summary>
    /// Walks every island once: it starts owner refreshes for locked resource islands within radar
    /// range, unlocks boss and main islands whose level limits are met, and turns unlocked
    /// non-resource islands held by a player at level 0 or below back to User.
    /// </summary>
    public void InvadeIslands()
    {
        if (NetworkDataAcquisition.LogonUserJson == null || NetworkDataAcquisition.LogonUserJson.MapIslandsInfos == null)
        {
            return;
        }
        int _resourceCount = 0;//刷新资源岛
        //检查资源是否可以刷新

        foreach (var islandInfo in NetworkDataAcquisition.LogonUserJson.MapIslandsInfos)
        {
            // Resource means one of the Gold, Iron, Stone or Wood base types.
            bool _isResource = IslandIsResource(islandInfo.BaseType);
            //检查岛屿是否解锁
            if (!islandInfo.UnLock)
            {
                //尝试解锁岛屿
                if (_isResource && islandInfo.LimitLevel <= NetworkDataAcquisition.LogonUserJson.Radar)
                {
                    //符合条件，开始刷新样式
                    _resourceCount++;
                    // The counter goes up before the test, so the first four eligible locked
                    // resource islands are refreshed in this pass and the fifth and later ones
                    // wait for a later call.
                    if (_resourceCount > 4)
                    {
                        continue;
                    }

                    //获取岛屿所有者
                    RefreshResourceInslands(islandInfo.IslandId, true);
                }
                else if (islandInfo.OwnerType == OwnerType.BossAI && islandInfo.LimitLevel <= NetworkDataAcquisition.LogonUserJson.Radar)
                {
                    // Boss islands unlock by radar level and main islands by user level; neither
                    // needs a server call.
                    islandInfo.UnLock = true;
                }
                else if (islandInfo.BaseType == BaseType.MainLand && islandInfo.LimitLevel <= NetworkDataAcquisition.LogonUserJson.UserBase.Level)
                {
                    //解锁主岛
                    islandInfo.UnLock = true;
                }
            }
            else
            {
                if (!_isResource)
                {
                    if (islandInfo.OwnerType == OwnerType.OtherPlayer && islandInfo.InvadeLevel <= 0)
                    {
                        // A player-owned island with no positive invader level is handed back to
                        // the user.
                        islandInfo.OwnerType = OwnerType.User;
                    }
                }
            }
        }

    }
    /// <summary>
    /// Island ids with a refresh in flight. Entries are added per request and removed by value when
    /// a reply arrives; GetOtherPlayerIslandInfo and RefreshResourceNpcInvade read index 0 instead.
    /// </summary>
    List<string> _islandIds;
    /// <summary>
    /// 刷新资源岛
    /// </summary>
    /// <param name="islandId"></param>
    /// <param name="makefile">是否强制更新某个岛屿</param>
    /// <param name="frombase">是否是从base最接口进来的</param>
    public void RefreshResourceInslands(string islandId, bool makefile = false, bool frombase = false)
    {
        // Queues the id, creates the storage file for the user and island, and requests the
        // island's current owner. The reply is handled on the main thread.
        if (_islandIds == null)
        {
            _islandIds = new List<string>();
        }

        // The same id can be queued twice; each reply removes one occurrence.
        _islandIds.Add(islandId);
        
        AEStorageClientManager.MakeFile(NetworkDataAcquisition.LogonUserJson.UserId, islandId, null);

        OnlineActionHelper.RefreshEnemyPlayer(islandId, null, (content => {
            Loom.QueueOnMainThread(() => {
                if (_islandIds.Contains(islandId))
                {
                    _islandIds.Remove(islandId);
                }

                RefreshEnemyPlayerActionCallback(content, islandId);
            });
        }));
    }
    /// <summary>
    /// Applies a refresh-owner reply to the island named in Result.Item1 and unlocks it. Owner -1
    /// makes it an NPC island; any other value makes it a player island. Resource islands also get
    /// their step, their level and, for NPCs, a synthetic NPC id.
    /// </summary>
    private void RefreshEnemyPlayerActionCallback(string content, string islandId)
    {
        RefreshEnemyResult enemyResult = JsonHelper.ToObjects<RefreshEnemyResult>(content);

        // ErrorCode is compared as a string here; "0" means success.
        if (enemyResult.ErrorCode != "0")
        {
            AEDebugger.Error("刷新玩家返回:" + enemyResult.ErrorCode);
        }
        else
        {
            if (enemyResult.Result == null)
            {
                return;
            }

            MapIslandsInfo island = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.FirstOrDefault(c => c.IslandId == enemyResult.Result.Item1);
            if (island == null)
            {
                return;
            }

            island.UnLock = true;

            bool _isres = IslandIsResource(island.BaseType);

            island.CurrentLoot = null;

            // Owner -1 is the server's marker for no player owner.
            if (enemyResult.Result.Item2.Owner == -1)
            {
                island.OwnerType = OwnerType.NormalAI;

            }
            else
            {
                island.OwnerType = OwnerType.OtherPlayer;
            }

            island.InvadeId = enemyResult.Result.Item2.Owner;
            island.InvadePlayerId = enemyResult.Result.Item2.Owner.ToString();
            island.InvadeName = enemyResult.Result.Item2.OwnerName.Trim();
            island.InvadeLevel = enemyResult.Result.Item2.InvadeLevel;
            // InvadeTime is converted to int seconds with Convert.ToInt32.
            island.InvadedTime = Convert.ToInt32(enemyResult.Result.Item2.InvadeTime);

            /*************  资源岛攻击  ************/
            if (_isres)
            {
                // ResourceStep drives both the level lookup below and the NPC id "resource" + int
                // BaseType + "_" + step; for example, a base type value of 2 with step 7 gives
                // resource2_7.
                island.ResourceStep = enemyResult.Result.Item2.ResourceStep;

                // The level comes from the first config for this base type whose Steps contain the
                // step; with no match, ResourceLevel keeps its old value.
                ResourcesIslandLevelConfig ress = NetworkDataAcquisition.ResourcesIslandLevelConfigs.FirstOrDefault(c => c.BaseType == (int)island.BaseType && c.Steps.Contains(island.ResourceStep));
                if (ress != null && ress.Steps != null)
                {
                    island.ResourceLevel = ress.Level;
                }

                //如果是NPC
                if (island.OwnerType == OwnerType.NormalAI)
                {
                    //此时这个岛的参考等级是Step，这个值是不断增加的，且不会超过限制级别
                    island.InvadePlayerId = "resource" + (int)island.BaseType + "_" + island.ResourceStep;
                }
            }
        }
    }

    /// <summary>
    /// Older reply handler for resource islands. It pairs each reply with _islandIds[0]: Id 0, an
    /// error code or an exception hands the island to an NPC through RefreshResourceNpcInvade, and
    /// otherwise a player becomes the owner. The head is removed afterwards, except when the island
    /// lookup fails and the method returns early.
    /// </summary>
    private void GetOtherPlayerIslandInfo(RefreshResourceIslandResponse x, System.Exception e)
    {
        Loom.QueueOnMainThread(() =>
            {
                if (e == null)
                {
                    switch (x.ErrorCode)
                    {
                        case DDayError.None:
                            // A successful reply with null Data leaves the queue unchanged.
                            if (_islandIds != null && _islandIds.Count > 0 && x.Data != null)
                            {
                                if (x.Data.Id == 0)
                                {
                                    //这种情况交给NPC
                                    RefreshResourceNpcInvade(_islandIds[0]);
                                }
                                else
                                {
                                    MapIslandsInfo islandinfo = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.FirstOrDefault(c => c.IslandId == _islandIds[0]);
                                    if (islandinfo == null)
                                    {
                                        return;
                                    }

                                    islandinfo.UnLock = true;
                                    islandinfo.OwnerType = OwnerType.OtherPlayer;
                                    islandinfo.InvadeId = x.Data.Id;
                                    islandinfo.InvadePlayerId = x.Data.Owner;
                                    islandinfo.ResourceStep = x.Data.Level;

                                    ResourcesIslandLevelConfig ress = NetworkDataAcquisition.ResourcesIslandLevelConfigs.FirstOrDefault(c => c.BaseType == (int)islandinfo.BaseType && c.Steps.Contains(islandinfo.ResourceStep));
                                    if (ress != null)
                                    {
                                        islandinfo.ResourceLevel = ress.Level;
                                    }


                                    islandinfo.CurrentLoot = null;
                                    islandinfo.InvadeName = x.Data.OwnerName;
                                    // The capture time is set to the local server clock, not to a
                                    // time from the reply.
                                    islandinfo.InvadedTime = ServerTime.UtcTimestamp;
                                }
                                // Removing the head here keeps the next reply paired with the next
                                // queued id.
                                _islandIds.RemoveAt(0);
                                NetworkDataAcquisition.LogonUserJson.Version++;
                            }

                            AEDebugger.Info("下载用户数据成功！");
                            break;
                        default:
                            // On failure the pending island still gets an NPC owner, so it never
                            // stays without an owner.
                            if (_islandIds != null && _islandIds.Count > 0)
                            {
                                AEDebugger.Info("下载用户数据 - 未知错误！ 等待刷新NPC数据");
                                RefreshResourceNpcInvade(_islandIds[0]);
                                _islandIds.RemoveAt(0);
                            }

                            break;
                    }
                }
                else
                {
                    if (_islandIds != null && _islandIds.Count > 0)
                    {
                        AEDebugger.Info("下载用户数据 - 未知错误！ 等待刷新NPC数据");
                        RefreshResourceNpcInvade(_islandIds[0]);
                        _islandIds.RemoveAt(0);
                    }
                }
            });
    }

    /// <summary>
    /// The island is found through the head of _islandIds, so _islandIds must be non-empty when
    /// this runs; the callers check Count &gt; 0 first.
    /// </summary>
    void RefreshResourceNpcInvade(string islandId)
    {

        MapIslandsInfo islandinfo = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.FirstOrDefault(c => c.IslandId == _islandIds[0]); 
        if (islandinfo == null)
        {
            return;
        }

        islandinfo.UnLock = true;
        islandinfo.OwnerType = OwnerType.NormalAI;
        islandinfo.InvadeId = 0;
        // A step of 0 is seeded from the level, then replaced by the smallest step of the config
        // with that level. For example, level 3 with config steps {7, 8, 9} gives 7; with no
        // config the step stays 3.
        if (islandinfo.ResourceStep == 0)
        {
            islandinfo.ResourceStep = islandinfo.ResourceLevel;
            ResourcesIslandLevelConfig ress = NetworkDataAcquisition.ResourcesIslandLevelConfigs.FirstOrDefault(c => c.BaseType == (int)islandinfo.BaseType && c.Level == islandinfo.ResourceStep);
            if (ress != null && ress.Steps != null)
            {
                islandinfo.ResourceStep = ress.Steps.Min();
            }
        }

        // The step is kept in 1 to 180: 0 becomes 1 and 200 becomes 180.
        islandinfo.ResourceStep = Mathf.Clamp(islandinfo.ResourceStep, 1, 180);
        //此时这个岛的参考等级是Step，这个值是不断增加的，且不会超过限制级别
        islandinfo.InvadePlayerId = "resource" + (int)islandinfo.BaseType + "_" + islandinfo.ResourceStep;
        islandinfo.CurrentLoot = null;
        islandinfo.InvadeLevel = islandinfo.ResourceLevel;
        islandinfo.InvadeName = "Resource base";
        islandinfo.InvadedTime = ServerTime.UtcTimestamp;
        // Bumps the data version after the change.
        NetworkDataAcquisition.LogonUserJson.Version++;
    }

    /// <summary>
    /// 是不是资源岛
    /// </summary>
    /// <param name="baseType"></param>
    /// <returns></returns>
    public static bool IslandIsResource(BaseType baseType)
    {
        // Only these four base types count as resource islands; both overloads and the island
        // lists below rely on this test.
        if (baseType == BaseType.Gold
            || baseType == BaseType.Iron
            || baseType == BaseType.Stone
            || baseType == BaseType.Wood)
        {
            return true;
        }

        return false;
    }
    /// <summary>
    /// 当且仅当资源岛时返回当前值，否则返回 -1
    /// </summary>
    /// <param name="islandId"></param>
    /// <returns></returns>
    public static int IslandIsResource(string islandId)
    {
        // Returns the number after the underscore for a resource island, and -1 for an unknown or
        // non-resource island.
        var islandInfo = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.FirstOrDefault(c => c.IslandId == islandId);
        if (islandInfo == null)
        {
            return -1;
        }

        if (IslandIsResource(islandInfo.BaseType))
        {
            // For example, "Island_12" splits into "Island" and "12", and the method returns 12.
            var a = islandId.Split('_');
            int index = -1;
            // int.TryParse sets the value to 0 when it fails, so a non-numeric suffix returns 0,
            // not -1.
            int.TryParse(a[1], out index);
            return index;
        }

        return -1;
    }
    /// <summary>
    /// 获取某一个资源岛的列表
    /// </summary>
    /// <param name="resourcetype"></param>
    /// <returns></returns>
    public List<MapIslandsInfo> GetUserResourceIsland(BaseType resourcetype)
    {
        // Resource islands of one given type that the user owns.
        var mapZones = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.Where(zone => zone.BaseType == resourcetype
            && zone.OwnerType == OwnerType.User)
            .ToList();

        return mapZones;
    }

    /// <summary>
    /// Picks an NPC for a base layout. It first tries a random NPC whose ExpLevel lies within a
    /// window around the last victory level, capped by headquarters level. Otherwise it returns the
    /// first NPC in config order with a level from 5 to 60, or null.
    /// </summary>
    public NPC GetRandomNPC(string preview)
    {
        // Two skin names are folded onto the layout names that the NPC configs use.
        if (preview == "small_b_2")
            preview = "small_b";

        if (preview == "mainland_a_b")
            preview = "mainland_b";
        //获取npc列表
        //随机抽取一个npc
        //获取上次战斗等级+-2之间的直接返回，否则+-5，否则返回等级所在的数组片段中的第一个
        List<NPC> nlist = new List<NPC>();
        int _victoryLevel = NetworkDataAcquisition.LogonUserJson.UserBase.VictoryLevel;//匹配上次战斗的npc

        int _hq = NetworkDataAcquisition.LogonUserJson.Headquarters;//获取自己基地等级
        // A headquarters level of 0 is treated as 10.
        _hq = _hq == 0 ? 10 : _hq;//天坑，手欠，改掉总是忘记

        // Cap on the matched level by headquarters tier. For example, level 8 gives 8 * 2.0 = 16,
        // level 12 gives ceil(26.4) = 27 and level 20 gives 60.
        int _hqsize = 0;

        //最高匹配
        if (_hq <= 8) _hqsize = (int)Math.Ceiling(_hq * 2.0f);
        else if (_hq <= 13) _hqsize = (int)Math.Ceiling(_hq * 2.2f);
        else if (_hq <= 15) _hqsize = (int)Math.Ceiling(_hq * 2.5f);
        else if (_hq <= 18) _hqsize = (int)Math.Ceiling(_hq * 2.7f);
        else _hqsize = (int)Math.Ceiling(_hq * 3.0f);

        // For example, victory level 35 with headquarters level 12 is capped to 27.
        _victoryLevel = Math.Min(_victoryLevel, _hqsize);//可匹配项

        //随机数
        int _zone = 2;
        // Window half-width: 2 up to level 30, 3 above 30 and 5 above 40. Level 27 therefore
        // matches ExpLevel 25 to 29.
        if (_victoryLevel > 30) _zone = 3;
        if (_victoryLevel > 40) _zone = 5;

        if (NetworkDataAcquisition.NPCConfigs != null)
        {
            foreach (var npc in NetworkDataAcquisition.NPCConfigs)
            {
                if (npc.BaseLevelFile == preview)
                {
                    for (int i = -_zone; i <= _zone; i++)
                    {
                        // NPCs with ExpLevel 0 or named "Resource base" are never chosen.
                        if (npc.ExpLevel == 0 || npc.Taskname == "Resource base")
                            continue;

                        // An NPC's level equals at most one value of i, so each NPC is added at
                        // most once.
                        if (npc.ExpLevel == _victoryLevel + i)
                        {
                            nlist.Add(npc);
                        }
                    }
                }
            }
        }

        if (nlist.Count != 0)
        {
            NPC npc = nlist[UnityEngine.Random.Range(0, nlist.Count - 1)];
            return npc;
        }
        else
        {
            // The fallback returns the first layout match, in config order, whose level is from 5
            // to 60; it does not look for the highest level.
            foreach (var npc in NetworkDataAcquisition.NPCConfigs)
            {
                if (npc.BaseLevelFile == preview)
                {
                    for (int i = 60; i >= 5; i--)
                    {
                        if (npc.ExpLevel == 0 || npc.Taskname == "Resource base")
                            continue;

                        if (npc.ExpLevel == i)
                        {
                            return npc;
                        }
                    }
                }
            }
        }
        return null;
    }
    //雷达关联的神魔岛NPC进攻
    private int GetMaxInvade()
    {
        // Capacity of player-held islands by radar level: 1 gives 2, 2 gives 3, 3 gives 4, 4 to 15
        // gives 2r - 3 (10 gives 17), and above 15 gives 30. A radar of 0 gives -3, so Invade
        // breaks out at once.
        var _masnc = NetworkDataAcquisition.LogonUserJson.Radar;
        if (_masnc == 1)
            return 2;
        if (_masnc == 2)
            return 3;
        if (_masnc == 3)
            return 4;
        if (_masnc <= 15)
            return _masnc * 2 - 3;
        return 30;
    }
    private int GetCurrentInvade()
    {
        // Counts islands with BaseType value 0 that a player holds; Invade compares this with the
        // capacity above.
        var _zone = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.Count(_mzu => _mzu.BaseType == 0 && _mzu.OwnerType == OwnerType.OtherPlayer);
        return _zone;
    }
    private int GetCurrentNpcInvade()
    {
        int _zone = 0;
        // Counts NPC-held islands with BaseType value 0 across unlocked zones of the user map.
        foreach (var _mzu in NetworkDataAcquisition.LogonUserJson.UserMap.MapZoneUserInfos)
        {
            if (_mzu.isUnlocked)
            {
                foreach (var _iuser in _mzu.MapIslands)
                {
                    if (_iuser.BaseOnIsland.BaseType == 0 && _iuser.BaseOnIsland.OwnerType == OwnerType.NormalAI && _iuser.BaseOnIsland.OwnerType != OwnerType.BossAI)
                    {
                        _zone += 1;
                    }
                }
            }
        }
        return _zone;
    }
    //掠夺资源岛
    private List<MapIslandsInfo> GetFreeIslandForUser()
    {


        // Free islands are those with BaseType value 0 and OwnerType value 0 whose LimitLevel is
        // not above the user's level.
        var mapZones = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.Where(mzu => ((int)mzu.BaseType == 0 && (int)mzu.OwnerType == 0 && !(NetworkDataAcquisition.LogonUserJson.UserBase.Level < mzu.LimitLevel))).ToList();
        return mapZones;
    }
    #endregion

    #region 引导相关
    /// <summary>
    /// Starts a tutorial step on a fresh LeaderCanvas when none is showing (ShowLeaderType is
    /// EnterHome) and the controller allows this type, or when LeaderStep is 5 and the type is
    /// AttackAnimation.
    /// </summary>
    public bool CheckLeader(LeaderType type)
    {
        if (NetworkDataAcquisition.LogonUserJson == null
            || NetworkDataAcquisition.LogonUserJson.UserBase == null
            || NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo == null)
        {
            return false;
        }

        //引导信息说完了，后面的东西都不需要了
        if (NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.FinishNewer && type != LeaderType.FirstLogin)
        {
            // After the tutorial is finished, only FirstLogin can reach the checks below.
            return false;
        }

        if ((ShowLeaderType == LeaderType.EnterHome && _leaderController.CheckLeader(type)) || (LeaderStep == 5 && type == LeaderType.AttackAnimation))
        {
            currentLeader = type;
            ShowLeaderType = type;

            // Instantiates a new canvas on every successful check, even when one already exists.
            _leaderCanvas = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/New/LeaderCanvas"), Vector3.zero, Quaternion.identity);
            // LeaderStep 5 starts the step at 5 and is then reset to 0, so the jump happens once.
            if (LeaderStep == 5)
            {
                _leaderCanvas.GetComponent<LeaderCanvas>().StartLead(type, 5);
                LeaderStep = 0;
            }
            else
            {
                _leaderCanvas.GetComponent<LeaderCanvas>().StartLead(type);
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// Same gate as CheckLeader without the null guards and the LeaderStep shortcut; it reuses an
    /// existing canvas and passes the given step.
    /// </summary>
    public bool CheckBattleGuide(LeaderType type, int step = 0)
    {
        if (NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.FinishNewer)
        {
            return false;
        }
        if (ShowLeaderType == LeaderType.EnterHome && _leaderController.CheckLeader(type))
        {
            currentLeader = type;
            ShowLeaderType = type;

            if (_leaderCanvas == null)
            {
                _leaderCanvas = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/New/LeaderCanvas"), Vector3.zero, Quaternion.identity);
            }
            if (LeaderStep == 5)
            {
                _leaderCanvas.GetComponent<LeaderCanvas>().StartLead(type, 5);
                LeaderStep = 0;
            }
            else
            {
                _leaderCanvas.GetComponent<LeaderCanvas>().StartLead(type, step);
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// Needs a live _leaderCanvas from an earlier check.
    /// </summary>
    public void FinishOneNewGuider(LeaderType type)
    {
        _leaderCanvas.GetComponent<LeaderCanvas>().FinishOneNewGuider(type);
    }
    #endregion

    /// <summary>
    /// Destroys the children from last to first. Destroy takes effect at the end of the frame, so
    /// childCount stays the same during the loop.
    /// </summary>
    public void DestroyObjChild(Transform father)
    {
        int i = father.childCount - 1;
        for (; i >= 0; i--)
        {
            UnityEngine.Object.Destroy(father.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// EnterHome is the idle value that the tutorial checks require before they start a step.
    /// </summary>
    public LeaderType ShowLeaderType = 0;
    /// <summary>
    /// A value of 5 makes the next tutorial start jump to step 5; the check then resets it to 0.
    /// </summary>
    public int LeaderStep = 0;
    private GameObject _leaderCanvas;

    /// <summary>
    /// Installs the log hook, loads the NPC list from the bundled resource, starts the two upload
    /// timers and sets up worker products and bind state.
    /// </summary>
    void Start()
    {
        //异常处理，这个可以捕获到内部无法捕获到的错误
        Application.RegisterLogCallback(OnLog);

        //加载常规性的数据
        NPCs = JsonHelper.ToObjects<List<NPC>>(Resources.Load<TextAsset>("Data/MapZoneIndex").text);

        // User data upload attempt every 10 seconds, first after 2 seconds; UploadDataRepeat
        // decides whether to upload.
        InvokeRepeating("UploadDataRepeat", 2, 10);
        
        // Tracking upload attempt every 60 seconds, first after 5 seconds, once loading is
        // complete.
        InvokeRepeating("UploadTrackingData", 5, 60);       //每60秒，上传一次tracking信息（待获取ServerTime）

        // Prices come from UnityConfig.WorkerPrice at indices 0 and 1, so that array needs at
        // least two entries.
        Workers = new GoodsModel[]
        {
            new GoodsModel() {Count = 1, Price = UnityConfig.WorkerPrice[0].ToString(), ProductId = "1228"},
            new GoodsModel() {Count = 1, Price = UnityConfig.WorkerPrice[1].ToString(), ProductId = "1229"}
        }; 
        // The device identifier is stored as the bind device id that is used when logging in
        // again.
        UserBindState = new BindState()
        {
            BindAccount = string.Empty,
            BindDeviceId = SystemInfo.deviceUniqueIdentifier,
            Error = string.Empty
        };
    }

    //获取排行榜内容
    public void GetRank()
    {
        // A board is requested only when it is empty and no request for it is in flight.
        if (LocalRankList == null || !LocalRankList.Any())
        {
            if (!GettingLocalRankList)
            {
                GettingLocalRankList = true;
                DownloadLocalRankAction();
            }
        }
        if (GlobalRankList == null || !GlobalRankList.Any())
        {
            if (!GettingGlobalRankList)
            {
                GettingGlobalRankList = true;
                DownloadGlobalRankAction();
            }
        }
    }
    /// <summary>
    /// Applies a local rank reply on the main thread. It removes entries without a player id or
    /// with level 0, stores the board and updates the player's own local rank.
    /// </summary>
    private void GetLocalRank(DownloadRankResponse x, Exception e)
    {
        Loom.QueueOnMainThread(() =>
        {
            if (e == null)
            {
                switch (x.ErrorCode)
                {
                    case DDayError.Unknown:
                        AEDebugger.Info("获取本地排行榜 - 未知错误！");
                        break;
                    case DDayError.None:
                        List<PlayerData> result = x.RankList.ToList();

                        // Stepping back after RemoveAt keeps the next entry from being skipped.
                        for (int i = 0; i < result.Count; i++)
                        {
                            if (string.IsNullOrEmpty(result[i].PlayerId) || result[i].Level == 0)
                            {
                                result.RemoveAt(i);
                                i--;
                            }
                        }

                        Current.LocalRankList = result.ToArray();

                        if (x.MyPlayerData != null)
                        {
                            if (Current.MyRank.ContainsKey(DDayRankType.Local))
                            {
                                Current.MyRank[DDayRankType.Local] = x.MyPlayerData;
                            }
                            else
                            {
                                Current.MyRank.Add(DDayRankType.Local, x.MyPlayerData);
                            }
                        }
                        // The flag is cleared only on success here, so after an error GetRank will
                        // not request this board again.
                        GettingLocalRankList = false;
                        AEDebugger.Info("获取本地排行榜成功！");
                        break;
                    default:
                        AEDebugger.Info("获取本地排行榜 - 未知错误！");
                        break;
                }
            }
            else
            {
                AEDebugger.Info("获取本地排行榜错误 - " + e.Message);
            }

        });
    }
    /// <summary>
    /// Global board version of GetLocalRank, with the same filter and flag handling.
    /// </summary>
    private void GetGlobalRank(DownloadRankResponse x, Exception e)
    {
        Loom.QueueOnMainThread(() =>
        {
            if (e == null)
            {
                switch (x.ErrorCode)
                {
                    case DDayError.Unknown:
                        AEDebugger.Info("获取全球排行榜 - 未知错误！");
                        break;
                    case DDayError.None:
                        List<PlayerData> result = x.RankList.ToList();

                        for (int i = 0; i < result.Count; i++)
                        {
                            if (string.IsNullOrEmpty(result[i].PlayerId) || result[i].Level == 0)
                            {
                                result.RemoveAt(i);
                                i--;
                            }
                        }

                        Current.GlobalRankList = result.ToArray();

                        if (x.MyPlayerData != null)
                        {
                            if (Current.MyRank.ContainsKey(DDayRankType.Global))
                            {
                                Current.MyRank[DDayRankType.Global] = x.MyPlayerData;
                            }
                            else
                            {
                                Current.MyRank.Add(DDayRankType.Global, x.MyPlayerData);
                            }
                        }
                        GettingGlobalRankList = false;
                        AEDebugger.Info("获取全球排行榜成功！");
                        break;
                    default:
                        AEDebugger.Info("获取全球排行榜 - 未知错误！");
                        break;
                }
            }
            else
            {
                AEDebugger.Info("获取全球排行榜错误 " + e.Message);
            }
        });
    }


    //在线计时
    private float waitTime;
    /// <summary>
    /// Runs each frame: it ticks the online time once per second, logs the player out after 300
    /// idle seconds unless a battle or replay is running, and advances the loading state machine.
    /// </summary>
    void Update()
    {
        // While the update prompt is open, nothing below runs.
        if (updategame)
        {
            return;
        }
        if (kickOutUser == false)
        {
            waitTime += Time.deltaTime;
            // Resetting to 0 instead of subtracting 1 drops the fraction, so the timer runs
            // slightly slow.
            if(waitTime>=1.0f)
            {
                waitTime = 0;
                FormatOnLineTimeText = FormatOnLineTimeText_Time;
            }
        }
        //判断5分钟后AFK
        if (LoginGame)//已经登陆进来了
        {
            // Idle time is counted only after login; the check runs once the idle time is over 300
            // seconds.
            if (_AFKTime > _noActiveTime && kickOutUser == false)
            {
                // During an attack, a replay or a revenge, idle time is reset instead of logging
                // out.
                if (Islands.CurrentLanding == LandingType.Attack || Islands.CurrentLanding == LandingType.Replay || Islands.CurrentLanding == LandingType.Revenge)
                {
                    _AFKTime = 0;
                    return;
                }
                else
                {
                    // A dimming panel is created if needed and shown over the interface before the
                    // idle prompt.
                    if (CommonRoot.Instance != null)
                    {
                        if (DisablePanel.Instance == null)
                        {
                            DynamicPanelController.Instance.CreatePanel("DisablePanel", CommonRoot.Instance.transform);
                        }
                        DisablePanel.Instance.Show();
                    }

                    // Clearing LoginGame stops further idle checks, and kickOutUser stops the
                    // timer and the uploads.
                    LoginGame = false;
                    kickOutUser = true;
                    if (DDayNetClient != null)
                    {

                        // Logout is sent before the client is disposed, while the connection still
                        // exists.
                        OnlineActionHelper.Logout();
                        DDayNetClient.Dispose();
                    }

                    if (WorldUIPanel.Instance != null)
                    {
                        WorldUIPanel.Instance.SetClose(true);
                    }

                    // The prompt's button runs OnButtonAFKClick, which reloads the Loading scene.
                    var obj = (GameObject)Instantiate(Resources.Load("Prefabs/New/AFKCanvas"), Vector3.zero, Quaternion.identity);
                    obj.transform.name = "AFKCanvas";
                    var button = obj.transform.FindChild("Frame").FindChild("Button").GetComponent<Button>();
                    button.onClick.AddListener(OnButtonAFKClick);
                }
            }
            else
            {
                // Idle time grows only while the idle limit has not been passed.
                _AFKTime += Time.deltaTime;
            }
        }

        // 资源加载步骤
        if (Step == 1)
        {
            // Each odd Step starts one config download and moves Step to the next even value, so
            // the download starts only once. Nothing in Update moves Step on from an even value,
            // so the next stage waits until Step is set to the next odd number.
            Step = 2;
            NetworkDataAcquisition.GetVersionManager();
        }
        else if (Step == 3)
        {
            Step = 4;
            NetworkDataAcquisition.GetVariableConfig();
        }
        else if (Step == 5)
        {
            Step = 6;
            NetworkDataAcquisition.GetAttackToolsConfig();
        }
        else if (Step == 7)
        {
            Step = 8;
            NetworkDataAcquisition.GetBaseConfig();
        }
        else if (Step == 9)
        {
            Step = 10;
            NetworkDataAcquisition.GetDefensiveBuildingsConfig();
        }
        else if (Step == 11)
        {
            Step = 12;
            NetworkDataAcquisition.GetEconomyBuildingsConfig();
        }
        else if (Step == 13)
        {
            Step = 14;
            NetworkDataAcquisition.GetSupportBuildingsConfig();
        }
        else if (Step == 15)
        {
            Step = 16;
            NetworkDataAcquisition.GetNaturalProductsConfig();
        }
        else if (Step == 17)
        {
            Step = 18;
            NetworkDataAcquisition.GetDecorativeBuildingsConfig();
        }
        else if (Step == 19)
        {
            Step = 20;
            NetworkDataAcquisition.GetTroopsConfig();
        }
        else if (Step == 21)
        {
            Step = 22;
            NetworkDataAcquisition.GetMapIslandsConfig();
        }
        else if (Step == 23)
        {
            Step = 24;
            NetworkDataAcquisition.GetNPCConfig();
        }
        else if (Step == 25)
        {
            Step = 26;
            NetworkDataAcquisition.GetBuildingsConfig();
        }
        else if (Step == 27)
        {
            Step = 28;
            NetworkDataAcquisition.GetArmoryTechnologyConfig();
        }
        else if (Step == 29)
        {
            Step = 30;
            NetworkDataAcquisition.GetAchievementsConfig();
        }
        else if (Step == 31)
        {
            Step = 32;
            NetworkDataAcquisition.GetDoctorConfig();
        }
        else if (Step == 33)
        {
            Step = 34;
            NetworkDataAcquisition.GetGemConfig();
        }
        else if (Step == 35)
        {
            Step = 36;
            NetworkDataAcquisition.GetGemTechnologyConfig();
        }
        else if (Step == 37)
        {
            Step = 38;
            // Step 37 is the last stage handled here; it downloads the user info.
            NetworkDataAcquisition.GetUserInfo();
        }
    }

    /// <summary>
    /// Shows the update prompt once and sets updategame, which freezes Update until the prompt's
    /// button is clicked.
    /// </summary>
    public void UpdateGame()
    {
        if (updategame)
        {
            return;
        }
        updategame = true;
        var obj = (GameObject)Instantiate(Resources.Load("Prefabs/New/UpdateGame"), Vector3.zero, Quaternion.identity);
        var button = obj.transform.FindChild("Frame").FindChild("Button").GetComponent<Button>();
        button.onClick.AddListener(OnButtonUpdateGameClick);
    }
    /// <summary>
    /// Clears updategame so Update runs again, then opens the store page.
    /// </summary>
    private void OnButtonUpdateGameClick()
    {
        updategame = false;
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.drasavex.Strategy.DDay");
    }
    /// <summary>
    /// Finger-down events reset the idle timer; the handler is added here and removed in OnDisable
    /// so it is never subscribed twice.
    /// </summary>
    void OnEnable()
    {
        FingerGestures.OnFingerDown += FingerGestures_OnFingerDown;
    }

    void OnDisable()
    {
        FingerGestures.OnFingerDown -= FingerGestures_OnFingerDown;
    }





    /// <summary>
    /// Disposes the connection on pause and reloads the Loading scene on resume, except during a
    /// purchase.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (isPurchase)
        {
            return;
        }

        if (pause)
        {
            // The flag lets the matching resume know that the connection was torn down.
            _deactivated = true;
            NetworkDataAcquisition.Progress = 0;
            DDayNetClient.Dispose();
        }
        else
        {
            // A resume without an earlier pause, or one during a purchase, does nothing.
            if (!_deactivated)
            {
                return;
            }

            _deactivated = false;
            Islands.CurrentLanding = LandingType.Home;
            NetworkDataAcquisition.Progress = 0;
            // The app goes home and restarts loading from progress 0.
            Application.LoadLevel("Loading");
        }
    }

    void FingerGestures_OnFingerDown(int fingerIndex, Vector2 fingerPos)
    {
        ClearAFK();
    }
    /// <summary>
    /// 清除AFK时间
    /// </summary>
    public void ClearAFK()
    {
        // Called from any finger-down, so touching the screen postpones the idle logout.
        _AFKTime = 0;
    }

    /// <summary>
    /// Staggers the durations by position: three objects get 0.2, 0.4 and 0.6 seconds.
    /// </summary>
    public void PopupButton(List<GameObject> _objects)
    {
        for (int i = 0; i < _objects.Count; i++)
        {
            this.PopupButton(_objects[i], 0.2f * (i + 1));
        }
    }
    /// <summary>
    /// Staggers like the overload above, but every object grows to the same uniform scale.
    /// </summary>
    public void PopupButton(List<GameObject> _objects, float _scale)
    {
        for (int i = 0; i < _objects.Count; i++)
        {
            this.PopupScaleButton(_objects[i], 0.2f * (i + 1), _scale);
        }
    }
    public void PopupButton(GameObject _object)
    {
        this.PopupButton(_object, 0.2f);
    }
    /// <summary>
    /// The current scale is saved before it is set to zero, so the object grows back to its own
    /// size.
    /// </summary>
    public void PopupButton(GameObject _object, float _time)
    {
        Vector3 v = _object.transform.localScale;
        _object.transform.localScale = Vector3.zero;
        iTween.ScaleTo(_object, iTween.Hash("scale", v, "time", _time, "easetype", iTween.EaseType.easeOutElastic));
    }
    public void PopupScaleButton(GameObject _object, float _time, float _scale)
    {
        PopupScaleButton(_object, _time, new Vector3(_scale, _scale, _scale));
    }
    /// <summary>
    /// Sets the scale to zero and grows the object to the given scale with an elastic ease.
    /// </summary>
    public void PopupScaleButton(GameObject _object, float _time, Vector3 _scale)
    {
        _object.transform.localScale = Vector3.zero;
        iTween.ScaleTo(_object, iTween.Hash("scale", _scale, "time", _time, "easetype", iTween.EaseType.easeOutElastic));
    }

    /// <summary>
    /// Every resource island, whoever owns it.
    /// </summary>
    public List<MapIslandsInfo> GetAllResourceIsland()
    {
        var mapZones = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.Where(c => IslandIsResource(c.BaseType)).ToList();

        return mapZones;
    }

    /// <summary>
    /// Resource islands of any of the four types that the user owns.
    /// </summary>
    public List<MapIslandsInfo> GetUserResourceIsland()
    {
        var mapZones = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.Where(c => IslandIsResource(c.BaseType) && c.OwnerType == OwnerType.User).ToList();

        return mapZones;
    }


    /// <summary>
    /// 获取用户主基地
    /// </summary>
    /// <returns></returns>
    public MapIslandsInfo GetUserBase(string islandId)
    {
        // The island with the given id, or null if there is none.
        MapIslandsInfo mz = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.FirstOrDefault(c => c.IslandId == islandId);
        return mz;
    }

    /// <summary>
    /// Moves the tutorial forward one step, creating the canvas first if it does not exist.
    /// </summary>
    public void GoonLeader()
    {
        if (_leaderCanvas == null)
        {
            _leaderCanvas = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/New/LeaderCanvas"), Vector3.zero, Quaternion.identity);
        }
        _leaderCanvas.GetComponent<LeaderCanvas>().OnButtonNextClick();
    }
    /// <summary>
    /// Jumps the tutorial to the given step, creating the canvas first if it does not exist.
    /// </summary>
    public void GoonLeaderStep(int step)
    {
        if (_leaderCanvas == null)
        {
            _leaderCanvas = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/New/LeaderCanvas"), Vector3.zero, Quaternion.identity);
        }
        _leaderCanvas.GetComponent<LeaderCanvas>().OnJumpLeaderStep(step);
    }

    /// <summary>
    /// Prepares the connection. The first call adds helper components, creates the client, the
    /// clock and the warning canvas, and wires events; every call then fetches the server address,
    /// which leads to a connect.
    /// </summary>
    public void Activate()
    {
        // Before the loaded data is in use (progress 0.5 or below), an existing client is set back
        // to waiting.
        if (DDayNetClient != null && NetworkDataAcquisition.Progress <= 0.5f)
        {
            DDayNetClient.ClientStatus = ClientStatus.WaitConnecting;
        }
        if (!_activated)
        {
            _activated = true;

            // The Loom component is added here, so the QueueOnMainThread calls in the handlers
            // depend on Activate having run.
            _leaderController = gameObject.AddComponent<LeaderController>();
            gameObject.AddComponent<Loom>();
            DDayNetClient = new DDayNetClient();
            ServerTime = gameObject.AddComponent<NetworkTime>();

            // The warning canvas is kept across scene loads, as this object is.
            var warning = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/New/WarningCanvas"), Vector3.zero, Quaternion.identity);
            DontDestroyOnLoad(warning);
            WaringMessager = warning.GetComponent<WarningMessage>();

            // Everything good to go!!!
            print(SystemInfo.deviceUniqueIdentifier);
            // Events are wired only in the first call, so handlers are never attached twice.
            DDayNetClient.Connected += BoomBeachNetClient_Connected;
            DDayNetClient.Disconnected += BoomBeachNetClient_Disconnected;
            DDayNetClient.Notified += DDayNetClient_Notified;
            // Gives QuitEvent a subscriber; OnQuit acts only when one exists.
            QuitEvent += (sender, e) => Application.Quit();
            // A null event argument, as OnSendEmail passes, sends an empty body.
            SendEmailEvent += (sender, e) => AndroidManager.Instance.OnBtnMail(e == null ? string.Empty : e.Error.Message + "\n" + e.stackTrace);

            DDAddressGet();
        }
        else
        {
            DDAddressGet();
        }
    }

    /// <summary>
    /// Downloads the server address config and falls back to a default NetAddress when the download
    /// or the parsing fails. It then connects only if loading has not passed 0.5.
    /// </summary>
    private void DDAddressGet()
    {
        Http.DownloadString(new Uri("http://configserver.example/config/address"), (e, content, state) =>
        {
            if (e != null)
            {
                // Network error: a default address is used.
                AEDebugger.Info("获取域名失败，使用默认地址进行游戏  " + e.Message.ToString());

                NetAddress = new NetAddress();
            }
            else
            {
                try
                {
                    NetAddress = JsonHelper.ToObjects<NetAddress>(content);

                    // The parsed address goes through NetAddress.CheckNetAddress; any exception in
                    // parsing or checking falls back to the default.
                    NetAddress = global::NetAddress.CheckNetAddress(NetAddress);

                }
                catch
                {
                    NetAddress = new NetAddress();
                }
            }

            // Progress is set to 0.05 before connecting, so a second call in the same phase still
            // passes this test.
            if (NetworkDataAcquisition.Progress <= 0.5f)
            {
                NetworkDataAcquisition.Progress = 0.05f;
                DDayNetClient.Connect();
            }

        });
    }

    



    /// <summary>
    /// Handles server notices. The code string is parsed as a DDayError: being kicked by an attack
    /// or the end of a combat disposes the client and reloads loading; a kick of the user shows a
    /// prompt and dims the interface.
    /// </summary>
    private void DDayNetClient_Notified(object sender, string errorCode)
    {
        if (!string.IsNullOrEmpty(errorCode))
        {
            var _code = Convert.ToInt32(errorCode, CultureInfo.InvariantCulture);
            // Enum.Parse accepts the numeric string and maps it to the enum value with that
            // number.
            var _eReason = (DDayError)Enum.Parse(typeof(DDayError), errorCode);
            switch (_eReason)
            {
                // The kick flag is set so the disconnect handler does not try to reconnect when
                // the client closes.
                case DDayError.KickedByAttacked:
                    kickOutUser = true;
                    DDayNetClient.Dispose();
                    Loom.QueueOnMainThread(() =>
                    {
                        NetworkDataAcquisition.Progress = 0;
                        Islands.CurrentLanding = LandingType.Home;
                        Application.LoadLevel("Loading");
                    });
                    break;
                // A combat end reloads like an attack kick but leaves kickOutUser unchanged.
                case DDayError.CombatEnd:
                    DDayNetClient.Dispose();
                    Loom.QueueOnMainThread(() =>
                    {
                        NetworkDataAcquisition.Progress = 0;
                        Islands.CurrentLanding = LandingType.Home;
                        Application.LoadLevel("Loading");
                    });
                    break;
                // The connection is not disposed here; the prompt's button runs OnButtonAFKClick,
                // which reloads.
                case DDayError.KickUser:
                    kickOutUser = true;
                    Loom.QueueOnMainThread(() =>
                    {
                        (UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/New/KickUserCanvas"), Vector3.zero, Quaternion.identity) as GameObject)
                        .transform.FindChild("Frame").FindChild("Button")
                        .GetComponent<Button>()
                        .onClick.AddListener(OnButtonAFKClick);

                        //创建一个半透明的蒙板盖在界面上
                        if (CommonRoot.Instance != null)
                        {
                            if (DisablePanel.Instance == null)
                            {
                                DynamicPanelController.Instance.CreatePanel("DisablePanel", CommonRoot.Instance.transform);
                            }
                            DisablePanel.Instance.Show();
                        }
                    });
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Uploads only when loading is complete, the user is not kicked, not visiting another user and
    /// not in an attack or a revenge.
    /// </summary>
    private void UploadDataRepeat()
    {
        if (NetworkDataAcquisition.Progress >= 1 && !kickOutUser && !AttackScene.IsVisitOtherUser && Islands.CurrentLanding != LandingType.Attack && Islands.CurrentLanding != LandingType.Revenge)
        {
            NetworkDataAcquisition.LogonUserJson.Upload();
        }
    }

    /// <summary>
    /// tracking数据每一分钟尝试一次上传
    /// </summary>
    void UploadTrackingData()
    {
        // Tracking is sent only after loading is complete.
        if (NetworkDataAcquisition.Progress >= 1)
        {
            TrackingHelper.RepeatSendData();
        }
    }

    /// <summary>
    /// 立即上传用户数据
    /// </summary>
    public void UploadDataImmediately(Action<bool> callback = null)
    {
        // The upload starts in a coroutine so it runs one frame later on the main thread.
        StartCoroutine(UploadUserData(callback));
    }

    /// <summary>
    /// 立即上传其他数据
    /// </summary>
    /// <param name="callback"></param>
    public void UploadOthersDataImmediately(Action<bool> callback)
    {
        StartCoroutine(UploadOtherData(callback));
    }

    IEnumerator UploadUserData(Action<bool> callback)
    {
        // Yielding 0 waits one frame before the upload.
        yield return 0;
        NetworkDataAcquisition.UploadUserInfo(callback);
        AEDebugger.Info("立刻上传数据");
    }

    IEnumerator UploadOtherData(Action<bool> callback)
    {
        yield return 0;
        NetworkDataAcquisition.UploadOtherUserInfo(callback);
        AEDebugger.Info("立刻上传其他玩家数据");
    }

    /// <summary>
    /// Resets the idle and kick state, hides the dimming panel, reopens the world interface and
    /// restarts from the Loading scene at progress 0.
    /// </summary>
    public void OnButtonAFKClick()//退出，被AFK，被踢
    {
        if (DisablePanel.Instance != null)
        {
            DisablePanel.Instance.Hide();
        }

        // The client is set to waiting before the reload so the loading scene connects again.
        DDayNetClient.ClientStatus = ClientStatus.WaitConnecting;

        if (WorldUIPanel.Instance != null)
        {
            WorldUIPanel.Instance.SetClose(false);
        }

        _AFKTime = 0;
        kickOutUser = false;
        NetworkDataAcquisition.Progress = 0;
        Islands.CurrentLanding = LandingType.Home;
        Application.LoadLevel("Loading");
    }

    /// <summary>
    /// unity异常捕获机制
    /// </summary>
    /// <param name="message"></param>
    /// <param name="stacktrace"></param>
    /// <param name="type"></param>
    private void OnLog(string message, string stacktrace, LogType type)
    {
        //升级了unity后，此方法可以获取到各种状况下的更新意外，此前反馈的所有错误在此已有更好的机制捕获基础错误，本方法用于意外获取问题使用

        if (type == LogType.Exception)
        {
            //在此捕获断开服务器的异常
            if (message.StartsWith("DisconnectedException"))
            {
                // Only exception logs are handled. A message that starts with
                // DisconnectedException leads to a reconnect, and any other exception raises
                // SendEmailEvent with the message and stack.
                AEDebugger.Info("断开连接异常信息:" + message);
                AEDebugger.Info("断开连接异常堆栈信息:" + stacktrace);

                // One reconnect is attempted outside the Loading scene; once tryconnect is set, or
                // inside the Loading scene, the warning is shown and loading starts again.
                if (Application.loadedLevelName != "Loading" && !tryconnect)
                {
                    if (DDayNetClient.ClientStatus == ClientStatus.Login)
                    {
                        DDayNetClient.ClientStatus = ClientStatus.WaitConnecting;
                    }
                    // The flag is set before Connect, so a second disconnect during this attempt
                    // falls to the warning branch.
                    tryconnect = true;
                    AEDebugger.Info("被踢重连尝试 Exception");
                    DDayNetClient.Connect();
                }
                else
                {
                    // The warning goes through WaringMessager, which Activate creates.
                    WaringMessager.NewMessage(DDayLocalization.GetString("You have lost connection with the server. Check your internet and try again."), false);
                    Application.LoadLevel("Loading");
                }

            }
            else //除断开连接以外的异常，将联系开发人员
            {
                AEDebugger.Info("闪退，发邮件");
                // Without a subscriber the exception is only logged.
                if (SendEmailEvent != null)
                {
                    SendEmailEvent(null, new SendEmailEventArgs()
                    {
                        Error = new Exception(message),
                        stackTrace = stacktrace
                    });
                }
            }
        }
    }

    void ServerTime_Synchronized(object sender, NetworkTimeEventArgs e)
    {
    }
    /// <summary>
    /// On the main thread, clears the kick flag. During loading it forwards to Connected; after
    /// loading it logs in again with the device id, country and IP. Without subscribers, a failed
    /// reconnect shows the warning and reloads.
    /// </summary>
    void BoomBeachNetClient_Connected(object sender, Exception error)
    {
        Loom.QueueOnMainThread(() =>
        {
            kickOutUser = false;
            // Whether Connected has subscribers is the switch between forwarding or logging in
            // again, and the warning branch.
            if (Connected != null)
            {
                if (NetworkDataAcquisition.Progress < 1)
                {
                    _AFKTime = 0;
                    Connected(sender, error);
                }
                else
                {
                    string country = string.Empty;
                    country = Current.Country;
                    // The reply goes to ReLogin, which restores the Login status or shows the
                    // timeout prompt.
                    OnlineActionHelper.Login(UserBindState.BindDeviceId, country, IpHelper.GetIpAddress(), ReLogin);
                }
            }
            else if (tryconnect && error != null)
            {
                // Runs only after a reconnect attempt that reported an error.
                WaringMessager.NewMessage(DDayLocalization.GetString("You have lost connection with the server. Check your internet and try again."), false);
                Application.LoadLevel("Loading");
            }
        });
    }

    /// <summary>
    /// Reads ErrorCode from the login JSON. "0" marks the client logged in; anything else shows the
    /// timeout prompt after 0.1 seconds.
    /// </summary>
    void ReLogin(string content)
    {
        var _json = JObject.Parse(content);
        // A reply without ErrorCode makes the indexer return null, so ToString throws here.
        if (_json["ErrorCode"].ToString() == "0")
        {
            DDayNetClient.ClientStatus = ClientStatus.Login;
        }
        else
        {
            // The short delay shows the prompt almost at once.
            StartCoroutine(OnTimeOut(0.1f));
        }
    }

    /// <summary>
    /// Set while a timeout prompt is pending so DelayTimeOut does not open a second one; cleared by
    /// the prompt's button.
    /// </summary>
    bool delaytime = false;

    /// <summary>
    /// On the main thread, logs out and then opens the timeout prompt after 3 seconds, unless the
    /// user is kicked or a prompt is already pending.
    /// </summary>
    public void DelayTimeOut()
    {
        Loom.QueueOnMainThread(() =>
            {
                // Logout is sent even when the prompt is then skipped.
                OnlineActionHelper.Logout();
                if (kickOutUser)
                {
                    return;
                }
                if (delaytime)
                {
                    return;
                }
                delaytime = true;
                StartCoroutine(OnTimeOut(3));
            });
    }

    //超时提示
    public IEnumerator OnTimeOut(float second)
    {
        // Waits the given seconds, then dims the interface and shows the timeout prompt.
        yield return new WaitForSeconds(second);

        if (CommonRoot.Instance != null)
        {
            if (DisablePanel.Instance == null)
            {
                DynamicPanelController.Instance.CreatePanel("DisablePanel", CommonRoot.Instance.transform);
            }
            DisablePanel.Instance.Show();
        }

        GameObject connectionTimeout = Resources.Load<GameObject>("Prefabs/New/ConnectionTimeoutCanvas");
        GameObject connectionTimeoutInstance = (GameObject)Instantiate(connectionTimeout);
        var button = connectionTimeoutInstance.transform.FindChild("Frame").FindChild("Button").GetComponent<Button>();
        // The button hides the dimming panel, allows a new prompt and restarts from the Loading
        // scene.
        button.onClick.AddListener(() =>
            {
                if (DisablePanel.Instance != null)
                {
                    DisablePanel.Instance.Hide();
                }
                delaytime = false;
                NetworkDataAcquisition.Progress = 0;
                Islands.CurrentLanding = LandingType.Home;
                Application.LoadLevel("Loading");
            });
    }
    /// <summary>
    /// 清楚定时消息
    /// </summary>
    public void ClearPeriodic()
    {
        // The key is overwritten with an empty string, not deleted, so HasKey stays true and the
        // next read gives an empty list.
        if (PlayerPrefs.HasKey("PeriodicMessage"))
        {
            PlayerPrefs.SetString("PeriodicMessage", string.Empty);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// 把定时消息的数据字符串转化成对象
    /// </summary>
    /// <returns></returns>
    private List<ToastMessage> ToPeridicMessage(string messagestring)
    {
        // Parses the saved format: entries separated by "-", each entry
        // "title_content_ticks/1000". Titles and contents must not contain "-" or "_", and an
        // entry that does not split into exactly three parts is skipped.
        List<ToastMessage> newList = new List<ToastMessage>();
        var arra = messagestring.Split(new string[] { "-" }, StringSplitOptions.None);
        foreach (var mm in arra)
        {
            var mma = mm.Split(new string[] { "_" }, StringSplitOptions.None);
            if (mma.Length == 3)
            {
                ToastMessage tm = new ToastMessage();
                tm.Title = mma[0];
                tm.Content = mma[1];
                // Multiplying by 1000 restores ticks; for example, a stored 638000000000000
                // becomes 638000000000000000 ticks, with precision down to 100 microseconds.
                tm.Time = new DateTime(long.Parse(mma[2]) * 1000);
                newList.Add(tm);
            }
        }
        return newList;
    }
    /// <summary>
    /// 杀进程前，调用此函数，生成定时消息
    /// </summary>
    public void CreatePeriodicMessage()
    {
        //清除之前的数据
        List<ToastMessage> newList = null;
        // Without user data the saved messages are cleared and nothing is built.
        if (NetworkDataAcquisition.LogonUserJson == null)
        {
            PlayerPrefs.SetString("PeriodicMessage", string.Empty);
            PlayerPrefs.Save();
            return;
        }

        //加载之前的数据
        if (PlayerPrefs.HasKey("PeriodicMessage"))
        {
            // Any parse error is swallowed and leaves the list null; it is replaced with an empty
            // list below.
            try
            {
                newList = ToPeridicMessage(PlayerPrefs.GetString("PeriodicMessage"));

                if (newList == null)
                {
                    newList = new List<ToastMessage>();
                }

                for (int i = 0; i < newList.Count; i++)
                {
                    // Saved entries dated now or later are removed; the entries for running timers
                    // are added again from the current data below.
                    if (newList[i].Time >= DateTime.Now)
                    {
                        newList.RemoveAt(i);
                        i--;
                    }
                }
            }
            catch { }
        }

        if (newList == null)
        {
            newList = new List<ToastMessage>();
        }

        //建筑完成时间提示
        if (NetworkDataAcquisition.LogonUserJson.Buildings == null) return;
        // Without building data the method returns before saving, so the stored messages are left
        // as they were; a null troop list below does the same.
        try
        {
            // Reminders are built for every facility that is being built or upgraded.
            var isBuilding = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.Where(f => f.IsBuilding || f.IsUpgrading).ToList();

            for (int i = 0; i < isBuilding.Count; i++)
            {
                var bd = isBuilding[i];
                //是否有下一级
                int curLevel = bd.IsBuilding ? bd.Level - 1 : bd.Level;
                // A building being constructed looks up level Level - 1 and one being upgraded
                // looks up Level; an index past the config's levels is skipped.
                if (curLevel >= NetworkDataAcquisition.BuildingsConfigs[bd.Type].Levels.Count())
                {
                    continue;
                }
                // Each of the three sections sits in its own try, so a failure in one still lets
                // the others add their reminders.
                int upgradeTime = NetworkDataAcquisition.BuildingsConfigs[bd.Type].Levels[curLevel].UpgradeTime;

                string cinfo = string.Empty;
                if (bd.IsUpgrading)
                {
                    cinfo = string.Format(DDayLocalization.GetString("Upgrade {0} completed"), DDayLocalization.GetString(NetworkDataAcquisition.BuildingsConfigs[bd.Type].Name));
                }
                else
                {
                    cinfo = string.Format(DDayLocalization.GetString("Construction completed:{0}"), DDayLocalization.GetString(NetworkDataAcquisition.BuildingsConfigs[bd.Type].Name));
                }

                // Due 60 seconds after the end. For example, an upgrade time of 600 started 100
                // seconds ago is due 60 + 600 - 100 = 560 seconds from now, on the device clock.
                newList.Add(new ToastMessage()
                {
                    Title = DDayLocalization.GetString("Hint"),
                    Content = cinfo,
                    Time = DateTime.Now.AddSeconds(60 + upgradeTime - (ServerTime.UtcTimestamp - bd.BeginUpgradeTime)),
                    Priority = 1
                });
            }
        }
        catch { }

        // A null troop list returns before saving, like the building check above.
        if (NetworkDataAcquisition.LogonUserJson.Troops == null)
        {
            return;
        }

        //试炼场模拟器时间
        try
        {
            // Only the training batch that ends last gets a reminder, chosen by BeginTime +
            // TotalTime.
            if (NetworkDataAcquisition.LogonUserJson.Troops.TrainingTroops.Count > 0)
            {
                //取出那个要地等级最高的
                TroopsData tda = NetworkDataAcquisition.LogonUserJson.Troops.TrainingTroops.OrderByDescending(time => time.Value.TotalTime + time.Value.BeginTime).FirstOrDefault().Value;
                // Seconds left = total minus elapsed; a batch that has already finished (0 or
                // less) adds nothing.
                int diftime = ServerTime.UtcTimestamp - tda.BeginTime;
                int uptime = tda.TotalTime - diftime;

                if (uptime > 0)
                {
                    newList.Add(new ToastMessage()
                    {
                        Title = DDayLocalization.GetString("Hint"),
                        Content = DDayLocalization.GetString("Troop training complete!"),
                        Time = DateTime.Now.AddSeconds(60 + uptime),
                        Priority = 1
                    });
                }
            }
        }
        catch { }
        //科技模拟器时间

        try
        {
            // Only the first technology that is researching gets a reminder, timed like the troop
            // reminder.
            if (NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies.Count > 0)
            {
                //科技的时间应该只有一个，取的第一个
                ArmoryTechnology at = NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies.Values.FirstOrDefault(c => c.IsResearching);
                if (at != null)
                {

                    // The technology is read again from the dictionary by its type to get its
                    // start and total time.
                    int diftime = ServerTime.UtcTimestamp - NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[at.Type].BeginReseachTime;
                    int uptime = NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[at.Type].TotalResearchTime - diftime;
                    if (uptime > 0)
                    {
                        newList.Add(new ToastMessage()
                        {
                            Title = DDayLocalization.GetString("Hint"),
                            Content = string.Format(DDayLocalization.GetString("Upgrade {0} completed"),DDayLocalization.GetString(NetworkDataAcquisition.ArmoryTechnologyConfigs[at.Type].Name)),
                            Time = DateTime.Now.AddSeconds(60 + uptime),
                            Priority = 1
                        });
                    }
                }
            }
        }
        catch { }

        //保留下该次的消息
        PlayerPrefs.SetString("PeriodicMessage", PeriodicMessageToString(newList));
        // Saves the combined list so the next run can parse it back.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Builds the string that ToPeridicMessage reads: "title_content_ticks/1000" for each entry,
    /// joined by "-". A null or empty list gives an empty string.
    /// </summary>
    private string PeriodicMessageToString(List<ToastMessage> messageList)
    {
        if (messageList == null)
        {
            return string.Empty;
        }
        string mesString = string.Empty;
        foreach (var _message in messageList)
        {
            // For example, title A, content B and Ticks 5000 give "A_B_5-".
            mesString += _message.Title + "_" + _message.Content + "_" + _message.Time.Ticks / 1000 + "-";
        }

        // Removes the trailing "-" left by the last entry.
        if (mesString != string.Empty)
        {
            mesString = mesString.Substring(0, mesString.Length - 1);
        }

        return mesString;
    }

    /// <summary>
    /// On the main thread: demotes a logged-in client to waiting, does nothing if the user was
    /// kicked, and otherwise reconnects once. Later failures show the warning and reload only the
    /// first two times.
    /// </summary>
    public void BoomBeachNetClient_Disconnected(object sender)
    {
        Loom.QueueOnMainThread(() =>
            {
                // The status is demoted before the kick check, so even a kicked client leaves the
                // Login status.
                if (DDayNetClient.ClientStatus == ClientStatus.Login)
                {
                    DDayNetClient.ClientStatus = ClientStatus.WaitConnecting;
                }
                if (kickOutUser)
                {
                    return;
                }
                AEDebugger.Info("被踢重连尝试 - Socket close");
                // The single automatic reconnect happens only outside the Loading scene.
                if (Application.loadedLevelName != "Loading" && !tryconnect)
                {
                    tryconnect = true;
                    DDayNetClient.Connect();
                }
                else
                {
                    WaringMessager.NewMessage(DDayLocalization.GetString("You have lost connection with the server. Check your internet and try again."), false);
                    Islands.CurrentLanding = LandingType.Home;
                    // Starting from 0, the first and second failures reload the Loading scene;
                    // from the third on, only the warning is shown.
                    trytime++;
                    if (trytime <= 2)
                    {
                        NetworkDataAcquisition.Progress = 0;
                        Application.LoadLevel("Loading");
                    }
                }
            });
    }

    /// <summary>
    /// 购买商品
    /// </summary>
    /// <param name="productId"></param>
    /// <param name="good"></param>
    public void OnCheckout(string productId, GoodsModel good = null)
    {
        // Starts a purchase through the Android manager; OnTransactionCompleted receives the
        // result.
        AndroidManager.Instance.Buy(productId, good);
    }
    /// <summary>
    /// Raises CheckPurchaseStatus when it has subscribers.
    /// </summary>
    public void OnCheckPurchaseStatus()
    {
        if (CheckPurchaseStatus != null)
        {
            CheckPurchaseStatus(null, EventArgs.Empty);
        }
    }
    /// <summary>
    /// Raises SendEmailEvent with null arguments, which the Activate handler turns into an empty
    /// body.
    /// </summary>
    public void OnSendEmail()
    {
        if (SendEmailEvent != null)
        {
            SendEmailEvent(null, null);
        }
    }
    /// <summary>
    /// 杀进程，关闭程序
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public void OnQuit(object sender, EventArgs e)
    {
        // Builds the reminder messages only when QuitEvent has a subscriber, then quits through
        // it.
        if (QuitEvent != null)
        {
            CreatePeriodicMessage();
            QuitEvent(null, EventArgs.Empty);
        }
    }
    /// <summary>
    /// 点击获取facebook信息
    /// </summary>
    public void OnFBLogin()
    {
        // Starts the Facebook login; the id comes back in OnFBLoginCallBack.
        AndroidManager.Instance.OnFbLogin();
    }
    /// <summary>
    /// facebook登录回调
    /// </summary>
    /// <param name="fbid"></param>
    public void OnFBLoginCallBack(string fbid)
    {
        // An empty id shows a warning and keeps the current account.
        if (fbid==string.Empty)
        {
            WaringMessager.NewMessage("Get facebook account information failed, please try again later", false);
            return;
        }

        // The account is saved and loading restarts only when no account is stored or the stored
        // one differs from the new id.
        if (Persistence.ExistKey("Account"))
        {
            var _account = Persistence.Get<string>("Account");
            if (_account != fbid)
            {
                Persistence.Save("Account", fbid);
                NetworkDataAcquisition.Progress = 0;
                Application.LoadLevel("Loading");
            }
        }
        else
        {
            Persistence.Save("Account", fbid);
            NetworkDataAcquisition.Progress = 0;
            Application.LoadLevel("Loading");
        }
    }
    /// <summary>
    /// Raises RateEvent when it has subscribers.
    /// </summary>
    public void OnRate()
    {
        if (RateEvent != null)
        {
            RateEvent(null, null);
        }
    }
    /// <summary>
    /// 物品价格列表加载完成
    /// </summary>
    /// <param name="diamonds"></param>
    /// <param name="workers"></param>
    public void OnProductsLoaded(GoodsModel[] diamonds, GoodsModel[] workers)
    {
        // Only the diamond list is stored; the workers argument is ignored, so Workers keeps the
        // list built in Start.
        Diamonds = diamonds;
        if (ProductsLoaded != null)
        {
            ProductsLoaded(null, EventArgs.Empty);
        }
    }
    /// <summary>
    /// 交易完成
    /// </summary>
    /// <param name="productId"></param>
    public void OnTransactionCompleted(string productId, string payment = "")
    {
        // Finds the product in Diamonds first and then in Workers; an unknown id does nothing.
        GoodsModel good = Diamonds.FirstOrDefault(d => d.ProductId == productId) ?? (Workers.FirstOrDefault(w => w.ProductId == productId));
        if (good != null)
        {
            // Only the diamond product ids listed here grant diamonds; the worker ids built in
            // Start fall to default and change nothing.
            switch (good.ProductId)
            {
                case "1223":
                case "1224":
                case "1225":
                case "1226":
                case "1227":
                case "1305":
                case "1306":
                case "1307":
                case "1308":
                case "1309":
                case "com.drasavex.strategy.dday.gems.500":
                case "com.drasavex.strategy.dday.gems.1200":
                case "com.drasavex.strategy.dday.gems.2500":
                case "com.drasavex.strategy.dday.gems.6500":
                case "com.drasavex.strategy.dday.gems.14000":
                    // When loading is complete, diamonds are granted now; otherwise the purchase
                    // is saved under "BuyDiamond".
                    if (NetworkDataAcquisition.Progress >= 1)
                    {
                        var beforeResourceExpress = ResourceExpress.CurrentResourceExpress;
                        // The first purchase of a product grants double and is recorded: a
                        // 500-diamond product gives 1000 the first time and 500 after that.
                        if (NetworkDataAcquisition.LogonUserJson.UserBase.BuyGoodsRecords == null || !(NetworkDataAcquisition.LogonUserJson.UserBase.BuyGoodsRecords.Contains(good.ProductId)))
                        {//如果不存在该商品
                            NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds += 2 * good.Count;
                            if (NetworkDataAcquisition.LogonUserJson.UserBase.BuyGoodsRecords == null)
                            {
                                NetworkDataAcquisition.LogonUserJson.UserBase.BuyGoodsRecords = new List<string>();
                            }
                            NetworkDataAcquisition.LogonUserJson.UserBase.BuyGoodsRecords.Add(good.ProductId);
                        }
                        else
                        {
                            NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds += good.Count;
                        }

                        // Sends the change in resources between before and after the grant along
                        // with the purchase.
                        OnlineActionHelper.BuyGoods(good.ProductId, payment, ResourceExpress.CurrentResourceExpress - beforeResourceExpress);
                        Menu.Refresh();
                    }
                    else
                    {
                        // Holds count, payment and product id until the data can be updated.
                        GoodsInfo goodsInfo = new GoodsInfo()
                        {
                            Count = good.Count,
                            Payment = payment,
                            ProductId = good.ProductId
                        };
                        Persistence.Save("BuyDiamond", goodsInfo);
                    }
                    // Tracking runs for both the immediate and the saved path.
                    TrackingHelper.BuyGoods(good.ProductId, payment);
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// 获取现在的引导步骤
    /// </summary>
    /// <returns></returns>
    public int GetLeaderStep()
    {
        // Needs a live _leaderCanvas.
        return _leaderCanvas.GetComponent<LeaderCanvas>().GetLeaderStep();
    }

    public void GetResourceIslandFromNet()
    {
    }

    /// <summary>
    /// Applies the list of owned resource islands. For attackable resource islands within radar
    /// range, a locked island goes to an NPC, a listed island to the user, and one with OwnerType 0
    /// gets its owner refreshed.
    /// </summary>
    private void GetResourceIslandFromNetAction(DownloadResourceIslandResponse x, Exception e)
    {
        Loom.QueueOnMainThread(() =>
            {
                if (e == null)
                {
                    switch (x.ErrorCode)
                    {
                        case DDayError.Unknown:
                            AEDebugger.Info("获取资源岛信息失败！");
                            break;
                        case DDayError.None:
                            List<string> result = x.ResourceIslandList.ToList();

                            // Empty ids are removed, stepping back after each removal so none are
                            // skipped.
                            for (int i = 0; i < result.Count; i++)
                            {
                                if (string.IsNullOrEmpty(result[i]))
                                {
                                    result.RemoveAt(i);
                                    i--;
                                }
                            }

                            // Only islands that CanAttack, whose limit is within radar range and
                            // that are resource types are handled.
                            var islandInfos = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.Where(c => c.CanAttack && c.LimitLevel <= NetworkDataAcquisition.LogonUserJson.Radar && IslandIsResource(c.BaseType));
                            foreach (var item in islandInfos)
                            {
                                // A locked island goes to an NPC without a server call.
                                if (!item.UnLock)
                                {
                                    item.OwnerType = OwnerType.NormalAI;
                                    continue;
                                }

                                // A listed id makes the island the user's; an unlisted island
                                // whose owner value is 0 starts a RefreshResourceInslands request.
                                if (result.Contains(item.IslandId))
                                {
                                    item.OwnerType = OwnerType.User;
                                    continue;
                                }
                                else if ((int)item.OwnerType == 0)
                                {
                                    //刷新状态
                                    RefreshResourceInslands(item.IslandId, false, true);
                                }
                            }

                            AEDebugger.Info("获取资源岛信息成功！个数:" + result.Count);
                            break;
                        default:
                            AEDebugger.Info("获取资源岛信息失败 - 未知错误！");
                            break;
                    }
                }
                else
                {
                    AEDebugger.Info("获取资源岛信息失败 - " + e.Message);
                }
            });
    }


    private void DownloadGlobalRankAction()
    {
        // Requests the global board; the reply goes to DownloadGlobalRankActionCallback.
        OnlineActionHelper.DownloadRank(DDayRankType.Global, DownloadGlobalRankActionCallback);
    }
    /// <summary>
    /// Stores the global board and the player's own global rank from the JSON reply, on the main
    /// thread.
    /// </summary>
    private void DownloadGlobalRankActionCallback(string content)
    {
        Loom.QueueOnMainThread(() =>
        {
            // The flag is cleared before parsing so that any reply, even a failed one, lets
            // GetRank ask again.
            GettingGlobalRankList = false;
            DownloadRankResult columnsItemsResult = JsonHelper.ToObjects<DownloadRankResult>(content);

            // A nonzero ErrorCode or a missing Result is only logged.
            if (columnsItemsResult.ErrorCode != 0 || columnsItemsResult.Result == null)
            {
                AEDebugger.Info("获取全球高分榜出错:" + columnsItemsResult.ErrorCode);
                return;
            }
            //排行榜
            if (columnsItemsResult.Result.RankData != null)
            {
                // A null board keeps the previous list.
                GlobalRankList = columnsItemsResult.Result.RankData.ToArray();
            }

            //获取个人排行榜信息
            if (MyRank == null)
            {
                // The dictionary is created on first use; the own rank is stored even when it is
                // null.
                MyRank = new Dictionary<DDayRankType, PlayerData>();
            }
            if (MyRank.ContainsKey(DDayRankType.Global))
            {
                MyRank[DDayRankType.Global] = columnsItemsResult.Result.MyRankData;
            }
            else
            {
                MyRank.Add(DDayRankType.Global, columnsItemsResult.Result.MyRankData);
            }
        });
    }

    private void DownloadLocalRankAction()
    {
        // Requests the local board; the reply goes to DownloadLocalRankActionCallback.
        OnlineActionHelper.DownloadRank(DDayRankType.Local, DownloadLocalRankActionCallback);
    }

    /// <summary>
    /// Local board version of the global callback, with the same flag, error and storage handling.
    /// </summary>
    private void DownloadLocalRankActionCallback(string content)
    {
        Loom.QueueOnMainThread(() =>
        {
            GettingLocalRankList = false;
            DownloadRankResult columnsItemsResult = JsonHelper.ToObjects<DownloadRankResult>(content);

            if (columnsItemsResult.ErrorCode != 0 || columnsItemsResult.Result == null)
            {
                AEDebugger.Info("获取本地高分榜出错:" + columnsItemsResult.ErrorCode);
                return;
            }
            //排行榜
            if (columnsItemsResult.Result.RankData != null)
            {
                LocalRankList = columnsItemsResult.Result.RankData.ToArray();
            }

            //获取个人排行榜信息
            if (MyRank == null)
            {
                MyRank = new Dictionary<DDayRankType, PlayerData>();
            }
            if (MyRank.ContainsKey(DDayRankType.Local))
            {
                MyRank[DDayRankType.Local] = columnsItemsResult.Result.MyRankData;
            }
            else
            {
                MyRank.Add(DDayRankType.Local, columnsItemsResult.Result.MyRankData);
            }
        });
    }
}
