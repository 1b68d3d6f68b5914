/*
 * Serializes a finished combat: the combat id and result, three statue bytes, four lost-resource
 * ints, the Revenge byte and then a count-prefixed list of troop entries. ReadFromStream consumes
 * exactly the layout WriteToStream produces, so a new field has to be added at the same position
 * in both methods.
 */
using System;
using GameServer.Network;
using System.Collections.Generic;
using GameServer.DataObjects;
using Ionic.BZip2;
using Newtonsoft.Json;

namespace GameServer.Requests
{
    internal class EndCombatRequest : NetworkEntity
    {
        public string CombatId;
        /// <summary>
        /// Defaults to Success and is sent as an int.
        /// </summary>
        public DDayCombatResult CombatResult = DDayCombatResult.Success;

        /// <summary>
        /// Filled only by ReadFromStream; WriteToStream takes the count from Troops.Count instead.
        /// </summary>
        public int TroopsTypeCount; //部队类型数量

        public Dictionary<int, TroopData> Troops; //部队数据

        public byte DamageStatueBonuse; //攻击力雕像激活数量
        public byte HealthStatueBonuse; //生命值雕像激活数量
        public byte RewardStatueBonuse; //战利品雕像激活数量

        public int LostGold;
        public int LostWood;
        public int LostStone;
        public int LostIron;

        public byte Revenge; //是否是复仇，是为1，不然为0，服务器用来记录

        public EndCombatRequest()
        {
        }

        public override void WriteToStream(NetworkEntityStream stream)
        {
            stream.WriteString(CombatId);
            stream.WriteInt((int) CombatResult);

            stream.WriteByte(DamageStatueBonuse);
            stream.WriteByte(HealthStatueBonuse);
            stream.WriteByte(RewardStatueBonuse);

            stream.WriteInt(LostGold);
            stream.WriteInt(LostWood);
            stream.WriteInt(LostStone);
            stream.WriteInt(LostIron);

            // The comparison is between two constants and is always true, so Revenge always sits
            // between LostIron and the troop count.
            if (string.CompareOrdinal("1.2.4.0", "1.0.6.0") >= 0)
            {
                stream.WriteByte(Revenge);
            }

            // Troops must be non-null here because Count is read unchecked; each entry is four
            // ints, so two troop types take 4 + 2 × 16 = 36 bytes.
            stream.WriteInt(Troops.Count);
            foreach (var troop in Troops)
            {
                stream.WriteInt(troop.Key);
                stream.WriteInt(troop.Value.Deployed);
                stream.WriteInt(troop.Value.Destroyed);
                stream.WriteInt(troop.Value.Level);
            }
        }

        public override void ReadFromStream(NetworkEntityStream stream)
        {
            CombatId = stream.ReadString();
            CombatResult = (DDayCombatResult) stream.ReadInt();

            DamageStatueBonuse = stream.ReadByte();
            HealthStatueBonuse = stream.ReadByte();
            RewardStatueBonuse = stream.ReadByte();

            LostGold = stream.ReadInt();
            LostWood = stream.ReadInt();
            LostStone = stream.ReadInt();
            LostIron = stream.ReadInt();

            if (string.CompareOrdinal("1.2.4.0", "1.0.6.0") >= 0)
            {
                Revenge = stream.ReadByte();
            }

            TroopsTypeCount = stream.ReadInt();
            Troops = new Dictionary<int, TroopData>();

            for (int i = 0; i < TroopsTypeCount; i++)
            {
                // Object initializers run in the order listed, so Deployed, Destroyed and Level
                // are read in the order they were written; a repeated key overwrites the earlier
                // entry.
                var key = stream.ReadInt();
                Troops[key] = new TroopData()
                {
                    Deployed = stream.ReadInt(),
                    Destroyed = stream.ReadInt(),
                    Level = stream.ReadInt()
                };
            }
        }
    }
}
