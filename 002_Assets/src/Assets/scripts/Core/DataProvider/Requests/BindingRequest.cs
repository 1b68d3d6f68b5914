/*
 * Carries an Account and DeviceId pair as two length-prefixed UTF-8 strings, written and read with
 * Account first.
 */
using GameServer.Network;

using Newtonsoft.Json;
using UnityEngine;

namespace GameServer.Requests
{
    internal class BindingRequest : NetworkEntity
    {
        public string Account;
        public string DeviceId;

        public BindingRequest()
        {
        }

        public override void WriteToStream(NetworkEntityStream stream)
        {
            // A null Account or DeviceId goes out as the -1 length marker and comes back as null.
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
