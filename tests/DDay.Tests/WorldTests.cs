/*
 * These tests drive the game client on the world map by tapping map positions and calling panel
 * handlers directly. Each test then checks what the client shows (scene objects, UI text,
 * NetworkDataAcquisition data) against what the server stores (game.StoredPlayer,
 * game.Server.World). Most tests begin with GoHome, set up state through Game helpers, open the
 * world map, and finish by going home or undoing their changes, because every test shares one
 * Game. Reads of server state are taken under a lock on game.Server.World.Sync. Before an action,
 * a test records the length of ServerLog or GameLog so that ServerSawSince and ErrorsSince look
 * only at entries added after that point.
 */
using System.Linq;
using DDay.Server;
using GameServer.DataObjects;
using UnityEngine;
using VelveNo.DDay.DataModels;
using Xunit;

namespace DDay.Tests
{
    /// <summary>
    /// Tests in the "Game" xUnit collection run one at a time and get the same Game instance
    /// through the constructor, so whatever one test leaves behind is what the next one starts
    /// from.
    /// </summary>
    [Collection("Game")]
    public class WorldTests
    {
        private readonly Game game;

        public WorldTests(Game game)
        {
            this.game = game;
        }

        [Fact]
        public void TheMapShowsEachIslandByItsOwnerSelectsItAndLandingOnTheHomeIslandGoesHome()
        {
            // The map is opened first because the scene objects looked up below exist only once
            // the world map is loaded.
            Assert.True(game.OpenWorldMap());
            // Lookups under this transform use Transform.Find, which also reaches inactive
            // children; GameObject.Find would return null for an inactive island such as
            // Island_200.
            Transform islands = GameObject.Find("AllBaseID").transform;
            GameObject npc = GameObject.Find("Island_124");
            // Which child base is active depends on the island's owner: NpcBase for Island_124,
            // BossBase for Island_50, ResourceBase/Enemy rather than NpcBase for Island_2.
            Assert.Equal(OwnerType.NormalAI, npc.GetComponent<IslandInfoModel>().islandsInfo.OwnerType);
            Assert.True(npc.transform.Find("NpcBase").gameObject.activeSelf);
            // Each island has a matching "<name>_UI" label under IslandRoot.
            Assert.NotNull(IslandRoot.Instance.transform.Find("Island_124_UI"));
            Assert.False(islands.Find("Island_200").gameObject.activeSelf);
            Assert.True(islands.Find("Island_50/BossBase").gameObject.activeSelf);
            Assert.True(islands.Find("Island_2/ResourceBase/Enemy").gameObject.activeSelf);
            Assert.False(islands.Find("Island_2/NpcBase").gameObject.activeSelf);
            IslandsUI bossLabel = IslandRoot.Instance.transform.Find("Island_50_UI").GetComponent<IslandsUI>();
            Assert.Equal(DDayLocalization.GetString("Hellfire"), bossLabel.nameLabel.text);

            // Clicking the label selects the island in the same way a tap does, so the NPC popup
            // opens and LastSelectIsland records the name.
            bossLabel.OnButtonClick();
            Assert.True(game.Run(() => WorldMapUIPanel.Instance.PopupNPCNoScout.activeSelf, 5));
            Assert.Equal("Island_50", GlobalContext.LastSelectIsland);
            // ExpLevels is indexed by level minus one, so a level 1 user reads
            // ExpLevels[0].AttackCost. That is the coin figure the popup has to display.
            int cost = NetworkDataAcquisition.VariableConfigs.ExpLevels[NetworkDataAcquisition.LogonUserJson.UserBase.Level - 1].AttackCost;
            Assert.Equal(cost.ToString(), WorldMapUIPanel.Instance.NpcNoAttackCoin.text);

            // The home island is tapped at its world position, the same way a player would select
            // it.
            game.Tap(GameObject.Find("AllBaseID/PlayerBase/Island_1").transform.position);
            Assert.True(game.Run(() => WorldMapUIPanel.Instance.PopupBase.activeSelf, 5));
            Assert.Equal("Island_1", GlobalContext.LastSelectIsland);

            // Landing on the selected home island has to return the client home and leave
            // CurrentLanding set to Home.
            WorldMapUIPanel.Instance.OnLandIsland();
            Assert.True(game.Travel(() => Game.AtHome));
            Assert.Equal(LandingType.Home, Islands.CurrentLanding);
        }

        [Fact]
        public void ChangeFindsAnotherOpponentForTheIslandAndCostsDiamondsOnlyWhileTheBaseIsFresh()
        {
            // The second player is created only so that Change has a different opponent to switch
            // to; its return value is not needed.
            Assert.True(game.GoHome());
            PlayerStaticInfo first = game.OtherPlayer("world-enemy-a");
            game.OtherPlayer("world-enemy-b");
            // The last argument is 31 here and 1 further down. Per the test name, only the second,
            // fresh setting should cost diamonds.
            game.PutEnemyOn("Island_3", first, 31);
            Assert.True(game.OpenWorldMap());
            game.Tap(GameObject.Find("Island_3").transform.position);
            Assert.True(game.Run(() => WorldMapUIPanel.Instance.PopupOtherNoScout.activeSelf, 5));
            // OtherNoChange1 has to be visible before OnChange is used.
            Assert.True(WorldMapUIPanel.Instance.OtherNoChange1.activeSelf);
            int diamonds = NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds;
            double serverDiamonds = game.StoredPlayer.Resource.Diamond;

            WorldMapUIPanel.Instance.OnChange();
            Object.FindObjectOfType<ConfirmCanvasController>().OnButtonDiamondsClick();
            // The change is detected by Island_3's InvadeId moving away from the first opponent,
            // with a limit of 10.
            Assert.True(game.Run(() => Game.MapIsland("Island_3").InvadeId != first.Id, 10));
            // With the 31 setting the change is free, so both the client's and the server's
            // diamond counts stay the same.
            Assert.Equal(diamonds, NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds);
            Assert.Equal(serverDiamonds, game.StoredPlayer.Resource.Diamond);

            Assert.True(game.GoHome());
            // The same opponent is put back on Island_3 with the fresh setting of 1.
            game.PutEnemyOn("Island_3", first, 1);
            Assert.True(game.OpenWorldMap());
            GameObject island = GameObject.Find("Island_3");
            Assert.True(island.transform.Find("EnemyBase").gameObject.activeSelf);
            game.Tap(island.transform.position);
            Assert.True(game.Run(() => WorldMapUIPanel.Instance.PopupOtherNoScout.activeSelf, 5));

            WorldMapUIPanel.Instance.OnChange();
            Object.FindObjectOfType<ConfirmCanvasController>().OnButtonDiamondsClick();
            Assert.True(game.Run(() => Game.MapIsland("Island_3").InvadeId != first.Id, 10));
            // The new owner is read from the client map, then compared under the lock with the
            // owner the server stored for Island_3.
            int owner = Game.MapIsland("Island_3").InvadeId;
            Assert.Equal(OwnerType.OtherPlayer, Game.MapIsland("Island_3").OwnerType);
            lock (game.Server.World.Sync) Assert.Equal(owner, game.StoredPlayer.Islands["Island_3"].Owner);
            // This time the change costs 6 diamonds, and the same amount is removed on the client
            // and on the server.
            Assert.Equal(6, diamonds - NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds);
            Assert.Equal(6, serverDiamonds - game.StoredPlayer.Resource.Diamond);
            Assert.True(game.GoHome());
        }

        [Fact]
        public void ScoutingAnNpcIslandOrAnotherPlayersBaseShowsItWithTheScoutPanelAndItsLootOnTheMapAfterwards()
        {
            Assert.True(game.GoHome());
            // The GameLog mark lets ErrorsSince at the end count only errors logged during this
            // test.
            int mark = game.GameLog.Length;
            PlayerStaticInfo enemy = game.OtherPlayer("world-scouted");
            game.PutEnemyOn("Island_3", enemy, 40);
            // Three troops are loaded, which is why the first army card shown on the scout screen
            // reads "3".
            game.LoadTroops(3);
            game.NpcIsland(Game.BattleIsland);
            Assert.True(game.OpenWorldMap());
            game.Tap(GameObject.Find("Island_124").transform.position);
            Assert.True(game.Run(() => WorldMapUIPanel.Instance.PopupNPCNoScout.activeSelf, 5));

            // Scouting the NPC island has to send DetectIsland and load the newnpcbase scene with
            // the detect panel, once the loading cloud is gone.
            WorldMapUIPanel.Instance.OnScout();
            Assert.True(game.ServerSaw("DetectIsland flag="));
            Assert.True(game.Travel(() => Application.loadedLevelName == "newnpcbase" && DetectUIPanel.Instance != null && LoadingCloud.Instance == null));
            Assert.Equal(LandingType.Detect, Islands.CurrentLanding);
            Assert.Equal("npcbase_1", NetworkDataAcquisition.ShowUserJson.UserId);
            var scout = (DetectScene)AttackScene.Current;
            // The gold icon is compared with Loot[1] of the npcbase_1 entry, while a player
            // island's gold is compared with CurrentLoot[0] further down.
            int loot = GlobalContext.Current.NPCs.First(n => n.Name == "npcbase_1").Loot[1];
            Assert.True(game.Run(() => Label(scout.IconGold) == loot.ToString(), 5));
            Assert.Equal("3", scout.ArmyCards[0].transform.GetChild(1).GetComponent<UnityEngine.UI.Text>().text);

            // Going back from the scout screen has to land on the world map again, so the player
            // island can be tapped.
            DetectUIPanel.Instance.OnBtnBackToWorld();
            Assert.True(game.Travel(() => Game.AtWorldMap));
            game.Tap(GameObject.Find("Island_3").transform.position);
            Assert.True(game.Run(() => WorldMapUIPanel.Instance.PopupOtherNoScout.activeSelf, 5));
            Assert.True(WorldMapUIPanel.Instance.OtherNoChange1.activeSelf);

            WorldMapUIPanel.Instance.OnScout();
            // Scouting another player loads newplayerbase and sends LoadPlayer. The shown user has
            // to be the enemy placed on Island_3.
            Assert.True(game.Travel(() => Application.loadedLevelName == "newplayerbase" && DetectUIPanel.Instance != null && LoadingCloud.Instance == null));
            Assert.True(game.ServerSaw("LoadPlayer flag="));
            Assert.Equal(enemy.DataId, NetworkDataAcquisition.ShowUserJson.UserId);
            // The enemy's gold is cast to int on the client map, while the server's plunder record
            // keeps the double value.
            Assert.Equal((int)enemy.Resource.Gold, Game.MapIsland("Island_3").CurrentLoot[0]);
            lock (game.Server.World.Sync) Assert.Equal(enemy.Resource.Gold, game.StoredPlayer.Islands["Island_3"].Plunder.Resource.Gold);
            scout = (DetectScene)AttackScene.Current;
            Assert.True(game.Run(() => Label(scout.IconGold) == ((int)enemy.Resource.Gold).ToString(), 5));
            // As in the first test, the cost for a level L user is ExpLevels[L - 1].AttackCost.
            int cost = NetworkDataAcquisition.VariableConfigs.ExpLevels[game.User.UserBase.Level - 1].AttackCost;
            // The player holds ten coins less than the attack cost, so attacking has to ask for
            // confirmation before anything is sent.
            game.Holds(cost - 10, game.User.UserBase.Wood, 100);
            // The ServerLog mark makes the check below look only at messages sent after the attack
            // button was pressed.
            int sent = game.ServerLog.Length;
            scout.BtnAttack.onClick.Invoke();
            // Closing the confirmation has to send no BeginIslandCombat, which is checked with a
            // limit of 1.
            game.Confirmation.OnButtonCloseClick();
            Assert.False(game.ServerSawSince(sent, "BeginIslandCombat flag=", 1));
            scout.BtnAttack.onClick.Invoke();
            // Choosing diamonds in the same confirmation lets the attack go ahead. The combat id
            // the client then holds has to show up in the server log for Island_3.
            game.Confirmation.OnButtonDiamondsClick();
            Assert.True(game.Travel(() => Islands.CurrentLanding == LandingType.Attack) && game.WaitBattle());
            Assert.True(game.ServerSaw("combat " + AttackScene.CombatID + " on Island_3"));
            Assert.True(game.OpenWorldMap());
            game.Tap(GameObject.Find("Island_3").transform.position);
            // After the attack the island opens the scouted popup (PopupOtherScout), which lists
            // the enemy's gold.
            Assert.True(game.Run(() => WorldMapUIPanel.Instance.PopupOtherScout.activeSelf, 5));
            Assert.Equal(((int)enemy.Resource.Gold).ToString(), WorldMapUIPanel.Instance.OtherGold.text);
            Assert.Empty(game.ErrorsSince(mark));
            // Troops are emptied again before going home, so later tests start without them.
            game.LoadTroops(0);
            Assert.True(game.GoHome());
        }

        /// <summary>The count a loot icon of the scout's canvas shows (before any bonus).</summary>
        private static string Label(UnityEngine.UI.Image icon)
        {
            // The first child's Text holds the count followed by other words; the text is split on
            // spaces and only the first token is kept, so "1200 +300" gives "1200". An icon with
            // no child makes GetChild throw.
            return icon.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text.Split(' ')[0];
        }

        [Fact]
        public void ADiamondChestAppearsEverySixHoursAndTappingItCollectsItsDiamonds()
        {
            Assert.True(game.GoHome());
            // A refresh time five hours back must leave both chest islands out of the scene, since
            // GameObject.Find returns null for them.
            NetworkDataAcquisition.LogonUserJson.UserBase.RefreshDiamondLastTime = GlobalContext.ServerTime.UtcTimestamp - 5 * 3600;
            Assert.True(game.OpenWorldMap());
            Assert.Null(GameObject.Find("Island_201"));
            Assert.Null(GameObject.Find("Island_202"));
            Assert.True(game.GoHome());
            // At seven hours back, a chest has to appear.
            NetworkDataAcquisition.LogonUserJson.UserBase.RefreshDiamondLastTime = GlobalContext.ServerTime.UtcTimestamp - 7 * 3600;
            Assert.True(game.OpenWorldMap());
            // Single requires exactly one of the two chest islands to be present; it throws if
            // neither or both are.
            GameObject point = new[] { "Island_201", "Island_202" }.Select(GameObject.Find).Single(p => p != null);
            int reward = point.GetComponent<IslandInfoModel>().Diamond;
            Assert.True(reward > 0);
            int diamonds = NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds;
            double serverDiamonds = game.StoredPlayer.Resource.Diamond;

            // Tapping the chest has to send CollectIslandDiamond, hide it, clear its
            // DiamondReward, and add the reward on both the client and the server.
            game.Tap(point.transform.position);
            Assert.True(game.ServerSaw("CollectIslandDiamond flag="));
            Assert.False(point.activeSelf);
            Assert.Equal(0, Game.MapIsland(point.name).DiamondReward);
            Assert.True(game.Run(() => NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds == diamonds + reward, 5));
            Assert.Equal(serverDiamonds + reward, game.StoredPlayer.Resource.Diamond);
            Assert.True(game.GoHome());
        }

        [Fact]
        public void LandingOnTheOwnResourceIslandShowsItsLayoutFromStorage()
        {
            Assert.True(game.GoHome());
            // TakeResourceIsland gives Island_2 to the player, so ResourceBase/User is the active
            // child instead of ResourceBase/Enemy.
            game.TakeResourceIsland("Island_2");
            Assert.True(game.OpenWorldMap());
            GameObject island = GameObject.Find("Island_2");
            Assert.True(island.transform.Find("ResourceBase/User").gameObject.activeSelf);
            game.Tap(island.transform.position);
            Assert.True(game.Run(() => WorldMapUIPanel.Instance.PopupResourceIsland.activeSelf, 5));

            WorldMapUIPanel.Instance.OnLandResource();
            Assert.True(game.Travel(() => Application.loadedLevelName == "newnpcbase" && ResourceIslandUIPanel.Instance != null && LoadingCloud.Instance == null));
            // The layout is fetched under the key "UserData/<user id>_Island_2", and that same
            // combined id becomes the shown user.
            Assert.True(game.ServerSaw("UserData/" + NetworkDataAcquisition.LogonUserJson.UserId + "_Island_2"));
            Assert.Equal(LandingType.Resource, Islands.CurrentLanding);
            Assert.Equal(NetworkDataAcquisition.LogonUserJson.UserId + "_Island_2", NetworkDataAcquisition.ShowUserJson.UserId);
            // Only the facility count is compared between the resource1_1 map asset and the layout
            // the client loaded.
            string layout = Resources.Load<TextAsset>("Data/Maps/resource1_1").text;
            Assert.Equal(layout.ToObjects<UserBuildings>().Facilitys.Count, NetworkDataAcquisition.ShowUserJson.Buildings.Facilitys.Count);
            // The island is handed back so that the first test's expectations for Island_2 still
            // hold.
            game.LoseResourceIsland("Island_2");
            Assert.True(game.GoHome());
        }

        [Fact]
        public void AttacksOnTheBaseTakeItsLootCountInTheRadarReportAndABeatenBackOneAwardsDiamondsToClaimOnce()
        {
            Assert.True(game.GoHome());
            PlayerStaticInfo attacker = game.OtherPlayer("world-attacker", 120);
            game.Holds(1000, 800);
            double attackerGold = attacker.Resource.Gold;
            // This returns the latest daily report by ReportTime, or an empty DailyReportData when
            // there is none, so the counts read before the attacks start from that report's
            // values.
            System.Func<DailyReportData> report = () => game.Server.World.Meta(game.DataId).DailyReports.OrderBy(r => r.ReportTime).LastOrDefault() ?? new DailyReportData();
            int attacked = report().Attacked, attackers = report().AttackedBy;
            int seen = game.ServerLog.Length;
            // Logging out first makes both attacks land while the player is away. The server log
            // has to show the logout within 5.
            OnlineActionHelper.Logout();
            Assert.True(game.ServerSawSince(seen, "logged out", 5));
            game.AttacksBase(attacker, true, 0);
            // Only the second attack's id is kept. Its log entry is the one checked below, where
            // it shows a reward of 5 matching this call's last argument.
            string id = game.AttacksBase(attacker, false, 5);
            Assert.True(game.ReloadHome());
            // After the reload the player's 1000 gold has gone, and the attacker's gold has gone
            // up by exactly 1000.
            Assert.Equal(0, NetworkDataAcquisition.LogonUserJson.UserBase.Gold);
            lock (game.Server.World.Sync)
            {
                Assert.Equal(attackerGold + 1000, attacker.Resource.Gold);
                // Two attacks add 2 to Attacked, but AttackedBy grows by one because the same
                // attacker made both.
                Assert.Equal(attacked + 2, report().Attacked);
                Assert.Equal(attackers + 1, report().AttackedBy);
            }
            // Resources are topped up again, since the attacks took the gold.
            game.Holds(1000, 800);
            Assert.True(game.Run(() => NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox.Any(l => l.Id == id), 10));
            Assert.True(game.ServerSaw("GetCombatList flag="));
            // The first child of the map button, checked here, has to become active once the new
            // log entry has arrived.
            Assert.True(game.Run(() => MainUIPanel.Instance.BtnMap.transform.GetChild(0).gameObject.activeSelf, 5));

            Assert.True(game.OpenWorldMap());
            WorldUIPanel.Instance.OnEventsLog();
            GameObject card = Game.LogCard(id);
            Assert.NotNull(card);
            Assert.Equal(attacker.NickName, card.GetComponent<WorldLogAttackCard>().NameLabel.text);
            card.SendMessage("OnClick");
            Assert.True(game.Run(() => WorldLogPanel.Instance.UserDefense.activeSelf, 5));
            Assert.Equal("5", WorldLogPanel.Instance.UserDefenseReward.text);
            lock (game.Server.World.Sync) Assert.Equal(attacker.Medal.ToString(), WorldLogPanel.Instance.UserDefenseMedal.text);
            // The attacker's troop card is expected to show level 1 in the localized "Level {0}"
            // format.
            Assert.Equal(string.Format(DDayLocalization.GetString("Level {0}"), 1), WorldLogPanel.Instance.UserDefenseTroopGrid.GetComponentInChildren<EnemyLogTroopCard>().Level.text);
            int diamonds = NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds;
            double serverDiamonds = game.StoredPlayer.Resource.Diamond;

            // Claiming once adds 5 diamonds on both sides, and the server side is polled until it
            // matches.
            WorldLogPanel.Instance.OnClaimReward();
            Assert.True(game.ServerSaw("CollectInvadeLogAward flag="));
            Assert.Equal(diamonds + 5, NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds);
            Assert.True(game.Run(() => game.StoredPlayer.Resource.Diamond == serverDiamonds + 5, 5));
            // A second claim must not change either diamond count, as the checks after closing
            // confirm.
            WorldLogPanel.Instance.OnClaimReward();
            WorldLogPanel.Instance.OnClose();
            // Closing the log panel has to send RefreshInvadeLogsStatus. After that the server's
            // record for this combat is marked as both awarded and read.
            Assert.True(game.ServerSaw("RefreshInvadeLogsStatus flag="));
            lock (game.Server.World.Sync)
            {
                InvadeRecordInfo record = game.Server.World.Meta(game.DataId).InvadeRecords.Single(r => r.CombatId.ToString() == id);
                Assert.True(record.HasAward);
                Assert.True(record.HasRead);
            }
            Assert.Equal(diamonds + 5, NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds);
            Assert.Equal(serverDiamonds + 5, game.StoredPlayer.Resource.Diamond);
            Assert.True(game.GoHome());
        }

        [Fact]
        public void VisitingTheAttackerFromTheLogShowsTheirBase()
        {
            PlayerStaticInfo attacker = game.OtherPlayer("world-visited");
            // The defence record's CombatId, turned into a string, is the id used to find its log
            // entry.
            string id = game.AttackedBy(attacker, true, 0).CombatId.ToString();
            Assert.True(game.OpenWorldMap());
            Assert.True(game.GoHome());
            // The log entry has to open with the UserBeatenGetReward view, and that is when
            // OnVisit becomes available.
            Assert.True(game.ShowLogEntry(id));
            Assert.True(game.Run(() => WorldLogPanel.Instance.UserBeatenGetReward.activeSelf, 5));
            int mark = game.GameLog.Length;

            WorldLogPanel.Instance.OnVisit();
            // A visit loads the attacker's base with the detect panel and sets both
            // LandingType.VisitPlayer and IsVisitOtherUser.
            Assert.True(game.Travel(() => Application.loadedLevelName == "newplayerbase" && DetectUIPanel.Instance != null && LoadingCloud.Instance == null));
            Assert.Equal(LandingType.VisitPlayer, Islands.CurrentLanding);
            Assert.True(AttackScene.IsVisitOtherUser);
            Assert.Equal(attacker.DataId, NetworkDataAcquisition.ShowUserJson.UserId);
            Assert.True(game.Run(() => AttackScene.Current.UserName.text == attacker.NickName, 5));
            Assert.Equal(attacker.Level.ToString(), AttackScene.Current.LevelText.text);
            Assert.Empty(game.ErrorsSince(mark));
            Assert.True(game.GoHome());
        }

        [Fact]
        public void RevengeNeedsTroopsAndBeginsACombatAgainstTheAttackersBase()
        {
            PlayerStaticInfo attacker = game.OtherPlayer("world-avenged");
            string id = game.AttackedBy(attacker, true, 0).CombatId.ToString();
            Assert.True(game.OpenWorldMap());
            Assert.True(game.GoHome());
            // Troops are emptied on purpose so that the first revenge attempt fails.
            game.GuideDone();
            game.LoadTroops(0);
            Assert.True(game.ShowLogEntry(id));
            Assert.True(game.Run(() => WorldLogPanel.Instance.UserBeatenGetReward.activeSelf, 5));
            // The ServerLog mark stays in use through the second attempt. This is possible only
            // because the failed attempt sent no BeginIslandCombat.
            int sent = game.ServerLog.Length;
            int mark = game.GameLog.Length;
            WorldLogPanel.Instance.OnRevenge();
            // With no troops, revenge has to warn and send no combat.
            Assert.True(game.Warned("You need to train some troops first.", 5));
            Assert.False(game.ServerSawSince(sent, "BeginIslandCombat flag=", 1));

            game.LoadTroops(3);
            int cost = NetworkDataAcquisition.VariableConfigs.ExpLevels[NetworkDataAcquisition.LogonUserJson.UserBase.Level - 1].AttackCost;
            int gold = NetworkDataAcquisition.LogonUserJson.UserBase.Gold;
            double serverGold = game.StoredPlayer.Resource.Gold;
            WorldLogPanel.Instance.OnRevenge();
            Assert.True(game.ServerSaw("BeginIslandCombat flag="));
            CombatRecord combat;
            // The newest combat on the server is taken as the one this revenge started. It targets
            // the attacker, and its IslandId is the log entry's combat id.
            lock (game.Server.World.Sync) combat = game.Server.World.Combats.Last();
            Assert.Equal(attacker.DataId, combat.TargetDataId);
            Assert.Equal(id, combat.IslandId);
            // The combat's force records the three loaded troops under LandingCraft#1.
            Assert.Equal(3, combat.Force["LandingCraft#1"]);
            Assert.True(game.Travel(() => Application.loadedLevelName == "newplayerbase" && LoadingCloud.Instance == null));
            Assert.Equal(LandingType.Revenge, Islands.CurrentLanding);
            Assert.Equal(combat.Id, AttackScene.CombatID);
            Assert.Equal(attacker.DataId, NetworkDataAcquisition.ShowUserJson.UserId);
            // Revenge charges the level's attack cost in gold, on the client and on the server
            // alike.
            Assert.Equal(gold - cost, NetworkDataAcquisition.LogonUserJson.UserBase.Gold);
            Assert.Equal(serverGold - cost, game.StoredPlayer.Resource.Gold);
            Assert.True(game.WaitBattle());
            game.DeployOnTheShore();
            // Troops are deployed on the shore and the battle runs until the scene reports game
            // over, within 30. The server then has to mark the combat ended.
            Assert.True(game.RunBattle(() => AttackScene.Current.IsGameOver, 30));
            Assert.True(game.ServerSawSince(sent, "EndIslandCombat flag="));
            lock (game.Server.World.Sync) Assert.True(game.Server.World.Combat(combat.Id).Ended);
            Assert.Empty(game.ErrorsSince(mark));
            Assert.True(game.ReturnToWorldMap(AttackScene.Current));
            game.LoadTroops(0);
        }

        [Fact]
        public void IslandsUnlockWithTheRadarLevelAndALockedIslandTellsTheLevelItNeeds()
        {
            // This counts every RefreshEnemyPlayer line for Island_4 in the whole server log, not
            // just lines since a mark. The test therefore expects none at first and exactly one
            // after the unlock.
            System.Func<int> refreshes = () => game.ServerLog.Count(l => l.Contains("RefreshEnemyPlayer flag=") && l.Contains("Island_4"));
            // This counts all "Radar Lv2 needed" warnings so far. Each step below expects exactly
            // one more.
            System.Func<int> radarNeeded = () => game.Warnings.Count(w => w == "Radar Lv2 needed");
            Assert.True(game.GoHome());
            game.SetRadarLevel(1);
            Assert.True(game.OpenWorldMap());
            Assert.False(Game.MapIsland("Island_4").UnLock);
            int warned = radarNeeded();
            // Both tapping the locked island and pressing unlock only warn. Island_4 stays locked,
            // and no refresh is sent.
            game.Tap(GameObject.Find("Island_4").transform.position);
            Assert.True(game.Run(() => radarNeeded() == warned + 1, 5));
            WorldMapUIPanel.Instance.OnUnLock();
            Assert.True(game.Run(() => radarNeeded() == warned + 2, 5));
            Assert.False(Game.MapIsland("Island_4").UnLock);
            Assert.Equal(0, refreshes());

            // The stored base station is raised to level 2 before the radar is upgraded from level
            // 1 to level 2 in the steps below.
            game.ChangeStoredPlayer(p => p.BaseStations[0].Level = 2);
            try
            {
                Assert.True(game.ReloadHome());
                game.ReadyHomeIsland();
                int sent = game.ServerLog.Length;
                game.Holds(1500, 2000);
                game.SelectHomeBuilding(TypeManager.Radar).OnButtonUpgradeClick();
                BuildingUpgradePanel.Instance.OnBtnUpgrade();
                Assert.True(game.ServerSawSince(sent, "Detector#1 level 1 -> 2 in"));
                Assert.True(game.ReloadHome());
                // Straight after the upgrade order, the stored Detector#1 is still upgrading. It
                // reaches radar level 2 only once ReadyHomeIsland has run.
                Assert.True(game.OnIsland("Detector#1").Properties.CoreJson.IsUpgrading);
                game.ReadyHomeIsland();
                Assert.Equal(2, game.User.Radar);
                Assert.Equal(2, game.LoadPlayer().Detectors[0].Level);
                Assert.True(game.OpenWorldMap());
                // Once the radar is at level 2, opening the map has to send one refresh for
                // Island_4 and unlock it as an NPC resource island.
                Assert.True(game.Run(() => refreshes() == 1 && Game.MapIsland("Island_4").UnLock, 10));
                Assert.Equal(OwnerType.NormalAI, Game.MapIsland("Island_4").OwnerType);
                Assert.True(GameObject.Find("Island_4").transform.Find("ResourceBase/Enemy").gameObject.activeSelf);
            }
            finally
            {
                // The finally block puts the base station and radar back to level 1 and reloads
                // home, even when an assertion above has failed, so later tests see the original
                // levels.
                game.ChangeStoredPlayer(p => p.BaseStations[0].Level = 1);
                game.SetRadarLevel(1);
                Assert.True(game.ReloadHome());
            }
        }
    }
}
