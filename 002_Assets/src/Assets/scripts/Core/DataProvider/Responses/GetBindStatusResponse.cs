/*
 * Reports a device id and account after the base error code, with BindDeviceId first and
 * BindAccount second, the reverse of the request classes, which send Account first.
 */
using GameServer.Network;
using UnityEngine;

namespace GameServer.Responses
{
    /// <summary>
    /// 服务器返回集
    /// </summary>
    internal class GetBindStatusResponse : Response
    {
        public string BindDeviceId;
        public string BindAccount;
        public GetBindStatusResponse()
        {
        }

        public override void WriteToStream(NetworkEntityStream stream)
        {
            base.WriteToStream(stream);

            stream.WriteString(BindDeviceId);
            stream.WriteString(BindAccount);
        }

        public override void ReadFromStream(NetworkEntityStream stream)
        {
            base.ReadFromStream(stream);

            BindDeviceId = stream.ReadString();
            BindAccount = stream.ReadString();
        }
    }
}
