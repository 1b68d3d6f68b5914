using System;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using BoomBeach;
using GameServer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DDay.Tests
{
    /// <summary>The game's connection and its life as an app: leaving it and coming back, idling, another device, a lost server.</summary>
    public sealed partial class Game
    {
        private static readonly FieldInfo afkTime = typeof(GlobalContext).GetField("_AFKTime", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>The player leaves the game for another app and comes back (Unity calls OnApplicationPause).</summary>
        public void PauseAndResume()
        {
            // SendMessage reaches OnApplicationPause on the components of GlobalContext's game
            // object. 0.2 seconds pass between the pause and the resume.
            GlobalContext.Current.SendMessage("OnApplicationPause", true);
            Wait(0.2);
            GlobalContext.Current.SendMessage("OnApplicationPause", false);
        }

        /// <summary>The seconds without a touch that GlobalContext counts towards the AFK kick.</summary>
        public float IdleSeconds
        {
            // The field must hold a float, or the unboxing cast throws.
            get { return (float)afkTime.GetValue(GlobalContext.Current); }
            set { afkTime.SetValue(GlobalContext.Current, value); }
        }

        /// <summary>Opens a connection of another device to the game server.</summary>
        public OtherDeviceClient ConnectOtherDevice()
        {
            return new OtherDeviceClient(Server.TcpPort);
        }

        /// <summary>Restarts the server on the same ports: the game's connection drops as in a network loss.</summary>
        public void RestartServer()
        {
            // Read before Stop and written into Settings, so Start binds the same ports the game
            // connects to.
            int tcp = Server.TcpPort, http = Server.HttpPort;
            Server.Settings.TcpPort = tcp;
            Server.Settings.HttpPort = http;
            Server.Stop();
            Server.Start();
        }
    }

    /// <summary>Another device on the game server: SwallowNet requests with JSON and their replies (pushes to it are skipped).</summary>
    public sealed class OtherDeviceClient : IDisposable
    {
        private readonly TcpClient tcp;
        private readonly NetworkStream stream;
        private int flag;

        public OtherDeviceClient(int port)
        {
            tcp = new TcpClient("127.0.0.1", port);
            stream = tcp.GetStream();
            // After 10 seconds without data, a read throws instead of blocking the test.
            stream.ReadTimeout = 10000;
        }

        /// <summary>Sends a command with a JSON body and returns the JSON reply.</summary>
        public JObject Send(DDayCommand command, object body = null)
        {
            byte[] payload = body == null ? new byte[0] : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
            // Each request gets a new flag, and only the reply carrying that flag is returned.
            int sent = ++flag;
            // The header is 13 bytes: the 0xFF marker, then length, flag and command as ints in
            // BitConverter's layout. Length counts flag, command and payload, so a 20-byte payload
            // gives length 28 and a 33-byte frame.
            var frame = new byte[13 + payload.Length];
            frame[0] = 0xFF;
            BitConverter.GetBytes(8 + payload.Length).CopyTo(frame, 1);
            BitConverter.GetBytes(sent).CopyTo(frame, 5);
            BitConverter.GetBytes((int)command).CopyTo(frame, 9);
            payload.CopyTo(frame, 13);
            stream.Write(frame, 0, frame.Length);
            // Replies with other flags, such as pushes, are read whole and dropped. A reply header
            // is 9 bytes (marker, length, flag), and its length includes the 4-byte flag.
            while (true)
            {
                byte[] head = ReadExactly(9);
                int length = BitConverter.ToInt32(head, 1);
                int got = BitConverter.ToInt32(head, 5);
                string text = Encoding.UTF8.GetString(ReadExactly(length - 4));
                if (got == sent) return JObject.Parse(GZipHelper.Decompress(text));
            }
        }

        /// <summary>Logs in as the player of that DataId.</summary>
        public JObject Login(string dataId)
        {
            return Send(DDayCommand.Login, new { DataId = dataId, Version = UnityConfig.GameVersion, Country = "", Ip = "127.0.0.1", Platform = "13" });
        }

        private byte[] ReadExactly(int count)
        {
            var buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                // Read returns 0 once the server closes the connection.
                if (n <= 0) throw new IOException("connection closed");
                read += n;
            }
            return buffer;
        }

        public void Dispose()
        {
            tcp.Close();
        }
    }
}
