/*
 * Builds a TSession around a given System.Net.Sockets Socket through its single CreateSession
 * method.
 */
using System.Net.Sockets;

namespace SwallowNet {
    public interface IProtocolSessionFactory<TSession> {
        TSession CreateSession(Socket socket);
    }
}
