/*
 * Returns a leaderboard after the base error code, plus an optional extra entry tied to MyRank.
 * Each entry is PlayerId, Name, Country, a rank int, Level and Medal. The list is count-prefixed,
 * and MyRank follows it; a further entry comes after it only when MyRank is positive.
 */
using System;
using GameServer.Network;
using GameServer.DataObjects;
using UnityEngine;

namespace GameServer.Responses
{
    internal class DownloadRankResponse : Response
    {
        public int RankCount;

        public PlayerData[] RankList;

        public int MyRank;
        public PlayerData MyPlayerData;

        public DownloadRankResponse()
        {
        }

        public override void WriteToStream(NetworkEntityStream stream)
        {
            base.WriteToStream(stream);

            stream.WriteInt(RankCount);
            for (int i = 0; i < RankCount; i++)
            {
                stream.WriteString(RankList[i].PlayerId);
                stream.WriteString(RankList[i].Name);
                stream.WriteString(RankList[i].Country);
                // The rank sent is the array position plus one, not RankList[i].Rank, so the list
                // order decides ranks and the first element goes out as 1.
                stream.WriteInt(i + 1);
                stream.WriteInt(RankList[i].Level);
                stream.WriteInt(RankList[i].Medal);
            }

            stream.WriteInt(MyRank);
            // A MyRank of zero or below ends the payload after that int, and ReadFromStream stops
            // at the same point, leaving MyPlayerData null on a new instance; MyRank 0 adds only
            // four bytes.
            if (MyRank <= 0) return;
            stream.WriteString(MyPlayerData.PlayerId);
            stream.WriteString(MyPlayerData.Name);
            stream.WriteString(MyPlayerData.Country);
            // MyRank is written twice, first as the marker and again inside the entry, where the
            // reader stores it as Rank.
            stream.WriteInt(MyRank);
            stream.WriteInt(MyPlayerData.Level);
            stream.WriteInt(MyPlayerData.Medal);
        }

        public override void ReadFromStream(NetworkEntityStream stream)
        {
            base.ReadFromStream(stream);

            RankCount = stream.ReadInt();
            // Rejects negative counts and counts above the stream length before allocating.
            if (RankCount < 0 || RankCount > stream.Length)
                throw new Exception("invalid packet length.");
            RankList = new PlayerData[RankCount];
            for (int i = 0; i < RankCount; i++)
            {
                RankList[i] = new PlayerData()
                {
                    PlayerId = stream.ReadString(),
                    Name = stream.ReadString(),
                    Country = stream.ReadString(),
                    Rank = stream.ReadInt(),
                    Level = stream.ReadInt(),
                    Medal = stream.ReadInt()
                };
            }

            MyRank = stream.ReadInt();
            if (MyRank <= 0) return;
            MyPlayerData = new PlayerData()
            {
                PlayerId = stream.ReadString(),
                Name = stream.ReadString(),
                Country = stream.ReadString(),
                Rank = stream.ReadInt(),
                Level = stream.ReadInt(),
                Medal = stream.ReadInt()
            };
        }
    }
}
