using System;
using System.Collections.Generic;
using System.Linq;
using DDay.Server;
using GameServer.DataObjects;
using UnityEngine;
using UnityEngine.UI;
using VelveNo.DDay.DataModels;

namespace DDay.Tests
{
    /// <summary>Going between the home island and the world map, and touching the map, as the user does.</summary>
    public sealed partial class Game
    {
        /// <summary>The home island is shown with its HUD and no cloud.</summary>
        public static bool AtHome
        {
            get
            {
                return Application.loadedLevelName == "HomeIslands" && MainUIPanel.Instance != null && Islands.IsLoad
                    && LoadingCloud.Instance == null;
            }
        }

        /// <summary>The world map is drawn, its panels are loaded and the cloud is gone.</summary>
        public static bool AtWorldMap
        {
            get
            {
                return Application.loadedLevelName == "WorldMap2D" && WorldMapUIPanel.Instance != null && WorldUIPanel.Instance != null
                    && WorldLogPanel.Instance != null && LoadingCloud.Instance == null;
            }
        }

        /// <summary>
        /// Runs frames through a scene change until the condition holds. The cloud's tank takes five seconds to cross
        /// the screen, so the game's clock runs five times as fast meanwhile.
        /// </summary>
        public bool Travel(Func<bool> until, double seconds = 20)
        {
            float scale = Time.timeScale;
            Time.timeScale = 5f;
            try
            {
                return Run(until, seconds);
            }
            finally
            {
                Time.timeScale = scale;
            }
        }

        /// <summary>Opens the world map from the home island with the HUD's map button.</summary>
        public bool OpenWorldMap()
        {
            if (AtWorldMap) return true;
            if (!GoHome()) return false;
            MainUIPanel.Instance.OnBtnMap();
            return Travel(() => AtWorldMap);
        }

        /// <summary>Goes back to the home island: from the map with its home button, from an island's view back to the map first.</summary>
        public bool GoHome()
        {
            if (AtHome) return true;
            if (!AtWorldMap)
            {
                if (DetectUIPanel.Instance != null) DetectUIPanel.Instance.OnBtnBackToWorld();
                else if (ResourceIslandUIPanel.Instance != null) ResourceIslandUIPanel.Instance.OnBtnBackToWorld();
                if (!Travel(() => AtWorldMap || AtHome)) return false;
                if (AtHome) return true;
            }
            WorldUIPanel.Instance.OnBtnMap();
            return Travel(() => AtHome);
        }

        /// <summary>
        /// Leaves a fight for the world map as the battle's result screen (GameOverScene.SetInfo) and its return button do.
        /// The fight's start (LoadingCloud.callback) was due when the cloud opened over it; it is not left for the next cloud.
        /// </summary>
        public bool LeaveFight()
        {
            LoadingCloud.callback = null;
            GlobalContext.Current.IsIsland = true;
            LoadingCloud.NextScene = "WorldMap2D";
            Application.LoadLevelAsync("LoadingCloud");
            return Travel(() => AtWorldMap);
        }

        /// <summary>Touches the map where the object is on screen: pressed one frame, released the next.</summary>
        public void Tap(GameObject target)
        {
            Vector3 screen = Camera.main.WorldToScreenPoint(target.transform.position);
            screen.z = 0f;
            Input.SetMouseButton(0, true, screen);
            Engine.Step();
            Input.SetMouseButton(0, false, screen);
            Engine.Step();
            Engine.Step();
        }

        /// <summary>The messages the game's warning canvas has shown.</summary>
        public static string[] WarningsShown
        {
            get
            {
                WarningMessage warning = UnityEngine.Object.FindObjectOfType<WarningMessage>();
                return warning == null ? new string[0] : warning.GetComponentsInChildren<Text>(true).Select(t => t.text).ToArray();
            }
        }

        /// <summary>The player's record on the server.</summary>
        public PlayerStaticInfo ServerPlayer
        {
            get
            {
                lock (Server.World.Sync) return Server.World.Player(NetworkDataAcquisition.LogonUserJson.UserId);
            }
        }

        /// <summary>Another player the server knows (a new one when there is none of that data id).</summary>
        public PlayerStaticInfo OtherPlayer(string dataId)
        {
            lock (Server.World.Sync) return Server.World.PlayerOrNew(dataId);
        }

        /// <summary>
        /// Puts another player's base on one of the player's islands, as the server fills the player's map: in the server's
        /// table and in the map the game loaded at login (as NetworkDataAcquisition.ConvertToMapIslands reads it).
        /// </summary>
        public void PutEnemyOn(string islandId, PlayerStaticInfo enemy, double hoursAgo)
        {
            int invaded = GlobalContext.ServerTime.UtcTimestamp - (int)(hoursAgo * 3600);
            lock (Server.World.Sync)
            {
                Island island = ServerPlayer.Islands[islandId];
                island.Owner = enemy.Id;
                island.OwnerName = enemy.NickName;
                island.InvadeLevel = enemy.Level;
                island.InvadeTime = invaded;
                island.Plunder = null;
                Server.World.Save(ServerPlayer.DataId);
            }
            MapIslandsInfo info = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.First(i => i.IslandId == islandId);
            info.OwnerType = OwnerType.OtherPlayer;
            info.InvadeId = enemy.Id;
            info.InvadePlayerId = enemy.Id.ToString();
            info.InvadeName = enemy.NickName;
            info.InvadeLevel = enemy.Level;
            info.InvadedTime = invaded;
            info.CurrentLoot = null;
        }

        /// <summary>
        /// Gives the player a resource island as winning it does: the server's table holds it as the player's, the map the
        /// game loaded at login shows it so, and its layout (the island's map file) is uploaded as the player's copy.
        /// </summary>
        public void TakeResourceIsland(string islandId)
        {
            lock (Server.World.Sync)
            {
                Island island = ServerPlayer.Islands[islandId];
                island.Owner = IslandTable.OwnOwner;
                island.OwnerName = string.Empty;
                island.Plunder = null;
                Server.World.Save(ServerPlayer.DataId);
            }
            MapIslandsInfo info = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.First(i => i.IslandId == islandId);
            info.OwnerType = OwnerType.User;
            info.CurrentLoot = null;
            info.InvadePlayerId = "resource" + (int)info.BaseType + "_" + info.ResourceStep;
            bool uploaded = false;
            NetworkDataAcquisition.UploadResourceData(islandId, Resources.Load<TextAsset>("Data/Maps/" + info.InvadePlayerId).text, ok => uploaded = ok);
            Run(() => uploaded, 10);
        }

        /// <summary>
        /// Records on the server an attack of another player on the player's base, as the attacker's EndIslandCombat does:
        /// won or beaten back, with the troops that landed (all destroyed when beaten back) and the diamonds awarded.
        /// </summary>
        public InvadeRecordInfo AttackedBy(PlayerStaticInfo attacker, bool won, int award)
        {
            var record = new InvadeRecordInfo
            {
                CombatId = Guid.NewGuid(),
                BeginTime = GlobalContext.ServerTime.UtcTimestamp - 600,
                IslandId = "Island_3",
                InvadeId = attacker.Id,
                Result = won,
                InvadeLevel = attacker.Level,
                InvadeName = attacker.NickName,
                TroopInfo = new List<TroopData> { new TroopData { Id = "InfantryForce", Deployed = 3, Destroyed = won ? 1 : 3, Level = 1 } },
                Lost = new Plunder { Resource = ResourceExpress.Zero },
                DiamondAward = award
            };
            lock (Server.World.Sync)
            {
                Server.World.Meta(ServerPlayer.DataId).InvadeRecords.Add(record);
                Server.World.Save(ServerPlayer.DataId);
            }
            return record;
        }

        /// <summary>The card of the log entry in the open activity log.</summary>
        public static GameObject LogCard(string logId)
        {
            return WorldLogPanel.Instance.Grid.GetComponentsInChildren<ActiveLogMessageControll>(true)
                .Where(c => c.LogId == logId && c.GetComponent<WorldLogAttackCard>() != null).Select(c => c.gameObject).FirstOrDefault();
        }

        /// <summary>Loads riflemen into the first landing craft, on the server and in the troops the game loaded at login.</summary>
        public void LoadTroops(int count)
        {
            lock (Server.World.Sync)
            {
                LandingCraft craft = ServerPlayer.LandingCrafts[0];
                craft.ForceId = "InfantryForce";
                craft.ReadyCount = count;
                Server.World.Save(ServerPlayer.DataId);
            }
            NetworkDataAcquisition.LogonUserJson.Troops.AvailableTroops[0] = new TroopsData { Type = 2000001, Amount = count };
        }

        /// <summary>Opens the activity log on the world map and clicks the card of that log entry; false when it has none.</summary>
        public bool ShowLogEntry(string logId)
        {
            if (!OpenWorldMap()) return false;
            WorldUIPanel.Instance.OnEventsLog();
            GameObject card = LogCard(logId);
            if (card == null) return false;
            card.SendMessage("OnClick");
            return true;
        }

        /// <summary>Sets the radar's level as its upgrade does: on the server and in the buildings the game loaded at login.</summary>
        public void SetRadarLevel(int level)
        {
            lock (Server.World.Sync)
            {
                ServerPlayer.Detectors[0].Level = level;
                Server.World.Save(ServerPlayer.DataId);
            }
            NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.First(f => f.Type == TypeManager.Radar).Level = level;
        }

        /// <summary>Gives the resource island back to its NPC, as losing it does (the server's table and the loaded map).</summary>
        public void LoseResourceIsland(string islandId)
        {
            lock (Server.World.Sync)
            {
                Island island = ServerPlayer.Islands[islandId];
                island.Owner = IslandTable.NpcOwner;
                island.OwnerName = string.Empty;
                Server.World.Save(ServerPlayer.DataId);
            }
            MapIslandsInfo info = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.First(i => i.IslandId == islandId);
            info.OwnerType = OwnerType.NormalAI;
            info.CurrentLoot = null;
        }
    }
}
