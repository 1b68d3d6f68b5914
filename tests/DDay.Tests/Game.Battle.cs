using System;
using System.Linq;
using System.Reflection;
using DDay.Server;
using UnityEngine;
using VelveNo.DDay.DataModels;

namespace DDay.Tests
{
    /// <summary>Battles: an NPC island to attack, the attack from the world map and the battle's frames.</summary>
    public sealed partial class Game
    {
        /// <summary>The NPC island of Data/Maps/npcbase_1 the battles are fought on.</summary>
        public const string BattleIsland = "Island_124";

        /// <summary>
        /// Looked up once, since FrameUpdate is non-public. If the method is renamed this is null
        /// and RunBattle fails on its first call.
        /// </summary>
        private static readonly MethodInfo frameUpdate = typeof(FrameManager).GetMethod("FrameUpdate", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>Gives the island back to its NPC (npcbase_1), on the server and in the game, as before a first attack.</summary>
        public MapIslandsInfo NpcIsland(string islandId)
        {
            // Changed both on the server and in the game's map info, so both see the NPC as owner
            // before the attack.
            ChangeStoredPlayer(p =>
            {
                Island island = p.Islands[islandId];
                island.Owner = IslandTable.NpcOwner;
                island.ConfigId = "npcbase_1";
                island.Plunder = null;
            });
            MapIslandsInfo info = MapIsland(islandId);
            info.OwnerType = OwnerType.NormalAI;
            info.InvadePlayerId = "npcbase_1";
            info.CurrentLoot = null;
            return info;
        }

        /// <summary>Opens the world map, taps the island and presses the map's Attack button.</summary>
        public void AttackFromWorldMap(MapIslandsInfo info)
        {
            OpenWorldMap();
            Tap(GameObject.Find(info.IslandId).transform.position);
            WorldMapUIPanel.Instance.OnAttack();
        }

        /// <summary>Presses the battle's Return button once its result shows it: the game goes back to the world map.</summary>
        public bool ReturnToWorldMap(AttackScene scene)
        {
            GameOverScene result = scene.GameOverLayer.GetComponent<GameOverScene>();
            // Each wait gives up after 10 seconds and returns false. The Return button is only
            // pressed once it is active.
            if (!Run(() => result.gameObject.activeSelf, 10)) return false;
            Engine.Step();
            if (!Run(() => result.Btn_Return.gameObject.activeSelf, 10)) return false;
            result.Btn_Return.onClick.Invoke();
            return Travel(() => AtWorldMap);
        }

        /// <summary>Runs frames until the battle island is drawn and the battle has begun.</summary>
        public bool WaitBattle(double seconds = 20)
        {
            // MainBody being set means the island is drawn; IsReplayStart means the battle has
            // begun.
            return Run(() => AttackScene.Current != null && AttackScene.Current.MainBody != null && AttackScene.Current.IsReplayStart, seconds);
        }

        /// <summary>Attacks the NPC island from home with the given riflemen and waits for the battle.</summary>
        public bool StartBattle(int troops)
        {
            // LoadTroops below redraws the craft only when the home island is drawn.
            if (!GoHome())
            {
                return false;
            }
            LoadTroops(troops);
            AttackFromWorldMap(NpcIsland(BattleIsland));
            return WaitBattle();
        }

        /// <summary>Taps the shore of the first landing point: the selected landing craft sails there.</summary>
        public void DeployOnTheShore()
        {
            Tap(GameObject.Find("StartPoint1").transform.position);
        }

        /// <summary>The first bullet of the battle's first defence of that type (its SpeedX is set once it is fired).</summary>
        public static FacilityBulletBehavior FirstBullet(int type)
        {
            FacilityBehavior facility = PublicData.Facilitys.First(f => f.CoreData.Type == type);
            return facility.transform.parent.Find(facility.name + "_Bullet_0").GetComponent<FacilityBulletBehavior>();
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
                        // With the defaults, 30 battle frames run per engine frame. Invoke wraps a
                        // thrown exception in TargetInvocationException; the inner one is logged
                        // and the frames go on, so only the condition or the timeout ends the run.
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
    }
}
