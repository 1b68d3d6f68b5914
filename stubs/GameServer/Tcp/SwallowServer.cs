// Stand-in for the game server, its TCP side: SwallowNet frames on 127.0.0.1.
// Request: 0xFF, int32 L, int32 flag, int32 command, L-8 bytes of payload. Reply: 0xFF, int32 L, int32 flag, text.
// The client's receive buffer (ReceiveManager) holds 64 KiB, so each frame is written whole in one write, below 64 KiB,
// one at a time per connection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DDay.Server
{
    public class SwallowServer
    {
        /// <summary>Largest frame the client's 64 KiB receive buffer takes.</summary>
        public const int MaxFrame = 65536;

        readonly CommandProcessor _processor;
        readonly Action<string> _log;
        readonly LoopbackListener _listener;
        readonly List<SwallowConnection> _connections = new List<SwallowConnection>();
        readonly List<Thread> _readers = new List<Thread>();
        int _nextConnection;

        public SwallowServer(CommandProcessor processor, Action<string> log)
        {
            _processor = processor;
            _log = log;
            _listener = new LoopbackListener("tcp", Accepted);
        }

        public int Port
        {
            get { return _listener.Port; }
        }

        public void Start(int port)
        {
            _listener.Start(port);
        }

        void Accepted(Socket socket)
        {
            socket.NoDelay = true;
            var connection = new SwallowConnection(Interlocked.Increment(ref _nextConnection), socket, _log);
            lock (_connections)
                _connections.Add(connection);
            _log(string.Format("tcp #{0} connected from {1}", connection.Number, socket.RemoteEndPoint));
            var thread = new Thread(() => ReadLoop(connection)) { IsBackground = true, Name = "tcp-" + connection.Number };
            lock (_readers)
                _readers.Add(thread);
            thread.Start();
        }

        void ReadLoop(SwallowConnection connection)
        {
            var buffer = new byte[MaxFrame * 2];
            var count = 0;
            try
            {
                while (!_listener.Stopping)
                {
                    if (count == buffer.Length)
                        throw new InvalidDataException("request larger than " + buffer.Length + " bytes");
                    var read = connection.Socket.Receive(buffer, count, buffer.Length - count, SocketFlags.None);
                    if (read <= 0)
                        break;
                    count += read;
                    var offset = 0;
                    while (count - offset >= 5)
                    {
                        if (buffer[offset] != 0xFF)
                            throw new InvalidDataException("frame does not start with 0xFF");
                        var length = BitConverter.ToInt32(buffer, offset + 1);
                        if (length < 8)
                            throw new InvalidDataException("frame length " + length);
                        if (count - offset - 5 < length)
                            break;
                        var flag = BitConverter.ToInt32(buffer, offset + 5);
                        var command = BitConverter.ToInt32(buffer, offset + 9);
                        var payload = new byte[length - 8];
                        Buffer.BlockCopy(buffer, offset + 13, payload, 0, payload.Length);
                        offset += 5 + length;
                        _processor.Process(connection, flag, command, payload);
                    }
                    if (offset > 0)
                    {
                        Buffer.BlockCopy(buffer, offset, buffer, 0, count - offset);
                        count -= offset;
                    }
                }
            }
            catch (Exception e)
            {
                if (!_listener.Stopping && !(e is SocketException) && !(e is ObjectDisposedException))
                    _log(string.Format("tcp #{0} error: {1}", connection.Number, e.Message));
            }
            connection.Close();
            lock (_connections)
                _connections.Remove(connection);
            _processor.Disconnected(connection);
            _log(string.Format("tcp #{0} closed", connection.Number));
            lock (_readers)
                _readers.Remove(Thread.CurrentThread);
        }

        public void Stop()
        {
            _listener.Stop();
            SwallowConnection[] open;
            lock (_connections)
                open = _connections.ToArray();
            foreach (var connection in open)
                connection.Close();
            // The readers end their sessions (saving the players) before the data folder may go.
            Thread[] readers;
            lock (_readers)
                readers = _readers.ToArray();
            foreach (var reader in readers)
                reader.Join(5000);
        }
    }

    /// <summary>One client connection: who is logged in on it, and the serialized sending of its frames.</summary>
    public class SwallowConnection
    {
        public readonly int Number;
        public readonly Socket Socket;
        readonly Action<string> _log;
        readonly object _sendLock = new object();

        /// <summary>DataId logged in on this connection, or null.</summary>
        public string DataId;

        /// <summary>Unix time of the login of DataId.</summary>
        public double LoginTime;

        /// <summary>Device id the client named in GetBindStatus on this connection, or null.</summary>
        public string DeviceId;

        public SwallowConnection(int number, Socket socket, Action<string> log)
        {
            Number = number;
            Socket = socket;
            _log = log;
        }

        /// <summary>Builds the frame (0xFF, L, flag, text) of a text.</summary>
        public static byte[] Frame(int flag, string text)
        {
            var body = Encoding.UTF8.GetBytes(text);
            var frame = new byte[9 + body.Length];
            frame[0] = 0xFF;
            BitConverter.GetBytes(4 + body.Length).CopyTo(frame, 1);
            BitConverter.GetBytes(flag).CopyTo(frame, 5);
            body.CopyTo(frame, 9);
            return frame;
        }

        /// <summary>Sends one frame: whole, in one write. False if it could not.</summary>
        public bool Send(int flag, string text)
        {
            var frame = Frame(flag, text);
            if (frame.Length > SwallowServer.MaxFrame)
            {
                _log(string.Format("tcp #{0} frame of {1} bytes not sent (the client takes at most {2})", Number, frame.Length, SwallowServer.MaxFrame));
                return false;
            }
            lock (_sendLock)
            {
                try
                {
                    var sent = Socket.Send(frame, 0, frame.Length, SocketFlags.None);
                    return sent == frame.Length;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>Sends a notification: flag 0 and the decimal number of a DDayError.</summary>
        public bool Notify(GameServer.DDayError error)
        {
            return Send(0, ((int)error).ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public void Close()
        {
            try
            {
                Socket.Shutdown(SocketShutdown.Both);
            }
            catch (Exception)
            {
            }
            Socket.Close();
        }
    }
}
