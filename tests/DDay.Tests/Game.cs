using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DDay.Player;
using DDay.Server;
using UnityEngine;
using VelveNo.DDay.DataModels;
using Xunit;

namespace DDay.Tests
{
    /// <summary>
    /// The server stand-in on free 127.0.0.1 ports and the game started as the player starts it, with the user
    /// taking the guest login: the jobs run from here, one after another, on one game. The game's log and the
    /// server's log are kept from the start.
    /// </summary>
    public sealed partial class Game : IDisposable
    {
        private readonly List<string> serverLog = new List<string>();
        private readonly LogRecorder gameLog;

        public Game()
        {
            // Wrapped before anything else runs, so the log holds the game's lines from its start.
            // Dispose puts the wrapped writer back.
            gameLog = new LogRecorder(Debug.Output);
            Debug.Output = gameLog;
            Root = Path.Combine(Path.GetTempPath(), "dday-tests-" + Guid.NewGuid().ToString("N"));
            // Set before the engine starts, so the game keeps its data under this run's own Root.
            Environment.SetEnvironmentVariable("DDAY_DATA", Path.Combine(Root, "client"));
            // Port 0 lets the system pick free ports; the real ones are known only after Start.
            Server = new ServerHost(new ServerSettings { TcpPort = 0, HttpPort = 0, DataFolder = Path.Combine(Root, "server") }, Log);
            Server.Start();
            // This needs Server.HttpPort, so it must follow Start. The game's HTTP requests go
            // through the server.
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + Server.HttpPort);
            Engine.SceneLoader = Scenes.Load;
            Engine.Start("Loading");
            // The guest button is clicked on every frame it is found, until the player data is
            // loaded and the login done, for at most 90 seconds. When that time passes, Started is
            // false; the constructor does not throw.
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

        /// <summary>Runs frames until the condition holds; false when the seconds pass first.</summary>
        public bool Run(Func<bool> until, double seconds = 30)
        {
            return Engine.RunUntil(until, TimeSpan.FromSeconds(seconds), 5);
        }

        /// <summary>Runs frames for the seconds.</summary>
        public void Wait(double seconds)
        {
            // A condition that never holds, so frames run for the whole time.
            Run(() => false, seconds);
        }

        /// <summary>The game's log lines (Debug output) so far; their count marks the log.</summary>
        public string[] GameLog
        {
            get { return gameLog.Lines; }
        }

        /// <summary>Runs frames until the game has logged, after the mark, a line that contains the text.</summary>
        public bool GameLoggedSince(int mark, string text, double seconds = 30)
        {
            return Run(() => GameLog.Skip(mark).Any(l => l.Contains(text)), seconds);
        }

        /// <summary>The exceptions and errors the game logged after the mark.</summary>
        public string[] ErrorsSince(int mark)
        {
            // Only lines starting with these tags count. A mark taken from GameLog.Length keeps
            // errors from earlier jobs out.
            return GameLog.Skip(mark).Where(l => l.StartsWith("[Exception]") || l.StartsWith("[Error]")).ToArray();
        }

        /// <summary>The server's log lines so far; their count marks the log.</summary>
        public string[] ServerLog
        {
            // Lines arrive from the server's threads, so they are copied under the lock.
            get { lock (serverLog) return serverLog.ToArray(); }
        }

        private void Log(string line)
        {
            lock (serverLog) serverLog.Add(line);
        }

        /// <summary>Runs frames until the server has logged a line that contains the text.</summary>
        public bool ServerSaw(string text, double seconds = 30)
        {
            // Mark 0 means the whole log, including lines from earlier jobs on the same game.
            return ServerSawSince(0, seconds, text);
        }

        /// <summary>Runs frames until the server has logged, after the mark, a line that contains the text.</summary>
        public bool ServerSawSince(int mark, string text, double seconds = 30)
        {
            // The arguments are reordered to reach the params overload with this one text.
            return ServerSawSince(mark, seconds, text);
        }

        /// <summary>Runs frames until the server has logged, after the mark, a line that holds every text.</summary>
        public bool ServerSawSince(int mark, double seconds, params string[] texts)
        {
            return Run(() => ServerLog.Skip(mark).Any(l => texts.All(l.Contains)), seconds);
        }

        /// <summary>Whether the server logged no line that contains the text after the mark, once it has answered what the game sent.</summary>
        public bool ServerSawNoneSince(int mark, string text)
        {
            // LoadPlayer first: once its answer is back, the server has answered what the game
            // sent before. A missing line then means the game never sent it, not that it has yet
            // to arrive.
            LoadPlayer();
            return !ServerLog.Skip(mark).Any(l => l.Contains(text));
        }

        /// <summary>The player's data as the game holds it.</summary>
        public UserAllInfo User
        {
            get { return NetworkDataAcquisition.LogonUserJson; }
        }

        /// <summary>The player's DataId (the server's key of the player).</summary>
        public string DataId
        {
            get { return User.UserId; }
        }

        /// <summary>The player's state stored on the server.</summary>
        public PlayerStaticInfo StoredPlayer
        {
            get
            {
                lock (Server.World.Sync) return Server.World.Player(DataId);
            }
        }

        /// <summary>The country the player logged in with, as the server keeps it.</summary>
        public string StoredCountry
        {
            get
            {
                lock (Server.World.Sync) return Server.World.Meta(DataId).Country;
            }
        }

        /// <summary>
        /// Changes the player's stored state on the server (under its lock) and stores it, once the server has answered what
        /// the game sent before (a LoadPlayer goes after it on the same connection).
        /// </summary>
        public void ChangeStoredPlayer(Action<PlayerStaticInfo> change)
        {
            // For the same reason, requests of the game still on their way are handled before the
            // change, not after it.
            LoadPlayer();
            // The change and the save share one hold of the lock, so nothing else under
            // Server.World.Sync sees the player half changed or unsaved.
            lock (Server.World.Sync)
            {
                change(Server.World.Player(DataId));
                Server.World.Save(DataId);
            }
        }

        /// <summary>What the server answers to the game's LoadPlayer now.</summary>
        public PlayerStaticInfo LoadPlayer()
        {
            string content = null;
            // The answer arrives through the callback while frames run; null content means no
            // answer yet.
            OnlineActionHelper.LoadPlayer(null, c => content = c);
            if (!Run(() => content != null, 30)) throw new TimeoutException("no answer to LoadPlayer");
            LoadPlayerData answer = JsonHelper.ToObjects<LoadPlayerData>(content);
            // A nonzero error code throws instead of returning a player.
            if (answer.ErrorCode != 0) throw new InvalidOperationException("LoadPlayer answered error " + answer.ErrorCode);
            return answer.Result;
        }

        /// <summary>
        /// Another player stored on the server (made as a new player the first time), with these victory points and
        /// that country when they are given.
        /// </summary>
        public PlayerStaticInfo OtherPlayer(string dataId, int? medals = null, string country = null)
        {
            lock (Server.World.Sync)
            {
                // Later calls find the same player again; medals and country change only when
                // given.
                PlayerStaticInfo other = Server.World.PlayerOrNew(dataId);
                if (medals != null) other.Medal = medals.Value;
                if (country != null) Server.World.Meta(dataId).Country = country;
                Server.World.Save(dataId);
                return other;
            }
        }

        public void Dispose()
        {
            // The server goes first so its files are closed before the folder is deleted. An
            // IOException from a file still held is ignored, and the folder stays.
            Server.Dispose();
            Debug.Output = gameLog.Inner;
            try
            {
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>Keeps the lines written to it and passes everything on to the writer it took the place of.</summary>
        private sealed class LogRecorder : TextWriter
        {
            private readonly List<string> lines = new List<string>();
            private readonly StringBuilder current = new StringBuilder();

            public LogRecorder(TextWriter inner)
            {
                Inner = inner;
            }

            public TextWriter Inner { get; }

            public override Encoding Encoding
            {
                get { return Encoding.UTF8; }
            }

            public string[] Lines
            {
                get { lock (lines) return lines.ToArray(); }
            }

            /// <summary>
            /// Every write reaches the wrapped writer as well; Add only keeps a copy split into
            /// lines.
            /// </summary>
            public override void Write(char value)
            {
                Inner.Write(value);
                Add(value.ToString());
            }

            public override void Write(string value)
            {
                Inner.Write(value);
                Add(value);
            }

            public override void WriteLine(string value)
            {
                Inner.WriteLine(value);
                // A null line still ends the current line, since value + "\n" gives "\n".
                Add(value + "\n");
            }

            public override void Flush()
            {
                Inner.Flush();
            }

            private void Add(string text)
            {
                // Write(null) adds nothing.
                if (text == null) return;
                lock (lines)
                {
                    // Text stays in current until a '\n' arrives, so a partial line is not in
                    // Lines yet, and the '\r' of a "\r\n" ending is cut. The lock on lines also
                    // guards current.
                    foreach (char c in text)
                    {
                        if (c != '\n')
                        {
                            current.Append(c);
                            continue;
                        }
                        lines.Add(current.ToString().TrimEnd('\r'));
                        current.Clear();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Every test class in the "Game" collection gets this one Game, and xUnit runs the
    /// collection's tests one at a time. Each job therefore starts from whatever state the last one
    /// left.
    /// </summary>
    [CollectionDefinition("Game")]
    public sealed class GameCollection : ICollectionFixture<Game>
    {
    }
}
