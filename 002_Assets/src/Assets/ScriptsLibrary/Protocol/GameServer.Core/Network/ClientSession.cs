/*
 * A socket session typed with NetworkEntityStreamProvider and NetworkEntityStream; the constructor
 * only passes the socket to its base.
 */
using System.Net.Sockets;
using SwallowNet;
namespace GameServer.Network
{
    internal class ClientSession : ProtocolSession<NetworkEntityStreamProvider, NetworkEntityStream>
    {
        public ClientSession(Socket socket)
            : base(socket)
        {
        }
    }
}
