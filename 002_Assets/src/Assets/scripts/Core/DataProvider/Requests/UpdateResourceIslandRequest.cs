/*
 * Uploads a resource island's state: the IslandId and PreOwner strings, the Level and Type ints
 * and a CanAttack flag, read back in the same order.
 */
using System;
using GameServer.Network;

using UnityEngine;

namespace GameServer.Requests
{
    internal class UpdateResourceIslandRequest : NetworkEntity
    {
        public string IslandId; //上传资源岛

        public string PreOwner; //上一归属人

        public int Level; //资源岛等级

        public int Type; //部队类型

        public bool CanAttack;

        public UpdateResourceIslandRequest()
        {
            
        }

        public override void WriteToStream(NetworkEntityStream stream)
        {           
            stream.WriteString(IslandId);
            stream.WriteString(PreOwner);
            stream.WriteInt(Level);
            stream.WriteInt(Type);
            // The flag is one byte, 1 or 0; on read any non-zero byte counts as true.
            stream.WriteBoolean(CanAttack);
        }

        public override void ReadFromStream(NetworkEntityStream stream)
        {
            IslandId = stream.ReadString();
            PreOwner = stream.ReadString();
            Level = stream.ReadInt();
            Type = stream.ReadInt();
            CanAttack = stream.ReadBoolean();
        }
    }
}
