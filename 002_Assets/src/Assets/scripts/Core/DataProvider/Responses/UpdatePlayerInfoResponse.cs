using GameServer.Network;
using GameServer.DataObjects;
using UnityEngine;

namespace GameServer.Responses
{
    /// <summary>
    /// Its wire form is just the 2-byte error code from Response.
    /// </summary>
    internal class UpdatePlayerInfoResponse : Response
    {
        public UpdatePlayerInfoResponse()
        {
        }
    }
}
