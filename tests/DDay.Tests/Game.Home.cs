using System;
using System.Linq;
using DDay.Server;
using UnityEngine;
using VelveNo.DDay.DataModels;

namespace DDay.Tests
{
    /// <summary>The home island: its objects and panels, and what the player holds there, on the server and in the game.</summary>
    public sealed partial class Game
    {
        /// <summary>The island of the home scene.</summary>
        public Islands HomeIsland
        {
            // Null while there is no main camera.
            get { return Camera.main == null ? null : Camera.main.GetComponent<Islands>(); }
        }

        /// <summary>
        /// Brings the game to the home island with no dialog or panel open and nothing being placed; the player has gone
        /// through the guide, the player's engineers are free (three of them) and the island is drawn.
        /// </summary>
        public Islands ReadyHomeIsland()
        {
            // BuildingShopPanel is waited for too, because Build uses its instance.
            if (!GoHome() || !Run(() => HomeIsland != null && BuildingShopPanel.Instance != null, 30))
                throw new TimeoutException("the home island did not show");
            Wait(0.2);
            Islands islands = HomeIsland;
            if (Confirmation != null) Confirmation.OnButtonCloseClick();
            islands.CancelBuilding();
            GuideDone();
            ClosePanels();
            Engineers(3);
            WorkDone();
            return islands;
        }

        /// <summary>Closes the panels a job left open (all but the HUD) and lets the island take gestures again.</summary>
        public void ClosePanels()
        {
            foreach (PanelCommon panel in CommonRoot.Instance.GetComponentsInChildren<PanelCommon>())
            {
                if (!(panel is UserInfoPanel) && !(panel is MainUIPanel)) panel.OnClose();
            }
            // Set here whether or not a panel had turned gestures off.
            Islands.IslandsGestureDisabled = false;
        }

        /// <summary>The player has gone through the guide, on the server and in the game: no guide step shows any more.</summary>
        public void GuideDone()
        {
            // Checks only the game's copy. When the guide is already done, the stored player is
            // not written again.
            if (User.UserBase.LeaderInfo.FinishNewer)
            {
                return;
            }
            ChangeStoredPlayer(p => p.LeaderInfo.FinishNewer = true);
            User.UserBase.LeaderInfo.FinishNewer = true;
            GlobalContext.Current.ShowLeaderType = LeaderType.None;
            GlobalContext.Current.currentLeader = LeaderType.None;
            // A guide step already on screen is removed: its canvas is destroyed and the guide
            // panel is hidden.
            LeaderCanvas leader = UnityEngine.Object.FindObjectOfType<LeaderCanvas>();
            if (leader != null) UnityEngine.Object.Destroy(leader.gameObject);
            if (NewerGuidePanel.Instance != null) NewerGuidePanel.Instance.gameObject.SetActive(false);
            Wait(0.1);
        }

        /// <summary>Time passes until the constructions and upgrades under way are over, on the server and in the game.</summary>
        public void WorkDone()
        {
            // The client's begin time is set so that begin plus duration is now. At now 1000, a
            // 60-second build gives 940. Objects being built use the build time, the others the
            // upgrade time.
            int now = GlobalContext.ServerTime.UtcTimestamp;
            foreach (InteractController item in Islands.BuildOrUpgradeList.ToArray())
            {
                FacilityJson json = item.Properties.CoreJson;
                json.BeginUpgradeTime = now - (json.IsBuilding ? item.Properties.BuildTime : item.Properties.UpgradeTime);
            }
            // This is the server's clock, separate from the client's integer timestamp above.
            double serverNow = GameWorld.Now();
            ChangeStoredPlayer(p =>
            {
                foreach (var pair in PlayerObjects.Buildings(p))
                {
                    // Only buildings under construction (non-null complete time) and upgrades with
                    // an end time are ended; the level is kept.
                    if (pair.Key.CreateCompleteTime != null) pair.Key.CreateCompleteTime = serverNow;
                    if (PlayerObjects.GetUpgrade(pair.Key, out int level, out double? end) && end != null)
                        PlayerObjects.SetUpgrade(pair.Key, level, serverNow);
                }
            });
            // The game must empty its work list within 5 seconds, or a TimeoutException is thrown.
            if (!Run(() => Islands.BuildOrUpgradeList.Count == 0, 5)) throw new TimeoutException("the work under way did not end");
            Wait(0.2);
        }

        /// <summary>The player has that many engineers, on the server and in the game.</summary>
        public void Engineers(int count)
        {
            ChangeStoredPlayer(p => p.ThreadCount = count);
            User.UserBase.MaxVillagers = count;
        }

        /// <summary>The player holds these resources, on the server and in the game (its HUD too).</summary>
        public void Holds(int gold, int wood)
        {
            // Stone, steel and diamonds keep their stored values.
            ChangeStoredPlayer(p => p.Resource = ResourceExpress.From(gold, wood, p.Resource.Stone, p.Resource.Steel, p.Resource.Diamond));
            User.UserBase.Gold = gold;
            User.UserBase.Wood = wood;
            if (UserInfoPanel.Instance != null) UserInfoPanel.Instance.Refresh();
        }

        /// <summary>The player holds these resources and diamonds, on the server and in the game (its HUD too).</summary>
        public void Holds(int gold, int wood, int diamonds)
        {
            // Diamonds are set first, keeping the stored gold and wood. Holds(gold, wood) then
            // reads p.Resource.Diamond, so this order keeps the new diamonds.
            ChangeStoredPlayer(p => p.Resource = ResourceExpress.From(p.Resource.Gold, p.Resource.Wood, p.Resource.Stone, p.Resource.Steel, diamonds));
            User.UserBase.Diamonds = diamonds;
            Holds(gold, wood);
        }

        /// <summary>The object of the home island with that id, or null.</summary>
        public InteractController OnIsland(string id)
        {
            // Null entries are skipped. No match gives null here, while OnIsland(int) throws
            // InvalidOperationException.
            return Islands.buildingList.FirstOrDefault(b => b != null && b.Properties.Id == id);
        }

        /// <summary>The first object of the home island of that type.</summary>
        public InteractController OnIsland(int type)
        {
            return Islands.buildingList.First(b => b != null && b.Properties.Type == type);
        }

        /// <summary>Closes the panels a job left open and selects the building of that type: its action panel is shown.</summary>
        public ActionPanel SelectHomeBuilding(int type)
        {
            ClosePanels();
            OnIsland(type).Select(false, false);
            Engine.Step();
            return ActionPanel.Instance;
        }

        /// <summary>The user builds a building of that type from the shop; it stays selected.</summary>
        public InteractController Build(int type)
        {
            MainUIPanel.Instance.OnBtnBuilding();
            BuildingShopPanel.Instance.GetComponentsInChildren<BuildingShopCard>(true).First(c => c.BuildType == type).OnBuilding();
            // Read before OK is pressed, while it is still the island's pending building.
            InteractController building = HomeIsland.OnPendingBuilding;
            ActionPanel.Instance.OnButtonBuildOkClick();
            return building;
        }

        /// <summary>The island's sniper tower, which the guide has the player build: built from the shop when the island has none.</summary>
        public InteractController SniperTower()
        {
            if (OnIsland("ArrowTower#1") == null)
            {
                // Resources are set first so the shop can charge for the tower.
                Holds(1500, 2000);
                Build(1000020);
                // The construction is ended before the tower is looked up by its id.
                WorkDone();
            }
            return OnIsland("ArrowTower#1");
        }

        /// <summary>Puts a building of that list (e.g. GemWorkShops) into the stored state unless one is there.</summary>
        public void AddStoredBuilding(string listName, string id, double x, double y)
        {
            ChangeStoredPlayer(info =>
            {
                var list = PlayerObjects.List(info, listName);
                // If a building with that id is already there, the list is left unchanged, so
                // repeated calls add it only once.
                if (list.Cast<DDayObject>().Any(b => b.Id == id))
                {
                    return;
                }
                // The element type comes from the list's generic argument and must derive from
                // DDayObject, or the cast throws. The building gets level 1, no upgrade end and z
                // 0.
                var building = (DDayObject)Activator.CreateInstance(list.GetType().GetGenericArguments()[0]);
                building.Id = id;
                PlayerObjects.SetUpgrade(building, 1, null);
                PlayerObjects.SetPosition(building, x, y, 0);
                list.Add(building);
            });
        }

        /// <summary>The producer was last collected that many seconds ago, on the server and in the game.</summary>
        public void ProducedFor(InteractController producer, int seconds)
        {
            // For example, 600 seconds at timestamp 5000 gives 4400.
            int time = GlobalContext.ServerTime.UtcTimestamp - seconds;
            producer.Properties.CoreJson.LastCollectTime = time;
            ChangeStoredPlayer(p => PlayerObjects.SetGatherTime(PlayerObjects.FindBuilding(p, producer.Properties.Id, out int type), time));
        }

        /// <summary>The gold to train one troop of the type at the player's research level.</summary>
        public int TrainingCost(int troopType)
        {
            // Levels are zero-based, so research level 1 reads Levels[0].
            return NetworkDataAcquisition.TroopsConfigs[troopType].Levels[User.ArmoryTechnologies[troopType].Level - 1].TrainingCost;
        }

        /// <summary>
        /// The first landing craft holds that many ready troops of the type (riflemen unless told; none: it is empty) and
        /// trains none, on the server and in the game; the home island, when it is drawn, shows the craft so.
        /// </summary>
        public void LoadTroops(int ready, int troopType = TypeManager.Infantry)
        {
            ChangeStoredPlayer(p =>
            {
                LandingCraft stored = p.LandingCrafts[0];
                // An empty craft has no force id. Slot 0 of the game's troop maps is the first
                // craft, and training is cleared on both the server and the game.
                stored.ForceId = ready == 0 ? null : TypeManager.TroopName[troopType];
                stored.ReadyCount = ready;
                stored.CreatingQueue.Clear();
            });
            User.Troops.TrainingTroops.Remove(0);
            if (ready == 0) User.Troops.AvailableTroops.Remove(0);
            else User.Troops.AvailableTroops[0] = new TroopsData { Type = troopType, Amount = ready };
            // Only when the home island is drawn; StateChanged(false) redraws the craft.
            InteractController craft = HomeIsland == null ? null : HomeIsland.LandingCraftList.FirstOrDefault(c => c.Properties.LandingCraftIndex == 0);
            if (craft != null) craft.StateChanged(false);
        }
    }
}
