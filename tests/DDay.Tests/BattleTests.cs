/*
 * Xunit tests that drive the running game client and its in-process server through the shared Game
 * fixture, asserting both client state (scene, resources, troops, facilities) and server state
 * (combat records, the stored player, log lines). Server world data is only read under World.Sync.
 * All tests share one Game instance, so state carries from test to test, and each one ends by
 * going back to the world map or home.
 */
using System.Linq;
using DDay.Server;
using VelveNo.DDay.DataModels;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace DDay.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection share one fixture instance and do not run in parallel
    /// with each other.
    /// </summary>
    [Collection("Game")]
    public class BattleTests
    {
        private readonly Game game;

        public BattleTests(Game game)
        {
            this.game = game;
        }

        /// <summary>
        /// Takes the world's Sync lock so the lookup does not overlap changes made under the same
        /// lock.
        /// </summary>
        private CombatRecord Combat(string id)
        {
            lock (game.Server.World.Sync) return game.Server.World.Combat(id);
        }

        [Fact]
        public void AnAttackWithoutTroopsIsRefusedBeforeTheServerIsAskedAndWithTroopsBeginsTheCombatAndLandsWithTheAttackersShips()
        {
            // First the refused path: with zero troops loaded, an attack must leave the client on
            // the world map and the server's combat count unchanged.
            Assert.True(game.Started);
            Assert.True(game.GoHome());
            game.LoadTroops(0);
            int combats;
            // The combat count is taken before the attack so it can be compared afterwards.
            lock (game.Server.World.Sync) combats = game.Server.World.Combats.Count;

            game.AttackFromWorldMap(game.NpcIsland(Game.BattleIsland));
            game.Wait(1);

            Assert.True(Game.AtWorldMap);
            lock (game.Server.World.Sync) Assert.Equal(combats, game.Server.World.Combats.Count);

            int gold = NetworkDataAcquisition.LogonUserJson.UserBase.Gold;
            // ExpLevels is indexed from zero, so a level 3 user reads ExpLevels[2].AttackCost.
            int cost = NetworkDataAcquisition.VariableConfigs.ExpLevels[NetworkDataAcquisition.LogonUserJson.UserBase.Level - 1].AttackCost;

            Assert.True(game.StartBattle(5));

            Assert.True(game.ServerSaw("BeginIslandCombat flag"));
            // Server log lines take the form "combat <id> on <island>", so the client's combat id
            // must match the island the server recorded.
            Assert.Contains(game.ServerLog, l => l.Contains("combat " + AttackScene.CombatID + " on " + Game.BattleIsland));
            CombatRecord combat = Combat(AttackScene.CombatID);
            Assert.NotNull(combat);
            Assert.Equal(Game.BattleIsland, combat.IslandId);
            // For example, with 800 gold and a cost of 50, exactly 750 must remain.
            Assert.Equal(gold - cost, NetworkDataAcquisition.LogonUserJson.UserBase.Gold);
            Assert.Equal("newnpcbase", Application.loadedLevelName);
            // Facility order is not fixed, so both sides are sorted before comparing.
            var defences = PublicData.Facilitys.Select(f => f.CoreData.Type).OrderBy(t => t).ToArray();
            Assert.Equal(new[] { TypeManager.Headquarters, TypeManager.Residence, TypeManager.SniperTower, TypeManager.MachineGun }.OrderBy(t => t), defences);
            // Assert.Single fails unless there is exactly one ship, and it returns that ship.
            LandingBehavior.BattleShip ship = Assert.Single(AttackScene.Current.BattleShips);
            Assert.Equal(5, ship.ArmyCount);
            Assert.Equal(TypeManager.Infantry, ship.ArmyType);
            // The ship has not been launched yet because no deploy has happened.
            Assert.False(ship.IsLanched);
            Assert.True(AttackScene.Current.TotalEnergy > 0);
            Assert.True(game.HomeThroughCloud());
        }


        [Fact]
        public void DeployedTroopsLandFromTheCraftAndFightTheDefencesThatFireBack()
        {
            Assert.True(game.StartBattle(5));
            AttackScene scene = AttackScene.Current;

            game.DeployOnTheShore();

            // The ship already counts as launched when the deploy call returns, before any battle
            // time is run.
            Assert.True(scene.BattleShips[0].IsLanched);
            // Waits until all five loaded troops are on the field, with the second argument
            // bounding the wait.
            Assert.True(game.RunBattle(() => BattleManager.Instance.DeployTroops.Count == 5, 10));
            TroopProperties troop = BattleManager.Instance.DeployTroops[0];
            Assert.NotNull(troop.GetComponent("RifleManAttack"));
            Assert.NotNull(troop.GetComponent("RifleManBattleAI"));
            // The landing position is kept so the later comparison shows the troop moved while
            // fighting.
            Vector3 landed = troop.transform.position;
            Assert.True(game.RunBattle(() => scene.IsGameOver, 30));
            Assert.NotEqual(landed, troop.transform.position);
            Assert.Contains(BattleManager.Instance.DeployTroops, t => t.IsDead);
            // The headquarters must fall, which ends the battle as the attacker's win that the
            // following tests rely on.
            Assert.Contains(PublicData.Facilitys, f => f.CoreData.Type == TypeManager.Headquarters && f.IsDead);
            Assert.True(game.ReturnToWorldMap(scene));
        }

        [Fact]
        public void AWonBattleEndsTheCombatWithItsLossesAndRewardsAndStoresItsReplay()
        {
            int medal = NetworkDataAcquisition.LogonUserJson.UserBase.Medal;
            game.Holds(1000, 1000);
            Assert.True(game.StartBattle(5));
            AttackScene scene = AttackScene.Current;
            UserBase user = NetworkDataAcquisition.LogonUserJson.UserBase;
            int gold = user.Gold, wood = user.Wood;
            // The loot array's entries 1 and 2 are compared with the gold and wood gains below.
            int[] loot = GlobalContext.Current.NPCs.First(n => n.Name == "npcbase_1").Loot;
            string combatId = AttackScene.CombatID;
            // The medal plunder is read from the server's record before the fight, because the
            // record's later state is what gets checked.
            int plunderMedal = Combat(combatId).Plunder.Medal;
            game.DeployOnTheShore();
            Assert.True(game.RunBattle(() => scene.IsGameOver, 30));
            // Dead troops are counted on the client so server losses and stored ready counts can
            // be matched against them.
            int dead = BattleManager.Instance.DeployTroops.Count(t => t.IsDead);

            // The server ends the combat on its own schedule, so this waits for it instead of
            // reading the record at once.
            Assert.True(game.Run(() => Combat(combatId).Ended, 10));
            Assert.True(game.ServerSaw("stored Replays/" + combatId));
            CombatRecord combat = Combat(combatId);
            Assert.True(combat.Result);
            Assert.Equal(dead, combat.LostForce["LandingCraft#1"]);
            // With 2 of the 5 troops dead, both the stored landing craft and the client's
            // available troops must show 3.
            Assert.Equal(5 - dead, game.StoredPlayer.LandingCrafts[0].ReadyCount);
            Assert.Equal(5 - dead, NetworkDataAcquisition.LogonUserJson.Troops.AvailableTroops[0].Amount);
            Assert.True(NetworkDataAcquisition.LogonUserJson.UserBase.Medal >= medal + plunderMedal);
            // Winning also transfers the island: the stored player must own it, and the client's
            // map must list a user as its owner.
            Assert.Equal(IslandTable.OwnOwner, game.StoredPlayer.Islands[Game.BattleIsland].Owner);
            Assert.Equal(OwnerType.User, NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.First(i => i.IslandId == Game.BattleIsland).OwnerType);
            Assert.True(game.Run(() => scene.GameOverLayer.GetComponent<GameOverScene>().Btn_Return.gameObject.activeSelf, 5));
            Assert.Equal(GameOverScene.ResultType.Success, scene.GameOverLayer.GetComponent<GameOverScene>().Result);
            Assert.True(game.ReturnToWorldMap(scene));
            // Gold and wood are checked after a home reload, so the values come from fresh login
            // data and not the battle screen.
            Assert.True(game.ReloadHome());
            Assert.Equal(gold + loot[1], NetworkDataAcquisition.LogonUserJson.UserBase.Gold);
            Assert.Equal(wood + loot[2], NetworkDataAcquisition.LogonUserJson.UserBase.Wood);
        }

        [Fact]
        public void AReplayDownloadsTheBattleAndPlaysItAgainTheSameWay()
        {
            Assert.True(game.StartBattle(5));
            AttackScene scene = AttackScene.Current;
            string combatId = AttackScene.CombatID;
            game.DeployOnTheShore();
            Assert.True(game.RunBattle(() => scene.IsGameOver, 30));
            // Names of dead troops and destroyed facilities are kept so the replay can be compared
            // with the live battle.
            string[] dead = BattleManager.Instance.DeployTroops.Where(t => t.IsDead).Select(t => t.name).ToArray();
            string[] destroyed = PublicData.Facilitys.Where(f => f.IsDead).Select(f => f.name).ToArray();
            Assert.True(game.ServerSaw("stored Replays/" + combatId));
            Assert.True(game.ReturnToWorldMap(scene));

            // Starts the replay for the combat that just ended, from the world scene controller.
            UnityEngine.Object.FindObjectOfType<WorldSceneController>().OnReplay(combatId);

            Assert.True(game.WaitBattle());
            // The replay must be fetched over HTTP from /game/Replays/<id> with status 200.
            Assert.Contains(game.ServerLog, l => l.Contains("http GET") && l.Contains("/game/Replays/" + combatId + " -> 200"));
            Assert.Equal(LandingType.Replay, Islands.CurrentLanding);
            Assert.NotNull(UGUIReplayPanel.Instance);
            AttackScene replay = AttackScene.Current;
            // A replay builds a new AttackScene, not the one used in the live battle.
            Assert.NotSame(scene, replay);
            Assert.True(game.RunBattle(() => replay.IsGameOver, 30));
            // The same troops must die, by name and in the same order.
            Assert.Equal(dead, BattleManager.Instance.DeployTroops.Where(t => t.IsDead).Select(t => t.name).ToArray());
            // Every facility destroyed in the live battle must also be destroyed in the replay.
            Assert.Subset(PublicData.Facilitys.Where(f => f.IsDead).Select(f => f.name).ToHashSet(), destroyed.ToHashSet());
            Assert.Contains("BaseStation#1", PublicData.Facilitys.Where(f => f.IsDead).Select(f => f.name));
            Assert.True(game.HomeThroughCloud());
        }

        [Fact]
        public void RetreatCallsTheTroopsBackAndLosesTheBattle()
        {
            Assert.True(game.StartBattle(5));
            AttackScene scene = AttackScene.Current;
            string combatId = AttackScene.CombatID;
            game.DeployOnTheShore();
            Assert.True(game.RunBattle(() => BattleManager.Instance.DeployTroops.Count == 5, 10));

            // The retreat button's handler is invoked directly instead of tapping it.
            scene.BtnRetreat.onClick.Invoke();

            Assert.True(BattleManager.Instance.isRetreat);
            Assert.True(game.RunBattle(() => scene.IsGameOver, 30));
            // At the end, every deployed troop is either dead or marked as retreating.
            Assert.True(BattleManager.Instance.DeployTroops.All(t => t.IsDead || t.IsRetreat));
            Assert.True(game.Run(() => Combat(combatId).Ended, 10));
            Assert.False(Combat(combatId).Result);
            Assert.Equal(GameOverScene.ResultType.Failure, scene.GameOverLayer.GetComponent<GameOverScene>().Result);
            // A headquarters that still stands confirms the lost battle on the client.
            Assert.Contains(PublicData.Facilitys, f => f.CoreData.Type == TypeManager.Headquarters && !f.IsDead);
            Assert.True(game.ReturnToWorldMap(scene));
        }

        [Fact]
        public void TheGunboatsArtilleryCostsEnergyAndMoreForTheNextShot()
        {
            Assert.True(game.StartBattle(5));
            AttackScene scene = AttackScene.Current;
            int energy = scene.TotalEnergy;
            Button artillery = scene.WeaponButtons[0];
            // The button's third child holds the energy cost label of the next shot.
            Text cost = artillery.transform.GetChild(2).GetComponent<Text>();
            Assert.Equal("3", cost.text);
            FacilityBehavior headquarters = PublicData.Facilitys.First(f => f.CoreData.Type == TypeManager.Headquarters);
            float hp = headquarters._curHP;

            artillery.onClick.Invoke();
            game.Tap(headquarters.transform.position);

            // The first shot costs 3 energy and raises the label to 5 for the next shot.
            Assert.Equal(energy - 3, scene.TotalEnergy);
            Assert.Equal("5", cost.text);
            WarShipMissileBehavior missile = Object.FindObjectOfType<WarShipMissileBehavior>();
            Assert.NotNull(missile);
            // Unity's overloaded == null becomes true once the missile object is destroyed, which
            // happens after it hits.
            Assert.True(game.RunBattle(() => missile == null, 10));
            // The headquarters loses exactly the level-0 damage of that attack tool's config.
            Assert.Equal(hp - NetworkDataAcquisition.AttackToolsConfigs[3000001].Levels[0].Damage, headquarters._curHP);
            Assert.True(game.HomeThroughCloud());
        }

        [Fact]
        public void TheCannonMortarAndFlamethrowerOfAPlayersBaseFireAtTheTroopsUntilTheBattleEnds()
        {
            // the player builds them from the shop at headquarters level 2, and they then stand on another player's base
            PlayerStaticInfo owner = game.OtherPlayer("battle-defences");
            // Raising the stored headquarters to level 2 is what lets the shop offer these three
            // buildings.
            game.ChangeStoredPlayer(p => p.BaseStations[0].Level = 2);
            try
            {
                Assert.True(game.ReloadHome());
                game.ReadyHomeIsland();
                game.Holds(1500, 4000);
                foreach (int type in new[] { TypeManager.Cannon, TypeManager.Mortar, TypeManager.Flamethrower }) game.Build(type);
                game.WorkDone();
                game.ChangeStoredPlayer(p =>
                {
                    // Each tuple names a player object list and the x and y tiles the building is
                    // placed on in the other player's base.
                    foreach (var place in new[] { ("Cannons", 10, 14), ("Mortars", 14, 10), ("FlameThrowers", 12, 4) })
                    {
                        DDayObject building = (DDayObject)Assert.Single(PlayerObjects.List(p, place.Item1));
                        PlayerObjects.SetPosition(building, place.Item2, place.Item3, 0);
                        // The building is added to the owner before the own list is cleared, so it
                        // stands only on the other player's base.
                        PlayerObjects.List(owner, place.Item1).Add(building);
                        PlayerObjects.List(p, place.Item1).Clear();
                    }
                    // The owner's changed data is saved so that attacking that base loads these
                    // buildings.
                    game.Server.World.Save(owner.DataId);
                });
            }
            finally
            {
                // Runs even when the setup fails, so later tests start from a level 1
                // headquarters.
                game.ChangeStoredPlayer(p => p.BaseStations[0].Level = 1);
                Assert.True(game.ReloadHome());
            }
            game.PutEnemyOn("Island_3", owner, 1);
            game.LoadTroops(5);
            // The game log's length is marked so only errors logged from here on are checked.
            int mark = game.GameLog.Length;
            game.AttackFromWorldMap(Game.MapIsland("Island_3"));
            Assert.True(game.WaitBattle());
            AttackScene scene = AttackScene.Current;
            string combatId = AttackScene.CombatID;
            // The first bullet of each defence type is taken before troops land; a positive SpeedX
            // later shows that it fired.
            FacilityBulletBehavior[] shells = new[] { TypeManager.Cannon, TypeManager.Mortar, TypeManager.Flamethrower }.Select(Game.FirstBullet).ToArray();
            game.DeployOnTheShore();
            Assert.True(game.RunBattle(() => scene.IsGameOver, 30));
            Assert.All(shells, shell => Assert.True(shell.SpeedX > 0, shell.name + " was not fired"));
            Assert.True(game.Run(() => Combat(combatId).Ended, 10));
            Assert.Equal(owner.DataId, Combat(combatId).TargetDataId);
            Assert.True(game.ReturnToWorldMap(scene));
            Assert.Empty(game.ErrorsSince(mark));
            // Troops are emptied again so the next test does not start with loaded troops.
            game.LoadTroops(0);
        }

        [Fact]
        public void AttackingTheBaseOfAPlayerWhoIsOnlineIsRefusedAndItsCostGivenBack()
        {
            Assert.True(game.GoHome());
            PlayerStaticInfo owner = game.OtherPlayer("battle-online");
            game.PutEnemyOn("Island_3", owner, 1);
            game.LoadTroops(3);
            // A second device logged in as the base's owner makes that player online while the
            // attack is tried.
            using (OtherDeviceClient device = game.ConnectOtherDevice())
            {
                Assert.Equal(0, (int)device.Login(owner.DataId)["ErrorCode"]);
                int gold = NetworkDataAcquisition.LogonUserJson.UserBase.Gold;
                // Gold is recorded on both the client and the server, since the attack cost must
                // end up unchanged on each.
                double serverGold = game.StoredPlayer.Resource.Gold;
                Assert.True(game.OpenWorldMap());
                game.Tap(GameObject.Find("Island_3").transform.position);

                WorldMapUIPanel.Instance.OnAttack();

                // The refusal shows this warning, the second argument bounding the wait.
                Assert.True(game.Warned("Can't attack! Base owner is online.", 5));
                Assert.Equal(gold, NetworkDataAcquisition.LogonUserJson.UserBase.Gold);
                Assert.Equal(serverGold, game.StoredPlayer.Resource.Gold);
                Assert.True(Game.AtWorldMap);
            }
            // Troops are unloaded, and disposing the device has logged the owner out before the
            // game goes home.
            game.LoadTroops(0);
            Assert.True(game.GoHome());
        }
    }
}
