/*
 * Drives the running game through its everyday life outside the main battle flow, as xUnit facts
 * that share one Game fixture from the "Game" collection. Each fact first brings the game to its
 * home screen. It then calls panel handlers, sends Unity messages, or changes the server's
 * settings and stored data. Results are checked in the game's state, its saved settings and the
 * game and server logs. Most facts take a log length as a mark before acting and look only at
 * lines written after it, so output from earlier facts cannot satisfy them. Facts that change
 * shared state restore it in finally blocks or at their end, because the next fact runs in the
 * same game and server.
 */
using System;
using System.Linq;
using DDay.Server;
using GameServer;
using UnityEngine;
using VelveNo.DDay.DataModels;
using Xunit;

namespace DDay.Tests
{
    /// <summary>The game's own life: guide, shop, settings, support, connection, timers, tracking and reports.</summary>
    [Collection("Game")]
    public class LifeTests
    {
        /// <summary>
        /// The game and its server, handed in by xUnit through the constructor and shared by the
        /// facts of the collection, so any state one fact leaves behind is what the next one starts
        /// from.
        /// </summary>
        private readonly Game game;

        public LifeTests(Game game)
        {
            this.game = game;
        }

        [Fact]
        public void SoundAndMusicButtonsSwitchTheSavedSettings()
        {
            Assert.True(game.RunUntilHome());
            MainUIPanel.Instance.OnBtnSetting();
            SettingPanel panel = SettingPanel.Instance;
            Assert.True(panel.gameObject.activeSelf);
            // Both flags are read before any click, so the fact holds whatever values were saved;
            // each button must flip only its own key and leave the other one alone.
            bool sound = Persistence.Get<bool>("IsPlaySound"), music = Persistence.Get<bool>("IsPlayMusic");

            panel.OnBtnSound();
            Assert.Equal(!sound, Persistence.Get<bool>("IsPlaySound"));
            Assert.Equal(music, Persistence.Get<bool>("IsPlayMusic"));
            // The unselected marker shows while its setting is off, so after the click its active
            // state equals the old flag: e.g. sound on before (true) gives a saved false and an
            // active marker (true).
            Assert.Equal(sound, panel.SoundUnSelected.activeSelf);
            panel.OnBtnMusic();
            Assert.Equal(!music, Persistence.Get<bool>("IsPlayMusic"));
            Assert.Equal(music, panel.MusicUnSelected.activeSelf);

            // A second click on each button must bring back the starting values, which also leaves
            // the settings as the next facts found them.
            panel.OnBtnSound();
            panel.OnBtnMusic();
            Assert.Equal(sound, Persistence.Get<bool>("IsPlaySound"));
            Assert.Equal(music, Persistence.Get<bool>("IsPlayMusic"));
            panel.OnClose();
            Assert.False(panel.gameObject.activeSelf);
        }

        [Fact]
        public void ContactUsWritesTheSupportMailWithThePlayersIds()
        {
            Assert.True(game.RunUntilHome());
            // The number of game log lines so far; only lines written after this mark are searched
            // for the mail.
            int mark = game.GameLog.Length;
            MainUIPanel.Instance.OnBtnSetting();
            SettingPanel.Instance.OnBtnMail();
            Assert.True(ConnectToUsPanel.Instance.gameObject.activeSelf);
            ConnectToUsPanel.Instance.OnBtnMail();

            Assert.True(game.GameLoggedSince(mark, "Mail to support:"));
            // The text from the first line holding the mail header to the end of the log is joined
            // with line breaks, so the body lines written after the header can be searched
            // together.
            string mail = string.Join("\n", game.GameLog.Skip(mark).SkipWhile(l => !l.Contains("Mail to support:")));
            // The body must carry three ids: the player's data id, the app id from the Android
            // manager, and the device's unique identifier from Unity's SystemInfo.
            Assert.Contains("UserID:" + game.DataId, mail);
            Assert.Contains("GameId:" + AndroidManager.Instance.AppId, mail);
            Assert.Contains("Id:" + SystemInfo.deviceUniqueIdentifier, mail);
            ConnectToUsPanel.Instance.OnClose();
        }

        [Fact]
        public void BuyingDiamondsIsAnsweredUnpaidAndGrantsNothing()
        {
            Assert.True(game.RunUntilHome());
            int serverMark = game.ServerLog.Length;
            // The client's diamond count and the server's stored count are both taken before the
            // attempt, to show afterwards that neither one moved.
            int diamonds = NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds;
            double stored = game.StoredPlayer.Resource.Diamond;

            // The diamond button is tapped twice, half a second apart; the second tap must meet
            // the warning that product information is still being fetched, with the client's list
            // of diamond goods still empty.
            UserInfoPanel.Instance.OnBtnDiamonds();
            game.Wait(0.5);
            UserInfoPanel.Instance.OnBtnDiamonds();
            Assert.True(game.Warned(DDayLocalization.GetString("Retrieving products information from server, please try again later.")));
            Assert.Empty(GlobalContext.Current.Diamonds);

            // A goods model is built by hand and passed straight to the checkout handler, which
            // must answer with a not-paid warning naming that product id.
            var good = new GoodsModel { ProductId = "1223", Count = 500, Price = "4.99" };
            GlobalContext.Current.OnCheckout(good.ProductId, good);
            Assert.True(game.Warned("The purchase of 1223 was not paid."));
            game.Wait(1);

            // After a second of running, the client and the server must hold the same diamonds as
            // before, and no line since the mark may name either purchase command.
            Assert.Equal(diamonds, NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds);
            Assert.Equal(stored, game.StoredPlayer.Resource.Diamond);
            Assert.DoesNotContain(game.ServerLog.Skip(serverMark), l => l.Contains("BuyGoods") || l.Contains("paycert"));
            // No BuyDiamond key may be saved either, while the purchase flag stays raised; the
            // next line lowers it by hand.
            Assert.False(Persistence.ExistKey("BuyDiamond"));
            Assert.True(GlobalContext.Current.isPurchase);
            // only a paid answer lowers the purchase flag; the next tests need the pause handler back
            GlobalContext.Current.isPurchase = false;
        }

        [Fact]
        public void AnExceptionInAFrameSendsACrashMailAndTheGameGoesOn()
        {
            Assert.True(game.RunUntilHome());
            int mark = game.GameLog.Length;
            // An action that throws is queued to run on the game's main thread, as a fault inside
            // a frame would.
            Loom.QueueOnMainThread(() => throw new InvalidOperationException("the test's failure"));

            Assert.True(game.GameLoggedSince(mark, "Mail to support:"));
            string mail = string.Join("\n", game.GameLog.Skip(mark).SkipWhile(l => !l.Contains("Mail to support:")));
            // The mail must carry the exception's type and message, and the name of this test
            // method, which the trace is expected to show.
            Assert.Contains("InvalidOperationException: the test's failure", mail);
            Assert.Contains(nameof(AnExceptionInAFrameSendsACrashMailAndTheGameGoesOn), mail);
            // Half a second later the game must still be at home: the fault is reported without
            // ending the session.
            game.Wait(0.5);
            Assert.True(Game.AtHome);
        }

        [Fact]
        public void ChoosingChineseReloadsTheScreensInChineseWithoutLoggingInAgain()
        {
            Assert.True(game.RunUntilHome());
            // The fact starts from English, so English is the language expected both before the
            // switch and after switching back.
            Assert.Equal("en-US", DDayLocalization.GetLanguage());
            int serverMark = game.ServerLog.Length;
            MainUIPanel.Instance.OnBtnSetting();
            SettingPanel.Instance.OnBtnLanguage();
            Assert.False(SettingPanel.Instance.gameObject.activeSelf);
            Assert.True(SelectLanguagePanel.Instance.gameObject.activeSelf);

            // Choosing the language already in use closes the chooser and returns to the settings
            // panel without asking for confirmation.
            SelectLanguagePanel.Instance.OnBtnEnglish();
            Assert.True(SettingPanel.Instance.gameObject.activeSelf);
            Assert.False(SelectLanguagePanel.Instance.gameObject.activeSelf);

            SettingPanel.Instance.OnBtnLanguage();
            SelectLanguagePanel.Instance.OnBtnChina();
            // Choosing another language opens a confirmation first; cancelling it must leave the
            // language unchanged.
            Assert.True(ConfirmPanel.Instance.gameObject.activeSelf);
            ConfirmPanel.Instance.OnBtnCancel();
            Assert.Equal("en-US", DDayLocalization.GetLanguage());

            SettingPanel.Instance.OnBtnLanguage();
            SelectLanguagePanel.Instance.OnBtnChina();
            ConfirmPanel.Instance.OnBtnConfirm();
            // Confirming must load the Loading scene within five seconds, and the game must reach
            // home again after it.
            Assert.True(game.Run(() => Application.loadedLevelName == "Loading", 5));
            Assert.True(game.RunUntilHome());
            Assert.Equal("zh-CN", DDayLocalization.GetLanguage());
            // The new language code is also saved under the persisted key that the code reads at
            // the next start.
            Assert.Equal("zh-CN", Persistence.Get<string>("LocalLanguague"));
            ActionPanel hud = game.SelectHomeBuilding(TypeManager.Headquarters);
            // The headquarters panel, the settings title and the language label show Chinese
            // texts, so the screens were rebuilt in the new language.
            Assert.Equal("总部", hud.Name.text);
            Assert.StartsWith("等级 ", hud.Level.text);
            MainUIPanel.Instance.OnBtnSetting();
            Assert.Equal("设置", SettingPanel.Instance.Title.text);
            Assert.Equal("简体中文", SettingPanel.Instance.LanguageLabel.text);

            // Switching back to English goes through the same confirmation and reload, and the
            // headquarters name must read in English again.
            SettingPanel.Instance.OnBtnLanguage();
            SelectLanguagePanel.Instance.OnBtnEnglish();
            ConfirmPanel.Instance.OnBtnConfirm();
            Assert.True(game.Run(() => Application.loadedLevelName == "Loading", 5));
            Assert.True(game.RunUntilHome());
            Assert.Equal("en-US", DDayLocalization.GetLanguage());
            Assert.Equal("Headquarters", game.SelectHomeBuilding(TypeManager.Headquarters).Name.text);
            // Neither reload may send a login or a bind-status command: the language change keeps
            // the session it already had.
            Assert.DoesNotContain(game.ServerLog.Skip(serverMark), l => l.Contains(" Login ") || l.Contains("GetBindStatus"));

            // the player comes back from another app: the game connects and logs in again
            game.PauseAndResume();
            // A login must reach the server within thirty seconds, and the game must come home
            // with the kick flag lowered.
            Assert.True(game.ServerSawSince(serverMark, 30, " Login "));
            Assert.True(game.RunUntilHome());
            Assert.False(GlobalContext.Current.kickOutUser);
        }

        [Fact]
        public void PauseDropsTheConnectionAndResumeLogsInAgain()
        {
            Assert.True(game.RunUntilHome());
            int serverMark = game.ServerLog.Length;
            // While the purchase flag is raised, a pause must be ignored: after half a second the
            // game is still home and the server has seen no closed connection.
            GlobalContext.Current.isPurchase = true;
            GlobalContext.Current.SendMessage("OnApplicationPause", true);
            game.Wait(0.5);
            Assert.True(Game.AtHome);
            Assert.DoesNotContain(game.ServerLog.Skip(serverMark), l => l.Contains(" closed"));
            GlobalContext.Current.isPurchase = false;

            // With the flag lowered, the same pause must close the connection within five seconds
            // and reset the loading progress to zero.
            GlobalContext.Current.SendMessage("OnApplicationPause", true);
            Assert.True(game.ServerSawSince(serverMark, 5, " closed"));
            Assert.Equal(0f, NetworkDataAcquisition.Progress);
            // Resuming must load the Loading scene and log the same player in again, matched by
            // data id in the server log.
            GlobalContext.Current.SendMessage("OnApplicationPause", false);
            Assert.True(game.Run(() => Application.loadedLevelName == "Loading", 5));
            Assert.True(game.ServerSawSince(serverMark, 30, " Login ", game.DataId));
            Assert.True(game.RunUntilHome());
        }

        [Fact]
        public void FiveIdleMinutesLogTheGameOutUntilThePlayerComesBack()
        {
            Assert.True(game.RunUntilHome());
            Assert.False(GlobalContext.Current.kickOutUser);
            int serverMark = game.ServerLog.Length;
            // The idle counter is set just past the limit (5 * 60 + 1 = 301 seconds), so the
            // game's next check must treat the player as away.
            game.IdleSeconds = 5 * 60 + 1;
            Assert.True(game.Run(() => GameObject.Find("AFKCanvas") != null, 5));
            // The away state has four parts: not logged in, kick flag raised, input blocked by the
            // disable panel, and the server connection closed.
            Assert.False(GlobalContext.Current.LoginGame);
            Assert.True(GlobalContext.Current.kickOutUser);
            Assert.True(DisablePanel.Instance.gameObject.activeSelf);
            Assert.True(game.ServerSawSince(serverMark, 5, " closed"));

            // The mark is taken again so that the login found is the one caused by clicking the
            // away canvas, not an earlier one.
            serverMark = game.ServerLog.Length;
            game.ClickCanvasButton(GameObject.Find("AFKCanvas"));
            Assert.True(game.ServerSawSince(serverMark, 30, " Login ", game.DataId));
            Assert.True(game.RunUntilHome());
            Assert.False(GlobalContext.Current.kickOutUser);
            // After the new login the kick flag is lowered and the away canvas is gone from the
            // scene.
            Assert.Null(GameObject.Find("AFKCanvas"));
        }

        [Fact]
        public void ATouchOrAFightKeepsTheIdleTimerFromKicking()
        {
            Assert.True(game.RunUntilHome());
            // Four minutes idle is under the five-minute limit, so only the touch decides the
            // result here.
            game.IdleSeconds = 4 * 60;
            // A press at one point and a release at another count as input; afterwards the counter
            // must be back under one second.
            Input.SetMouseButton(0, true, new Vector3(2, 2, 0));
            game.Wait(0.1);
            Input.SetMouseButton(0, false, new Vector3(200, 200, 0));
            game.Wait(0.1);
            Assert.True(game.IdleSeconds < 1);

            // During an attack landing, a counter set past the limit must be reset instead of
            // acted on: the game stays logged in and no away canvas appears.
            Islands.CurrentLanding = LandingType.Attack;
            try
            {
                game.IdleSeconds = 5 * 60 + 1;
                game.Wait(0.3);
                Assert.True(game.IdleSeconds < 1);
                Assert.True(GlobalContext.Current.LoginGame);
                Assert.Null(GameObject.Find("AFKCanvas"));
            }
            finally
            {
                // The landing type is set back to home even when an assert fails, because the
                // later facts expect the home landing.
                Islands.CurrentLanding = LandingType.Home;
            }
            Assert.True(Game.AtHome);
        }

        [Fact]
        public void LoggingInOnAnotherDeviceKicksTheGameUntilThePlayerLogsInAgain()
        {
            Assert.True(game.RunUntilHome());
            // A second client logs in with the game's own data id; the using block disposes it
            // when the block ends.
            using (OtherDeviceClient other = game.ConnectOtherDevice())
            {
                // An ErrorCode of 0 is the answer the fact takes as a successful login.
                Assert.Equal(0, (int)other.Login(game.DataId)["ErrorCode"]);
                // Within five seconds the game must show the kick canvas, raise the kick flag and
                // block input with the disable panel.
                Assert.True(game.Run(() => GameObject.Find("KickUserCanvas(Clone)") != null, 5));
                Assert.True(GlobalContext.Current.kickOutUser);
                Assert.True(DisablePanel.Instance.gameObject.activeSelf);

                int serverMark = game.ServerLog.Length;
                game.ClickCanvasButton(GameObject.Find("KickUserCanvas(Clone)"));
                Assert.True(game.ServerSawSince(serverMark, 30, " Login ", game.DataId));
                // Besides the game's new login, the server must log a KickUser notice, and the
                // game must reach home with the flag lowered.
                Assert.True(game.ServerSawSince(serverMark, 5, "notified KickUser"));
                Assert.True(game.RunUntilHome());
                Assert.False(GlobalContext.Current.kickOutUser);
                // The disable panel may be destroyed or only hidden; either case passes.
                Assert.False(DisablePanel.Instance != null && DisablePanel.Instance.gameObject.activeSelf);
            }
        }

        [Fact]
        public void ANewPlayerGoesThroughTheGuideFromItsNameToItsFirstBattleAndTheServerStoresItFinished()
        {
            using IDisposable device = game.AsNewDevice();
            // The using declaration above keeps the fact on a fresh device until the method ends;
            // the guest choice on the loading screen starts a player with no progress.
            Game.LoadingChoice("GuestBtn").OnClick();
            Assert.True(game.RunThroughLoadingToHome());
            int mark = game.GameLog.Length;
            // The first-login step is not yet done, and the guide shown is the first-login one.
            Assert.False(NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.FirtLogin);
            LeaderCanvas leader = UnityEngine.Object.FindObjectOfType<LeaderCanvas>();
            Assert.Equal(LeaderType.FirstLogin, GlobalContext.Current.ShowLeaderType);
            int serverMark = game.ServerLog.Length;
            // Three guide pages are read; each waits up to three seconds for the next button to
            // become interactable before clicking it.
            for (int step = 0; step < 3; step++)
            {
                game.Run(() => leader.ButtonNext.interactable, 3);
                leader.OnButtonNextClick();
            }
            Assert.True(game.Run(() => leader.InputName.activeSelf, 5));

            // A name made only of spaces must keep the confirm button disabled, and confirming
            // anyway must leave the name input open.
            leader.InputText.text = "   ";
            game.Wait(0.1);
            Assert.False(leader.InputButton.interactable);
            leader.OnButtonCompleteInput();
            Assert.True(leader.InputName.activeSelf);

            // A name with spaces around it is accepted and kept trimmed: "Commander Lee" in the
            // client and in the server's stored player.
            leader.InputText.text = " Commander Lee ";
            game.Wait(0.1);
            Assert.True(leader.InputButton.interactable);
            leader.OnButtonCompleteInput();
            Assert.False(leader.InputName.activeSelf);
            Assert.Equal("Commander Lee", NetworkDataAcquisition.LogonUserJson.UserBase.UserName);
            // The server must log both the name edit and the first-login guide step as done.
            Assert.True(game.ServerSawSince(serverMark, 5, "EditPlayerName", "name Commander Lee"));
            Assert.True(game.ServerSawSince(serverMark, 5, " Leader ", "guide step FirtLogin done"));
            Assert.Equal("Commander Lee", game.StoredPlayer.NickName);
            Assert.True(game.StoredPlayer.LeaderInfo.FirtLogin);

            Assert.True(game.Run(() => leader.ButtonNext.interactable, 3));
            leader.OnButtonNextClick();
            // The next click closes the first guide; Unity reports a destroyed object as equal to
            // null, so the wait ends once the canvas is gone and the tower guide replaces it.
            Assert.True(game.Run(() => leader == null, 3));
            Assert.Equal(LeaderType.BuildTower, GlobalContext.Current.ShowLeaderType);
            LeaderCanvas tower = UnityEngine.Object.FindObjectOfType<LeaderCanvas>();
            Assert.NotNull(tower);
            Assert.True(game.Run(() => tower.Description.text.Contains("Sniper Tower"), 3));

            // FollowGuide plays the rest of the guide until the user's guide record says it is
            // finished and the game is home.
            Assert.True(FollowGuide(() => game.User.UserBase.LeaderInfo.FinishNewer && Game.AtHome));
            Assert.True(game.ServerSawSince(serverMark, 5, " Leader ", "guide step FinishNewer done"));
            PlayerStaticInfo stored = game.StoredPlayer;
            var guide = stored.LeaderInfo;
            // Every guide step must be stored as done, and the player must own one tower with the
            // expected id, two landing crafts, and that tower on the island.
            Assert.True(guide.BuildTower && guide.BuildArmy && guide.BuildShip && guide.LoadArmy && guide.LeadWar && guide.LeadBackIsland && guide.FinishNewer);
            Assert.Equal("ArrowTower#1", stored.ArrowTowers.Single().Id);
            Assert.Equal(2, stored.LandingCrafts.Count);
            Assert.NotNull(game.OnIsland("ArrowTower#1"));
            // No error may have been logged since the mark, across the whole guide.
            Assert.Empty(game.ErrorsSince(mark));
        }

        /// <summary>
        /// Does what the guide asks until the condition holds: confirms, reads on, taps what its arrow points at or its
        /// battle text names, returns from the battle, and lets the work under way end.
        /// </summary>
        private bool FollowGuide(Func<bool> until)
        {
            // The last battle text acted on; each instruction is answered only once, even though
            // it stays on screen over several passes.
            string battleText = null;
            // At most 60 passes, and the condition is checked before each one, so a guide that is
            // already done makes no move.
            for (int i = 0; i < 60 && !until(); i++)
            {
                // Each pass reads the screen afresh: the current guide canvas, the target of the
                // guide arrow when its panel is showing, and whether the battle scene is loaded.
                LeaderCanvas leader = UnityEngine.Object.FindObjectOfType<LeaderCanvas>();
                GameObject target = NewerGuidePanel.Instance != null && NewerGuidePanel.Instance.gameObject.activeSelf ? NewerGuidePanel.Instance.Target : null;
                bool battle = Application.loadedLevelName == "newnpcbase";
                // The branches run in priority order, and only the first that matches acts: a
                // pending confirmation, then a new battle text, a finished battle, the next
                // button, the arrow's target by kind, and finally unfinished building work.
                if (game.Confirmation != null) game.Confirmation.OnButtonDiamondsClick();
                else if (leader != null && leader.WarText.gameObject.activeSelf && leader.WarText.text != battleText)
                {
                    battleText = leader.WarText.text;
                    // The battle text is compared with localised strings, so this works in either
                    // language. The artillery and troop prompts press their buttons, the firing
                    // prompt taps an enemy building, and any other text taps the start point.
                    if (battleText == DDayLocalization.GetString("Select artillery!")) ClickButton("MissileButton");
                    else if (battleText == DDayLocalization.GetString("Select troops!")) ClickButton("ArmyButton0");
                    else game.Tap(GameObject.Find(battleText == DDayLocalization.GetString("Tap on enemy building to fire your artillery!") ? "1000022=1" : "StartPoint1").transform.position);
                }
                else if (battle && AttackScene.Current.IsGameOver) Assert.True(game.ReturnToWorldMap(AttackScene.Current));
                else if (leader != null && leader.ButtonNext.gameObject.activeSelf && leader.ButtonNext.interactable) leader.OnButtonNextClick();
                else if (MainUIPanel.Instance != null && target == MainUIPanel.Instance.BtnBuilding) MainUIPanel.Instance.OnBtnBuilding();
                else if (MainUIPanel.Instance != null && target == MainUIPanel.Instance.BtnMap) MainUIPanel.Instance.OnBtnMap();
                else if (WorldUIPanel.Instance != null && target == WorldUIPanel.Instance.BtnMap) WorldUIPanel.Instance.OnBtnMap();
                else if (target != null && target.GetComponent<BuildingShopCard>() != null) target.GetComponent<BuildingShopCard>().OnBuilding();
                else if (target != null && target.GetComponent<TrainningCard>() != null) target.GetComponent<TrainningCard>().OnBtnTrainning();
                else if (target != null && target.GetComponent<UIButton>() != null) target.GetComponent<UIButton>().OnClick();
                else if (target != null) game.Tap(target.transform.position);
                else if (Game.AtHome && Islands.BuildOrUpgradeList.Count > 0) game.WorkDone();
                // The half-second run uses the battle loop in the battle scene and the travel loop
                // elsewhere; the condition is a constant false, so the full half second passes.
                if (battle) game.RunBattle(() => false, 0.5);
                else game.Travel(() => false, 0.5);
            }
            // The condition is read once more, so a pass that completed the guide on its last
            // round still counts as success.
            return until();
        }

        private static void ClickButton(string name)
        {
            // The button's click listeners are invoked directly, without a pointer event;
            // GameObject.Find finds only active objects, so the button must be showing.
            GameObject.Find(name).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        }

        [Fact]
        public void RatingTheGameGivesFifteenDiamondsAtTheNextLogin()
        {
            Assert.True(game.RunUntilHome());
            // The fact needs a player who has not rated the game yet.
            Assert.False(NetworkDataAcquisition.LogonUserJson.UserBase.RateUs);
            int mark = game.GameLog.Length;

            // the world map offers the rating after a resource island is freed (WorldSceneController.Start)
            UnityEngine.Object.Instantiate(Resources.Load("Prefabs/New/RateCanvas"));
            // Showing the panel must block island gestures and input; cancelling must destroy it,
            // free input and leave no Rate key saved.
            RatePanel.Instance.SetDisPanel(true);
            game.Wait(0.1);
            Assert.True(Islands.IslandsGestureDisabled);
            Assert.True(DisablePanel.Instance.gameObject.activeSelf);
            RatePanel.Instance.OnCancelClick();
            game.Wait(0.1);
            // FindObjectOfType skips destroyed objects, so a null after the wait proves the panel
            // was removed.
            Assert.Null(UnityEngine.Object.FindObjectOfType<RatePanel>());
            Assert.False(DisablePanel.Instance.gameObject.activeSelf);
            Assert.False(PlayerPrefs.HasKey("Rate"));

            UnityEngine.Object.Instantiate(Resources.Load("Prefabs/New/RateCanvas"));
            RatePanel.Instance.SetDisPanel(true);
            game.Wait(0.1);
            // Rating must set Rate to 1, log the opening of the store page's URL and free input.
            RatePanel.Instance.RateGame();
            Assert.Equal(1, PlayerPrefs.GetInt("Rate"));
            Assert.True(game.GameLoggedSince(mark, "Application.OpenURL https://play.google.com/store/apps/details?id=com.drasavex.Strategy.DDay"));
            Assert.False(DisablePanel.Instance.gameObject.activeSelf);

            int serverMark = game.ServerLog.Length;
            double diamonds = game.StoredPlayer.Resource.Diamond;
            // The reward comes only with the next login: a pause and resume logs in again, the
            // server adds 15 diamonds and marks the rating, and the client's Rate key moves to 2.
            game.PauseAndResume();
            Assert.True(game.ServerSawSince(serverMark, 30, " RateUs ", "rated, +15 diamonds"));
            Assert.True(game.RunUntilHome());
            Assert.Equal(diamonds + 15, game.StoredPlayer.Resource.Diamond);
            Assert.True(game.StoredPlayer.RateUs);
            // The stored count is a double while the client's count is an int, so the cast lines
            // them up: e.g. 120.0 stored before gives 135 in both.
            Assert.Equal((int)diamonds + 15, NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds);
            Assert.True(NetworkDataAcquisition.LogonUserJson.UserBase.RateUs);
            Assert.Equal(2, PlayerPrefs.GetInt("Rate"));
        }

        [Fact]
        public void ATrackingRecordLeftFromBeforeIsSentAndForgotten()
        {
            Assert.True(game.RunUntilHome());
            // A login record for this player is built and saved under the key that the tracking
            // helper keeps its list in.
            var record = new TrackData
            {
                tableName = "login",
                args = new System.Collections.Generic.Dictionary<string, string> { { "UserId", game.DataId }, { "Version", "1.2.4.0" } },
                tryTime = 1
            };
            Persistence.Save("TrackData", new System.Collections.Generic.List<TrackData> { record });
            // as at a start of the game: the queue is read from the saved records
            typeof(TrackingHelper).GetField("trackDatas", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            // The mark is taken after the queue is reset, so only the upload below can produce the
            // matching server line.
            int serverMark = game.ServerLog.Length;

            // Sending the message runs the upload; the server must log the request for the login
            // table, append the record to its tracking file, and the saved list must end empty.
            GlobalContext.Current.SendMessage("UploadTrackingData");
            Assert.True(game.ServerSawSince(serverMark, 10, "tracking.example/v1/dday/login"));
            string stored = System.IO.File.ReadAllText(System.IO.Path.Combine(game.Server.Settings.DataFolder, "tracking", "login.txt"));
            Assert.Contains("UserId=" + game.DataId, stored);
            Assert.Empty(Persistence.Get<System.Collections.Generic.List<TrackData>>("TrackData"));

            // A second upload with nothing saved must send nothing within a second, proving the
            // sent record was forgotten.
            serverMark = game.ServerLog.Length;
            GlobalContext.Current.SendMessage("UploadTrackingData");
            game.Wait(1);
            Assert.DoesNotContain(game.ServerLog.Skip(serverMark), l => l.Contains("tracking.example"));
        }

        [Fact]
        public void TheOnlineTimeCountsDownToTheTimeTheBaseCanBeAttacked()
        {
            Assert.True(game.RunUntilHome());
            GlobalContext context = GlobalContext.Current;
            try
            {
                // Four hours (4 * 60 * 60 = 14400 seconds) is the daily allowance. Three hours
                // online leaves an hour, and then no countdown text is shown.
                context.TodayOnLineTime = 4 * 60 * 60 - 60 * 60;
                game.Wait(1.5);
                Assert.Equal(string.Empty, GlobalContext.FormatOnLineTimeText);

                // With ten minutes left, the text appears and equals the formatted remainder;
                // 14400 - 13800 = 600 seconds, less the time already run, so it starts at 9m.
                context.TodayOnLineTime = 4 * 60 * 60 - 10 * 60;
                Assert.True(game.Run(() => GlobalContext.FormatOnLineTimeText.Length > 0, 3));
                Assert.Equal(Formatter.TimeToString(4 * 60 * 60 - context.TodayOnLineTime), GlobalContext.FormatOnLineTimeText);
                Assert.StartsWith("9m", GlobalContext.FormatOnLineTimeText);
                // The user panel's time label must show the same text within three seconds.
                Assert.True(game.Run(() => UserInfoPanel.Instance.TimeLabel.text == GlobalContext.FormatOnLineTimeText, 3));

                // Past the allowance, the tip must warn that the game can be interrupted by an
                // attack, and the text counts down to the next UTC midnight instead.
                context.TodayOnLineTime = 4 * 60 * 60 + 1;
                Assert.True(game.Run(() => GlobalContext.TipsText.StartsWith("Your game can be interrupted by enemy attack for"), 3));
                // Midnight is the next multiple of 86400: e.g. a timestamp of 100000 gives (1 + 1)
                // * 86400 = 172800, leaving 72800 seconds; a minute of slack covers the text's
                // rounding.
                int midnight = (GlobalContext.ServerTime.UtcTimestamp / 86400 + 1) * 86400;
                int left = midnight - GlobalContext.ServerTime.UtcTimestamp;
                Assert.True(Math.Abs(TimeSpanOf(GlobalContext.FormatOnLineTimeText) - left) <= 60, GlobalContext.FormatOnLineTimeText);
            }
            finally
            {
                // the next login takes the server's count again
                int serverMark = game.ServerLog.Length;
                // Logging in again makes the client take the server's online count, which the last
                // check compares against.
                game.PauseAndResume();
                Assert.True(game.ServerSawSince(serverMark, 30, " Login ", "online today"));
                Assert.True(game.RunUntilHome());
            }
            // The number after "online today " (13 characters) in the last such login line is
            // parsed, and the client's count must be that number or up to five seconds more, as it
            // keeps counting.
            string login = game.ServerLog.Last(l => l.Contains(" Login ") && l.Contains("online today"));
            int online = int.Parse(login.Substring(login.IndexOf("online today ") + 13).Split(' ')[0]);
            Assert.InRange(context.TodayOnLineTime, online, online + 5);
        }

        /// <summary>Seconds of a Formatter.TimeToString text ("3h 5m", "9m 58s", "40s").</summary>
        private static int TimeSpanOf(string text)
        {
            // The seconds are summed over the space-separated parts, each one a number with its
            // unit.
            int seconds = 0;
            foreach (string part in text.Split(' '))
            {
                // The leading digits give the count and the rest of the part gives the unit: e.g.
                // "9m" gives 9 and "m", so 9 * 60 = 540.
                int n = int.Parse(new string(part.TakeWhile(char.IsDigit).ToArray()));
                // The unit starts after as many characters as the parsed number prints, so parts
                // are expected without leading zeros.
                string unit = part.Substring(n.ToString().Length);
                // Any unit other than d, h or m counts as seconds: "3h 5m" gives 10800 + 300 =
                // 11100.
                seconds += n * (unit == "d" ? 86400 : unit == "h" ? 3600 : unit == "m" ? 60 : 1);
            }
            return seconds;
        }

        [Fact]
        public void QuittingSchedulesTheUpgradeNoticeOnTheDeviceAndQuits()
        {
            game.ReadyHomeIsland();
            // a building with a level above its own, as it is while it upgrades
            FacilityJson building = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys
                .First(f => !f.IsBuilding && !f.IsUpgrading && f.Level < NetworkDataAcquisition.BuildingsConfigs[f.Type].Levels.Count());
            // The chosen building is neither being built nor upgraded and is below its last level,
            // so indexing its config's levels by its level stays in range.
            BuildingsConfig config = NetworkDataAcquisition.BuildingsConfigs[building.Type];
            int now = GlobalContext.ServerTime.UtcTimestamp, begun = building.BeginUpgradeTime;
            // The saved notice list is emptied first, so the check at the end shows what the new
            // login left there.
            PlayerPrefs.SetString("PeriodicMessage", string.Empty);
            int mark = game.GameLog.Length;
            try
            {
                // The building is made to look ten seconds into an upgrade; the finally block puts
                // both fields back whatever happens.
                building.IsUpgrading = true;
                building.BeginUpgradeTime = now - 10;
                // Escape must open the quit confirmation, and OK must request the engine to quit;
                // the finally block lowers that request so the game keeps running.
                Input.PressKey(KeyCode.Escape);
                Assert.True(game.Run(() => UnityEngine.Object.FindObjectOfType<QuitConfirmCanvasController>() != null, 2));
                UnityEngine.Object.FindObjectOfType<QuitConfirmCanvasController>().OnButtonOkClick();
                Assert.True(Engine.QuitRequested);
            }
            finally
            {
                Engine.QuitRequested = false;
                building.IsUpgrading = false;
                building.BeginUpgradeTime = begun;
            }
            // Exactly one log line after the mark must schedule the upgrade notice for this
            // building's name.
            string notice = game.GameLog.Skip(mark).Single(l => l.EndsWith(": Hint: Upgrade " + config.Name + " completed"));
            // The due time is the 19 characters after "due ", parsed in the given pattern as local
            // time.
            DateTime due = DateTime.ParseExact(notice.Substring(notice.IndexOf("due ") + 4, 19), "yyyy-MM-dd HH:mm:ss", null);
            int upgradeTime = config.Levels[building.Level].UpgradeTime;
            // The notice is due a minute plus the upgrade time, less the ten seconds already done,
            // from now, with five seconds' slack below and one above: e.g. a 300-second upgrade
            // gives 345 to 351 seconds.
            Assert.InRange((due - DateTime.Now).TotalSeconds, 60 + upgradeTime - 10 - 5, 60 + upgradeTime - 10 + 1);

            int serverMark = game.ServerLog.Length;
            game.PauseAndResume();
            Assert.True(game.ServerSawSince(serverMark, 30, " Login "));
            Assert.True(game.RunUntilHome());
            // After the new login, the saved notice list must be empty again.
            Assert.Equal(string.Empty, PlayerPrefs.GetString("PeriodicMessage"));
        }

        [Fact]
        public void ALostConnectionIsMadeAgainOnceInPlaceThenByReloading()
        {
            Assert.True(game.RunUntilHome());
            // With the retry flag lowered, the first lost connection is made again in place: the
            // same player logs in, no Loading scene is loaded, and the flag ends raised.
            GlobalContext.Current.tryconnect = false;
            int mark = game.GameLog.Length, serverMark = game.ServerLog.Length;
            game.RestartServer();
            Assert.True(game.ServerSawSince(serverMark, 10, " Login ", game.DataId));
            Assert.True(game.RunUntilHome());
            Assert.True(GlobalContext.Current.tryconnect);
            Assert.DoesNotContain(game.GameLog.Skip(mark), l => l.Contains("Loading scene Loading"));

            // With the flag now raised, a second restart must warn the player, load the Loading
            // scene, and only then log in again.
            serverMark = game.ServerLog.Length;
            game.RestartServer();
            Assert.True(game.Warned(DDayLocalization.GetString("You have lost connection with the server. Check your internet and try again.")));
            Assert.True(game.GameLoggedSince(mark, "Loading scene Loading"));
            Assert.True(game.ServerSawSince(serverMark, 30, " Login ", game.DataId));
            Assert.True(game.RunUntilHome());
        }

        [Fact]
        public void ARefusedLoginAfterAReconnectShowsTheTimeOutCanvas()
        {
            Assert.True(game.RunUntilHome());
            // The retry flag is lowered so the restart reconnects in place, and the server then
            // refuses that login because its minimum version is set to 9.0.
            GlobalContext.Current.tryconnect = false;
            int serverMark = game.ServerLog.Length;
            game.Server.Settings.MinClientVersion = "9.0";
            try
            {
                game.RestartServer();
                Assert.True(game.ServerSawSince(serverMark, 10, " Login ", "older than 9.0"));
                // The refusal must bring up the time-out canvas and block input.
                Assert.True(game.Run(() => GameObject.Find("ConnectionTimeoutCanvas(Clone)") != null, 5));
                Assert.True(DisablePanel.Instance.gameObject.activeSelf);
            }
            finally
            {
                // An empty minimum version is put back in finally, so the login from the canvas
                // below is accepted.
                game.Server.Settings.MinClientVersion = string.Empty;
            }
            serverMark = game.ServerLog.Length;
            // Clicking the canvas must log the player in again, and the game must reach home with
            // input free.
            game.ClickCanvasButton(GameObject.Find("ConnectionTimeoutCanvas(Clone)"));
            Assert.True(game.ServerSawSince(serverMark, 30, " Login ", game.DataId));
            Assert.True(game.RunUntilHome());
            Assert.False(DisablePanel.Instance.gameObject.activeSelf);
        }

        [Fact]
        public void ARefusedCommandLogsOutAndShowsTheTimeOutCanvas()
        {
            Assert.True(game.RunUntilHome());
            int serverMark = game.ServerLog.Length;
            // Asks to collect diamonds from an island the server does not hold as a diamond point.
            // The refusal must log the player out and bring up the time-out canvas within six
            // seconds.
            OnlineActionHelper.CollectIslandDiamond("Island_2", 5);
            Assert.True(game.ServerSawSince(serverMark, 5, "CollectIslandDiamond", "is not a diamond point"));
            Assert.True(game.ServerSawSince(serverMark, 5, " Logout "));
            Assert.True(game.Run(() => GameObject.Find("ConnectionTimeoutCanvas(Clone)") != null, 6));
            Assert.True(DisablePanel.Instance.gameObject.activeSelf);

            serverMark = game.ServerLog.Length;
            game.ClickCanvasButton(GameObject.Find("ConnectionTimeoutCanvas(Clone)"));
            Assert.True(game.ServerSawSince(serverMark, 30, " Login ", game.DataId));
            Assert.True(game.RunUntilHome());
        }

        [Fact]
        public void AnAttackOnTheBaseKicksTheGameUntilTheCombatEnds()
        {
            Assert.True(game.RunUntilHome());
            // The player's numeric id, used below to give the attacker's island to this player.
            int playerId = NetworkDataAcquisition.LogonUserJson.Id;
            using (OtherDeviceClient attacker = game.ConnectOtherDevice())
            {
                // The attacker logs in under its own data id and asks for an enemy on its island
                // 3.
                Assert.Equal(0, (int)attacker.Login("life-attacker")["ErrorCode"]);
                attacker.Send(DDayCommand.RefreshEnemyPlayer, new { IslandId = "Island_3" });
                // the server picks the enemy at random among all its players: this attacker's enemy is the game's player
                game.Server.World.Player("life-attacker").Islands["Island_3"].Owner = playerId;

                int serverMark = game.ServerLog.Length;
                string combat;
                // The daily allowance is zero only while the combat begins; the finally block puts
                // the four hours back.
                game.Server.Settings.DailyOnlineAllowance = 0;
                try
                {
                    var begun = attacker.Send(DDayCommand.BeginIslandCombat, new { IslandId = "Island_3" });
                    Assert.Equal(0, (int)begun["ErrorCode"]);
                    // The combat id from the answer is kept, so the same combat can be ended
                    // later.
                    combat = (string)begun["Result"]["CurrentCombat"]["Id"];
                }
                finally
                {
                    game.Server.Settings.DailyOnlineAllowance = 4 * 60 * 60;
                }
                // The server must notify the game, which reloads, is told at login that its base
                // is under attack, and shows that on the loading screen.
                Assert.True(game.ServerSawSince(serverMark, 5, "notified KickedByAttacked"));
                Assert.True(game.Run(() => Application.loadedLevelName == "Loading", 5));
                Assert.True(game.ServerSawSince(serverMark, 30, " Login ", "base under attack"));
                Assert.True(game.Run(() => UnityEngine.Object.FindObjectOfType<Loading>() != null && UnityEngine.Object.FindObjectOfType<Loading>().BeAttackObj.activeSelf, 5));

                serverMark = game.ServerLog.Length;
                // Ending the combat with Result false must notify CombatEnd, after which the game
                // logs in again, reaches home and lowers the kick flag.
                Assert.Equal(0, (int)attacker.Send(DDayCommand.EndIslandCombat, new { CombatId = combat, Result = false })["ErrorCode"]);
                Assert.True(game.ServerSawSince(serverMark, 5, "notified CombatEnd"));
                Assert.True(game.ServerSawSince(serverMark, 30, " Login ", game.DataId, "online today"));
                Assert.True(game.RunUntilHome());
                Assert.False(GlobalContext.Current.kickOutUser);
            }
        }

        [Fact]
        public void AResourceIslandComingInTheRadarsReachGetsItsEnemy()
        {
            Assert.True(game.RunUntilHome());
            // The island must already be within the radar's reach, so it is expected to be
            // unlocked.
            MapIslandsInfo gold = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.First(i => i.IslandId == "Island_2");
            Assert.True(gold.LimitLevel <= NetworkDataAcquisition.LogonUserJson.Radar);
            // the island as it was while the radar was below its level
            gold.UnLock = false;
            int serverMark = game.ServerLog.Length;
            // InvadeIslands must write the island's user data on the server, ask for an enemy at
            // the resource step, and end with the island unlocked again.
            GlobalContext.Current.InvadeIslands();
            Assert.True(game.ServerSawSince(serverMark, 5, "UserData/" + game.DataId + "_Island_2"));
            Assert.True(game.ServerSawSince(serverMark, 5, "RefreshEnemyPlayer", "Island_2: resource NPC step"));
            Assert.True(game.Run(() => gold.UnLock, 5));

            // The stored island and the client's copy must agree: owner -1 on the server with a
            // normal AI owner on the client, the same resource step and invade time, and an
            // invader id made of "resource", the base type's number, "_" and the step.
            Island stored = game.StoredPlayer.Islands["Island_2"];
            Assert.Equal(-1, stored.Owner);
            Assert.Equal(OwnerType.NormalAI, gold.OwnerType);
            Assert.Equal(stored.ResourceStep, gold.ResourceStep);
            Assert.Equal("resource" + (int)BaseType.Gold + "_" + stored.ResourceStep, gold.InvadePlayerId);
            Assert.Equal((int)stored.InvadeTime, gold.InvadedTime);
        }

        [Fact]
        public void FromLevelFiveOtherPlayersTakeFreeIslandsEveryTwentyMinutes()
        {
            Assert.True(game.RunUntilHome());
            UserBase user = NetworkDataAcquisition.LogonUserJson.UserBase;
            // The real level is kept so the finally block can put it back.
            int level = user.Level, now = GlobalContext.ServerTime.UtcTimestamp;
            int serverMark = game.ServerLog.Length;
            // Another player is logged in once, so the server holds more than this one; the using
            // block disposes that client straight away.
            using (OtherDeviceClient enemy = game.ConnectOtherDevice())
            {
                Assert.Equal(0, (int)enemy.Login("life-enemy")["ErrorCode"]);
            }
            // the islands around the player, all freed (none of it is stored: the next login shows them as the server keeps them)
            var free = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos
                .Where(i => i.BaseType == BaseType.FreeIsland && i.OwnerType != OwnerType.BossAI && i.LimitLevel <= 5).ToList();
            Assert.NotEmpty(free);
            // The local copies of the free islands at or below level 5 are marked as the user's
            // with no invader.
            foreach (MapIslandsInfo island in free)
            {
                island.OwnerType = OwnerType.User;
                island.InvadeId = 0;
            }
            // The owners the server keeps are read now, so the end can show that the local changes
            // never reached it.
            var stored = free.ToDictionary(i => i.IslandId, i => IslandTable(i.IslandId));
            try
            {
                // At level 4, an invade attempt that is long overdue (100 * 20 minutes back) must
                // only move the last invade time to now, ask the server for nothing and leave the
                // islands untouched.
                user.Level = 4;
                user.LastInvadeTime = now - 100 * 20 * 60;
                GlobalContext.Current.Invade();
                Assert.InRange(user.LastInvadeTime, now, now + 2);
                game.Wait(0.5);
                Assert.DoesNotContain(game.ServerLog.Skip(serverMark), l => l.Contains("RefreshEnemyPlayer"));
                Assert.All(free, i => Assert.Equal(OwnerType.User, i.OwnerType));

                // At level 5, the same attempt must ask the server for an enemy player. One free
                // island must end taken by another player, whose data id matches, and a
                // lost-free-island log entry must name it.
                int logs = user.ActiveLogBox.Count;
                user.Level = 5;
                user.LastInvadeTime = now - 100 * 20 * 60;
                GlobalContext.Current.Invade();
                Assert.True(game.ServerSawSince(serverMark, 5, "RefreshEnemyPlayer", "player "));
                Assert.True(game.Run(() => free.Any(i => i.OwnerType == OwnerType.OtherPlayer && i.InvadeId > 0), 5));
                MapIslandsInfo taken = free.First(i => i.OwnerType == OwnerType.OtherPlayer && i.InvadeId > 0);
                Assert.NotEqual(NetworkDataAcquisition.LogonUserJson.Id, taken.InvadeId);
                Assert.Equal(game.Server.World.PlayerById(taken.InvadeId).DataId, taken.InvadePlayerId);
                Assert.Contains(user.ActiveLogBox.Skip(logs), l => l.Type == ActiveLogType.LostFreeIsland && l.IslandID == taken.IslandId);
                // The last invade time moves to now in this case too, so the next attempt is timed
                // from now.
                Assert.InRange(user.LastInvadeTime, now, now + 5);
            }
            finally
            {
                user.Level = level;
            }
            // With the level put back, the server's owners must match those read before, and a new
            // login brings the islands back as the server keeps them.
            Assert.All(free, i => Assert.Equal(stored[i.IslandId], IslandTable(i.IslandId)));
            game.PauseAndResume();
            Assert.True(game.ServerSawSince(serverMark, 30, " Login ", game.DataId));
            Assert.True(game.RunUntilHome());
        }

        /// <summary>The owner the server keeps for an island of the player's map, or null when its table lacks it.</summary>
        private int? IslandTable(string islandId)
        {
            // The stored player is read under the world's lock, so other holders of that lock
            // cannot change its islands during the lookup.
            lock (game.Server.World.Sync)
            {
                Island island;
                return game.StoredPlayer.Islands.TryGetValue(islandId, out island) ? island.Owner : (int?)null;
            }
        }

        [Fact]
        public void FromLevelFourDrTerrorShowsOnHisIsland()
        {
            Assert.True(game.RunUntilHome());
            UserBase user = NetworkDataAcquisition.LogonUserJson.UserBase;
            MapIslandsInfo doctor = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.First(i => i.BaseType == BaseType.DoctorAI);
            // At the player's own level and start time, returning home through the cloud must ask
            // for the dynamic info but leave the doctor's owner as it was.
            OwnerType before = doctor.OwnerType;
            int level = user.Level, serverMark = game.ServerLog.Length;
            Assert.True(game.HomeThroughCloud());
            Assert.True(game.ServerSawSince(serverMark, 5, "DynamicInfo", "Dr. Terror step"));
            game.Wait(0.3);
            Assert.Equal(before, doctor.OwnerType);
            try
            {
                // Level 4 and a start time two days back make the next return home put the doctor
                // on his island: owner DrAI, invade id and boss level at the server's step, a name
                // and a loot.
                user.Level = 4;
                game.ChangeStoredPlayer(p => game.Server.World.Meta(p.DataId).DrStartTime = GameWorld.Now() - 2 * 86400);
                serverMark = game.ServerLog.Length;
                Assert.True(game.HomeThroughCloud());
                Assert.True(game.ServerSawSince(serverMark, 5, "DynamicInfo", "Dr. Terror step"));
                Assert.True(game.Run(() => doctor.OwnerType == OwnerType.DrAI, 5));
                int step = game.Server.World.Meta(game.DataId).DrStep;
                Assert.Equal(step, doctor.InvadeId);
                Assert.Equal(step, user.BossLevel);
                Assert.False(string.IsNullOrEmpty(doctor.InvadeName));
                Assert.NotNull(doctor.CurrentLoot);
                Assert.True(game.OpenWorldMap());
                DoctorIslandsUI label = GameObject.Find(doctor.IslandId + "_UI").GetComponent<DoctorIslandsUI>();
                // The island's label is due out at the next UTC midnight, the next multiple of
                // 86400 seconds, and both the label and the boss base must be showing.
                Assert.Equal((GlobalContext.ServerTime.UtcTimestamp / 86400 + 1) * 86400, label.outDate);
                game.Wait(0.2);
                Assert.True(label.gameObject.activeSelf);
                Assert.True(GameObject.Find(doctor.IslandId).transform.Find("BossBase").gameObject.activeSelf);

                int mark = game.GameLog.Length;
                // Five troops are loaded, the doctor's island is tapped and attacked, and the
                // battle is played from the shore until it is over.
                game.LoadTroops(5);
                game.Tap(GameObject.Find(doctor.IslandId).transform.position);
                WorldMapUIPanel.Instance.OnAttack();
                Assert.True(game.WaitBattle());
                AttackScene scene = AttackScene.Current;
                string combatId = AttackScene.CombatID;
                FacilityBulletBehavior shell = Game.FirstBullet(TypeManager.Cannon);
                game.DeployOnTheShore();
                Assert.True(game.RunBattle(() => scene.IsGameOver, 30));
                // All five troops must be deployed, the first cannon shell must have a positive
                // horizontal speed, and the server must record the combat as ended.
                Assert.Equal(5, BattleManager.Instance.DeployTroops.Count);
                Assert.True(shell.SpeedX > 0);
                Assert.True(game.Run(() => game.Server.World.Combat(combatId).Ended, 10));
                Assert.True(game.ReturnToWorldMap(scene));
                Assert.Empty(game.ErrorsSince(mark));
            }
            finally
            {
                // The level is put back even when an assert fails; the new login after it takes
                // the stored player again.
                user.Level = level;
            }
            serverMark = game.ServerLog.Length;
            game.PauseAndResume();
            Assert.True(game.ServerSawSince(serverMark, 30, " Login ", game.DataId));
            Assert.True(game.RunUntilHome());
        }
    }
}
