// Stand-in for the game server, what it keeps beside each PlayerStaticInfo (the things the client never loads whole:
// online time, logs, Dr. Terror step, collected rewards) and the records of combats.
using System.Collections.Generic;
using GameServer.DataObjects;
using VelveNo.DDay.DataModels;

namespace DDay.Server
{
    public class PlayerMeta
    {
        public string Country;
        public string Platform;
        public string Version;
        public double LastLogin;

        /// <summary>Day (Unix days) that OnlineSeconds counts, and the seconds online that day before the current session.</summary>
        public long OnlineDay;
        public int OnlineSeconds;

        /// <summary>Attacks on this player's base (InvadeRecords of GetCombatList).</summary>
        public List<InvadeRecordInfo> InvadeRecords = new List<InvadeRecordInfo>();

        /// <summary>Islands of this player's map that another player was put on (RefreshPlayerRecords of GetCombatList).</summary>
        public List<InvadeIslandInfo> RefreshPlayerRecords = new List<InvadeIslandInfo>();

        /// <summary>One report a day: the times this player was scouted, attacked and raided, and by how many players.</summary>
        public List<DailyReportData> DailyReports = new List<DailyReportData>();

        /// <summary>Who did what a daily report counts: "report id, field, DataId" once each.</summary>
        public List<string> ReportedPlayers = new List<string>();

        /// <summary>Daily rewards collected: reward id to the Unix day it was collected.</summary>
        public Dictionary<int, long> DailyRewards = new Dictionary<int, long>();

        /// <summary>Log ids whose diamond award was collected.</summary>
        public List<string> CollectedLogAwards = new List<string>();

        /// <summary>Dr. Terror step this player is at, and when it began.</summary>
        public int DrStep = 1;
        public double DrStartTime;
    }

    public class CombatRecord
    {
        public string Id;
        public string AttackerDataId;

        /// <summary>DataId of the player whose base or resource island is attacked; null for an NPC, boss or Dr. island.</summary>
        public string TargetDataId;
        public string IslandId;
        public int ResourceIsland = -1;

        /// <summary>Owner the island had in the attacker's table when the combat began (-1 NPC, -2 boss, a player Id...).</summary>
        public int IslandOwner;
        public bool DoctorIsland;
        public double BeginTime;
        public double EndTime;
        public bool Ended;
        public bool? Result;
        public Plunder Plunder;
        public Dictionary<string, int> Force;
        public Dictionary<string, int> LostForce;
    }
}
