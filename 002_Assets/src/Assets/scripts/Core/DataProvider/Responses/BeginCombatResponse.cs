/*
 * Carries the server's combat id after the shared error code; both methods call the base first, so
 * the 2-byte ErrorCode always precedes CombatId.
 */
using GameServer.Network;
using GameServer.DataObjects;
using UnityEngine;

namespace GameServer.Responses
{
    /// <summary>
    /// 服务器返回集
    /// </summary>
    internal class BeginCombatResponse : Response
    {
        public string CombatId;

        public BeginCombatResponse()
        {
        }

        public override void WriteToStream(NetworkEntityStream stream)
        {
            base.WriteToStream(stream);

            stream.WriteString(CombatId);
        }

        public override void ReadFromStream(NetworkEntityStream stream)
        {
            base.ReadFromStream(stream);

            CombatId = stream.ReadString();
        }
    }
}
