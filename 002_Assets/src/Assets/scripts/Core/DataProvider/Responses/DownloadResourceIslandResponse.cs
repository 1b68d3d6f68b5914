/*
 * Returns a list of resource island strings after the base error code: a count followed by that
 * many length-prefixed strings.
 */
using System;
using GameServer.Network;
using GameServer.DataObjects;
using UnityEngine;

namespace GameServer.Responses
{
    internal class DownloadResourceIslandResponse : Response
    {
        public int ResourceCount;

        public string[] ResourceIslandList;

        public DownloadResourceIslandResponse()
        {
        }

        public override void WriteToStream(NetworkEntityStream stream)
        {
            base.WriteToStream(stream);

            // ResourceCount is sent as given, so ResourceIslandList must hold at least that many
            // entries; null entries go out as the -1 marker and come back null.
            stream.WriteInt(ResourceCount);
            for (int i = 0; i < ResourceCount; i++)
            {
                stream.WriteString(ResourceIslandList[i]);
            }
        }

        public override void ReadFromStream(NetworkEntityStream stream)
        {
            base.ReadFromStream(stream);

            ResourceCount = stream.ReadInt();
            // Negative counts and counts above the stream's byte length are rejected before the
            // array is allocated.
            if (ResourceCount < 0 || ResourceCount > stream.Length)
                throw new Exception("invalid packet length.");
            ResourceIslandList = new string[ResourceCount];
            for (int i = 0; i < ResourceCount; i++)
            {
                ResourceIslandList[i] = stream.ReadString();
            }
        }
    }
}
