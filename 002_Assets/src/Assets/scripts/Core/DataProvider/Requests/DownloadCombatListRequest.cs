/*
 * Sends a time window as two 4-byte ints, StartTimestamp then EndTimestamp, and reads them back in
 * that order.
 */
using GameServer.Network;

using UnityEngine;

namespace GameServer.Requests
{
    internal class DownloadCombatListRequest : NetworkEntity
    {
        /// <summary>
        /// Both bounds are plain ints, so the whole request is 8 bytes.
        /// </summary>
        public int StartTimestamp;
        public int EndTimestamp;

        public DownloadCombatListRequest()
        {
        }

        public override void WriteToStream(NetworkEntityStream stream)
        {
            stream.WriteInt(StartTimestamp);
            stream.WriteInt(EndTimestamp);
        }

        public override void ReadFromStream(NetworkEntityStream stream)
        {
            StartTimestamp = stream.ReadInt();
            EndTimestamp = stream.ReadInt();
        }
    }
}
