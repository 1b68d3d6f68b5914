/*
 * Adds no fields, so it carries only the 2-byte ErrorCode inherited from Response.
 */
using GameServer.Network;
using GameServer.Network;
using UnityEngine;

namespace GameServer.Responses
{
    /// <summary>
    /// 服务器返回集
    /// </summary>
    internal class EndCombatResponse : Response
    {
        public EndCombatResponse()
        {
        }
    }
}
