/*
 * Serializes IslandId, the Makefile and FromBase flags, then a count-prefixed list of island ids
 * to exclude. It derives from Response, but neither override calls the base, so no error code is
 * written or read.
 */
using System;
using GameServer.Network;

using UnityEngine;
using GameServer.Responses;

namespace GameServer.Requests
{
    internal class RefreshResourceIslandRequest : Response
    {
        public string IslandId;
        public int[] ExcludeIslandIds;
        public bool Makefile;
        public bool FromBase;

        public RefreshResourceIslandRequest()
        {
            
        }

        public override void WriteToStream(NetworkEntityStream stream)
        {           
            stream.WriteString(IslandId);
            stream.WriteBoolean(Makefile);
            stream.WriteBoolean(FromBase);
            // A null array is sent as count 0.
            var count = ExcludeIslandIds == null ? 0 : ExcludeIslandIds.Length;
            stream.WriteInt(count);
            for (int i = 0; i < count; i++)
            {
                stream.WriteInt(ExcludeIslandIds[i]);
            }
        }

        public override void ReadFromStream(NetworkEntityStream stream)
        {
            IslandId = stream.ReadString();
            Makefile = stream.ReadBoolean();
            FromBase = stream.ReadBoolean();
            var count = stream.ReadInt();
            // A count of zero or less ends the read early and ExcludeIslandIds keeps its prior
            // value, null on a new instance, whereas the enemy-player request builds an empty
            // array in that case.
            if (count <= 0)
                return;
            if (count > stream.Length)
                throw new Exception("invalid packet length.");
            
            ExcludeIslandIds = new int[count];           
            for (int i = 0; i < count; i++)
            {
                ExcludeIslandIds[i] = stream.ReadInt();
            }           
        }
    }
}
