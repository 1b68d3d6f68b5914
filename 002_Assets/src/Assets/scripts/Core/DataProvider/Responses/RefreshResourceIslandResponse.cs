/*
 * Serializes a resource island reply as the base fields, then an integer presence flag, then, when
 * data exists, two integers and three strings, and reads them back in that same order.
 */
using GameServer.Network;
using GameServer.DataObjects;
using UnityEngine;

namespace GameServer.Responses
{
    internal class RefreshResourceIslandResponse : Response
    {
        public ResourceIslandData Data;

        public RefreshResourceIslandResponse()
        {
        }

        public override void WriteToStream(NetworkEntityStream stream)
        {
            base.WriteToStream(stream);
            // A flag of 0 with nothing after it marks missing data, and the reader then leaves
            // Data null.
            if (Data == null)
            {
                stream.WriteInt(0);
                return;
            }
            stream.WriteInt(1);
            stream.WriteInt(Data.Id);
            stream.WriteInt(Data.Level);
            stream.WriteString(Data.Owner);
            stream.WriteString(Data.OwnerName);
            stream.WriteString(Data.IslandId);
        }

        public override void ReadFromStream(NetworkEntityStream stream)
        {
            base.ReadFromStream(stream);
            // Any nonzero flag, not only 1, makes the reader build a ResourceIslandData; the
            // initializer assigns fields in the order written, matching the writer's order.
            Data = stream.ReadInt()== 0?null:new ResourceIslandData()
            {
                Id = stream.ReadInt(),
                Level = stream.ReadInt(),
                Owner = stream.ReadString(),
                OwnerName = stream.ReadString(),
                IslandId = stream.ReadString()
            };
        }
    }
}
