/*
 * Opens outgoing TCP connections and turns each one into a protocol session. CreateSession
 * resolves the host and starts an asynchronous connect. ConnectCompleted then asks the shared
 * factory for a session, hands it to the caller's callback and starts it. Errors at either stage
 * reach the callback as a default session plus the exception, together with the caller's state
 * object.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace SwallowNet
{
    public class SwallowClient<TFactory, TSession>
        where TFactory : IProtocolSessionFactory<TSession>
        where TSession : IConnectionSession
    {
        private class ConnectInfo
        {
            public ConnectionSessionCreatedHandler<TSession> Callback;

            public object State;

            public Socket Socket;
        }

        /// <summary>
        /// There is one factory per closed generic type, built by the static constructor, so
        /// TFactory needs a public parameterless constructor.
        /// </summary>
        private static TFactory _Factory;

        static SwallowClient()
        {
            _Factory = Activator.CreateInstance<TFactory>();
        }

        public static void CreateSession(string host, int port)
        {
            CreateSession(host, port, null, null);
        }

        public static void CreateSession(string host, int port, ConnectionSessionCreatedHandler<TSession> callback)
        {
            CreateSession(host, port, callback, null);
        }

        public static void CreateSession(string host, int port, ConnectionSessionCreatedHandler<TSession> callback, object state)
        {
            Socket socket = null;
            try
            {
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                ConnectInfo info = new ConnectInfo
                {
                    Callback = callback,
                    Socket = socket,
                    State = state,
                };

                EndPoint endPoint = null;
                //针对Unity3D 5之前
                 System.Reflection.Assembly asm = typeof(Socket).Assembly;
                // Scans the socket assembly's types and uses whichever of DnsEndPoint or Dns
                // appears first. With Dns, only the first resolved address is tried, and an empty
                // result throws into the catch below.
                foreach (var t in asm.GetTypes())
                {
                    if (t.FullName == "System.Net.DnsEndPoint")
                    {
                        endPoint = (EndPoint)Activator.CreateInstance(t, host, port);
                        break;
                    }
                    else if (t.FullName == "System.Net.Dns")
                    {
                        System.Reflection.MethodInfo method = t.GetMethod("GetHostAddresses");
                        IPAddress[] addresses = (IPAddress[])method.Invoke(null, new object[] { host });
                        endPoint = new IPEndPoint(addresses[0], port);
                        break;
                    }
                }
                // Falls back to DnsEndPoint when the scan found neither type.
                if (endPoint == null) endPoint = new DnsEndPoint(host, port);
                socket.BeginConnect(endPoint, ConnectCompleted, info);
            }
            catch (Exception e)
            {
                // The socket created before the failure is closed here, before the callback
                // receives a default session.
                if (socket != null)
                {
                    socket.Close();
                }
                if (callback != null)
                {
                    callback(default(TSession), e, state);
                }
            }
        }

        private static void ConnectCompleted(IAsyncResult ar)
        {
            ConnectInfo info = (ConnectInfo)ar.AsyncState;

            try
            {
                info.Socket.EndConnect(ar);
            }
            catch (SocketException e)
            {
                // Only SocketException is caught here; the callback gets the error and no session
                // is created.
                if (info.Callback != null)
                {
                    info.Callback(default(TSession), e, info.State);
                }
                return;
            }
            // Without a callback, a connected socket is never wrapped in a session.
            if (info.Callback != null)
            {
                if (!ar.IsCompleted)
                {
                    info.Callback(default(TSession), new SocketException(), info.State);
                }
                else
                {
                    TSession session = _Factory.CreateSession(info.Socket);
                    // The callback receives the session before Start runs, so it can set the
                    // session up first.
                    info.Callback(session, null, info.State);
                    session.Start();
                }
            }
        }
    }
}
