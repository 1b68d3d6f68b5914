/*
 * Requests a ranking of the given DDayRankType, sent as the enum's int value and cast back on
 * read.
 */
using System;
using GameServer.Network;

using UnityEngine;

namespace GameServer.Requests
{
    internal class DownloadRankRequest : NetworkEntity
    {
        public DDayRankType Type;

        public DownloadRankRequest()
        {
        }

        public override void WriteToStream(NetworkEntityStream stream)
        {
            stream.WriteInt((int)Type);
        }

        public override void ReadFromStream(NetworkEntityStream stream)
        {
            // The cast accepts any int, even one with no named DDayRankType member.
            Type = (DDayRankType)stream.ReadInt();
        }
    }
}
