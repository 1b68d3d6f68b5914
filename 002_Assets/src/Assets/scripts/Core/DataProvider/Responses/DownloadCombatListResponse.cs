/*
 * Returns combat records and daily report records after the base error code. The payload is a
 * count-prefixed list of combat records, each ending in its own count-prefixed troop dictionary,
 * followed by a count-prefixed list of fixed-size daily reports. ReadFromStream parses exactly
 * what WriteToStream emits, checks both outer counts against the stream length before allocating,
 * and rebuilds each record's troop dictionary.
 */
using System;
using System.Collections.Generic;
using GameServer.Network;
using GameServer.DataObjects;
using UnityEngine;

namespace GameServer.Responses
{
    internal class DownloadCombatListResponse : Response
    {
        /// <summary>
        /// Sent as given and used as the loop bound, so CombatList must hold at least this many
        /// entries; the array length itself is never sent.
        /// </summary>
        public int CombatCount;

        public CombatData[] CombatList;

        /// <summary>
        /// Same rule as CombatCount, applied to DailyReportList.
        /// </summary>
        public int ReportCount;

        public DailyReportData[] DailyReportList;

        public DownloadCombatListResponse()
        {
        }

        public override void WriteToStream(NetworkEntityStream stream)
        {
            base.WriteToStream(stream);

            stream.WriteInt(CombatCount);
            for (int i = 0; i < CombatCount; i++)
            {
                CombatData combatData = CombatList[i];
                stream.WriteString(combatData.Id);
                stream.WriteString(combatData.Attacker);
                stream.WriteInt(combatData.AttackerLevel);
                stream.WriteInt(combatData.AttackerMedal);
                stream.WriteString(combatData.AttackerName);
                stream.WriteString(combatData.Target);
                stream.WriteInt(combatData.ResourceIsland);
                stream.WriteInt((int) combatData.Result);
                stream.WriteInt(combatData.BeginTime);
                stream.WriteInt(combatData.EndTime);
                stream.WriteByte(combatData.DamageStatueBonuse);
                stream.WriteByte(combatData.HealthStatueBonuse);
                stream.WriteByte(combatData.RewardStatueBonuse);
                stream.WriteInt(combatData.LostGold);
                stream.WriteInt(combatData.LostWood);
                stream.WriteInt(combatData.LostStone);
                stream.WriteInt(combatData.LostIron);
                // Both operands are constants and the comparison is always true, so every record
                // carries its Revenge byte and the matching ternary on the read side always reads
                // it.
                if (string.CompareOrdinal("1.2.4.0", "1.0.6.0") >= 0)
                {
                    stream.WriteByte(combatData.Revenge);
                }

                // Each record's Troops must be non-null; each troop entry is four ints, so three
                // troop types add 4 + 48 = 52 bytes.
                stream.WriteInt(combatData.Troops.Count);
                foreach (var troop in combatData.Troops)
                {
                    stream.WriteInt(troop.Key);
                    stream.WriteInt(troop.Value.Deployed);
                    stream.WriteInt(troop.Value.Destroyed);
                    stream.WriteInt(troop.Value.Level);
                }
            }

            stream.WriteInt(ReportCount);
            // Each daily report is seven ints, a fixed 28 bytes, so two reports take 4 + 56 = 60
            // bytes here.
            for (int i = 0; i < ReportCount; i++)
            {
                DailyReportData data = DailyReportList[i];
                stream.WriteInt(data.Scouted);
                stream.WriteInt(data.ScoutedBy);
                stream.WriteInt(data.Attacked);
                stream.WriteInt(data.AttackedBy);
                stream.WriteInt(data.Raided);
                stream.WriteInt(data.RaidedBy);
                stream.WriteInt(data.ReportTime);
            }
        }

        public override void ReadFromStream(NetworkEntityStream stream)
        {
            base.ReadFromStream(stream);

            CombatCount = stream.ReadInt();
            // Rejects negative counts and counts above the stream's total byte length before the
            // array is allocated.
            if (CombatCount < 0 || CombatCount > stream.Length)
                throw new Exception("invalid packet length.");
            CombatList = new CombatData[CombatCount];
            for (int i = 0; i < CombatCount; i++)
            {
                // Initializer members are evaluated in the order listed, which matches the write
                // order; TroopsTypeCount comes last so the loop below knows how many troop entries
                // follow.
                CombatList[i] = new CombatData()
                {
                    Id = stream.ReadString(),
                    Attacker = stream.ReadString(),
                    AttackerLevel = stream.ReadInt(),
                    AttackerMedal = stream.ReadInt(),
                    AttackerName = stream.ReadString(),
                    Target = stream.ReadString(),
                    ResourceIsland = stream.ReadInt(),
                    Result = (DDayCombatResult) stream.ReadInt(),
                    BeginTime = stream.ReadInt(),
                    EndTime = stream.ReadInt(),
                    DamageStatueBonuse = stream.ReadByte(),
                    HealthStatueBonuse = stream.ReadByte(),
                    RewardStatueBonuse = stream.ReadByte(),
                    LostGold = stream.ReadInt(),
                    LostWood = stream.ReadInt(),
                    LostStone = stream.ReadInt(),
                    LostIron = stream.ReadInt(),
                    Revenge = string.CompareOrdinal("1.2.4.0", "1.0.6.0") >= 0 ? stream.ReadByte() : (byte) 0,
                    TroopsTypeCount = stream.ReadInt()
                    
                    
                };
                CombatList[i].Troops = new Dictionary<int, TroopData>();
                // A count of zero or below runs no iterations and leaves an empty dictionary; a
                // repeated key replaces the earlier entry.
                for (int j = 0; j < CombatList[i].TroopsTypeCount; j++)
                {
                    var key = stream.ReadInt();
                    CombatList[i].Troops[key] = new TroopData()
                    {
                        Deployed = stream.ReadInt(),
                        Destroyed = stream.ReadInt(),
                        Level = stream.ReadInt()
                    };
                }
            }

            ReportCount = stream.ReadInt();
            // Same bound check as for CombatCount, made after all combat records have been
            // consumed.
            if (ReportCount < 0 || ReportCount > stream.Length)
                throw new Exception("invalid packet length.");
            DailyReportList = new DailyReportData[ReportCount];
            for (int i = 0; i < ReportCount; i++)
            {
                DailyReportList[i] = new DailyReportData()
                {
                    Scouted = stream.ReadInt(),
                    ScoutedBy = stream.ReadInt(),
                    Attacked = stream.ReadInt(),
                    AttackedBy = stream.ReadInt(),
                    Raided = stream.ReadInt(),
                    RaidedBy = stream.ReadInt(),
                    ReportTime = stream.ReadInt()
                };
            }
        }
    }
}
