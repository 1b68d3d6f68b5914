/*
 * Sends a refresh time as an 8-byte tick count, followed by a count-prefixed list of player ids to
 * exclude.
 */
using System;
using GameServer.Network;

using UnityEngine;

namespace GameServer.Requests
{
    internal class RefreshEnemyPlayerRequest : NetworkEntity
    {
        public DateTime RefreshTime = DateTime.MinValue;
        public int[] ExcludePlayerIds;

        public RefreshEnemyPlayerRequest()
        {
        }

        public override void WriteToStream(NetworkEntityStream stream)
        {
            stream.WriteDateTime(RefreshTime);

            // A null array goes out as count 0, so the reader gets an empty array, not null.
            var count = ExcludePlayerIds == null ? 0 : ExcludePlayerIds.Length;
            stream.WriteInt(count);
            for (int i = 0; i < count; i++)
            {
                stream.WriteInt(ExcludePlayerIds[i]);
            }
        }

        public override void ReadFromStream(NetworkEntityStream stream)
        {
            RefreshTime = stream.ReadDateTime();

            var count = stream.ReadInt();
            // The bound is the stream's total byte length; e.g. a 60-byte stream rejects a count
            // of 61 before anything is allocated.
            if (count < 0 || count > stream.Length)
                throw new Exception("invalid packet length.");
            ExcludePlayerIds = new int[count];
            for (int i = 0; i < count; i++)
            {
                ExcludePlayerIds[i] = stream.ReadInt();
            }
        }
    }
}
