/*
 * Sends a CombatId string followed by one Status byte; the read side consumes them in that order,
 * so the byte directly follows the string's bytes.
 */
using GameServer.Network;

using UnityEngine;

namespace GameServer.Requests
{
    /// <summary>
    /// 在登录的时候查询对应的战斗是否已经结束，以便前端进行奖励数据的处理和广播给不在线玩家
    /// </summary>
    internal class RefreshCombatStatusRequest : NetworkEntity
    {
        public string CombatId;
        public byte Status; //0 - 为胜利玩家 1 - 失败玩家

        public RefreshCombatStatusRequest()
        {
        }

        public override void WriteToStream(NetworkEntityStream stream)
        {
            stream.WriteString(CombatId);
            stream.WriteByte(Status);
        }

        public override void ReadFromStream(NetworkEntityStream stream)
        {
            CombatId = stream.ReadString();
            Status = stream.ReadByte();
        }
    }
}
