using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using BoomBeach;
using GameServer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using VelveNo.DDay.DataModels;

namespace DDay.Tests
{
    /// <summary>What the tests of the game's own life (guide, shop, settings, connection, timers) need of the game.</summary>
    public sealed partial class Game
    {
        private static LifeLogWriter lifeLog;

        /// <summary>The number of game log lines so far (the log is taken from here on).</summary>
        public int LifeLogMark()
        {
            lock (typeof(LifeLogWriter))
            {
                if (lifeLog == null)
                {
                    lifeLog = new LifeLogWriter(Debug.Output);
                    Debug.Output = lifeLog;
                }
            }
            return lifeLog.Count;
        }

        /// <summary>The game's log lines since the mark.</summary>
        public string[] LifeLogSince(int mark)
        {
            LifeLogMark();
            return lifeLog.Since(mark);
        }

        /// <summary>Runs frames until the game has logged a line that contains the text since the mark.</summary>
        public bool LifeLogged(string text, int mark, double seconds = 10)
        {
            return Run(() => LifeLogSince(mark).Any(l => l.Contains(text)), seconds);
        }

        /// <summary>Whether the game shows the player's home island, logged in and done loading.</summary>
        public bool LifeAtHome()
        {
            return Application.loadedLevelName == "HomeIslands" && NetworkDataAcquisition.Progress >= 1f
                && GlobalContext.Current.LoginGame && UnityEngine.Object.FindObjectOfType<Loading>() == null
                && GlobalContext.DDayNetClient.ClientStatus == ClientStatus.Login;
        }

        /// <summary>Runs frames until the game is back at the home island.</summary>
        public bool LifeBackHome(double seconds = 30)
        {
            return Run(LifeAtHome, seconds);
        }

        /// <summary>The player leaves the game for another app and comes back (Unity calls OnApplicationPause).</summary>
        public void LifePauseAndResume()
        {
            GlobalContext.Current.SendMessage("OnApplicationPause", true);
            Run(() => false, 0.2);
            GlobalContext.Current.SendMessage("OnApplicationPause", false);
        }

        /// <summary>The seconds without a touch that GlobalContext counts towards the AFK kick.</summary>
        public float LifeIdleSeconds
        {
            get { return (float)LifeAfkField.GetValue(GlobalContext.Current); }
            set { LifeAfkField.SetValue(GlobalContext.Current, value); }
        }

        private static readonly System.Reflection.FieldInfo LifeAfkField =
            typeof(GlobalContext).GetField("_AFKTime", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

        /// <summary>Clicks the button of a canvas the game showed (Prefabs/New/...Canvas: Frame/Button).</summary>
        public void LifeClickCanvasButton(GameObject canvas)
        {
            canvas.transform.Find("Frame/Button").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        }

        /// <summary>The DataId the game plays as.</summary>
        public string LifeDataId
        {
            get { return NetworkDataAcquisition.LogonUserJson.UserId; }
        }

        /// <summary>The player as the server keeps it.</summary>
        public PlayerStaticInfo LifeStoredPlayer
        {
            get
            {
                lock (Server.World.Sync) return Server.World.Player(LifeDataId);
            }
        }

        /// <summary>The server's log lines after the given count.</summary>
        public string[] LifeServerLogSince(int mark)
        {
            return ServerLog.Skip(mark).ToArray();
        }

        /// <summary>Runs frames until the server has logged a line holding every text, after the mark.</summary>
        public bool LifeServerSaw(int mark, double seconds, params string[] texts)
        {
            return Run(() => LifeServerLogSince(mark).Any(l => texts.All(l.Contains)), seconds);
        }

        /// <summary>The messages the warning canvas has shown so far.</summary>
        public string[] LifeWarnings()
        {
            Transform shown = GlobalContext.WaringMessager.transform.GetChild(0);
            return Enumerable.Range(0, shown.childCount).Select(i => shown.GetChild(i).GetComponent<UnityEngine.UI.Text>())
                .Where(t => t != null).Select(t => t.text).ToArray();
        }

        /// <summary>Runs frames until the warning canvas shows a message that contains the text.</summary>
        public bool LifeWarned(string text, double seconds = 10)
        {
            return Run(() => LifeWarnings().Any(w => w.Contains(text)), seconds);
        }

        /// <summary>The first active object of the named script type in the scene, or null.</summary>
        public static T LifeFind<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        /// <summary>Opens a connection of another device to the game server.</summary>
        public LifeClient LifeConnect()
        {
            return new LifeClient(Server.TcpPort);
        }

        /// <summary>Restarts the server on the same ports: the game's connection drops as in a network loss.</summary>
        public void LifeRestartServer()
        {
            int tcp = Server.TcpPort, http = Server.HttpPort;
            Server.Settings.TcpPort = tcp;
            Server.Settings.HttpPort = http;
            Server.Stop();
            Server.Start();
        }

        private sealed class LifeLogWriter : TextWriter
        {
            private readonly TextWriter inner;
            private readonly List<string> lines = new List<string>();
            private readonly StringBuilder current = new StringBuilder();

            public LifeLogWriter(TextWriter inner)
            {
                this.inner = inner;
            }

            public override Encoding Encoding
            {
                get { return Encoding.UTF8; }
            }

            public int Count
            {
                get { lock (lines) return lines.Count; }
            }

            public string[] Since(int mark)
            {
                lock (lines) return lines.Skip(mark).ToArray();
            }

            public override void Write(char value)
            {
                inner.Write(value);
                lock (lines)
                {
                    if (value == '\n')
                    {
                        lines.Add(current.ToString().TrimEnd('\r'));
                        current.Clear();
                    }
                    else current.Append(value);
                }
            }

            public override void Write(string value)
            {
                if (value == null) return;
                foreach (char c in value) Write(c);
            }

            public override void WriteLine(string value)
            {
                Write(value);
                Write('\n');
            }

            public override void Flush()
            {
                inner.Flush();
            }
        }
    }

    /// <summary>Another device on the game server: SwallowNet requests with JSON and their replies (pushes to it are skipped).</summary>
    public sealed class LifeClient : IDisposable
    {
        private readonly TcpClient tcp;
        private readonly NetworkStream stream;
        private int flag;

        public LifeClient(int port)
        {
            tcp = new TcpClient("127.0.0.1", port);
            stream = tcp.GetStream();
            stream.ReadTimeout = 10000;
        }

        /// <summary>Sends a command with a JSON body and returns the JSON reply.</summary>
        public JObject Send(DDayCommand command, object body = null)
        {
            byte[] payload = body == null ? new byte[0] : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
            int sent = ++flag;
            var frame = new byte[13 + payload.Length];
            frame[0] = 0xFF;
            BitConverter.GetBytes(8 + payload.Length).CopyTo(frame, 1);
            BitConverter.GetBytes(sent).CopyTo(frame, 5);
            BitConverter.GetBytes((int)command).CopyTo(frame, 9);
            payload.CopyTo(frame, 13);
            stream.Write(frame, 0, frame.Length);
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
