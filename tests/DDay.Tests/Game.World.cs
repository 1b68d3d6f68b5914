using System;
using System.Collections.Generic;
using System.Linq;
using DDay.Server;
using GameServer;
using GameServer.DataObjects;
using UnityEngine;
using VelveNo.DDay.DataModels;

namespace DDay.Tests
{
    /// <summary>The world map: its islands as the server keeps them and the game loaded them at login, and its activity log.</summary>
    public sealed partial class Game
    {
        /// <summary>The island of the map the game loaded at login.</summary>
        public static MapIslandsInfo MapIsland(string islandId)
        {
            // First throws when the loaded map has no island with that id.
            return NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.First(i => i.IslandId == islandId);
        }

        /// <summary>
        /// Puts another player's base on one of the player's islands, as the server fills the player's map: in the server's
        /// table and in the map the game loaded at login (as NetworkDataAcquisition.ConvertToMapIslands reads it).
        /// </summary>
        public void PutEnemyOn(string islandId, PlayerStaticInfo enemy, double hoursAgo)
        {
            // One timestamp for both copies, so the server's table and the loaded map agree. For
            // example, 2 hours ago is 7200 seconds before the server's time.
            int invaded = GlobalContext.ServerTime.UtcTimestamp - (int)(hoursAgo * 3600);
            ChangeStoredPlayer(p =>
            {
                Island island = p.Islands[islandId];
                island.Owner = enemy.Id;
                island.OwnerName = enemy.NickName;
                island.InvadeLevel = enemy.Level;
                island.InvadeTime = invaded;
                // No plunder or loot, so there is nothing left to take from the island.
                island.Plunder = null;
            });
            MapIslandsInfo info = MapIsland(islandId);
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
            ChangeStoredPlayer(p =>
            {
                Island island = p.Islands[islandId];
                island.Owner = IslandTable.OwnOwner;
                island.OwnerName = string.Empty;
                island.Plunder = null;
            });
            MapIslandsInfo info = MapIsland(islandId);
            info.OwnerType = OwnerType.User;
            info.CurrentLoot = null;
            // The id names the island's map file: with BaseType 2 and ResourceStep 1 it is
            // "resource2_1", loaded from Data/Maps/resource2_1.
            info.InvadePlayerId = "resource" + (int)info.BaseType + "_" + info.ResourceStep;
            bool uploaded = false;
            NetworkDataAcquisition.UploadResourceData(islandId, Resources.Load<TextAsset>("Data/Maps/" + info.InvadePlayerId).text, ok => uploaded = ok);
            // The upload answers through the callback; frames run for up to 10 seconds while it
            // does.
            Run(() => uploaded, 10);
        }

        /// <summary>Gives the resource island back to its NPC, as losing it does (the server's table and the loaded map).</summary>
        public void LoseResourceIsland(string islandId)
        {
            ChangeStoredPlayer(p =>
            {
                Island island = p.Islands[islandId];
                island.Owner = IslandTable.NpcOwner;
                island.OwnerName = string.Empty;
            });
            MapIslandsInfo info = MapIsland(islandId);
            info.OwnerType = OwnerType.NormalAI;
            info.CurrentLoot = null;
        }

        /// <summary>Sets the radar's level as its upgrade does: on the server and in the buildings the game loaded at login.</summary>
        public void SetRadarLevel(int level)
        {
            // Only the first detector is changed on the server.
            ChangeStoredPlayer(p => p.Detectors[0].Level = level);
            User.Buildings.Facilitys.First(f => f.Type == TypeManager.Radar).Level = level;
        }

        /// <summary>
        /// Records on the server an attack of another player on the player's base, as the attacker's EndIslandCombat does:
        /// won or beaten back, with the troops that landed (all destroyed when beaten back) and the diamonds awarded.
        /// </summary>
        public InvadeRecordInfo AttackedBy(PlayerStaticInfo attacker, bool won, int award)
        {
            // Started 600 seconds (ten minutes) before the server's time on Island_3. Of the three
            // troops landed, one is destroyed when the attack won and all three when it was beaten
            // back; no resources are lost.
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
            ChangeStoredPlayer(p => Server.World.Meta(p.DataId).InvadeRecords.Add(record));
            return record;
        }

        /// <summary>
        /// Another player attacks the player's base as the attacker's game does, from another device: BeginIslandCombat on
        /// its Island_3, which holds the player's base, with five riflemen, then EndIslandCombat, won or beaten back, with
        /// those lost. The player is offline (an online player's base is not attacked). Returns the player's log entry id.
        /// </summary>
        public string AttacksBase(PlayerStaticInfo attacker, bool won, int lost)
        {
            // The device logs in as the attacker and is closed once the attack has ended.
            using (OtherDeviceClient device = ConnectOtherDevice())
            {
                device.Login(attacker.DataId);
                // The attacker's state is changed under the server's lock. Island_3 becomes the
                // player's base, and the attacker's first landing craft gets five ready troops to
                // land.
                lock (Server.World.Sync)
                {
                    attacker.Islands["Island_3"].Owner = User.Id;
                    attacker.LandingCrafts[0].ForceId = "InfantryForce";
                    attacker.LandingCrafts[0].ReadyCount = 5;
                }
                // The same dictionary goes to both commands: five landed at the start, then the
                // lost count under the same key.
                var force = new Dictionary<string, int> { { "LandingCraft#1", 5 } };
                // The combat's id serves as the end command's key and is also the log entry id
                // returned.
                string combat = (string)device.Send(DDayCommand.BeginIslandCombat, new { IslandId = "Island_3", Force = force })["Result"]["CurrentCombat"]["Id"];
                force["LandingCraft#1"] = lost;
                device.Send(DDayCommand.EndIslandCombat, new { CombatId = combat, LostForce = force, Result = won });
                return combat;
            }
        }

        /// <summary>The card of the log entry in the open activity log.</summary>
        public static GameObject LogCard(string logId)
        {
            // Inactive cards are searched too. Only attack cards count, and null comes back when
            // no card has that id.
            return WorldLogPanel.Instance.Grid.GetComponentsInChildren<ActiveLogMessageControll>(true)
                .Where(c => c.LogId == logId && c.GetComponent<WorldLogAttackCard>() != null).Select(c => c.gameObject).FirstOrDefault();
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
    }
}
