/*
 * Sends Account then DeviceId as length-prefixed UTF-8 strings and reads them back in the same
 * order; a null string travels as the -1 marker.
 */
using GameServer.Network;

using Newtonsoft.Json;

namespace GameServer.Requests
{
    internal class GetBindStatusRequest : NetworkEntity
    {
        public string Account;
        public string DeviceId;

        public GetBindStatusRequest()
        {
        }

        public override void WriteToStream(NetworkEntityStream stream)
        {
            stream.WriteString(Account);
            stream.WriteString(DeviceId);
        }

        public override void ReadFromStream(NetworkEntityStream stream)
        {
            Account = stream.ReadString();
            DeviceId = stream.ReadString();
        }
    }
}
