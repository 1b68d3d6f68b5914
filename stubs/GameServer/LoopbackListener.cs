// Stand-in for the game's servers, the listening part of both the game server and the HTTP side: accepts connections on
// 127.0.0.1 on a thread of its own and hands each socket on, until stopped.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace DDay.Server
{
    public class LoopbackListener
    {
        readonly string _name;
        readonly Action<Socket> _accepted;
        TcpListener _listener;
        volatile bool _stopping;

        public LoopbackListener(string name, Action<Socket> accepted)
        {
            _name = name;
            _accepted = accepted;
        }

        /// <summary>The port listened on (the one picked when 0 was asked for).</summary>
        public int Port { get; private set; }

        public bool Stopping
        {
            get { return _stopping; }
        }

        public void Start(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true, Name = _name + "-accept" }.Start();
        }

        void AcceptLoop()
        {
            while (!_stopping)
            {
                Socket socket;
                try
                {
                    socket = _listener.AcceptSocket();
                }
                catch (Exception)
                {
                    if (_stopping)
                        return;
                    continue;
                }
                _accepted(socket);
            }
        }

        public void Stop()
        {
            _stopping = true;
            try
            {
                _listener.Stop();
            }
            catch (Exception)
            {
            }
        }
    }
}
