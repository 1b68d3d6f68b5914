/*
 * Empty message: both methods are no-ops, so a logout request occupies zero bytes.
 */
using GameServer.Network;

namespace GameServer.Requests
{
    internal class LogoutRequest : NetworkEntity
    {
        public LogoutRequest()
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
