/*
 * Returns Account and DeviceId after the base error code; calling the base first keeps the 2-byte
 * code ahead of the two length-prefixed strings.
 */
using GameServer.Network;
using UnityEngine;

namespace GameServer.Responses
{
    internal class BindingResponse : Response
    {        
        public string Account;
        public string DeviceId;

        public BindingResponse()
        {
        }

        public override void WriteToStream(NetworkEntityStream stream)
        {
            base.WriteToStream(stream);

            stream.WriteString(Account);
            stream.WriteString(DeviceId);
        }

        public override void ReadFromStream(NetworkEntityStream stream)
        {
            base.ReadFromStream(stream);

            Account = stream.ReadString();
            DeviceId = stream.ReadString();
        }
    }
}
