using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using VelveNo.DDay.DataModels;

namespace DDay.Tests
{
    /// <summary>Helpers of the home island jobs: the island, its panels, the game's log and a fresh LoadPlayer.</summary>
    public sealed partial class Game
    {
        private static HomeLogRecorder homeLog;

        /// <summary>The game's log lines from the first use of this recorder on.</summary>
        public string[] HomeLog
        {
            get
            {
                KeepHomeLog();
                return homeLog.Lines;
            }
        }

        /// <summary>Starts keeping the game's log lines (they still go to the console).</summary>
        public void KeepHomeLog()
        {
            if (homeLog == null)
            {
                homeLog = new HomeLogRecorder(UnityEngine.Debug.Output);
                UnityEngine.Debug.Output = homeLog;
            }
        }

        /// <summary>The exceptions and errors the game logged since the mark.</summary>
        public string[] ErrorsSince(int mark)
        {
            return HomeLog.Skip(mark).Where(l => l.StartsWith("[Exception]") || l.StartsWith("[Error]")).ToArray();
        }

        /// <summary>Runs frames until the server has logged, after its first lines, a line that contains the text.</summary>
        public bool ServerSawSince(int lines, string text, double seconds = 30)
        {
            return Run(() => ServerLog.Skip(lines).Any(l => l.Contains(text)), seconds);
        }

        /// <summary>Whether the server logged no line that contains the text after its first lines, once it has answered what the game sent.</summary>
        public bool ServerSawNoneSince(int lines, string text)
        {
            LoadPlayer();
            return !ServerLog.Skip(lines).Any(l => l.Contains(text));
        }

        /// <summary>The island of the home scene.</summary>
        public Islands HomeIsland
        {
            get { return Camera.main == null ? null : Camera.main.GetComponent<Islands>(); }
        }

        /// <summary>The player's data as the game holds it.</summary>
        public UserAllInfo User
        {
            get { return NetworkDataAcquisition.LogonUserJson; }
        }

        /// <summary>What the server answers to a LoadPlayer now.</summary>
        public PlayerStaticInfo LoadPlayer()
        {
            string content = null;
            OnlineActionHelper.LoadPlayer(null, c => content = c);
            if (!Run(() => content != null, 30)) throw new TimeoutException("no answer to LoadPlayer");
            return JsonHelper.ToObjects<LoadPlayerData>(content).Result;
        }

        /// <summary>
        /// Brings the game to the home island with no dialog or panel open and nothing being placed; the player's
        /// engineers are free (three of them) and the island is drawn.
        /// </summary>
        public Islands AtHomeIsland()
        {
            KeepHomeLog();
            if (Application.loadedLevelName != "HomeIslands" || HomeIsland == null)
            {
                Islands.CurrentLanding = LandingType.Home;
                GlobalContext.Current.IsIsland = false;
                LoadingCloud.NextScene = "HomeIslands";
                Application.LoadLevelAsync("LoadingCloud");
            }
            if (!Run(() => HomeIsland != null && Islands.IsLoad && MainUIPanel.Instance != null && BuildingShopPanel.Instance != null, 30))
                throw new TimeoutException("the home island did not show");
            Wait(0.2);
            Islands islands = HomeIsland;
            if (ConfirmCanvasController._controller != null && ConfirmCanvasController._controller.gameObject.activeSelf)
                ConfirmCanvasController._controller.OnButtonCloseClick();
            foreach (PanelCommon panel in CommonRoot.Instance.GetComponentsInChildren<PanelCommon>())
            {
                if (!(panel is UserInfoPanel) && !(panel is MainUIPanel)) panel.OnClose();
            }
            GuideDone();
            islands.CancelBuilding();
            Islands.IslandsGestureDisabled = false;
            Engineers(3);
            WorkDone();
            return islands;
        }

        /// <summary>The player has gone through the guide, on the server and in the game: no guide step shows any more.</summary>
        public void GuideDone()
        {
            if (User.UserBase.LeaderInfo.FinishNewer)
            {
                return;
            }
            OnServer(p => p.LeaderInfo.FinishNewer = true);
            User.UserBase.LeaderInfo.FinishNewer = true;
            GlobalContext.Current.ShowLeaderType = LeaderType.None;
            GlobalContext.Current.currentLeader = LeaderType.None;
            LeaderCanvas leader = UnityEngine.Object.FindObjectOfType<LeaderCanvas>();
            if (leader != null) UnityEngine.Object.Destroy(leader.gameObject);
            if (NewerGuidePanel.Instance != null) NewerGuidePanel.Instance.gameObject.SetActive(false);
            Wait(0.1);
        }

        /// <summary>Time passes until the constructions and upgrades under way are over, on the server and in the game.</summary>
        public void WorkDone()
        {
            int now = GlobalContext.ServerTime.UtcTimestamp;
            foreach (InteractController item in Islands.BuildOrUpgradeList.ToArray())
            {
                FacilityJson json = item.Properties.CoreJson;
                json.BeginUpgradeTime = now - (json.IsBuilding ? item.Properties.BuildTime : item.Properties.UpgradeTime);
            }
            double serverNow = DDay.Server.GameWorld.Now();
            OnServer(p =>
            {
                foreach (var pair in DDay.Server.PlayerObjects.Buildings(p))
                {
                    if (pair.Key.CreateCompleteTime != null) pair.Key.CreateCompleteTime = serverNow;
                    if (DDay.Server.PlayerObjects.GetUpgrade(pair.Key, out int level, out double? end) && end != null)
                        DDay.Server.PlayerObjects.SetUpgrade(pair.Key, level, serverNow);
                }
            });
            if (!Run(() => Islands.BuildOrUpgradeList.Count == 0, 5)) throw new TimeoutException("the work under way did not end");
            Wait(0.2);
        }

        /// <summary>The player's DataId (the server's key of the player).</summary>
        public string DataId
        {
            get { return User.UserId; }
        }

        /// <summary>
        /// Changes the player's stored state on the server (under its lock) and stores it, once the server has answered what
        /// the game sent before (a LoadPlayer goes after it on the same connection).
        /// </summary>
        public void OnServer(Action<PlayerStaticInfo> change)
        {
            LoadPlayer();
            lock (Server.World.Sync)
            {
                change(Server.World.Player(DataId));
                Server.World.Save(DataId);
            }
        }

        /// <summary>The player's stored state on the server.</summary>
        public PlayerStaticInfo Stored
        {
            get { return Server.World.Player(DataId); }
        }

        /// <summary>The player has that many engineers, on the server and in the game.</summary>
        public void Engineers(int count)
        {
            OnServer(p => p.ThreadCount = count);
            User.UserBase.MaxVillagers = count;
        }

        /// <summary>The player holds these resources, on the server and in the game.</summary>
        public void Holds(int gold, int wood)
        {
            OnServer(p => p.Resource = ResourceExpress.From(gold, wood, p.Resource.Stone, p.Resource.Steel, p.Resource.Diamond));
            User.UserBase.Gold = gold;
            User.UserBase.Wood = wood;
        }

        /// <summary>The player holds these resources and diamonds, on the server and in the game.</summary>
        public void Holds(int gold, int wood, int diamonds)
        {
            Holds(gold, wood);
            OnServer(p => p.Resource = ResourceExpress.From(p.Resource.Gold, p.Resource.Wood, p.Resource.Stone, p.Resource.Steel, diamonds));
            User.UserBase.Diamonds = diamonds;
        }

        /// <summary>The confirmation dialog, when it is shown.</summary>
        public ConfirmCanvasController Confirmation
        {
            get
            {
                ConfirmCanvasController confirm = ConfirmCanvasController._controller;
                return confirm != null && confirm.gameObject.activeSelf ? confirm : null;
            }
        }

        /// <summary>Whether the game showed that warning (the messages the warning canvas holds).</summary>
        public bool Warned(string text)
        {
            return Run(() => GlobalContext.WaringMessager.GetComponentsInChildren<UnityEngine.UI.Text>(true).Any(t => t.text == text), 2);
        }

        /// <summary>The landing craft holds that many ready troops of the type and trains none, on the server and in the game.</summary>
        public void LoadCraft(InteractController craft, int troopType, int ready)
        {
            EmptyCraft(craft);
            User.Troops.AvailableTroops[craft.Properties.LandingCraftIndex] = new TroopsData { Type = troopType, Amount = ready };
            OnServer(p =>
            {
                var stored = (LandingCraft)DDay.Server.PlayerObjects.FindBuilding(p, craft.Properties.Id, out int type);
                stored.ForceId = TypeManager.TroopName[troopType];
                stored.ReadyCount = ready;
            });
            craft.StateChanged(false);
        }

        /// <summary>The user drags from one screen point to another.</summary>
        public void Drag(Vector3 from, Vector3 to)
        {
            Input.SetMouseButton(0, true, from);
            Wait(0.1);
            Input.mousePosition = to;
            Wait(0.1);
            Input.SetMouseButton(0, false, to);
            Wait(0.2);
        }

        /// <summary>Where a grid cell is shown on the screen.</summary>
        public Vector3 ScreenPoint(Point cell)
        {
            Vector3 point = Camera.main.WorldToScreenPoint(Helper.ConvertPointToPosition(cell) + new Vector3(0.5f, 0f, 0.5f));
            point.z = 0f;
            return point;
        }

        /// <summary>The home island is loaded again (as when the player comes back to it) and drawn.</summary>
        public Islands HomeAgain()
        {
            Islands old = HomeIsland;
            Islands.CurrentLanding = LandingType.Home;
            LoadingCloud.NextScene = "HomeIslands";
            Application.LoadLevelAsync("LoadingCloud");
            if (!Run(() => HomeIsland != null && HomeIsland != old && Islands.IsLoad && MainUIPanel.Instance != null, 30))
                throw new TimeoutException("the home island did not show again");
            return AtHomeIsland();
        }

        /// <summary>Whether the island is the player's, on the server and in the game.</summary>
        public void Owns(string islandId, bool owned)
        {
            MapIslandsInfo info = User.MapIslandsInfos.Single(i => i.IslandId == islandId);
            info.OwnerType = owned ? OwnerType.User : OwnerType.NormalAI;
            OnServer(p => p.Islands[islandId].Owner = owned ? DDay.Server.IslandTable.OwnOwner : DDay.Server.IslandTable.NpcOwner);
        }

        /// <summary>The object of the island with that id.</summary>
        public InteractController OnIsland(string id)
        {
            return Islands.buildingList.FirstOrDefault(b => b != null && b.Properties.Id == id);
        }

        /// <summary>Where the object is shown on the screen.</summary>
        public Vector3 ScreenPoint(InteractController item)
        {
            Vector3 point = Camera.main.WorldToScreenPoint(item.transform.position);
            point.z = 0f;
            return point;
        }

        /// <summary>The user taps the object (press and release on it).</summary>
        public void TapOn(InteractController item)
        {
            Vector3 point = ScreenPoint(item);
            Input.SetMouseButton(0, true, point);
            Wait(0.1);
            Input.SetMouseButton(0, false, point);
            Wait(0.1);
        }

        /// <summary>The user builds a building of that type from the shop; it stays selected.</summary>
        public InteractController Build(int type)
        {
            MainUIPanel.Instance.OnBtnBuilding();
            BuildingShopPanel.Instance.GetComponentsInChildren<BuildingShopCard>(true).First(c => c.BuildType == type).OnBuilding();
            InteractController building = HomeIsland.OnPendingBuilding;
            ActionPanel.Instance.OnButtonBuildOkClick();
            return building;
        }

        /// <summary>The producer was last collected that many seconds ago, on the server and in the game.</summary>
        public void ProducedFor(InteractController producer, int seconds)
        {
            int time = GlobalContext.ServerTime.UtcTimestamp - seconds;
            producer.Properties.CoreJson.LastCollectTime = time;
            OnServer(p => DDay.Server.PlayerObjects.SetGatherTime(DDay.Server.PlayerObjects.FindBuilding(p, producer.Properties.Id, out int type), time));
        }

        /// <summary>The gold to train one troop of the type at the player's research level.</summary>
        public int TrainingCost(int troopType)
        {
            return NetworkDataAcquisition.TroopsConfigs[troopType].Levels[User.ArmoryTechnologies[troopType].Level - 1].TrainingCost;
        }

        /// <summary>The landing craft holds no troops and trains none, on the server and in the game.</summary>
        public void EmptyCraft(InteractController craft)
        {
            User.Troops.AvailableTroops.Remove(craft.Properties.LandingCraftIndex);
            User.Troops.TrainingTroops.Remove(craft.Properties.LandingCraftIndex);
            OnServer(p =>
            {
                var stored = (LandingCraft)DDay.Server.PlayerObjects.FindBuilding(p, craft.Properties.Id, out int type);
                stored.ForceId = null;
                stored.ReadyCount = 0;
                stored.CreatingQueue.Clear();
            });
            craft.StateChanged(false);
        }

        /// <summary>Runs frames for the seconds.</summary>
        public void Wait(double seconds)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            Run(() => DateTime.UtcNow >= end, seconds + 1);
        }

        private sealed class HomeLogRecorder : TextWriter
        {
            private readonly TextWriter inner;
            private readonly List<string> lines = new List<string>();
            private readonly StringBuilder current = new StringBuilder();

            public HomeLogRecorder(TextWriter inner)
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
}
