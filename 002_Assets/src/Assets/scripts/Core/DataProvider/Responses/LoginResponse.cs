/*
 * Serializes a login reply as the base response fields followed by two integers taken from the
 * player, and rebuilds a PlayerData from them on read.
 */
using GameServer.Network;
using GameServer.DataObjects;
using UnityEngine;

namespace GameServer.Responses
{
    /// <summary>
    /// 服务器返回集
    /// </summary>
    internal class LoginResponse : Response
    {
        public PlayerData Player;

        public LoginResponse()
        {
        }

        public override void WriteToStream(NetworkEntityStream stream)
        {
            base.WriteToStream(stream);
            // A null Player is written as two zeros, so reading it back yields a PlayerData with
            // both values 0 rather than null.
            stream.WriteInt(Player == null?0:Player.OnlineTime);
            stream.WriteInt(Player == null?0:Player.WaitForCombatEnd);
        }

        public override void ReadFromStream(NetworkEntityStream stream)
        {
            base.ReadFromStream(stream);

            Player = new PlayerData()
            {
                OnlineTime = stream.ReadInt(),
                WaitForCombatEnd = stream.ReadInt()
            };
        }
    }
}
