/*
 * Has no payload: both stream methods are empty, so the request adds no bytes.
 */
using GameServer.Network;

using UnityEngine;

namespace GameServer.Requests
{
    internal class DownloadResourceIslandRequest : NetworkEntity
    {
        public DownloadResourceIslandRequest()
        {
        }

        public override void WriteToStream(NetworkEntityStream stream)
        {
        }

        public override void ReadFromStream(NetworkEntityStream stream)
        {
        }
    }
}
