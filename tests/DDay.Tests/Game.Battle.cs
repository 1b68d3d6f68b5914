using System;
using System.Linq;
using System.Reflection;
using DDay.Server;
using UnityEngine;
using VelveNo.DDay.DataModels;

namespace DDay.Tests
{
    /// <summary>
    /// Through a battle: troops in the landing craft, an NPC island to attack, the attack from the world map,
    /// taps on the battle island, battle frames, and the way home.
    /// </summary>
    public sealed partial class Game
    {
        /// <summary>The NPC island of Data/Maps/npcbase_1 the battles are fought on.</summary>
        public const string BattleIsland = "Island_124";

        private static readonly MethodInfo frameUpdate = typeof(FrameManager).GetMethod("FrameUpdate", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>Fills the first landing craft with riflemen, on the server and in the game.</summary>
        public void GiveTroops(int count)
        {
            lock (Server.World.Sync)
            {
                LandingCraft craft = ServerPlayer.LandingCrafts[0];
                craft.ForceId = "InfantryForce";
                craft.ReadyCount = count;
                Server.World.Save(ServerPlayer.DataId);
            }
            NetworkDataAcquisition.LogonUserJson.Troops.AvailableTroops[0] = new TroopsData { Type = TypeManager.Infantry, Amount = count };
        }

        /// <summary>Gives the island back to its NPC (npcbase_1), on the server and in the game, as before a first attack.</summary>
        public MapIslandsInfo NpcIsland(string islandId)
        {
            lock (Server.World.Sync)
            {
                Island island = ServerPlayer.Islands[islandId];
                island.Owner = IslandTable.NpcOwner;
                island.ConfigId = "npcbase_1";
                island.Plunder = null;
                Server.World.Save(ServerPlayer.DataId);
            }
            MapIslandsInfo info = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.First(i => i.IslandId == islandId);
            info.OwnerType = OwnerType.NormalAI;
            info.InvadePlayerId = "npcbase_1";
            info.CurrentLoot = null;
            return info;
        }

        /// <summary>Opens the world map, taps the island and presses the map's Attack button.</summary>
        public void AttackFromWorldMap(MapIslandsInfo info)
        {
            OpenWorldMap();
            Tap(GameObject.Find(info.IslandId));
            WorldMapUIPanel.Instance.OnAttack();
        }

        /// <summary>Runs frames until the battle island is drawn and the battle has begun.</summary>
        public bool WaitBattle(double seconds = 20)
        {
            return Run(() => AttackScene.Current != null && AttackScene.Current.MainBody != null && AttackScene.Current.IsReplayStart, seconds);
        }

        /// <summary>Attacks the NPC island from home with the given riflemen and waits for the battle.</summary>
        public bool StartBattle(int troops)
        {
            if (!AtHome && !AtWorldMap && !ReturnHomeFromBattle())
            {
                return false;
            }
            GiveTroops(troops);
            AttackFromWorldMap(NpcIsland(BattleIsland));
            return WaitBattle();
        }

        /// <summary>Runs engine frames, each with extra battle frames, until the condition holds.</summary>
        public bool RunBattle(Func<bool> until, double seconds = 30, int battleFramesPerFrame = 30)
        {
            return Run(() =>
            {
                for (int i = 0; i < battleFramesPerFrame && FrameManager.Instance != null; i++)
                {
                    try
                    {
                        frameUpdate.Invoke(FrameManager.Instance, null);
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogException(e.InnerException);
                    }
                }
                return until();
            }, seconds);
        }

        /// <summary>Taps the screen where the main camera shows the world position.</summary>
        public void Tap(Vector3 world)
        {
            Vector3 screen = Camera.main.WorldToScreenPoint(world);
            Input.SetMouseButton(0, true, screen);
            Engine.Step();
            Input.SetMouseButton(0, false, screen);
            Engine.Step();
        }

        /// <summary>Leaves the battle for the world map as its result screen does, then goes home with the map's home button.</summary>
        public bool ReturnHomeFromBattle()
        {
            return LeaveFight() && GoHome();
        }
    }
}
