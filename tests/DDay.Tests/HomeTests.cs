/*
 * Drives the shared home-island game through the player's own entry points (panel buttons, taps
 * and drags on screen points) and checks each action in three places: the client's user data and
 * scene objects, a line in the server's log, and the server's stored state, read back either
 * through a LoadPlayer round trip or directly from the World under its lock. Each test first takes
 * a game-log mark and a server-log mark, so its error and message checks see only lines written
 * after that point on the one Game instance that xUnit hands to every class in the "Game"
 * collection. Because that game lives across tests, each test starts with ReadyHomeIsland and sets
 * gold, wood and sometimes diamonds with Holds. This makes the expected totals plain arithmetic,
 * such as 2000 wood minus a 100-wood residence giving 1900.
 */
using System;
using System.Linq;
using DDay.Server;
using UnityEngine;
using VelveNo.DDay.DataModels;
using Xunit;

namespace DDay.Tests
{
    /// <summary>The jobs of the home island: the island and its HUD, and what the player does with buildings and troops.</summary>
    [Collection("Game")]
    public class HomeTests
    {
        /// <summary>
        /// The one Game that the "Game" collection fixture shares, so buildings, resources and log
        /// lines left by earlier tests are still present when a test begins.
        /// </summary>
        private readonly Game game;

        /// <summary>
        /// xUnit passes in the collection's fixture instead of building a new game per test, so
        /// this constructor does no setup of its own.
        /// </summary>
        public HomeTests(Game game)
        {
            this.game = game;
        }

        [Fact]
        public void HomeIslandDrawsThePlayersBuildingsAndTheHudShowsTheirResources()
        {
            game.ReadyHomeIsland();
            // Taking the length now means ErrorsSince at the end ignores errors from startup and
            // from earlier tests on the same game.
            int mark = game.GameLog.Length;
            // Every facility in the client's data must have a scene object with the same id,
            // sitting at the same grid cell and having the same type. This catches data the island
            // failed to draw or placed in the wrong cell.
            foreach (FacilityJson json in game.User.Buildings.Facilitys)
            {
                InteractController item = game.OnIsland(json.Id);
                Assert.True(item != null, json.Id + " is not on the island");
                Assert.Equal(json.Position, item.GridPoint);
                Assert.Equal(json.Type, item.Properties.Type);
            }
            // The HUD labels are compared with the integers' plain ToString text, so any other
            // number formatting in the labels makes these checks fail.
            Assert.Equal(game.User.UserBase.Gold.ToString(), UserInfoPanel.Instance.GoldCount.text);
            Assert.Equal(game.User.UserBase.Wood.ToString(), UserInfoPanel.Instance.WoodCount.text);
            Assert.Equal(game.User.UserBase.Diamonds.ToString(), UserInfoPanel.Instance.DiamondsCount.text);
            UserInfoPanel.Instance.OnGoldButton();
            Assert.True(UserInfoPanel.Instance.GoldInfo.activeSelf);
            // Label9 inside the gold info box must show the gold capacity as text.
            Assert.Equal(game.User.UserBase.GoldCapacity.ToString(), UserInfoPanel.Instance.GoldInfo.transform.Find("Label9").GetComponent<UILabel>().text);
            // Opening the level info is expected to close the gold info, so only one info box is
            // open at a time.
            UserInfoPanel.Instance.OnLevel();
            Assert.False(UserInfoPanel.Instance.GoldInfo.activeSelf);
            Assert.True(UserInfoPanel.Instance.LevelInfo.activeSelf);
            UserInfoPanel.Instance.ClearUI();
            // This checks the server log from mark zero, because the rank download may have
            // happened at any point since the game started, not only during this test.
            Assert.True(game.ServerSaw("DownloadRank"));
            Assert.Empty(game.ErrorsSince(mark));
        }

        [Fact]
        public void BuildingFromTheShopPlacesItAndSendsCreate()
        {
            Islands islands = game.ReadyHomeIsland();
            int mark = game.GameLog.Length;
            int sent = game.ServerLog.Length;
            // Holds takes gold, then wood, then diamonds. Later tests confirm this order: after
            // Holds(capacity - 10, 1000), gold is asserted to equal capacity.
            game.Holds(1500, 2000);
            // The wood total is read back after Holds instead of being assumed, and the 100-wood
            // residence cost is subtracted from it below.
            int wood = game.User.UserBase.Wood;
            MainUIPanel.Instance.OnBtnBuilding();
            BuildingShopPanel shop = BuildingShopPanel.Instance;
            GameObject[] tabs = { shop.BtnEconomy, shop.BtnDefense, shop.BtnSupport };
            // Each tab must show only cards whose OrderType equals the tab's 1-based position. The
            // loop runs from 3 down to 1 so the last click leaves the first tab open, which is
            // where the residence card is looked up next. GetComponentsInChildren without its true
            // argument finds only active cards.
            for (int tab = 3; tab > 0; tab--)
            {
                tabs[tab - 1].SendMessage("OnClick");
                BuildingShopCard[] shown = shop.GetComponentsInChildren<BuildingShopCard>();
                Assert.NotEmpty(shown);
                Assert.All(shown, c => Assert.Equal(tab, c.OrderType));
            }
            BuildingShopCard card = shop.GetComponentsInChildren<BuildingShopCard>().First(c => c.BuildType == TypeManager.Residence);
            // A BoardType above Lock marks the card as buildable; a locked card would not start a
            // placement.
            Assert.True(card.BoardType > BuildBoardType.Lock);
            card.OnBuilding();
            InteractController pending = islands.OnPendingBuilding;
            Assert.NotNull(pending);
            // The pending building must land on a free spot on its own, or the OK button would not
            // place it.
            Assert.True(pending.ValidPostion);
            ActionPanel.Instance.OnButtonBuildOkClick();
            // The id is read after confirming because the pending object is the same one that goes
            // into buildingList.
            string id = pending.Properties.Id;
            Assert.Null(islands.OnPendingBuilding);
            Assert.Contains(pending, Islands.buildingList);
            FacilityJson json = game.User.Buildings.Facilitys.Single(f => f.Id == id);
            Assert.True(json.IsBuilding);
            Assert.Equal(wood - 100, game.User.UserBase.Wood);
            // The server logs a create as the id followed by the type number in parentheses, so
            // this matches the residence that this test sent.
            Assert.True(game.ServerSawSince(sent, id + " (type 1000001)"));
            // LoadPlayer returns the server's stored answer, so this check covers the server's
            // copy rather than the client's. A non-null CreateCompleteTime marks a construction
            // still in progress.
            Billet stored = game.LoadPlayer().Billets.Single(b => b.Id == id);
            Assert.NotNull(stored.CreateCompleteTime);
            // Stored positions are numeric and are cast to int before they are compared with the
            // client's grid cell.
            Assert.Equal(json.Position.X, (int)stored.Position.X);
            Assert.Equal(json.Position.Y, (int)stored.Position.Y);
            // StoredPlayer reads the server's World under its Sync lock, so the wood total seen
            // here is the one the server keeps.
            Assert.Equal(wood - 100, (int)game.StoredPlayer.Resource.Wood);
            Assert.Empty(game.ErrorsSince(mark));
        }

        [Fact]
        public void DraggingASelectedBuildingMovesItAndSendsMoveButNotOntoAnotherBuildingNorATree()
        {
            Islands islands = game.ReadyHomeIsland();
            int mark = game.GameLog.Length;
            int sent = game.ServerLog.Length;
            // Lab#1 is used as the building that must not move. Its starting cell is kept for the
            // checks below.
            InteractController armory = game.OnIsland("Lab#1");
            Point home = armory.GridPoint;
            // Two taps on the building, first to select it and then again, must leave it in its
            // cell.
            game.Tap(armory.transform.position);
            game.Tap(armory.transform.position);
            Assert.Equal(home, armory.GridPoint);
            // A point half a cell toward z from the cell just right of the building. The press and
            // release points are taken 0.1 apart on x around it.
            Vector3 line = Helper.ConvertPointToPosition(new Point(home.X + 1, home.Y)) + new Vector3(0f, 0f, 0.5f);
            Vector3 press = game.ScreenPoint(line - new Vector3(0.1f, 0f, 0f)), release = game.ScreenPoint(line + new Vector3(0.1f, 0f, 0f));
            // The drag is kept between 1 and 9 screen units, a short drag that must neither move
            // the building nor close its action panel.
            Assert.InRange(Vector3.Distance(press, release), 1f, 9f);
            game.Drag(press, release);
            Assert.Equal(home, armory.GridPoint);
            Assert.True(ActionPanel.Instance.gameObject.activeSelf);
            // CanPlace false at the building's own cell shows that the cell is still occupied, so
            // the short drag did not free it.
            Assert.False(islands.CanPlace(home, armory.Properties.Size));
            // Dragging onto the headquarters cell must be refused. Both the scene position and the
            // CoreJson position the game would send stay at the old cell.
            game.Drag(game.ScreenPoint(armory), game.ScreenPoint(game.OnIsland("BaseStation#1").GridPoint));
            Assert.Equal(home, armory.GridPoint);
            Assert.Equal(home, armory.Properties.CoreJson.Position);
            Assert.False(islands.CanPlace(home, armory.Properties.Size));
            // The int overload finds a scene object by type. Per the test name, this one is a
            // tree, which must not be draggable.
            InteractController tree = game.OnIsland(8000000);
            Point treeCell = tree.GridPoint;
            game.Tap(tree.transform.position);
            game.Drag(game.ScreenPoint(tree), game.ScreenPoint(new Point(treeCell.X + 4, treeCell.Y + 4)));
            Assert.Equal(treeCell, tree.GridPoint);
            // ServerSawNoneSince first runs a LoadPlayer round trip, so any move the game had sent
            // would already be logged before the log is checked for "Move flag".
            Assert.True(game.ServerSawNoneSince(sent, "Move flag"));

            InteractController radar = game.OnIsland("Detector#1");
            game.Tap(radar.transform.position);
            // One tap on the detector selects it, and the drag that follows acts on the selected
            // building.
            Assert.Equal(radar, islands.OnSelectedBuilding);
            Point from = radar.GridPoint;
            // GetRandomPosition supplies a cell where the detector fits, so the drag below has a
            // valid target.
            Point to = islands.GetRandomPosition(radar.Properties.Type, new Point(40, 40));
            game.Drag(game.ScreenPoint(radar.GridPoint), game.ScreenPoint(to));
            Assert.Equal(to, radar.Properties.CoreJson.Position);
            // After the move, occupancy swaps: the old cell is free and the new one is taken.
            Assert.True(islands.CanPlace(from, radar.Properties.Size));
            Assert.False(islands.CanPlace(to, radar.Properties.Size));
            // The server logs a move as "<id> to X,Y", so this ties the message to the exact
            // target cell.
            Assert.True(game.ServerSawSince(sent, string.Format("Detector#1 to {0},{1}", to.X, to.Y)));
            Detector stored = game.LoadPlayer().Detectors.Single(d => d.Id == "Detector#1");
            Assert.Equal(to.X, (int)stored.Position.X);
            Assert.Equal(to.Y, (int)stored.Position.Y);
            Assert.Empty(game.ErrorsSince(mark));
        }

        [Fact]
        public void UpgradingABuildingFromItsPanelStartsTheUpgradeAndSendsUpgradeUnlessItNeedsAHigherHeadquarters()
        {
            Islands islands = game.ReadyHomeIsland();
            int mark = game.GameLog.Length;
            int sent = game.ServerLog.Length;
            // SniperTower supplies a tower whose upgrade needs headquarters level 2, as the
            // warning check below expects.
            InteractController tower = game.SniperTower();
            game.Holds(1500, 2000);
            game.Tap(tower.transform.position);
            ActionPanel.Instance.OnButtonUpgradeClick();
            BuildingUpgradePanel panel = BuildingUpgradePanel.Instance;
            // The panel shows the requirement box instead of the cost box when the headquarters
            // level is too low.
            Assert.True(panel.UpgradeRequired.activeSelf);
            Assert.False(panel.UpgradeCost.activeSelf);
            panel.OnBtnUpgrade();
            // The warning is the localized format string filled with 2. Pressing upgrade anyway
            // must start nothing, spend nothing (wood stays 2000) and send nothing.
            Assert.True(game.Warned(string.Format(DDayLocalization.GetString("To upgrade this building, you first need Headquarters level {0}!"), 2)));
            Assert.False(tower.Properties.CoreJson.IsUpgrading);
            Assert.Equal(2000, game.User.UserBase.Wood);
            Assert.True(game.ServerSawNoneSince(sent, "Upgrade flag"));

            // The tower's panels are closed before Billet#1 is tapped, so the residence's action
            // panel is the one used next.
            game.ClosePanels();
            InteractController residence = game.OnIsland("Billet#1");
            game.Tap(residence.transform.position);
            ActionPanel.Instance.OnButtonUpgradeClick();
            Assert.True(BuildingUpgradePanel.Instance.gameObject.activeSelf);
            // The residence's upgrade from level 1 to 2 is shown as 450 wood, and the wood checks
            // below subtract this: 2000 - 450 = 1550.
            Assert.Equal("450", BuildingUpgradePanel.Instance.WoodCost.text);
            BuildingUpgradePanel.Instance.OnBtnUpgrade();
            Assert.True(residence.Properties.CoreJson.IsUpgrading);
            // The level stays 1 while the upgrade runs; only IsUpgrading and the completion time
            // change.
            Assert.Equal(1, residence.Properties.CoreJson.Level);
            Assert.Equal(2000 - 450, game.User.UserBase.Wood);
            // BuildOrUpgradeList holds the buildings with a running timer, and the upgrade must
            // join it.
            Assert.Contains(residence, Islands.BuildOrUpgradeList);
            // The server logs a timed upgrade as "level 1 -> 2 in", unlike the "at once" wording
            // that an instant upgrade uses.
            Assert.True(game.ServerSawSince(sent, "Billet#1 level 1 -> 2 in"));
            Billet stored = game.LoadPlayer().Billets.Single(b => b.Id == "Billet#1");
            Assert.Equal(1, stored.Level);
            Assert.NotNull(stored.UpgradeCompleteTime);
            Assert.Equal(2000 - 450, (int)game.StoredPlayer.Resource.Wood);
            Assert.Empty(game.ErrorsSince(mark));
        }

        [Fact]
        public void CancellingAConstructionRemovesTheBuildingAndRefundsHalfItsWood()
        {
            Islands islands = game.ReadyHomeIsland();
            int mark = game.GameLog.Length;
            int sent = game.ServerLog.Length;
            game.Holds(1500, 2000);
            InteractController building = game.Build(TypeManager.Residence);
            string id = building.Properties.Id;
            // Building a residence costs 100 wood, so 2000 becomes 1900 before the cancel.
            Assert.Equal(2000 - 100, game.User.UserBase.Wood);
            ActionPanel.Instance.OnButtonBuildCancelClick();
            Assert.True(ConfirmCanvasController._controller.gameObject.activeSelf);
            // Pressing stop on the confirmation cancels the construction. Half the wood comes
            // back: 2000 - 100 + 50 = 1950.
            ConfirmCanvasController._controller.OnButtonStopClick();
            // The removal is given a few frames before the scene lookup, because the object is
            // gone only after it has been destroyed.
            game.Wait(0.2);
            Assert.Null(game.OnIsland(id));
            Assert.DoesNotContain(game.User.Buildings.Facilitys, f => f.Id == id);
            Assert.Equal(2000 - 100 + 50, game.User.UserBase.Wood);
            Assert.True(game.ServerSawSince(sent, id + " construction cancelled"));
            // The server must drop the billet entirely, not only mark it as cancelled.
            Assert.DoesNotContain(game.LoadPlayer().Billets, b => b.Id == id);
            Assert.Equal(2000 - 100 + 50, (int)game.StoredPlayer.Resource.Wood);
            Assert.Empty(game.ErrorsSince(mark));
        }

        [Fact]
        public void FinishingAConstructionNowSpendsDiamondsAndSendsCompleteIt()
        {
            Islands islands = game.ReadyHomeIsland();
            int mark = game.GameLog.Length;
            int sent = game.ServerLog.Length;
            // The third Holds argument sets diamonds to 40, so the finish cost can be spent.
            game.Holds(1500, 2000, 40);
            int diamonds = game.User.UserBase.Diamonds;
            InteractController building = game.Build(TypeManager.Residence);
            string id = building.Properties.Id;
            ActionPanel.Instance.OnButtonFinishNowClick();
            Assert.True(ConfirmCanvasController._controller.gameObject.activeSelf);
            int cost = ConfirmCanvasController._controller.CompleteCostDiamond;
            // Finishing a residence that has just been started costs 1 diamond.
            Assert.Equal(1, cost);
            ConfirmCanvasController._controller.OnButtonDiamondsClick();
            Assert.False(building.Properties.CoreJson.IsBuilding);
            Assert.DoesNotContain(building, Islands.BuildOrUpgradeList);
            Assert.Equal(diamonds - cost, game.User.UserBase.Diamonds);
            Assert.True(game.ServerSawSince(sent, id + " built"));
            Billet stored = game.LoadPlayer().Billets.Single(b => b.Id == id);
            // A null CreateCompleteTime marks the construction as done on the server.
            Assert.Null(stored.CreateCompleteTime);
            // The server's gather clock must start within a second of the client's
            // LastCollectTime, which allows for whole-second rounding on either side.
            Assert.InRange(stored.GatherTime.Value, building.Properties.CoreJson.LastCollectTime - 1, building.Properties.CoreJson.LastCollectTime + 1);
            Assert.Equal(diamonds - cost, (int)game.StoredPlayer.Resource.Diamond);
            Assert.Empty(game.ErrorsSince(mark));
        }

        [Fact]
        public void CollectingAProducerAddsWhatItMadeAsFarAsTheStorageHoldsAndSendsGather()
        {
            Islands islands = game.ReadyHomeIsland();
            int mark = game.GameLog.Length;
            int sent = game.ServerLog.Length;
            int capacity = game.User.UserBase.GoldCapacity;
            // Gold is set 10 below the storage capacity, so the residence collection below can add
            // only 10 gold.
            game.Holds(capacity - 10, 1000);
            InteractController sawmill = game.OnIsland("Woodyard#1");
            // ProducedFor is given 3600 seconds, one hour of output, so the expected amount is the
            // hourly rate.
            game.ProducedFor(sawmill, 3600);
            game.Tap(sawmill.transform.position);
            ActionPanel.Instance.OnButtonCollectClick();
            // The expected wood is the hourly rate times (1 + wood gain), truncated. For example,
            // 200 per hour with a 0.1 gain gives 220. Wood has room here, so all of it is added.
            int made = (int)(sawmill.Properties.WoodPerHour * (1 + game.User.GetWoodGain()));
            Assert.Equal(1000 + made, game.User.UserBase.Wood);
            Assert.True(game.ServerSawSince(sent, "Woodyard#1 gathered"));
            Woodyard stored = game.LoadPlayer().Woodyards.Single(b => b.Id == "Woodyard#1");
            // The server's GatherTime must equal the client's new LastCollectTime, so both count
            // the next output from the same second.
            Assert.Equal(sawmill.Properties.CoreJson.LastCollectTime, (int)stored.GatherTime.Value);
            Assert.Equal(1000 + made, (int)game.StoredPlayer.Resource.Wood);

            InteractController residence = game.OnIsland("Billet#1");
            game.ProducedFor(residence, 3600);
            // The collect time before gathering is kept to measure how far it moves when storage
            // is full.
            int before = residence.Properties.CoreJson.LastCollectTime;
            game.Tap(residence.transform.position);
            ActionPanel.Instance.OnButtonCollectClick();
            // Gold stops exactly at capacity, and the overflow flag and the storage warning are
            // expected.
            Assert.Equal(capacity, game.User.UserBase.Gold);
            Assert.True(residence.capacityoverflow);
            Assert.True(game.Warned(DDayLocalization.GetString("Upgrade your Gold Storages!")));
            // With room for only 10 gold, LastCollectTime moves forward only by the seconds it
            // takes to make 10 gold, so the rest stays waiting in the building. At 360 gold per
            // hour with no gain, that is 10 * 3600 / 360 = 100 seconds.
            Assert.Equal(before + (int)(10 * 3600f / (residence.Properties.GoldPerHour * (1 + game.User.GetGoldGain()))), residence.Properties.CoreJson.LastCollectTime);
            Assert.True(game.ServerSawSince(sent, "Billet#1 gathered"));
            Assert.Equal(residence.Properties.CoreJson.LastCollectTime, (int)game.LoadPlayer().Billets.Single(b => b.Id == "Billet#1").GatherTime.Value);
            Assert.Equal(capacity, (int)game.StoredPlayer.Resource.Gold);
            Assert.Empty(game.ErrorsSince(mark));
        }

        [Fact]
        public void RemovingATreeCostsGoldOrDiamondsForMissingGoldGivesWoodAndTheStoneNeedsAHigherHeadquarters()
        {
            Islands islands = game.ReadyHomeIsland();
            int mark = game.GameLog.Length;
            int sent = game.ServerLog.Length;
            game.Holds(1500, 1000);
            InteractController tree = game.OnIsland(8000000);
            string id = tree.Properties.Id;
            game.Tap(tree.transform.position);
            ActionPanel.Instance.OnButtonCollectClick();
            Assert.True(ConfirmCanvasController._controller.gameObject.activeSelf);
            ConfirmCanvasController._controller.OnButtonRemoveClick();
            game.Wait(0.2);
            Assert.Null(game.OnIsland(id));
            // Removing the tree costs 100 gold and yields 200 wood: 1500 - 100 and 1000 + 200.
            Assert.Equal(1500 - 100, game.User.UserBase.Gold);
            Assert.Equal(1000 + 200, game.User.UserBase.Wood);
            Assert.True(game.ServerSawSince(sent, id + " removed"));
            // The natural resource id is the part of the scene id after '#'. For an id ending in
            // "#12", it is 12.
            int resourceId = int.Parse(id.Substring(id.IndexOf('#') + 1));
            Assert.True(game.LoadPlayer().NaturalResources.Single(r => r.ResourceId == resourceId).Removed);
            Assert.Equal(1500 - 100, (int)game.StoredPlayer.Resource.Gold);
            Assert.Equal(1000 + 200, (int)game.StoredPlayer.Resource.Wood);

            // A fresh server mark, so the "RemoveNaturalResource" check below ignores the tree
            // removal above.
            sent = game.ServerLog.Length;
            // With 50 gold and 40 diamonds, the second tree can be removed only by buying the
            // missing 50 gold with diamonds.
            game.Holds(50, 1000, 40);
            // The test name calls this type the stone, whose removal needs headquarters level 2.
            InteractController stone = Islands.buildingList.Single(b => b != null && b.Properties.Type == 8000004);
            game.Tap(stone.transform.position);
            // The remove button is expected to look blacked out (0,0,0,1) before it is pressed.
            Assert.Equal(new Color(0, 0, 0, 1), ActionPanel.Instance.Btn0_Layer1.defaultColor);
            ActionPanel.Instance.OnButtonCollectClick();
            Assert.True(game.Warned(string.Format(DDayLocalization.GetString("Level {0} Headquarters Required"), 2)));
            // The blocked removal must open no confirmation, keep the stone on the island and send
            // nothing to the server.
            Assert.Null(game.Confirmation);
            Assert.NotNull(game.OnIsland(stone.Properties.Id));
            Assert.True(game.ServerSawNoneSince(sent, "RemoveNaturalResource"));

            // The first tree was removed, so this lookup by type finds another tree.
            tree = game.OnIsland(8000000);
            game.Tap(tree.transform.position);
            ActionPanel.Instance.OnButtonCollectClick();
            // With only 50 of the 100 gold, the remove button opens a second confirmation, which
            // offers diamonds for the missing gold.
            game.Confirmation.OnButtonRemoveClick();
            ConfirmCanvasController confirm = game.Confirmation;
            Assert.NotNull(confirm);
            // The diamond price is for the missing 100 - 50 = 50 gold only, and the button text
            // must show exactly that number.
            int diamonds = Expression.GoldExchangeDiamonds(100 - 50);
            Assert.Equal(diamonds.ToString(), confirm.ButtonLayer1.GetChild(0).GetChild(1).GetComponent<UnityEngine.UI.Text>().text);
            confirm.OnButtonDiamondsClick();
            game.Wait(0.2);
            Assert.Null(game.OnIsland(tree.Properties.Id));
            // All 50 gold held are spent and the rest is paid in diamonds. Wood is 1000 + 200
            // because Holds reset it to 1000 before this tree.
            Assert.Equal(0, game.User.UserBase.Gold);
            Assert.Equal(1000 + 200, game.User.UserBase.Wood);
            Assert.Equal(40 - diamonds, game.User.UserBase.Diamonds);
            Assert.True(game.ServerSawSince(sent, tree.Properties.Id + " removed"));
            PlayerStaticInfo stored = game.LoadPlayer();
            Assert.Equal(0, (int)stored.Resource.Gold);
            Assert.Equal(1000 + 200, (int)stored.Resource.Wood);
            Assert.Equal(40 - diamonds, (int)stored.Resource.Diamond);
            Assert.Empty(game.ErrorsSince(mark));
        }

        [Fact]
        public void BuildingInfoShowsTheBuildingsNameLevelAndValues()
        {
            Islands islands = game.ReadyHomeIsland();
            int mark = game.GameLog.Length;
            InteractController tower = game.SniperTower();
            game.Tap(tower.transform.position);
            ActionPanel.Instance.OnButtonInfoClick();
            BuildingInfoPanel panel = BuildingInfoPanel.Instance;
            Assert.True(panel.gameObject.activeSelf);
            Assert.Equal(DDayLocalization.GetString(tower.Properties.Name), panel.NameLabel.text);
            Assert.Equal(string.Format(DDayLocalization.GetString("Level {0}"), 1), panel.Level.text);
            BuildingInfoCard[] cards = panel.Function.GetComponentsInChildren<BuildingInfoCard>();
            // A sniper tower's info lists exactly these two cards, in this order.
            Assert.Equal(new[] { "Button_HP", "Button_Damage" }, cards.Select(c => c.name));
            panel.OnClose();
            // Closing is given a short wait. The inactive-inclusive lookup then checks that the
            // cards were destroyed, not only hidden.
            game.Wait(0.1);
            Assert.False(panel.gameObject.activeSelf);
            Assert.Empty(panel.Function.GetComponentsInChildren<BuildingInfoCard>(true));
            Assert.Empty(game.ErrorsSince(mark));
        }

        [Fact]
        public void LoadingTroopsOnALandingCraftTrainsThemAndSendsCreateForce()
        {
            Islands islands = game.ReadyHomeIsland();
            int mark = game.GameLog.Length;
            int sent = game.ServerLog.Length;
            game.Holds(1500, 1000);
            InteractController craft = islands.LandingCraftList[0];
            int index = craft.Properties.LandingCraftIndex;
            // LoadTroops sets the craft's ready troops. The last test stores a ReadyCount of 3
            // after LoadTroops(3), so with 0 here, training fills all 10 places.
            game.LoadTroops(0);
            game.Tap(craft.transform.position);
            ActionPanel.Instance.OnButtonReinforceClick();
            Assert.True(TrainningTroopPanel.Instance.gameObject.activeSelf);
            TrainningCard infantry = TrainningTroopPanel.Instance.troopCards.Select(c => c.GetComponent<TrainningCard>()).Single(c => c.type == 2000001);
            Assert.True(infantry.canTrainning);
            infantry.OnBtnTrainning();
            Assert.True(game.User.Troops.IsReinforcing(index));
            // The amount in training is 10, and gold drops by 10 times the infantry's training
            // cost.
            Assert.Equal(10, game.User.Troops.TrainingTroops[index].Amount);
            Assert.Equal(1500 - 10 * game.TrainingCost(2000001), game.User.UserBase.Gold);
            Assert.True(game.ServerSawSince(sent, craft.Properties.Id + " +10 InfantryForce"));
            LandingCraft stored = game.LoadPlayer().LandingCrafts.Single(c => c.Id == craft.Properties.Id);
            Assert.Equal("InfantryForce", stored.ForceId);
            // The server keeps one queue entry per troop in training, so 10 troops give 10
            // entries.
            Assert.Equal(10, stored.CreatingQueue.Count);
            Assert.Equal(1500 - 10 * game.TrainingCost(2000001), (int)game.StoredPlayer.Resource.Gold);
            Assert.Empty(game.ErrorsSince(mark));
        }

        [Fact]
        public void ShopCardsAtTheirLimitAndOccupiedSpotsBuildNothing()
        {
            Islands islands = game.ReadyHomeIsland();
            int mark = game.GameLog.Length;
            int sent = game.ServerLog.Length;
            game.Holds(1500, 2000);
            MainUIPanel.Instance.OnBtnBuilding();
            BuildingShopCard[] cards = BuildingShopPanel.Instance.GetComponentsInChildren<BuildingShopCard>(true);
            // This storage card is already at its build limit, so pressing it starts no pending
            // building and shows the limit warning.
            BuildingShopCard storage = cards.Single(c => c.BuildType == 1000005);
            Assert.Equal(BuildBoardType.Max, storage.BoardType);
            storage.OnBuilding();
            Assert.Null(islands.OnPendingBuilding);
            Assert.True(game.Warned(DDayLocalization.GetString("You've already built the maximum number of these buildings.")));
            cards.Single(c => c.BuildType == TypeManager.Residence).OnBuilding();
            InteractController pending = islands.OnPendingBuilding;
            Point headquarters = game.OnIsland("BaseStation#1").GridPoint;
            // The pending residence is dragged onto the headquarters cell, a spot it cannot take.
            game.Drag(game.ScreenPoint(pending.GridPoint), game.ScreenPoint(headquarters));
            Assert.Equal(headquarters, pending.GridPoint);
            Assert.False(pending.ValidPostion);
            // On an invalid spot the OK button is disabled. Pressing OK anyway must leave the
            // building pending, not place it.
            Assert.False(ActionPanel.Instance.Btn0_Layer2.isEnabled);
            ActionPanel.Instance.OnButtonBuildOkClick();
            Assert.Equal(pending, islands.OnPendingBuilding);
            ActionPanel.Instance.OnButtonBuildCancelClick();
            game.Wait(0.1);
            Assert.Null(islands.OnPendingBuilding);
            Assert.Null(game.OnIsland(pending.Properties.Id));
            // Nothing is paid before OK is accepted, so cancelling leaves the 2000 wood untouched
            // and the server sees no create.
            Assert.Equal(2000, game.User.UserBase.Wood);
            Assert.True(game.ServerSawNoneSince(sent, "Create flag"));
            Assert.Empty(game.ErrorsSince(mark));
        }

        [Fact]
        public void MissingWoodAndBusyEngineersArePaidWithDiamonds()
        {
            Islands islands = game.ReadyHomeIsland();
            int mark = game.GameLog.Length;
            int sent = game.ServerLog.Length;
            // Only 50 wood against the residence's 100, so building it opens the offer to buy the
            // missing resources.
            game.Holds(1500, 50, 40);
            InteractController first = game.Build(TypeManager.Residence);
            ConfirmCanvasController confirm = game.Confirmation;
            Assert.NotNull(confirm);
            Assert.Equal(DDayLocalization.GetString("Buy the missing resources:"), confirm.Description.text);
            confirm.OnButtonDiamondsClick();
            Assert.True(first.Properties.CoreJson.IsBuilding);
            // Paying the difference in diamonds spends the 50 wood held as well, leaving 0.
            Assert.Equal(0, game.User.UserBase.Wood);
            int afterFirst = game.User.UserBase.Diamonds;
            Assert.True(afterFirst < 40);
            Assert.True(game.ServerSawSince(sent, first.Properties.Id + " (type 1000001)"));
            // With one engineer, who is busy on the first residence, the second construction has
            // to wait for the first.
            game.Engineers(1);
            game.Holds(1500, 2000, afterFirst);
            InteractController second = game.Build(1000022);
            confirm = game.Confirmation;
            Assert.NotNull(confirm);
            Assert.StartsWith(DDayLocalization.GetString("All engineers are busy! Complete the current building to start a new construction?"), confirm.Description.text);
            // The diamond price shown is for finishing the first construction. Paying it completes
            // that one and starts the second.
            int finishFirst = confirm.CompleteCostDiamond;
            Assert.True(finishFirst > 0);
            confirm.OnButtonDiamondsClick();
            Assert.False(first.Properties.CoreJson.IsBuilding);
            Assert.True(second.Properties.CoreJson.IsBuilding);
            Assert.Equal(afterFirst - finishFirst, game.User.UserBase.Diamonds);
            // The second building costs 600 wood, so 2000 - 600 = 1400.
            Assert.Equal(2000 - 600, game.User.UserBase.Wood);
            Assert.True(game.ServerSawSince(sent, first.Properties.Id + " built"));
            Assert.True(game.ServerSawSince(sent, second.Properties.Id + " (type 1000022)"));
            PlayerStaticInfo stored = game.LoadPlayer();
            Assert.Null(stored.Billets.Single(b => b.Id == first.Properties.Id).CreateCompleteTime);
            Assert.NotNull(stored.MachineGuns.Single(b => b.Id == second.Properties.Id).CreateCompleteTime);
            Assert.Equal(afterFirst - finishFirst, (int)stored.Resource.Diamond);
            Assert.Equal(2000 - 600, (int)stored.Resource.Wood);
            Assert.Empty(game.ErrorsSince(mark));
        }

        [Fact]
        public void CancellingAnUpgradeOrTroopTrainingGivesBackWhatTheClientRefunds()
        {
            Islands islands = game.ReadyHomeIsland();
            int mark = game.GameLog.Length;
            int sent = game.ServerLog.Length;
            game.Holds(1500, 2000);
            InteractController headquarters = game.OnIsland("BaseStation#1");
            game.Tap(headquarters.transform.position);
            ActionPanel.Instance.OnButtonUpgradeClick();
            BuildingUpgradePanel.Instance.OnBtnUpgrade();
            Assert.True(headquarters.Properties.CoreJson.IsUpgrading);
            // The headquarters upgrade costs 1200 wood. Cancelling refunds half: 2000 - 1200 + 600
            // = 1400.
            Assert.Equal(2000 - 1200, game.User.UserBase.Wood);
            ActionPanel.Instance.OnButtonBuildCancelClick();
            game.Confirmation.OnButtonStopClick();
            Assert.False(headquarters.Properties.CoreJson.IsUpgrading);
            // A cancelled upgrade leaves the level at 1 and clears the server's
            // UpgradeCompleteTime.
            Assert.Equal(1, headquarters.Properties.CoreJson.Level);
            Assert.Equal(2000 - 1200 + 600, game.User.UserBase.Wood);
            Assert.True(game.ServerSawSince(sent, "BaseStation#1 upgrade cancelled"));
            BaseStation station = game.LoadPlayer().BaseStations.Single();
            Assert.Null(station.UpgradeCompleteTime);
            Assert.Equal(2000 - 1200 + 600, (int)game.StoredPlayer.Resource.Wood);

            InteractController craft = islands.LandingCraftList[0];
            game.LoadTroops(0);
            game.Tap(craft.transform.position);
            ActionPanel.Instance.OnButtonReinforceClick();
            TrainningTroopPanel.Instance.troopCards.Select(c => c.GetComponent<TrainningCard>()).Single(c => c.type == 2000001).OnBtnTrainning();
            Assert.Equal(1500 - 10 * game.TrainingCost(2000001), game.User.UserBase.Gold);
            Assert.True(game.ServerSawSince(sent, craft.Properties.Id + " +10 InfantryForce"));
            ActionPanel.Instance.OnButtonBuildCancelClick();
            game.Confirmation.OnButtonStopClick();
            Assert.False(game.User.Troops.IsReinforcing(craft.Properties.LandingCraftIndex));
            // Cancelling troop training refunds the full gold, back to 1500, unlike the half
            // refund for a cancelled upgrade.
            Assert.Equal(1500, game.User.UserBase.Gold);
            Assert.True(game.ServerSawSince(sent, "in training dismissed"));
            Assert.Empty(game.LoadPlayer().LandingCrafts.Single().CreatingQueue);
            Assert.Equal(1500, (int)game.StoredPlayer.Resource.Gold);
            Assert.Empty(game.ErrorsSince(mark));
        }

        [Fact]
        public void InstantUpgradesAndOneKeyLoadingSpendDiamondsTheyHaveOnly()
        {
            Islands islands = game.ReadyHomeIsland();
            int mark = game.GameLog.Length;
            int sent = game.ServerLog.Length;
            game.Holds(1500, 2000, 3);
            InteractController residence = game.Build(TypeManager.Residence);
            game.WorkDone();
            game.Tap(residence.transform.position);
            ActionPanel.Instance.OnButtonUpgradeClick();
            BuildingUpgradePanel.Instance.OnBtnQuickFinish();
            ConfirmCanvasController confirm = game.Confirmation;
            // The quick-finish cost is read from the panel and must exceed the 3 diamonds held, so
            // the purchase must fail.
            int cost = int.Parse(BuildingUpgradePanel.Instance.QuickDiamonCost.text);
            Assert.True(cost > 3);
            confirm.OnButtonDiamondsClick();
            // A failed purchase changes the caption to the shortage text. The level, the diamonds
            // and the server must all stay unchanged.
            Assert.Equal(DDayLocalization.GetString("Not enough Diamonds"), confirm.Caption.text);
            Assert.Equal(1, residence.Properties.CoreJson.Level);
            Assert.Equal(3, game.User.UserBase.Diamonds);
            Assert.True(game.ServerSawNoneSince(sent, "Upgrade flag"));
            confirm.OnButtonCloseClick();

            // The diamonds are raised to 40 and the same quick finish is retried, so the cost read
            // above applies again.
            game.Holds(1500, 2000, 40);
            game.Tap(residence.transform.position);
            ActionPanel.Instance.OnButtonUpgradeClick();
            BuildingUpgradePanel.Instance.OnBtnQuickFinish();
            game.Confirmation.OnButtonDiamondsClick();
            // An instant upgrade reaches level 2 at once, with no running timer, and is logged "at
            // once".
            Assert.Equal(2, residence.Properties.CoreJson.Level);
            Assert.False(residence.Properties.CoreJson.IsUpgrading);
            Assert.Equal(40 - cost, game.User.UserBase.Diamonds);
            Assert.True(game.ServerSawSince(sent, residence.Properties.Id + " level 1 -> 2 at once"));
            Assert.Equal(2, game.LoadPlayer().Billets.Single(b => b.Id == residence.Properties.Id).Level);
            Assert.Equal(40 - cost, (int)game.StoredPlayer.Resource.Diamond);

            InteractController craft = islands.LandingCraftList[0];
            // With 4 troops ready, the add button fills the remaining 6 of the craft's 10 places.
            game.LoadTroops(4);
            game.Tap(craft.transform.position);
            ActionPanel.Instance.OnButtonReinforceClick();
            Assert.True(ChangeTroopPanel.Instance.gameObject.activeSelf);
            ChangeTroopPanel.Instance.OnBtnAdd();
            Assert.Equal(6, game.User.Troops.TrainingTroops[craft.Properties.LandingCraftIndex].Amount);
            Assert.True(game.ServerSawSince(sent, craft.Properties.Id + " +6 InfantryForce"));
            int diamonds = game.User.UserBase.Diamonds;
            // Speeding up the training with diamonds moves all 6 to the ready troops, for 10 in
            // total, and empties the server's queue.
            MainUIPanel.Instance.OnBtnReinSpeed();
            int finish = game.Confirmation.CompleteCostDiamond;
            Assert.True(finish > 0);
            game.Confirmation.OnButtonDiamondsClick();
            Assert.False(game.User.Troops.IsReinforcing(craft.Properties.LandingCraftIndex));
            Assert.Equal(10, game.User.Troops.AvailableTroops[craft.Properties.LandingCraftIndex].Amount);
            Assert.Equal(diamonds - finish, game.User.UserBase.Diamonds);
            Assert.True(game.ServerSawSince(sent, craft.Properties.Id + " +6 troops"));
            LandingCraft stored = game.LoadPlayer().LandingCrafts.Single();
            Assert.Equal(10, stored.ReadyCount);
            Assert.Empty(stored.CreatingQueue);
            Assert.Equal(diamonds - finish, (int)game.StoredPlayer.Resource.Diamond);
            Assert.Empty(game.ErrorsSince(mark));
        }

        [Fact]
        public void AResourceBoatBringsWhatTheResourceIslandsMadeAndSendsCollectResource()
        {
            game.ReadyHomeIsland();
            int mark = game.GameLog.Length;
            int sent = game.ServerLog.Length;
            // The resource island is taken inside the try, and the finally below gives it back, so
            // the boat does not stay for later tests even if an assertion fails here.
            game.TakeResourceIsland("Island_2");
            try
            {
                // a device that holds no boat clock: the boat counts from when the island was taken, an hour ago
                game.ChangeStoredPlayer(p => p.Islands["Island_2"].InvadeTime = GameWorld.Now() - 3600);
                // The key is removed for this player's DataId only.
                Persistence.RemoveKey("BoatTimes" + game.DataId);
                game.Holds(500, 1000);
                // The home is reloaded so the game reads the changed InvadeTime and the cleared
                // boat clock from scratch.
                Assert.True(game.ReloadHome());
                game.ReadyHomeIsland();
                InteractController boat = Islands.buildingList.Single(b => b != null && b.Properties.Type == TypeManager.GoldResourceBoat);
                game.Tap(boat.transform.position);
                // An hour of the free islands' gold times (1 + the gold technology gain),
                // truncated. The range of one above allows for the seconds that pass while the
                // test runs.
                int made = (int)(game.User.UserBase.GoldPerHourFromFreeIslands * (1 + game.User.GetIdolTechnologyGain(TypeManager.ProductionGold)));
                Assert.InRange(game.User.UserBase.Gold, 500 + made, 501 + made);
                // Tapping the boat sets its collect time to the server's current second, give or
                // take two seconds for frame time.
                Assert.InRange(boat.lastcollectTime, GlobalContext.ServerTime.UtcTimestamp - 2, GlobalContext.ServerTime.UtcTimestamp);
                Assert.True(game.ServerSawSince(sent, "CollectResource flag"));
                Assert.Equal(game.User.UserBase.Gold, (int)game.LoadPlayer().Resource.Gold);

                // a new login: the boat brings what the island made since it was emptied, a few seconds ago
                game.Holds(500, 1000);
                Assert.True(game.ReloadHome());
                game.ReadyHomeIsland();
                game.Tap(Islands.buildingList.Single(b => b != null && b.Properties.Type == TypeManager.GoldResourceBoat).transform.position);
                // The island was emptied a few seconds earlier, so the boat brings at most 1 gold.
                Assert.InRange(game.User.UserBase.Gold, 500, 501);
                Assert.Equal(game.User.UserBase.Gold, (int)game.LoadPlayer().Resource.Gold);
            }
            finally
            {
                game.LoseResourceIsland("Island_2");
                // The finally also brings the game back home, so the check below runs on a freshly
                // loaded island.
                Assert.True(game.HomeThroughCloud());
            }
            // Once the island is given back, no gold boat may remain on the home island.
            Assert.DoesNotContain(Islands.buildingList, b => b != null && b.Properties.Type == TypeManager.GoldResourceBoat);
            Assert.Empty(game.ErrorsSince(mark));
        }

        [Fact]
        public void OneKeyReinforceFillsEveryCraftWithItsTroops()
        {
            Islands islands = game.ReadyHomeIsland();
            int mark = game.GameLog.Length;
            int sent = game.ServerLog.Length;
            game.Holds(1500, 1000);
            InteractController craft = islands.LandingCraftList[0];
            // With 3 troops ready, one-key reinforce must train the other 7 of the craft's 10
            // places.
            game.LoadTroops(3);
            MainUIPanel.Instance.ShowOneKey(true);
            Assert.True(MainUIPanel.Instance.BtnReinForce.activeSelf);
            MainUIPanel.Instance.OnBtnReinForce();
            ConfirmCanvasController confirm = game.Confirmation;
            // The button shows the price for those 7 troops: 7 times the infantry's training cost.
            Assert.Equal((7 * game.TrainingCost(2000001)).ToString(), confirm.ButtonLayer3.GetChild(1).GetComponentInChildren<UnityEngine.UI.Text>().text);
            confirm.OnButtonAllReinforce();
            Assert.Equal(7, game.User.Troops.TrainingTroops[craft.Properties.LandingCraftIndex].Amount);
            Assert.Equal(1500 - 7 * game.TrainingCost(2000001), game.User.UserBase.Gold);
            Assert.True(game.ServerSawSince(sent, craft.Properties.Id + " +7 InfantryForce"));
            LandingCraft stored = game.LoadPlayer().LandingCrafts.Single();
            // The server keeps the 3 ready troops apart from the 7 queued for training.
            Assert.Equal(3, stored.ReadyCount);
            Assert.Equal(7, stored.CreatingQueue.Count);
            Assert.Equal(1500 - 7 * game.TrainingCost(2000001), (int)game.StoredPlayer.Resource.Gold);
            Assert.Empty(game.ErrorsSince(mark));
        }
    }
}
