/*
 * Carries nothing beyond the inherited 2-byte ErrorCode.
 */
using GameServer.Network;
using GameServer.DataObjects;
using UnityEngine;

namespace GameServer.Responses
{
    internal class RefreshCombatStatusResponse : Response
    {
        public RefreshCombatStatusResponse()
        {
        }
    }
}
