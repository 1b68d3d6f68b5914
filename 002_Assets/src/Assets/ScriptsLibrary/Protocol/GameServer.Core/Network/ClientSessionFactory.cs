/*
 * A factory that wraps the given socket in a new ClientSession on every CreateSession call.
 */
using System.Net.Sockets;
using SwallowNet;

namespace GameServer.Network
{
    internal class ClientSessionFactory:IProtocolSessionFactory<ClientSession>
    {
        public ClientSession CreateSession(Socket socket)
        {
            var session = new ClientSession(socket);
            return session;
        }
    }
}
