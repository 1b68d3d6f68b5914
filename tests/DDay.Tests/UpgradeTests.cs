/*
 * Drives the game's home-island panels end to end against the test server: armory research, the
 * gem workshop and idol research, engineer purchases, achievements, rank lists, the daily reward
 * boat and the sculptor. Most tests first rewrite the server's stored player through a Start
 * helper and reload home. They then record the current lengths of the server and game logs, so
 * later checks see only entries made afterwards. Actions are taken by calling the panels' button
 * handlers directly. Outcomes are checked on the server's stored player and on the client's user
 * state. A refusal is checked by waiting briefly and asserting that no request reached the server.
 */
using System.Linq;
using VelveNo.DDay.DataModels;
using Xunit;

namespace DDay.Tests
{
    [Collection("Game")]
    public class UpgradeTests
    {
        private readonly Game game;

        public UpgradeTests(Game game)
        {
            this.game = game;
        }

        /// <summary>The game starts from a stored state with no research done or running and these resources.</summary>
        private void StartWithoutResearches(int gold, int diamonds)
        {
            // Nulling both research entries leaves nothing done or running, and the tests below
            // expect the server to report each one at level 1.
            game.ChangeStoredPlayer(info =>
            {
                info.InfantryForce = null;
                info.MissileSkill = null;
                info.Resource = ResourceExpress.From(gold, 1000, 0, 0, diamonds);
            });
            // The rewrite happens on the server's stored player, so home is reloaded for the
            // client to pick it up.
            Assert.True(game.ReloadHome());
        }

        private static ResearchCard ResearchCardOf(int type)
        {
            // Inactive cards are included; First throws if the grid holds no card of that type.
            return ResearchPanel.Instance.Grid.GetComponentsInChildren<ResearchCard>(true).First(c => c.Data.Type == type);
        }

        [Fact]
        public void ArmoryResearchRunsOnTheServerAndFinishesNowForDiamonds()
        {
            StartWithoutResearches(2500, 200);
            // These log lengths let ServerSawSince and ErrorsSince look only at entries written
            // from here on.
            int line = game.ServerLog.Length;
            int at = game.GameLog.Length;

            // Opening the research panel, then the infantry card, then its upgrade button sends
            // the Upgrade request.
            game.SelectHomeBuilding(TypeManager.Armory).OnButtonMagnifierClick();
            ResearchCardOf(TypeManager.Infantry).OnBtnResearch();
            ResearchUpgradePanel.Instance.OnBtnUpgrade();

            Assert.True(game.ServerSawSince(line, "Upgrade flag"));
            Assert.True(game.ServerSawSince(line, "InfantryForce level 1 -> 2 in 3600 s, cost gold 2000"));
            Assert.NotNull(game.StoredPlayer.InfantryForce.UpgradeCompleteTime);
            Assert.True(game.User.ArmoryTechnologies[TypeManager.Infantry].IsResearching);
            // 2500 gold less the 2000 cost the server logged leaves 500.
            Assert.Equal(500, game.User.UserBase.Gold);

            // Finishing now asks for confirmation; paying with diamonds sends CompleteIt, which
            // raises the level at once and clears the completion time.
            game.SelectHomeBuilding(TypeManager.Armory).OnButtonFinishNowClick();
            ConfirmCanvasController._controller.OnButtonDiamondsClick();

            Assert.True(game.ServerSawSince(line, "CompleteIt flag"));
            Assert.Equal(2, game.StoredPlayer.InfantryForce.Level);
            Assert.Null(game.StoredPlayer.InfantryForce.UpgradeCompleteTime);
            Assert.Equal(2, game.User.ArmoryTechnologies[TypeManager.Infantry].Level);
            Assert.False(game.User.ArmoryTechnologies[TypeManager.Infantry].IsResearching);
            // Client and server must agree on the diamonds left, whatever the finishing price was.
            Assert.Equal(game.User.UserBase.Diamonds, (int)game.StoredPlayer.Resource.Diamond);
            Assert.Empty(game.ErrorsSince(at));
        }

        [Fact]
        public void ResearchShortOfGoldIsPaidWithDiamondsOnlyWhenTheConfirmationIsAccepted()
        {
            // 1600 gold is 400 short of the 2000 cost, so the upgrade opens a confirmation
            // offering to buy the rest with diamonds.
            StartWithoutResearches(1600, 200);
            int line = game.ServerLog.Length;

            game.SelectHomeBuilding(TypeManager.Armory).OnButtonMagnifierClick();
            ResearchCardOf(TypeManager.Infantry).OnBtnResearch();
            ResearchUpgradePanel.Instance.OnBtnUpgrade();
            // Closing declines the offer. The short wait gives any request that was sent time to
            // reach the server before its absence is checked.
            ConfirmCanvasController._controller.OnButtonCloseClick();
            game.Wait(0.3);
            Assert.DoesNotContain(game.ServerLog.Skip(line), l => l.Contains("Upgrade flag"));
            Assert.False(game.User.ArmoryTechnologies[TypeManager.Infantry].IsResearching);
            Assert.Equal(1600, game.User.UserBase.Gold);

            game.SelectHomeBuilding(TypeManager.Armory).OnButtonMagnifierClick();
            ResearchCardOf(TypeManager.Infantry).OnBtnResearch();
            ResearchUpgradePanel.Instance.OnBtnUpgrade();
            // The expected price of the missing 400 gold comes from the client's own exchange
            // rule, taken before the purchase.
            int diamonds = Expression.GoldExchangeDiamonds(400);
            ConfirmCanvasController._controller.OnButtonDiamondsClick();

            // All 1600 gold is spent and the 400 gap is paid in diamonds, so gold ends at 0 and
            // diamonds at 200 less that price.
            Assert.True(game.ServerSawSince(line, "InfantryForce level 1 -> 2 in 3600 s, cost gold 1600 wood 0 stone 0 steel 0 diamonds " + diamonds));
            Assert.Equal(0, game.User.UserBase.Gold);
            Assert.Equal(200 - diamonds, game.User.UserBase.Diamonds);
            Assert.Equal(200 - diamonds, (int)game.StoredPlayer.Resource.Diamond);
        }

        [Fact]
        public void ResearchWhileAnotherRunsFinishesTheRunningOneFirst()
        {
            // 5000 gold covers the infantry research's 2000 and leaves 3000 for the second
            // research.
            StartWithoutResearches(5000, 200);
            int line = game.ServerLog.Length;
            game.SelectHomeBuilding(TypeManager.Armory).OnButtonMagnifierClick();
            ResearchCardOf(TypeManager.Infantry).OnBtnResearch();
            ResearchUpgradePanel.Instance.OnBtnUpgrade();
            Assert.True(game.ServerSawSince(line, "InfantryForce level 1 -> 2"));

            game.SelectHomeBuilding(TypeManager.Armory).OnButtonMagnifierClick();
            ResearchCardOf(TypeManager.Artillery).OnBtnResearch();
            // With infantry still running, the armory is busy, and the confirmation offers to
            // finish it with diamonds first.
            ResearchUpgradePanel.Instance.OnBtnUpgrade();
            Assert.Equal(DDayLocalization.GetString("Armory is busy!"), ConfirmCanvasController._controller.Caption.text);
            ConfirmCanvasController._controller.OnButtonDiamondsClick();

            Assert.True(game.ServerSawSince(line, "MissileSkill level 1 -> 2 in 7200 s"));
            string[] log = game.ServerLog.Skip(line).ToArray();
            // Compares the first matching line of each kind: the CompleteIt that takes infantry to
            // level 2 must come before the artillery research starts, which the server logs as
            // MissileSkill.
            Assert.True(System.Array.FindIndex(log, l => l.Contains("CompleteIt") && l.Contains("InfantryForce level 2"))
                < System.Array.FindIndex(log, l => l.Contains("MissileSkill level 1 -> 2")));
            Assert.Equal(2, game.StoredPlayer.InfantryForce.Level);
            Assert.NotNull(game.StoredPlayer.MissileSkill.UpgradeCompleteTime);
            Assert.Equal(2, game.User.ArmoryTechnologies[TypeManager.Infantry].Level);
            Assert.True(game.User.ArmoryTechnologies[TypeManager.Artillery].IsResearching);
        }

        [Fact]
        public void ResearchCardsRefuseWhatIsAtMaxLevelAndInstantUpgradeReachesTheLevelAtOnce()
        {
            StartWithoutResearches(2500, 200);
            int line = game.ServerLog.Length;
            game.SelectHomeBuilding(TypeManager.Armory).OnButtonMagnifierClick();

            // The shield card already shows Max Level in this state. Its research button must not
            // bring up the upgrade panel, whether that panel was never made or is only hidden.
            ResearchCard heavy = ResearchCardOf(TypeManager.Shield);
            Assert.Equal(DDayLocalization.GetString("Max Level"), heavy.Required.text);
            heavy.OnBtnResearch();
            Assert.True(ResearchUpgradePanel.Instance == null || !ResearchUpgradePanel.Instance.gameObject.activeSelf);

            // The info panel shows the card's current level, 1, and is closed again before the
            // next step.
            ResearchCardOf(TypeManager.Infantry).OnBtnInfo();
            Assert.True(ResearchInfoPanel.Instance.gameObject.activeSelf);
            Assert.Equal(string.Format(DDayLocalization.GetString("Level {0}"), 1), ResearchInfoPanel.Instance.Level.text);
            ResearchInfoPanel.Instance.OnBtnComeBack();

            ResearchCardOf(TypeManager.Infantry).OnBtnResearch();
            // Quick finish skips the research time: after the diamond confirmation the level rises
            // at once and nothing is left running.
            ResearchUpgradePanel.Instance.OnBtnQuickFinish();
            ConfirmCanvasController._controller.OnButtonDiamondsClick();

            Assert.True(game.ServerSawSince(line, "InfantryForce level 1 -> 2 at once"));
            Assert.Equal(2, game.StoredPlayer.InfantryForce.Level);
            Assert.Equal(2, game.User.ArmoryTechnologies[TypeManager.Infantry].Level);
            Assert.False(game.User.ArmoryTechnologies[TypeManager.Infantry].IsResearching);
        }

        /// <summary>The game starts from a stored state with the gem workshop and the gem research, these gems and
        /// diamonds, an empty gem line of three places and no idol technology.</summary>
        private void StartWithGemBuildings(int diamonds, params (int id, int count)[] gems)
        {
            // The gem workshop and gem research buildings are added to the stored island, so home
            // has both to select.
            game.AddStoredBuilding("GemWorkShops", "GemWorkShop#1", 24, 7);
            game.AddStoredBuilding("GemResearches", "GemResearch#1", 29, 18);
            game.ChangeStoredPlayer(info =>
            {
                info.Resource = ResourceExpress.From(1000, 1000, 0, 0, diamonds);
                // The line has three open places and starts empty. Every configured gem starts at
                // 0, so counts can later be read by id without a missing key. The listed gems then
                // override their own entries, and a repeated id keeps its last count.
                info.GemstoneOpenCount = 3;
                info.ProductGemstoneLine = new System.Collections.Generic.List<GemProductLine>();
                info.GemstoneInfos = NetworkDataAcquisition.GemConfigs.Keys.ToDictionary(id => id, id => 0);
                foreach (var gem in gems)
                {
                    info.GemstoneInfos[gem.id] = gem.count;
                }
                // With no idol technology stored, the idol tests expect each one to read level 0.
                info.IdolTechnologyInfos = null;
            });
            Assert.True(game.ReloadHome());
        }

        [Fact]
        public void GemWorkshopProducesAGemFinishesItForDiamondsAndCompoundsGems()
        {
            StartWithGemBuildings(200, (4000011, 3));
            int line = game.ServerLog.Length;
            int at = game.GameLog.Length;

            // The product layer opens, and the first gem button starts producing 4000001 on the
            // server.
            game.SelectHomeBuilding(TypeManager.GemWorkShop).OnButtonGemProductClick();
            Assert.True(GemstonePanel.Instance.ProductLayer.activeSelf);
            GemstonePanel.Instance.OnFirstGemBtnClick();
            Assert.True(game.ServerSawSince(line, "ProductGem flag"));
            Assert.Equal(4000001, game.StoredPlayer.ProductGemstoneLine.Single().Id);

            // The diamond price is taken from the seconds left on the line before finishing, using
            // the client's own time rule.
            int diamonds = Expression.TimeExchangeDiamonds(game.User.ProductGemstoneLine[0].EndTime - GlobalContext.ServerTime.UtcTimestamp);
            GemstonePanel.Instance.OnCompleteBtnClick();
            ConfirmPanel.Instance.OnBtnConfirm();
            Assert.True(game.ServerSawSince(line, "gem 4000001 done for " + diamonds + " diamonds"));
            Assert.Equal(1, game.StoredPlayer.GemstoneInfos[4000001]);
            Assert.Empty(game.StoredPlayer.ProductGemstoneLine);
            Assert.Equal(1, game.User.GemstoneInfos[4000001]);
            Assert.Empty(game.User.ProductGemstoneLine);
            Assert.Equal(200 - diamonds, game.User.UserBase.Diamonds);
            Assert.Equal(200 - diamonds, (int)game.StoredPlayer.Resource.Diamond);

            // With three of 4000011 stored, the 4000012 card shows its upgrade flag, and
            // compounding turns all three into one 4000012, as the counts below show.
            GemstonePanel.Instance.OnCompoundBtnClick();
            GemstoneShowCard sapphire2 = GemstonePanel.Instance.GemstoneBtns.Select(b => b.GetComponent<GemstoneShowCard>()).First(c => c.Id == 4000012);
            Assert.True(sapphire2.UpgradeFlag.gameObject.activeSelf);
            sapphire2.OnGemBtnClick();
            CompoundPanel.Instance.OnProductButton();
            Assert.True(game.ServerSawSince(line, "CompoundGem flag"));
            Assert.Equal(0, game.StoredPlayer.GemstoneInfos[4000011]);
            Assert.Equal(1, game.StoredPlayer.GemstoneInfos[4000012]);
            Assert.Equal(0, game.User.GemstoneInfos[4000011]);
            Assert.Equal(1, game.User.GemstoneInfos[4000012]);
            Assert.Empty(game.ErrorsSince(at));
        }

        [Fact]
        public void GemLineTakesAsManyGemsAsItHasPlacesGivesTimeBackOnCancelAndOpensPlacesForDiamonds()
        {
            StartWithGemBuildings(200);
            int line = game.ServerLog.Length;
            game.SelectHomeBuilding(TypeManager.GemWorkShop).OnButtonGemProductClick();
            // Four gems are requested but the line has three places, so the fourth request must
            // not reach the server.
            GemstonePanel.Instance.OnFirstGemBtnClick();
            GemstonePanel.Instance.OnSecondGemBtnClick();
            GemstonePanel.Instance.OnThridGemBtnClick();
            GemstonePanel.Instance.OnForthGemBtnClick();
            // Waiting for the third gem's log entry makes sure the earlier requests were handled
            // before the fourth's absence is checked.
            Assert.True(game.ServerSawSince(line, "gem 4000021 until"));
            game.Wait(0.3);
            Assert.DoesNotContain(game.ServerLog.Skip(line), l => l.Contains("gem 4000031"));
            Assert.Equal(new[] { 4000001, 4000011, 4000021 }, game.StoredPlayer.ProductGemstoneLine.Select(g => g.Id));

            // Card ids are places on the line, counted from 0. Cancelling place 1 goes through
            // without confirmation; cancelling place 0 asks first.
            GemstoneProductCard[] cards = GemstonePanel.Instance.ProductLayer.GetComponentsInChildren<GemstoneProductCard>(true);
            cards.First(c => c.Id == 1).OnCancelBtnClick();
            Assert.True(game.ServerSawSince(line, "gem 4000011 cancelled"));
            cards.First(c => c.Id == 0).OnCancelBtnClick();
            ConfirmPanel.Instance.OnBtnConfirm();
            Assert.True(game.ServerSawSince(line, "gem 4000001 cancelled"));
            Assert.Equal(4000021, game.User.ProductGemstoneLine.Single().Id);
            Assert.Equal(game.User.ProductGemstoneLine[0].EndTime, game.StoredPlayer.ProductGemstoneLine.Single().EndTime);
            // After both cancels the remaining gem stands first on the line, ending about 1800 s
            // from now. The range allows ten seconds of run time, and client and server must hold
            // the same end time.
            Assert.InRange(game.User.ProductGemstoneLine[0].EndTime - GlobalContext.ServerTime.UtcTimestamp, 1790, 1800);

            // Place 3 is the fourth, locked place: opening it costs 100 of the 200 diamonds,
            // leaving 100.
            cards.First(c => c.Id == 3).OnUnlockBtnClick();
            ConfirmPanel.Instance.OnBtnConfirm();
            Assert.True(game.ServerSawSince(line, "gem line 4 places for 100 diamonds"));
            Assert.Equal(4, game.User.GemstoneOpenCount);
            Assert.Equal(100, game.User.UserBase.Diamonds);
            Assert.Equal(100, (int)game.StoredPlayer.Resource.Diamond);

            // No 4000002 gems are stored, so compounding it must send no request.
            GemstonePanel.Instance.OnCompoundBtnClick();
            GemstonePanel.Instance.GemstoneBtns.Select(b => b.GetComponent<GemstoneShowCard>()).First(c => c.Id == 4000002).OnGemBtnClick();
            CompoundPanel.Instance.OnProductButton();
            game.Wait(0.3);
            Assert.DoesNotContain(game.ServerLog.Skip(line), l => l.Contains("CompoundGem"));
        }

        private static IdolTechnologyItem IdolItemOf(int idolId)
        {
            // Looks the item up by the id's position in the idol config's key order, which relies
            // on the panel building its items in that same order.
            return IdolTechnologyPanel.Instance.idolTechnologyItems[NetworkDataAcquisition.GemTechnologyConfigs.Keys.ToList().IndexOf(idolId)];
        }

        [Fact]
        public void IdolTechnologyUpgradeSpendsItsGemsAndRaisesTheGain()
        {
            // Two of 4000001 and three of 4000031 are stored. The upgrade spends both of the first
            // and two of the second, leaving 0 and 1, with no diamonds.
            StartWithGemBuildings(200, (4000001, 2), (4000031, 3));
            int line = game.ServerLog.Length;
            int at = game.GameLog.Length;
            // Without the idol technology the gold gain is 0; level 1 raises it to 0.03.
            Assert.Equal(0f, game.User.GetGoldGain());

            game.SelectHomeBuilding(TypeManager.GemResearch).OnButtonGemResearchClick();
            Assert.True(IdolTechnologyPanel.Instance.gameObject.activeSelf);
            IdolItemOf(TypeManager.ProductionGold).OnResearchBtnClick();
            Assert.True(IdolResearchPanel.Instance.gameObject.activeSelf);
            IdolResearchPanel.Instance.OnUpgradeBtnClick();

            Assert.True(game.ServerSawSince(line, "idol 5000001 level 1, 0 diamonds"));
            Assert.Equal(1, game.StoredPlayer.IdolTechnologyInfos[TypeManager.ProductionGold]);
            Assert.Equal(0, game.StoredPlayer.GemstoneInfos[4000001]);
            Assert.Equal(1, game.StoredPlayer.GemstoneInfos[4000031]);
            Assert.Equal(1, game.User.IdolTechnologyInfos[TypeManager.ProductionGold]);
            Assert.Equal(1, game.User.GemstoneInfos[4000031]);
            Assert.Equal(0.03f, game.User.GetGoldGain());
            Assert.Equal(200, game.User.UserBase.Diamonds);
            Assert.Empty(game.ErrorsSince(at));
        }

        [Fact]
        public void IdolTechnologyShortOfGemsOrBoughtAtOnceIsPaidWithDiamondsWhileTheyLast()
        {
            // 30 diamonds and a single 4000021 gem, too few gems for the wood idol. The upgrade
            // asks to cover the gap in diamonds, costing 15 and leaving 15.
            StartWithGemBuildings(30, (4000021, 1));
            int line = game.ServerLog.Length;
            game.SelectHomeBuilding(TypeManager.GemResearch).OnButtonGemResearchClick();

            IdolItemOf(TypeManager.ProductionWood).OnResearchBtnClick();
            IdolResearchPanel.Instance.OnUpgradeBtnClick();
            ConfirmPanel.Instance.OnBtnConfirm();
            Assert.True(game.ServerSawSince(line, "idol 5000002 level 1, 15 diamonds"));
            Assert.Equal(0, game.StoredPlayer.GemstoneInfos[4000021]);
            Assert.Equal(15, game.User.UserBase.Diamonds);
            Assert.Equal(15, (int)game.StoredPlayer.Resource.Diamond);

            IdolResearchPanel.Instance.OnBackBtnClick();
            IdolItemOf(TypeManager.ProductionStone).OnResearchBtnClick();
            // The immediate stone idol upgrade costs 20 diamonds, as the later log shows, which is
            // more than the 15 left, so it only warns and sends no request.
            IdolResearchPanel.Instance.OnImmediateBtnClick();
            game.Wait(0.3);
            Assert.DoesNotContain(game.ServerLog.Skip(line), l => l.Contains("idol 5000003"));
            Assert.Equal(0, game.User.IdolTechnologyInfos[TypeManager.ProductionStone]);
            Assert.Contains(DDayLocalization.GetString("Not enough Diamonds!"), game.Warnings);

            // Restarting with 100 diamonds lets the same purchase through, leaving 80. line was
            // taken before the failed attempt. The earlier check that no idol 5000003 entry
            // appeared makes the match below the new one.
            StartWithGemBuildings(100);
            game.SelectHomeBuilding(TypeManager.GemResearch).OnButtonGemResearchClick();
            IdolItemOf(TypeManager.ProductionStone).OnResearchBtnClick();
            IdolResearchPanel.Instance.OnImmediateBtnClick();
            Assert.True(game.ServerSawSince(line, "idol 5000003 level 1, 20 diamonds"));
            Assert.Equal(1, game.User.IdolTechnologyInfos[TypeManager.ProductionStone]);
            Assert.Equal(80, (int)game.StoredPlayer.Resource.Diamond);
        }

        /// <summary>The game starts from a stored state with these engineers and diamonds.</summary>
        private void StartWithEngineers(int engineers, int diamonds)
        {
            game.ChangeStoredPlayer(info =>
            {
                info.ThreadCount = engineers;
                info.Resource = ResourceExpress.From(1000, 1000, 0, 0, diamonds);
            });
            Assert.True(game.ReloadHome());
        }

        private static WorldFarmerCard EngineerCard()
        {
            return WorldMapShopPanel.Instance.farmerGrid.GetComponentsInChildren<WorldFarmerCard>(true).Single();
        }

        [Fact]
        public void EngineerIsBoughtWithDiamondsOnlyWhenThereAreEnoughAndNotPastTheThird()
        {
            // One engineer and 2800 diamonds: the second engineer costs 800, leaving 2000, and the
            // third costs 2500, more than is left.
            StartWithEngineers(1, 2800);
            int line = game.ServerLog.Length;
            int at = game.GameLog.Length;

            UserInfoPanel.Instance.OnBuyFarmer();
            Assert.True(WorldMapShopPanel.Instance.Farmer.activeSelf);
            Assert.Equal("800", EngineerCard().Diamonds.text);
            EngineerCard().OnBtnBuy();
            Assert.Equal(DDayLocalization.GetString("Buy Engineer!"), ConfirmCanvasController._controller.Caption.text);
            ConfirmCanvasController._controller.OnButtonDiamondsClick();

            Assert.True(game.ServerSawSince(line, "workers 1 -> 2 for 800 diamonds"));
            Assert.Equal(2, game.StoredPlayer.ThreadCount);
            Assert.Equal(2000, (int)game.StoredPlayer.Resource.Diamond);
            // MaxVillagers on the client follows the server's ThreadCount.
            Assert.Equal(2, game.User.UserBase.MaxVillagers);
            Assert.Equal(2000, game.User.UserBase.Diamonds);
            Assert.Empty(game.ErrorsSince(at));

            line = game.ServerLog.Length;
            UserInfoPanel.Instance.OnBuyFarmer();
            Assert.Equal("2500", EngineerCard().Diamonds.text);
            EngineerCard().OnBtnBuy();
            ConfirmCanvasController._controller.OnButtonDiamondsClick();
            // The shortage is found only after diamonds are chosen. The same confirmation then
            // shows Not enough Diamonds and is closed, with no BuyWorker sent.
            Assert.Equal(DDayLocalization.GetString("Not enough Diamonds"), ConfirmCanvasController._controller.Caption.text);
            ConfirmCanvasController._controller.OnButtonCloseClick();
            game.Wait(0.3);
            Assert.DoesNotContain(game.ServerLog.Skip(line), l => l.Contains("BuyWorker"));
            Assert.Equal(2, game.User.UserBase.MaxVillagers);
            Assert.Equal(2000, game.User.UserBase.Diamonds);

            // With three engineers the shop does not open at all, and the game warns that all
            // engineers are bought.
            StartWithEngineers(3, 5000);
            UserInfoPanel.Instance.OnBuyFarmer();
            game.Wait(0.3);
            Assert.False(WorldMapShopPanel.Instance.gameObject.activeSelf);
            Assert.Contains(DDayLocalization.GetString("You've purchased all the engineers"), game.Warnings);
        }

        /// <summary>The game starts from a stored state with this achievement progress (type, progress, steps collected).</summary>
        private void StartWithAchievements(int diamonds, params (AchieveType type, int progress, int collected)[] achievements)
        {
            game.ChangeStoredPlayer(info =>
            {
                info.Resource = ResourceExpress.From(1000, 1000, 0, 0, diamonds);
                // Achievements are keyed by the type's int value; types not listed get no entry.
                info.Achievements = achievements.ToDictionary(a => (int)a.type, a => new Achievement { Progress = a.progress, Collected = a.collected });
            });
            Assert.True(game.ReloadHome());
        }

        private static AchievementCard AchievementCardOf(string name)
        {
            return AchievementPanel.Instance.Grid.GetComponentsInChildren<AchievementCard>(true).Single(c => c.name == name);
        }

        [Fact]
        public void AchievementRewardIsClaimedForItsDiamonds()
        {
            // RemoveStuff at progress 5 with no step collected: step 0 is finished and pays 5
            // diamonds, so 50 becomes 55.
            StartWithAchievements(50, (AchieveType.RemoveStuff, 5, 0));
            int line = game.ServerLog.Length;
            int at = game.GameLog.Length;

            MainUIPanel.Instance.OnBtnAchieve();
            AchievementCard card = AchievementCardOf("Clean Island");
            Assert.True(card.BtnGetReward.activeSelf);
            Assert.Equal("5", card.RewardCount.text);
            card.OnBtnGetReward();

            Assert.True(game.ServerSawSince(line, "step 0: +5 diamonds"));
            Assert.Equal(1, game.StoredPlayer.Achievements[(int)AchieveType.RemoveStuff].Collected);
            Assert.Equal(55, (int)game.StoredPlayer.Resource.Diamond);
            Assert.Equal(55, game.User.UserBase.Diamonds);
            Assert.Equal(1, game.User.UserAchievement.AllUserAchievementInfos[(int)AchieveType.RemoveStuff].GetStep);
            // The card moves to the next step, showing its 10-diamond reward and no claim button,
            // since progress 5 does not reach that step.
            Assert.False(card.BtnGetReward.activeSelf);
            Assert.Equal("10", card.RewardCount.text);
            Assert.Empty(game.ErrorsSince(at));
        }

        [Fact]
        public void EachAchievementCardShowsTheProgressOfItsOwnTypeAndOffersOnlyFinishedSteps()
        {
            // One point finishes the first land step, and 2 of 5 does not finish the island step.
            // 60 on the demolisher, with one step already collected, finishes its second step.
            StartWithAchievements(50, (AchieveType.ControllResourceLand, 1, 0), (AchieveType.RemoveStuff, 2, 0), (AchieveType.DestroyBase, 60, 1));
            MainUIPanel.Instance.OnBtnAchieve();
            Assert.Equal(NetworkDataAcquisition.AchievementsConfigs.Count, AchievementPanel.Instance.Grid.GetComponentsInChildren<AchievementCard>(true).Length);

            Assert.True(AchievementCardOf("Land Owner").BtnGetReward.activeSelf);
            Assert.Equal("1/1", AchievementCardOf("Land Owner").ProgressValue.text);
            Assert.False(AchievementCardOf("Clean Island").BtnGetReward.activeSelf);
            Assert.Equal("2/5", AchievementCardOf("Clean Island").ProgressValue.text);
            AchievementCard demolisher = AchievementCardOf("Demolisher");
            Assert.True(demolisher.BtnGetReward.activeSelf);
            // The shown progress is held at the current step's target, so 60 shows as 50/50, and
            // two of the three stars are lit.
            Assert.Equal("50/50", demolisher.ProgressValue.text);
            Assert.Equal(new[] { true, true, false }, demolisher.Stars.Select(s => s.activeSelf));
        }

        private static RankCard[] RankCards(UnityEngine.GameObject grid)
        {
            return grid.GetComponentsInChildren<RankCard>(true);
        }

        [Fact]
        public void RankListsShowPlayersByVictoryPointsTheLocalOneOnlyThoseOfTheSameCountryAndVisitOneOnTheirIsland()
        {
            // Three other players: 500 and 50 victory points in the player's own country, and 80
            // in a country whose name gets an extra X so it differs.
            game.OtherPlayer("rank-first", 500, game.StoredCountry);
            game.OtherPlayer("rank-neighbour", 50, game.StoredCountry);
            game.OtherPlayer("rank-abroad", 80, game.StoredCountry + "X");
            game.ChangeStoredPlayer(info => info.Medal = 0);
            Assert.True(game.ReloadHome());
            int line = game.ServerLog.Length;
            int at = game.GameLog.Length;

            MainUIPanel.Instance.OnBtnRank();
            RankCard[] cards = RankCards(RankPanel.Instance.GlobalGrid);
            Assert.Equal(GlobalContext.Current.GlobalRankList.Length, cards.Length);
            // Rank 1 goes to the highest total, 500, and that card offers a visit.
            RankCard first = cards.First(c => c.Rank.text == "1");
            Assert.Equal(game.Server.World.Player("rank-first").NickName, first.NameLabel.text);
            Assert.Equal("500", first.Medal.text);
            Assert.True(first.BtnVisit.activeSelf);
            // The player's own card offers no visit.
            Assert.False(cards.Single(c => c.NameLabel.text == game.User.UserBase.UserName).BtnVisit.activeSelf);
            string[] global = cards.Select(c => c.NameLabel.text).ToArray();
            Assert.Contains(game.Server.World.Player("rank-abroad").NickName, global);
            Assert.Contains(game.Server.World.Player("rank-neighbour").NickName, global);

            // The local list holds only players of the stored country, the player included, and
            // its button names that country.
            RankPanel.Instance.OnBtnLocal();
            Assert.True(RankPanel.Instance.LocalScrollView.activeSelf);
            Assert.False(RankPanel.Instance.GlobalScrollView.activeSelf);
            string[] local = RankCards(RankPanel.Instance.LocalGrid).Select(c => c.NameLabel.text).ToArray();
            Assert.Contains(game.Server.World.Player("rank-neighbour").NickName, local);
            Assert.DoesNotContain(game.Server.World.Player("rank-abroad").NickName, local);
            Assert.Contains(game.User.UserBase.UserName, local);
            Assert.Equal(DDayLocalization.GetString("Local") + " - " + game.StoredCountry, RankPanel.Instance.BtnLocalLabel.text);

            // Visiting asks the server for that player and loads the newplayerbase scene in Detect
            // landing, showing the player's name and victory points there.
            first.OnVisit();
            Assert.True(game.ServerSawSince(line, "LoadPlayer flag"));
            Assert.True(game.Run(() => UnityEngine.Application.loadedLevelName == "newplayerbase"));
            Assert.Equal(LandingType.Detect, Islands.CurrentLanding);
            Assert.True(AttackScene.IsVisitOtherUser);
            Assert.Equal("rank-first", NetworkDataAcquisition.ShowUserJson.UserId);
            Assert.True(game.Run(() => AttackScene.Current.UserName.text == first.NameLabel.text, 5));
            Assert.Equal("500", AttackScene.Current.UserMedal.text);
            // The visited island has one headquarters for each base station the server holds for
            // that player.
            Assert.Equal(game.Server.World.Player("rank-first").BaseStations.Count, NetworkDataAcquisition.ShowUserJson.Buildings.Facilitys.Count(f => f.Type == TypeManager.Headquarters));
            Assert.Empty(game.ErrorsSince(at));

            Assert.True(game.GoHome());
            Assert.Equal(LandingType.Home, Islands.CurrentLanding);
        }

        /// <summary>
        /// The game starts from a stored state with these victory points and no VP reward taken today: the home island
        /// asks for the server's dynamic info and the reward boat comes to its shore.
        /// </summary>
        private void StartWithRewardBoat(int medals)
        {
            game.ChangeStoredPlayer(info =>
            {
                // Clearing the server's daily reward record for this player makes today's reward
                // available again. Nulling the gems lets a reward gem be counted from nothing.
                info.Medal = medals;
                info.Resource = ResourceExpress.From(100, 100, 0, 0, 50);
                info.GemstoneInfos = null;
                game.Server.World.Meta(info.DataId).DailyRewards.Clear();
            });
            Assert.True(game.ReloadHome());
            // The boat appears only after the home island's dynamic info arrives, so the test
            // waits for it.
            Assert.True(game.Run(() => Islands.buildingList.Any(b => b != null && b.Properties.Type == TypeManager.DailyRewardBoat)));
        }

        /// <summary>The reward panel that is shown, or null.</summary>
        private static UnityEngine.GameObject ShownDailyAwards
        {
            // GameObject.Find returns only active objects, so a hidden panel also gives null.
            get { return UnityEngine.GameObject.Find("DailyAwardsCanvas(Clone)/DailyAwardsCanvas"); }
        }

        private static DailyAwardsItem DailyAward(string title)
        {
            // Single throws unless exactly one award has this title.
            return ShownDailyAwards.GetComponentInParent<DailyAwardsControl>().AwardsItemParent.GetComponentsInChildren<DailyAwardsItem>(true)
                .Single(i => i.TitleText.text == title);
        }

        /// <summary>The user taps the building of the home island: it is selected.</summary>
        private bool TapSelects(int type)
        {
            InteractController building = game.OnIsland(type);
            game.Tap(building.transform.position);
            return game.HomeIsland.OnSelectedBuilding == building;
        }

        [Fact]
        public void DailyRewardBoatGivesTheChosenVictoryPointReward()
        {
            StartWithRewardBoat(20);
            int line = game.ServerLog.Length;
            int at = game.GameLog.Length;
            // Yesterday's highest victory points come back as the 20 just stored.
            Assert.Equal(20, game.User.UserBase.YesterdayMedalMax);

            game.SelectHomeBuilding(TypeManager.DailyRewardBoat);
            game.Wait(0.2);
            // Three awards are offered. The gold award is worth 300, taking gold from 100 to 400.
            Assert.Equal(3, UnityEngine.Object.FindObjectOfType<DailyAwardsControl>().AwardsItemParent.transform.childCount);
            DailyAwardsItem gold = DailyAward(DDayLocalization.GetString("Gold"));
            Assert.Equal("300", gold.AmountText.text);
            gold.OnSelectClick();

            Assert.True(game.ServerSawSince(line, "daily reward Gold: +300"));
            Assert.Equal(400, (int)game.StoredPlayer.Resource.Gold);
            Assert.Equal(400, game.User.UserBase.Gold);
            Assert.True(game.User.UserBase.DailyRewardHasGot);
            // Once a reward is taken, the boat is hidden.
            Assert.False(game.OnIsland(TypeManager.DailyRewardBoat).gameObject.activeSelf);
            Assert.Empty(game.ErrorsSince(at));
            Assert.True(game.ReloadHome());
        }

        [Fact]
        public void AGoldPickIntoAFullStoragePaysNothingAndLeavesTheOfferForTheWoodPick()
        {
            StartWithRewardBoat(20);
            int capacity = game.User.UserBase.GoldCapacity;
            // Gold is filled to its storage capacity; the 100 is the wood that later grows by 300
            // to 400.
            game.Holds(capacity, 100);
            int line = game.ServerLog.Length;
            InteractController boat = game.OnIsland(TypeManager.DailyRewardBoat);
            // Finishing the guide and closing panels first keeps them from taking the tap meant
            // for the boat.
            game.GuideDone();
            game.ClosePanels();
            game.Tap(boat.transform.position);
            game.Wait(0.2);

            DailyAward(DDayLocalization.GetString("Gold")).OnSelectClick();

            // A full storage refuses the gold: a warning, no change, the panel closes, and the
            // boat stays for another pick.
            Assert.True(game.Warned("Upgrade your Gold Storages!"));
            Assert.Equal(capacity, (int)game.StoredPlayer.Resource.Gold);
            Assert.True(boat.gameObject.activeSelf);
            Assert.Null(ShownDailyAwards);
            game.Tap(boat.transform.position);
            game.Wait(0.2);
            DailyAward(DDayLocalization.GetString("Wood")).OnSelectClick();
            Assert.True(game.ServerSawSince(line, "daily reward Wood: +300"));
            // Only the wood reward was sent; the refused gold pick never reached the server.
            Assert.DoesNotContain(game.ServerLog.Skip(line), l => l.Contains("daily reward Gold"));
            Assert.Equal(400, (int)game.StoredPlayer.Resource.Wood);
            Assert.Equal(400, game.User.UserBase.Wood);
            game.Wait(0.2);
            Assert.Null(ShownDailyAwards);
            Assert.False(boat.gameObject.activeSelf);
            // After the boat goes, a tap still selects buildings, including after a trip to the
            // world map and back.
            Assert.True(TapSelects(TypeManager.Headquarters));
            Assert.True(game.OpenWorldMap());
            Assert.True(game.GoHome());
            Assert.True(TapSelects(TypeManager.Headquarters));
            Assert.True(game.ReloadHome());
        }

        [Fact]
        public void DailyRewardIsOfferedOnceADay()
        {
            StartWithRewardBoat(0);
            int line = game.ServerLog.Length;
            game.SelectHomeBuilding(TypeManager.DailyRewardBoat);
            game.Wait(0.2);
            // The ruby title is built from the same localized strings the panel uses; this reward
            // gives one gem 4000001.
            DailyAward(string.Format(DDayLocalization.GetString("Lv{0}"), "1") + DDayLocalization.GetString("Ruby")).OnSelectClick();
            Assert.True(game.ServerSawSince(line, "daily reward RubyGem1: +1"));
            Assert.Equal(1, game.StoredPlayer.GemstoneInfos[4000001]);
            Assert.Equal(1, game.User.GemstoneInfos[4000001]);

            // A second load on the same day: the server logs the reward as collected, the client
            // gets no reward list, and no boat is placed.
            Assert.True(game.ReloadHome());
            Assert.True(game.ServerSawSince(line, "daily reward collected"));
            game.Wait(0.3);
            Assert.Null(game.User.UserBase.DaliyRewardItemList);
            Assert.DoesNotContain(Islands.buildingList, b => b != null && b.Properties.Type == TypeManager.DailyRewardBoat);
            Assert.True(game.ReloadHome());
        }

        [Fact]
        public void SculptorShowsItsStatuesAndRefusesToSculptWithoutFragments()
        {
            // The server's player model has no list for a Sculptor: only the client's own building list can hold one.
            Assert.True(game.ReloadHome());
            game.User.Buildings.Facilitys.Add(new FacilityJson { Id = "Sculptor#1", Type = TypeManager.Sculptor, Level = 1, Position = new Point(6, 6) });
            Assert.True(game.HomeThroughCloud());
            int at = game.GameLog.Length;

            // The sculptor's panel opens on its card layer, showing 0 of 2 fragments.
            game.SelectHomeBuilding(TypeManager.Sculptor).OnButtonFaneClick();
            FaneCanvasController canvas = UnityEngine.Object.FindObjectOfType<FaneCanvasController>();
            Assert.True(canvas.AllCardLayer.gameObject.activeSelf);
            Assert.Equal("0", canvas.Numerator.text);
            Assert.Equal("2", canvas.Denominator.text);
            // Sculpting the small crystal without fragments only warns: no building layer opens
            // and no statue is set.
            canvas.OnSmallCrystal_Click();
            game.Wait(0.3);
            Assert.Contains(DDayLocalization.GetString("Not enough Life Fragments!"), game.Warnings);
            Assert.False(canvas.BuildingLayer.gameObject.activeSelf);
            Assert.Null(game.User.UserFaneConfig.BuildingStatue);
            Assert.Empty(game.ErrorsSince(at));

            // Reloading ends the test on the server's stored state, which has no Sculptor.
            canvas.OnButtonClose_Click();
            Assert.True(game.ReloadHome());
        }
    }
}
