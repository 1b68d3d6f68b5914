/*
 * Returns at most one enemy player after the base error code, using an int flag: 0 means none, and
 * 1 is followed by Id, PlayerId, Name and Level.
 */
using GameServer.Network;
using GameServer.DataObjects;
using UnityEngine;

namespace GameServer.Responses
{
    internal class RefreshEnemyPlayerResponse : Response
    {
        public PlayerData Data;

        public RefreshEnemyPlayerResponse()
        {
        }

        public override void WriteToStream(NetworkEntityStream stream)
        {
            base.WriteToStream(stream);
            if (Data == null)
            {
                stream.WriteInt(0);
                return;
            }
            stream.WriteInt(1);
            stream.WriteInt(Data.Id);
            stream.WriteString(Data.PlayerId);
            stream.WriteString(Data.Name);
            stream.WriteInt(Data.Level);
        }

        public override void ReadFromStream(NetworkEntityStream stream)
        {
            base.ReadFromStream(stream);
            // Any non-zero flag counts as present; the initializer reads Id, PlayerId, Name and
            // Level in the order they were written.
            Data = stream.ReadInt()== 0?null:new PlayerData()
            {
                Id = stream.ReadInt(),
                PlayerId = stream.ReadString(),
                Name = stream.ReadString(),
                Level = stream.ReadInt()
            };
        }
    }
}
