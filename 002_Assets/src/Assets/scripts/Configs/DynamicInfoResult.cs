/*
 * Data shapes for server replies. Most reply types pair an integer ErrorCode with a Result
 * payload, and the payload nests shared pieces such as Plunder, InvadeIslandInfo and
 * IslandInvadeResult. DynamicInfoSubResult bundles several of these into a single reply. The types
 * hold public fields or auto-properties and contain no logic, so nothing is validated and any
 * member can arrive null.
 */
using System;
using System.Collections.Generic;
using GameServer.DataObjects;
using Newtonsoft.Json;

namespace VelveNo.DDay.DataModels
{
    public class DynamicInfoResult
    {
        public int ErrorCode;
        public DynamicInfoSubResult Result;
    }

    public class DynamicInfoSubResult
    {
        /// <summary>
        /// 钻石收益信息
        /// </summary>
        public DrInfo Dr;

        /// <summary>
        /// 每日登录奖励
        /// </summary>
        public DailyReward DailyRewards;

        /// <summary>
        /// 钻石岛
        /// </summary>
        public Dictionary<string, int> DiamondIslands;

        /// <summary>
        /// 时段资源
        /// </summary>
        public ResourceExpress Resource;

        /// <summary>
        /// 新入侵信息，没有返回空
        /// </summary>
        public IslandInvadeResult InvadedPlayerIslands;

        /// <summary>
        /// 钻石日志
        /// </summary>
        public InvadeIslandInfo DrLog;

        public InvadeIslandInfo InvadedPlayerIslandsLog;
    }

    public class DailyReward
    {
        public int Medal;

        public Dictionary<int, int> Resources;
    }

    public class IslandInvadeResult
    {
        public string Item1;

        public IslandInvadeResultSub Item2;
    }

    public class IslandInvadeResultSub
    {
        public int Owner;

        public string OwnerName;

        /// <summary>
        /// A double here and in the other combat records, whereas MapIslandsInfo stores InvadedTime
        /// as an int, so values need converting when copied across.
        /// </summary>
        public double InvadeTime;

        public int InvadeLevel;

        public int ResourceStep;

        public string ConfigId;

        public Plunder plunder;
    }

    /// <summary>
    /// Unlike the other reply types, ErrorCode is a string here, so callers must compare it as text
    /// rather than as a number.
    /// </summary>
    public class RefreshEnemyResult
    {
        public string ErrorCode;

        public IslandInvadeResult Result;
    }

    public class BeginIslandCombatResult
    {
        public int ErrorCode;

        public BenginIslandCombatSubSubResult Result;
    }

    /// <summary>
    /// Wraps the combat that has begun together with a map of the target's technology entries,
    /// keyed by integer.
    /// </summary>
    public class BenginIslandCombatSubSubResult
    {
        public BeginIslandCombatSubResult CurrentCombat;

        public Dictionary<int, int> TargetTechnology;
    }

    public class BeginIslandCombatSubResult
    {
        public string Id;
        public Plunder Plunder ;
        public Double BeginTime ;
        public string IslandId;
    }

    /// <summary>
    /// The initializers mean a newly built Plunder has zero medals, both resource members set to
    /// ResourceExpress.Zero and an empty Gems map, rather than null members.
    /// </summary>
    public class Plunder
    {
        public int Medal = 0;
        public ResourceExpress Resource = ResourceExpress.Zero;
        public ResourceExpress GainResource = ResourceExpress.Zero;
        public Dictionary<int, int> Gems = new Dictionary<int, int>();
    }

    public class DetectIslandResult
    {
        public int ErrorCode;
        public DetectIslandSubResult Result;
    }

    public class DetectIslandSubResult
    {
        public string TargetDataId;
        public Plunder Plunder;
    }

    public class DownloadRankResult
    {
        public int ErrorCode;
        public DownloadRankResultSub Result;
    }

    public class DownloadRankResultSub
    {
        public List<PlayerData> RankData;
        public PlayerData MyRankData;
    }

    public class CombatListResult
    {
        public int ErrorCode;
        public CombatListResultSub Result;
    }

    public class CombatListResultSub
    {
        public List<InvadeIslandInfo> RefreshPlayerRecords;
        public List<InvadeRecordInfo> InvadeRecords;
        public List<DailyReportData> DailyReports;
    }

    public class InvadeIslandInfo
    {
        public Guid Id { get; set; }

        public bool HasRead { get; set;}

        public Double RefreshTime { get; set; }

        public string IslandId { get; set; }
    }

    public class InvadeRecordInfo
    {
        /// <summary>
        /// 侵略记录id
        /// </summary>
        public Guid CombatId ;

        /// <summary>
        /// 侵略开始时间
        /// </summary>
        public Double BeginTime ;

        /// <summary>
        /// 侵略主岛岛屿id
        /// </summary>
        public string IslandId ;

        public int InvadeId ;

        /// <summary>
        /// 战斗结果 win lose
        /// </summary>
        public bool? Result;

        public int DiamondAward{ get; set;}

        /// <summary>
        /// 是否已领取钻石奖励
        /// </summary>
        public bool HasAward{get; set;}

        /// <summary>
        /// 侵略人的等级
        /// </summary>
        public int InvadeLevel;

        public string InvadeName;

        public List<TroopData> TroopInfo;

        /// <summary>
        /// Reuses the Plunder shape, so a loss carries medals, both resource totals and gems in the
        /// same form as a gain.
        /// </summary>
        public Plunder Lost;

        public int InvadeMedal;

        public bool HasRead {get;set;}
    }
}
