using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DDay.Server;
using UnityEngine;
using VelveNo.DDay.DataModels;

namespace DDay.Tests
{
    /// <summary>
    /// Steps of the upgrade jobs: the game's log, the home island's buildings and their action panel.
    /// </summary>
    public sealed partial class Game
    {
        private GameLogWriter gameLog;

        /// <summary>The game's log lines (Debug output) since the first call.</summary>
        public string[] GameLog
        {
            get
            {
                if (gameLog == null)
                {
                    gameLog = new GameLogWriter(Debug.Output);
                    Debug.Output = gameLog;
                }
                return gameLog.Lines;
            }
        }

        /// <summary>The exceptions and errors the game logged after the given line count.</summary>
        public string[] GameErrorsSince(int line)
        {
            return GameLog.Skip(line).Where(l => l.StartsWith("[Exception]") || l.StartsWith("[Error]")).ToArray();
        }

        /// <summary>Runs frames until the server has logged, after the given line, a line that contains the text.</summary>
        public bool ServerSawAfter(int line, string text, double seconds = 10)
        {
            return Run(() => ServerLog.Skip(line).Any(l => l.Contains(text)), seconds);
        }

        /// <summary>The texts the warning messager shows.</summary>
        public string[] Warnings
        {
            get { return GlobalContext.WaringMessager.GetComponentsInChildren<UnityEngine.UI.Text>(true).Select(t => t.text).ToArray(); }
        }

        /// <summary>The object of the home island's building of that type.</summary>
        public InteractController HomeBuilding(int type)
        {
            return Islands.buildingList.First(b => b != null && b.Properties.Type == type);
        }

        /// <summary>Closes the panels a job left open and selects the building: its action panel is shown.</summary>
        public ActionPanel SelectHomeBuilding(int type)
        {
            foreach (PanelCommon panel in CommonRoot.Instance.GetComponentsInChildren<PanelCommon>())
            {
                if (!(panel is UserInfoPanel) && !(panel is MainUIPanel))
                {
                    panel.gameObject.SetActive(false);
                }
            }
            Islands.IslandsGestureDisabled = false;
            HomeBuilding(type).Select(false, false);
            Run(() => true);
            return ActionPanel.Instance;
        }

        /// <summary>Changes the player's state stored on the server (under the world's lock) and saves it.</summary>
        public void ChangeStoredPlayer(Action<PlayerStaticInfo> change)
        {
            string dataId = NetworkDataAcquisition.LogonUserJson.UserId;
            lock (Server.World.Sync)
            {
                change(Server.World.Player(dataId));
                Server.World.Save(dataId);
            }
        }

        /// <summary>The player's state stored on the server.</summary>
        public PlayerStaticInfo StoredPlayer
        {
            get { return Server.World.Player(NetworkDataAcquisition.LogonUserJson.UserId); }
        }

        /// <summary>Puts a building of that list (e.g. GemWorkShops) into the stored state unless one is there.</summary>
        public void AddStoredBuilding(string listName, string id, double x, double y)
        {
            ChangeStoredPlayer(info =>
            {
                var list = PlayerObjects.List(info, listName);
                if (list.Cast<DDayObject>().Any(b => b.Id == id))
                {
                    return;
                }
                var building = (DDayObject)Activator.CreateInstance(list.GetType().GetGenericArguments()[0]);
                building.Id = id;
                PlayerObjects.SetUpgrade(building, 1, null);
                PlayerObjects.SetPosition(building, x, y, 0);
                list.Add(building);
            });
        }

        /// <summary>Another player stored on the server (made as a new player the first time), with these victory points.</summary>
        public PlayerStaticInfo OtherStoredPlayer(string dataId, int medals, string country)
        {
            lock (Server.World.Sync)
            {
                PlayerStaticInfo other = Server.World.PlayerOrNew(dataId);
                other.Medal = medals;
                Server.World.Meta(dataId).Country = country;
                Server.World.Save(dataId);
                return other;
            }
        }

        /// <summary>The country the player logged in with, as the server keeps it.</summary>
        public string StoredCountry
        {
            get { return Server.World.Meta(NetworkDataAcquisition.LogonUserJson.UserId).Country; }
        }

        /// <summary>
        /// Ends a visit to another player's island as the detect panel's way back does (the visit flags cleared) and
        /// loads the home island anew.
        /// </summary>
        public bool LeaveVisit()
        {
            AttackScene.IsVisitOtherUser = false;
            GlobalContext.Current.IsIsland = false;
            GlobalContext.Current.LoadName = string.Empty;
            return ReloadHome();
        }

        /// <summary>Goes to the home island through the loading clouds, as the game does after a battle, and waits for its island.</summary>
        public bool GoHomeThroughClouds()
        {
            Islands.CurrentLanding = LandingType.Home;
            Islands.IsLoad = false;
            LoadingCloud.NextScene = "HomeIslands";
            Application.LoadLevelAsync("LoadingCloud");
            return Run(() => Application.loadedLevelName == "HomeIslands" && Islands.IsLoad, 30);
        }

        /// <summary>
        /// Loads the game anew from the server, as the guest login does, and waits for the home island with the rank
        /// lists it asks for.
        /// </summary>
        public bool ReloadHome()
        {
            NetworkDataAcquisition.Progress = 0;
            Islands.CurrentLanding = LandingType.Home;
            Application.LoadLevel("Loading");
            return Run(() => Application.loadedLevelName == "HomeIslands" && NetworkDataAcquisition.Progress >= 1f && GlobalContext.Current.LoginGame
                && GlobalContext.Current.GlobalRankList != null && GlobalContext.Current.LocalRankList != null, 60);
        }

        private sealed class GameLogWriter : TextWriter
        {
            private readonly TextWriter inner;
            private readonly List<string> lines = new List<string>();
            private readonly StringBuilder current = new StringBuilder();

            public GameLogWriter(TextWriter inner)
            {
                this.inner = inner;
            }

            public override Encoding Encoding
            {
                get { return Encoding.UTF8; }
            }

            public string[] Lines
            {
                get { lock (lines) return lines.ToArray(); }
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
                    else
                    {
                        current.Append(value);
                    }
                }
            }

            public override void Flush()
            {
                inner.Flush();
            }
        }
    }
}
