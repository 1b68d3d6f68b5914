using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DDay.Player;
using DDay.Server;
using UnityEngine;
using Xunit;

namespace DDay.Tests
{
    /// <summary>
    /// The server stand-in on free 127.0.0.1 ports and the game started as the player starts it, with the user
    /// taking the guest login: the jobs run from here, one after another, on one game.
    /// </summary>
    public sealed partial class Game : IDisposable
    {
        private readonly List<string> serverLog = new List<string>();

        public Game()
        {
            Root = Path.Combine(Path.GetTempPath(), "dday-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("DDAY_DATA", Path.Combine(Root, "client"));
            Server = new ServerHost(new ServerSettings { TcpPort = 0, HttpPort = 0, DataFolder = Path.Combine(Root, "server") }, Log);
            Server.Start();
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + Server.HttpPort);
            Engine.SceneLoader = Scenes.Load;
            Engine.Start("Loading");
            Started = Run(() =>
            {
                GameObject guest = GameObject.Find("UI Root/GuestBtn");
                if (guest != null) guest.GetComponent<UIButton>().OnClick();
                return NetworkDataAcquisition.Progress >= 1f && GlobalContext.Current.LoginGame;
            }, 90);
        }

        public string Root { get; }

        public ServerHost Server { get; }

        /// <summary>Whether the game reached the home island.</summary>
        public bool Started { get; }

        /// <summary>The server's log lines so far.</summary>
        public string[] ServerLog
        {
            get { lock (serverLog) return serverLog.ToArray(); }
        }

        private void Log(string line)
        {
            lock (serverLog) serverLog.Add(line);
        }

        /// <summary>Runs frames until the condition holds; false when the seconds pass first.</summary>
        public bool Run(Func<bool> until, double seconds = 30)
        {
            return Engine.RunUntil(until, TimeSpan.FromSeconds(seconds), 5);
        }

        /// <summary>Runs frames until the server has logged a line that contains the text.</summary>
        public bool ServerSaw(string text, double seconds = 30)
        {
            return Run(() => ServerLog.Any(l => l.Contains(text)), seconds);
        }

        public void Dispose()
        {
            Server.Dispose();
            try
            {
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }
    }

    [CollectionDefinition("Game")]
    public sealed class GameCollection : ICollectionFixture<Game>
    {
    }
}
