/*
 * Drives the game's account flows end to end against the server the Game fixture runs: the
 * first-launch choices, guest play, e-mail login, registration, forgotten and changed passwords,
 * binding a guest, switching accounts, quitting, and the update screens that a version check
 * brings up. Each test fills a panel's fields, calls its click handler, then steps the game with
 * game.Run or a similar helper until a condition holds or its limit passes. Results are checked in
 * client state (Persistence, GlobalContext, NetworkDataAcquisition) and in the server's World and
 * log. Every read or write of game.Server.World is made under a lock on World.Sync. Log checks
 * skip lines written before a mark the test took.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace DDay.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time, so these tests never overlap with
    /// other tests in the Game collection.
    /// </summary>
    [Collection("Game")]
    public class AccountTests
    {
        private readonly Game game;

        public AccountTests(Game game)
        {
            this.game = game;
        }

        [Fact]
        public void FirstLaunchOffersTheLoginChoiceAndTheGuestPlaysANewPlayer()
        {
            // The checks inside this scope treat it as a first launch, with the loading screen
            // offering its login choices. The check after the block expects the game to be at home
            // again once the scope is disposed.
            using (game.AsNewDevice())
            {
                // Read before any login because the guest's player id, the server player and the
                // bind state are all expected to equal this device id.
                string device = SystemInfo.deviceUniqueIdentifier;
                Assert.NotNull(Game.LoadingChoice("FBBtn"));
                Assert.NotNull(Game.LoadingChoice("AEBtn"));
                // The progress bar's parent stays hidden while the loading screen waits for a
                // choice.
                Assert.False(UnityEngine.Object.FindObjectOfType<Loading>().ProgressBar.transform.parent.gameObject.activeSelf);

                Game.LoadingChoice("GuestBtn").OnClick();

                Assert.True(game.RunThroughLoadingToHome());
                Assert.True(Persistence.ExistKey("LoginJustify"));
                Assert.False(Persistence.ExistKey("Account"));
                Assert.Equal(device, NetworkDataAcquisition.LogonUserJson.UserId);
                Assert.Equal(1, NetworkDataAcquisition.LogonUserJson.UserBase.Level);
                Assert.Equal(device, GlobalContext.Current.UserBindState.BindDeviceId);
                // A guest's BindAccount may be null or empty; the ?? lets either one pass.
                Assert.Equal(string.Empty, GlobalContext.Current.UserBindState.BindAccount ?? string.Empty);
                lock (game.Server.World.Sync)
                {
                    Assert.NotNull(game.Server.World.Player(device));
                    // Binds maps an account to a player id, so the device showing up among its
                    // values would mean some account holds the guest's player.
                    Assert.DoesNotContain(device, game.Server.World.Binds.Values);
                }
                string[] log = game.ServerLog;
                int at = 0;
                // The steps must appear in this order. Each search starts at the line where the
                // previous step was found, so a step that was logged earlier than the one before
                // it fails.
                foreach (string step in new[] { "GetBindStatus flag", "new player " + device, device + " Login flag", device + " Time flag", device + " LoadPlayer flag" })
                {
                    int found = Array.FindIndex(log, at, l => l.Contains(step));
                    Assert.True(found >= 0, "the server never saw " + step + " after line " + at);
                    at = found;
                }
            }
            Assert.True(Game.AtHome);
        }

        [Fact]
        public void FacebookSignInRefusedByThePlatformBindsNothing()
        {
            int binds;
            // Counted before the attempt so the test can show that a refused sign-in adds no bind.
            lock (game.Server.World.Sync) binds = game.Server.World.Binds.Count;
            using (game.AsNewDevice())
            {
                Game.LoadingChoice("FBBtn").OnClick();

                Assert.True(game.Warned("Facebook sign-in is not available.", 5));
                Assert.False(Persistence.ExistKey("Account"));
                // A refusal leaves the client on the Loading scene with the other choices still
                // offered.
                Assert.Equal("Loading", Application.loadedLevelName);
                Assert.NotNull(Game.LoadingChoice("AEBtn"));
                lock (game.Server.World.Sync) Assert.Equal(binds, game.Server.World.Binds.Count);
            }
        }

        [Fact]
        public void EmailLoginOnFirstLaunchBindsTheAccountToTheDeviceAndPlaysItsPlayer()
        {
            string email = Game.NewEmail();
            game.RegisterAccount(email, "pw123");
            using (game.AsNewDevice())
            {
                string device = SystemInfo.deviceUniqueIdentifier;
                Game.LoadingChoice("AEBtn").OnClick();
                AELoginPanel panel = AELoginPanel.Instance;
                // ChangeAccount is 0 on a first launch, 1 for a guest who is already at home, and
                // 2 when OpenAccountLogin(true) changes the login of a bound account.
                Assert.Equal(0, panel.ChangeAccount);
                panel.EmailText.value = email;
                panel.PwdText.value = "pw123";

                panel.OnLoginClick();

                Assert.True(game.RunUntilHome());
                Assert.Equal(email, Persistence.Get<string>("Account"));
                Assert.Equal(email, GlobalContext.Current.UserBindState.BindAccount);
                Assert.Equal(device, NetworkDataAcquisition.LogonUserJson.UserId);
                // The account is now bound to the player that was made for this device.
                lock (game.Server.World.Sync) Assert.Equal(device, game.Server.World.Binds[email]);
            }
        }

        [Fact]
        public void EmailLoginRefusesAnInvalidAddressAndAWrongPassword()
        {
            string email = Game.NewEmail();
            game.RegisterAccount(email, "right");
            AELoginPanel panel = Game.OpenAccountLogin(false);
            // Server log lines from before this mark are ignored, so requests made by earlier
            // tests don't count.
            int seen = game.ServerLog.Length;

            panel.EmailText.value = "not-an-address";
            panel.PwdText.value = "right";
            panel.OnLoginClick();
            // Both of the first two refusals come from the panel itself; the later check shows
            // that no aeuserLogin request reached the server.
            Assert.Equal("Please enter a valid e-mail account", panel.ErrorText.text);
            Assert.True(panel.ErrorText.gameObject.activeSelf);

            panel.EmailText.value = email;
            // Nine characters, one more than the 3 to 8 that the error text allows.
            panel.PwdText.value = "toolongpw";
            panel.OnLoginClick();
            Assert.Equal("Password length should be 3 to 8 characters", panel.ErrorText.text);
            Assert.DoesNotContain(game.ServerLog.Skip(seen), l => l.Contains("aeuserLogin"));

            // At five characters this password passes the local check, so the request reaches the
            // server and fails there.
            panel.PwdText.value = "wrong";
            panel.OnLoginClick();
            // The server's answer arrives only while the game runs, so the loop keeps stepping
            // until the error text shows, within the limit of 10.
            Assert.True(game.Run(() => panel.ErrorText.text == "Login fail,The account or password is wrong", 10));
            Assert.Contains(game.ServerLog.Skip(seen), l => l.Contains("log in " + email + ": wrong password"));
            // A failed login must not store the address as the account or send a Binding request.
            Assert.NotEqual(email, Persistence.Get<string>("Account"));
            Assert.DoesNotContain(game.ServerLog.Skip(seen), l => l.Contains("Binding"));
            Assert.True(Game.AtHome);

            panel.OnBgButtonClick();
            // panel == null becomes true once the panel object is destroyed, through the engine's
            // Object equality.
            Assert.True(game.Run(() => AELoginPanel.Instance == null && panel == null, 2));
        }

        [Fact]
        public void RegisteringOnFirstLaunchStoresTheAccountThatThenLogsIn()
        {
            string email = Game.NewEmail();
            using (game.AsNewDevice())
            {
                string device = SystemInfo.deviceUniqueIdentifier;
                Game.LoadingChoice("AEBtn").OnClick();
                AELoginPanel.Instance.OnRegisterClick();
                AERegisterPanel register = AERegisterPanel.Instance;
                register.EmailText.value = email;
                register.PwdText.value = "secret1";
                register.PwdVerifyText.value = "secret1";

                register.OnRegisterClick();

                // A successful registration closes the register panel and leaves the login panel
                // open, where the new account then signs in.
                Assert.True(game.Run(() => AERegisterPanel.Instance == null && AELoginPanel.Instance != null, 10));
                Assert.True(game.AccountAccepts(email, "secret1"));
                AELoginPanel.Instance.EmailText.value = email;
                AELoginPanel.Instance.PwdText.value = "secret1";
                AELoginPanel.Instance.OnLoginClick();
                Assert.True(game.RunThroughLoadingToHome());
                Assert.Equal(email, GlobalContext.Current.UserBindState.BindAccount);
                lock (game.Server.World.Sync) Assert.Equal(device, game.Server.World.Binds[email]);
            }
        }

        [Fact]
        public void RegisteringRefusesDifferentPasswordsAndATakenAddress()
        {
            string email = Game.NewEmail();
            game.RegisterAccount(email, "first");
            Game.OpenAccountLogin(false).OnRegisterClick();
            AERegisterPanel register = AERegisterPanel.Instance;
            int seen = game.ServerLog.Length;

            register.EmailText.value = Game.NewEmail();
            register.PwdText.value = "secret1";
            register.PwdVerifyText.value = "secret2";
            register.OnRegisterClick();
            Assert.Equal("The passwords must be the same", register.ErrorText.text);
            // Mismatched passwords are refused before any aeuserRegister request is sent.
            Assert.DoesNotContain(game.ServerLog.Skip(seen), l => l.Contains("aeuserRegister"));

            // The verify field is set to match, so the only fault left is the address that is
            // already taken, and the server reports it.
            register.EmailText.value = email;
            register.PwdVerifyText.value = "secret1";
            register.OnRegisterClick();
            Assert.True(game.Run(() => register.ErrorText.text == "The email address is already registered,please check!", 10));
            Assert.True(game.AccountAccepts(email, "first"));
            // The panel stays open after a refusal so the user can correct the address.
            Assert.Same(register, AERegisterPanel.Instance);

            register.OnBgButtonClick();
        }

        [Fact]
        public void ForgottenPasswordIsRefusedForAnUnknownAccountAndAskedForAKnownOne()
        {
            string email = Game.NewEmail();
            game.RegisterAccount(email, "lost1");
            Game.OpenAccountLogin(false).OnForgetPwClick();
            AEForgetPwdPanel forget = AEForgetPwdPanel.Instance;
            forget.EmailField.value = Game.NewEmail();

            forget.OnForgetpwdBtnClick();

            // An unknown address is refused by the server, and the panel stays open.
            Assert.True(game.Run(() => forget.ErrorText.text == "Account doesn't exist, please enter the correct account!", 10));
            Assert.Same(forget, AEForgetPwdPanel.Instance);

            forget.EmailField.value = email;
            forget.OnForgetpwdBtnClick();

            Assert.True(game.Run(() => AEForgetPwdPanel.Instance == null, 10));
            // The server only logs that the reset would be mailed; the test checks that log line
            // and the warning the client shows.
            Assert.Contains(game.ServerLog, l => l.Contains("forgotten password of " + email + ": the reset would be mailed"));
            Assert.True(game.Warned("Password reset successfully. Please check your email.If you don't receive an email, please contact us", 5));
        }

        [Fact]
        public void ChangingThePasswordOfTheBoundAccountNeedsTheRightOldPassword()
        {
            string email = Game.NewEmail();
            // Runs as a device already signed in to a new account with the password old12, as the
            // later AccountAccepts check confirms.
            using (game.AsNewDeviceLoggedIn(email, "old12"))
            {
                SettingPanel settings = Game.OpenSettings();
                Assert.True(settings.BtnChangePwd.activeSelf);
                settings.OnBtnChangePwd();
                AEChangePwdPanel panel = AEChangePwdPanel.Instance;
                panel.OldPwdText.value = "wrong";
                panel.PwdText.value = "new34";
                // The new password and its confirmation differ, so this first click is refused
                // locally before the old password is checked.
                panel.PwdVerifyText.value = "new43";
                panel.OnChangepwdBtnClick();
                Assert.Equal("The passwords must be the same", panel.ErrorText.text);

                panel.PwdVerifyText.value = "new34";
                panel.OnChangepwdBtnClick();

                // A wrong old password is refused by the server and leaves the account's password
                // unchanged.
                Assert.True(game.Run(() => panel.ErrorText.text == "The original password is incorrect!", 10));
                Assert.True(game.AccountAccepts(email, "old12"));
                Assert.Same(panel, AEChangePwdPanel.Instance);

                panel.OldPwdText.value = "old12";
                panel.OnChangepwdBtnClick();

                Assert.True(game.Run(() => AEChangePwdPanel.Instance == null, 10));
                Assert.True(game.AccountAccepts(email, "new34"));
                Assert.False(game.AccountAccepts(email, "old12"));
                Assert.True(game.Warned("Password has been changed successfully.", 5));
            }
        }

        [Fact]
        public void AGuestIsOfferedToBindAndNoPasswordChange()
        {
            // Runs in the fixture's own state with no new device, which the test expects to be a
            // guest with an empty BindAccount.
            Assert.Equal(string.Empty, GlobalContext.Current.UserBindState.BindAccount);
            SettingPanel settings = Game.OpenSettings();
            Assert.True(settings.BtnAccount.activeSelf);
            Assert.False(settings.BtnChangeAccount.activeSelf);
            Assert.False(settings.BtnChangePwd.activeSelf);


            settings.OnBtnAccount();
            Assert.True(AccountPanel.Instance.BindAccount.activeSelf);
            Assert.True(AccountPanel.Instance.BindGuestLabel.transform.parent.gameObject.activeSelf);
            AccountPanel.Instance.OnBtnGuest();
            // The guest button hides the account panel rather than destroying it, so its Instance
            // is still there to be checked.
            Assert.False(AccountPanel.Instance.gameObject.activeSelf);
        }

        [Fact]
        public void BindingTheGuestToAnEmailAccountKeepsItsPlayerAndOneThatHoldsAnotherPlayerIsRefused()
        {
            string email = Game.NewEmail();
            string taken = Game.NewEmail();
            game.RegisterAccount(email, "pw123");
            game.RegisterAccount(taken, "pw123");
            // Binds the second address to some other player id up front, so a guest that logs in
            // with it must be refused.
            lock (game.Server.World.Sync) game.Server.World.Binds[taken] = "another-player";
            using (game.AsNewDevice())
            {
                string device = SystemInfo.deviceUniqueIdentifier;
                Game.LoadingChoice("GuestBtn").OnClick();
                Assert.True(game.RunThroughLoadingToHome());
                int seen = game.ServerLog.Length;
                AELoginPanel panel = Game.OpenAccountLogin(false);
                Assert.Equal(1, panel.ChangeAccount);
                panel.EmailText.value = taken;
                panel.PwdText.value = "pw123";

                panel.OnLoginClick();

                Assert.True(game.Run(() => panel.ErrorText.text == "The account has been bound, please use the other account", 10));
                Assert.DoesNotContain(game.ServerLog.Skip(seen), l => l.Contains("Binding"));
                Assert.False(Persistence.ExistKey("Account"));
                Assert.Equal(string.Empty, GlobalContext.Current.UserBindState.BindAccount);
                Assert.True(Game.AtHome);

                panel.EmailText.value = email;
                // Only the address changes; the password field keeps pw123, which both accounts
                // were registered with.
                panel.OnLoginClick();

                Assert.True(game.RunThroughLoadingToHome());
                lock (game.Server.World.Sync) Assert.Equal(device, game.Server.World.Binds[email]);
                Assert.Equal(device, NetworkDataAcquisition.LogonUserJson.UserId);
                Assert.Equal(email, GlobalContext.Current.UserBindState.BindAccount);
                Assert.Equal(email, Persistence.Get<string>("Account"));
                // Binding a guest keeps its session, so the server must not kick the user.
                Assert.DoesNotContain(game.ServerLog.Skip(seen), l => l.Contains("notified KickUser"));
                SettingPanel settings = Game.OpenSettings();
                // Once bound, Settings offers a change of account in place of the binding button.
                Assert.False(settings.BtnAccount.activeSelf);
                Assert.True(settings.BtnChangeAccount.activeSelf);
                settings.OnClose();
            }
        }

        [Fact]
        public void ChangingLoginSwitchesBetweenTheAccountsPlayers()
        {
            string first = Game.NewEmail();
            string second = Game.NewEmail();
            game.RegisterAccount(second, "pw2");
            using (game.AsNewDeviceLoggedIn(first, "pw1"))
            {
                string device = SystemInfo.deviceUniqueIdentifier;
                int seen = game.ServerLog.Length;
                AELoginPanel panel = Game.OpenAccountLogin(true);
                Assert.Equal(2, panel.ChangeAccount);
                panel.EmailText.value = second;
                panel.PwdText.value = "pw2";

                panel.OnLoginClick();

                Assert.True(game.RunThroughLoadingToHome());
                // Switching accounts first logs out the player that this device was playing.
                Assert.Contains(game.ServerLog.Skip(seen), l => l.Contains("player " + device + " logged out"));
                string secondPlayer;
                lock (game.Server.World.Sync) secondPlayer = game.Server.World.Binds[second];
                // The second account ends up bound to a player other than the device's own, and
                // the client plays that player.
                Assert.NotEqual(device, secondPlayer);
                Assert.Equal(secondPlayer, NetworkDataAcquisition.LogonUserJson.UserId);
                Assert.Equal(second, GlobalContext.Current.UserBindState.BindAccount);

                // Switching back to the first account brings back the device's player.
                panel = Game.OpenAccountLogin(true);
                panel.EmailText.value = first;
                panel.PwdText.value = "pw1";
                panel.OnLoginClick();

                Assert.True(game.RunThroughLoadingToHome());
                Assert.Equal(device, NetworkDataAcquisition.LogonUserJson.UserId);
                Assert.Equal(first, GlobalContext.Current.UserBindState.BindAccount);
            }
        }

        [Fact]
        public void QuitFromTheHomeIslandLogsOutAndQuits()
        {
            using (game.AsNewDevice())
            {
                string device = SystemInfo.deviceUniqueIdentifier;
                lock (game.Server.World.Sync)
                {
                    // Sets the player's LeaderInfo.FinishNewer and saves it before the guest logs
                    // in, so the home that then loads already has the flag set.
                    game.Server.World.PlayerOrNew(device).LeaderInfo.FinishNewer = true;
                    game.Server.World.Save(device);
                }
                Game.LoadingChoice("GuestBtn").OnClick();
                Assert.True(game.RunThroughLoadingToHome());
                int seen = game.ServerLog.Length;

                // Escape toggles the quit confirmation: the first press opens it, the second
                // closes it, the third opens it again. No logout is expected until OK is pressed.
                Input.PressKey(KeyCode.Escape);
                Assert.True(game.Run(() => UnityEngine.Object.FindObjectOfType<QuitConfirmCanvasController>() != null, 2));
                Input.PressKey(KeyCode.Escape);
                Assert.True(game.Run(() => UnityEngine.Object.FindObjectOfType<QuitConfirmCanvasController>() == null, 2));
                Input.PressKey(KeyCode.Escape);
                Assert.True(game.Run(() => UnityEngine.Object.FindObjectOfType<QuitConfirmCanvasController>() != null, 2));
                Assert.DoesNotContain(game.ServerLog.Skip(seen), l => l.Contains("logged out"));
                // QuitRequested is reset in finally, so a failed assertion can't leave later tests
                // seeing a quit request.
                try
                {
                    UnityEngine.Object.FindObjectOfType<QuitConfirmCanvasController>().OnButtonOkClick();

                    Assert.True(Engine.QuitRequested);
                    // Waits up to 5000 ms of wall-clock time without stepping the game for the
                    // server to log that the player logged out.
                    Assert.True(System.Threading.SpinWait.SpinUntil(() => game.ServerLog.Skip(seen).Any(l => l.Contains("player " + device + " logged out")), 5000));
                    // After quitting, the client's connection is expected to be back in
                    // WaitConnecting.
                    Assert.Equal(GameServer.ClientStatus.WaitConnecting, GlobalContext.DDayNetClient.ClientStatus);
                }
                finally
                {
                    Engine.QuitRequested = false;
                }
            }
        }

        /// <summary>The button of the game's UpdateGame canvas, once it shows.</summary>
        private bool UpdateButtonShown()
        {
            // True once the button appears within the helper's limit of 10; UpdateGame(Clone) is
            // the name of the canvas instance.
            return game.Run(() => GameObject.Find("UpdateGame(Clone)/Frame/Button") != null, 10);
        }

        /// <summary>Leaves the update screen through its button (the game waits on it until then) and loads the game again.</summary>
        private void LeaveUpdateScreen()
        {
            // The canvas may be missing if the test failed before it showed, so it is clicked only
            // when it is found. Reloading home then lets later tests start from the home screen.
            GameObject canvas = GameObject.Find("UpdateGame(Clone)");
            if (canvas != null) game.ClickCanvasButton(canvas);
            Assert.True(game.ReloadHome());
        }

        [Fact]
        public void LoginRefusedForAnOldVersionAsksToUpdateAndOpensTheStore()
        {
            int seen = game.ServerLog.Length;
            int mark = game.GameLog.Length;
            // A minimum client version set above the running client's makes the server refuse the
            // login. The test expects a Login line marked "-> 32" and no LoadPlayer request.
            game.Server.Settings.MinClientVersion = "1.2.10.0";
            try
            {
                Game.StartReload();
                Assert.True(UpdateButtonShown());
                Assert.Contains(game.ServerLog.Skip(seen), l => l.Contains("Login") && l.Contains("-> 32"));
                Assert.DoesNotContain(game.ServerLog.Skip(seen), l => l.Contains("LoadPlayer"));

                // Clicking the update button is expected to open the game's store page, which the
                // test finds in the game log written after the mark.
                game.ClickCanvasButton(GameObject.Find("UpdateGame(Clone)"));

                Assert.True(game.GameLoggedSince(mark, "Application.OpenURL https://play.google.com/store/apps/details?id=com.drasavex.Strategy.DDay"));
            }
            finally
            {
                // Cleared in finally before leaving the update screen, so the reload that follows
                // can log in again.
                game.Server.Settings.MinClientVersion = string.Empty;
                LeaveUpdateScreen();
            }
        }

        [Fact]
        public void ANewerGameVersionOnTheServerAsksToUpdate()
        {
            // The version record stored for 1_2_3_0 is read and saved back with Game set to
            // 1.0.0.0. The client then fetches this config from the server and is expected to show
            // the update screen.
            string stored = PlayerPrefs.GetString("VersionManager_1_2_3_0");
            var older = Newtonsoft.Json.Linq.JObject.Parse(stored);
            older["Game"] = "1.0.0.0";
            PlayerPrefs.SetString("VersionManager_1_2_3_0", older.ToString());
            int seen = game.ServerLog.Length;
            try
            {
                Game.StartReload();

                Assert.True(UpdateButtonShown());
                Assert.Contains(game.ServerLog.Skip(seen), l => l.Contains("Config/VersionManager_1_2_3_0"));
                // Waits half a second so that a LoadPlayer request, had one been sent, would
                // already be in the server log.
                game.Wait(0.5);
                Assert.DoesNotContain(game.ServerLog.Skip(seen), l => l.Contains("LoadPlayer"));
            }
            finally
            {
                // Puts back the stored record exactly as it was, so later tests see the version
                // data unchanged.
                PlayerPrefs.SetString("VersionManager_1_2_3_0", stored);
                LeaveUpdateScreen();
            }
        }
    }
}
