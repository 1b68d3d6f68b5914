using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace DDay.Tests
{
    /// <summary>The account steps: the game reloaded through its Loading scene, another device, the game's log.</summary>
    public sealed partial class Game
    {
        /// <summary>Whether the game shows the home island with the loading screen gone.</summary>
        public static bool ShowsHomeIsland
        {
            get
            {
                return Application.loadedLevelName == "HomeIslands" && NetworkDataAcquisition.Progress >= 1f
                    && UnityEngine.Object.FindObjectOfType<Loading>() == null && GlobalContext.Current.LoginGame;
            }
        }

        /// <summary>Runs frames until the game has loaded its Loading scene again and then shows the home island.</summary>
        public bool RunThroughLoadingToHome(double seconds = 30)
        {
            return Run(() => Application.loadedLevelName == "Loading", seconds) && Run(() => ShowsHomeIsland, seconds);
        }

        /// <summary>Reloads the Loading scene as the game's own recovery paths do (progress 0) and waits for the home island.</summary>
        public bool ReloadLoadingToHome(double seconds = 30)
        {
            NetworkDataAcquisition.Progress = 0;
            Islands.CurrentLanding = LandingType.Home;
            Application.LoadLevel("Loading");
            return RunThroughLoadingToHome(seconds);
        }

        /// <summary>The Loading scene's button of that name when it is shown, else null.</summary>
        public static UIButton LoadingChoice(string name)
        {
            Loading loading = UnityEngine.Object.FindObjectOfType<Loading>();
            if (loading == null) return null;
            UIButton button = name == "GuestBtn" ? loading.GuestBtn : name == "FBBtn" ? loading.FBBtn : loading.AEBtn;
            return button != null && button.gameObject.activeInHierarchy ? button : null;
        }

        /// <summary>What a device keeps of its player: its id (the stand-in keeps it in PlayerPrefs) and the login choice made.</summary>
        private static readonly string[] DeviceKeys = { "__deviceUniqueIdentifier", "LoginJustify", "Account" };

        /// <summary>
        /// Starts the game again as on another device that never logged in (its own device id, no login choice, no
        /// account) and runs until the first-launch login choice shows. Disposing goes back to this device and its
        /// player, at the home island.
        /// </summary>
        public IDisposable AsNewDevice()
        {
            var device = new DeviceScope(this, DeviceKeys.Where(PlayerPrefs.HasKey).ToDictionary(k => k, k => PlayerPrefs.GetString(k)));
            foreach (string key in DeviceKeys) PlayerPrefs.DeleteKey(key);
            Restarted();
            NetworkDataAcquisition.Progress = 0;
            Islands.CurrentLanding = LandingType.Home;
            Application.LoadLevel("Loading");
            if (!Run(() => Application.loadedLevelName == "Loading") || !Run(() => LoadingChoice("GuestBtn") != null))
            {
                device.Dispose();
                throw new InvalidOperationException("the new device was not offered the login choice");
            }
            return device;
        }

        /// <summary>The bind state as the game's start sets it (GlobalContext.Start), for the device now in PlayerPrefs.</summary>
        private static void Restarted()
        {
            GlobalContext.Current.UserBindState = new BindState
            {
                BindAccount = string.Empty,
                BindDeviceId = SystemInfo.deviceUniqueIdentifier,
                Error = string.Empty
            };
        }

        private sealed class DeviceScope : IDisposable
        {
            private readonly Game game;
            private readonly Dictionary<string, string> own;

            public DeviceScope(Game game, Dictionary<string, string> own)
            {
                this.game = game;
                this.own = own;
            }

            public void Dispose()
            {
                foreach (string key in DeviceKeys)
                {
                    if (own.ContainsKey(key)) PlayerPrefs.SetString(key, own[key]);
                    else PlayerPrefs.DeleteKey(key);
                }
                Restarted();
                if (!game.ReloadLoadingToHome()) throw new InvalidOperationException("the game did not come back to its own player");
            }
        }

        /// <summary>An e-mail address no test used before.</summary>
        public static string NewEmail()
        {
            return "p" + Guid.NewGuid().ToString("N").Substring(0, 12) + "@mail.example.com";
        }

        /// <summary>An ALTEVEL account as the server stores one that registered.</summary>
        public void RegisterAccount(string email, string password)
        {
            string note;
            Server.Accounts.Register(new Dictionary<string, string> { { "email", email }, { "password", password } }, out note);
        }

        /// <summary>Whether the server takes that password for that account.</summary>
        public bool AccountAccepts(string email, string password)
        {
            string note;
            return Server.Accounts.Login(new Dictionary<string, string> { { "account", email }, { "password", password } }, out note).Contains("\"ERROR\":\"\"");
        }

        /// <summary>The home island's settings panel, opened from the main UI.</summary>
        public static SettingPanel OpenSettings()
        {
            MainUIPanel.Instance.OnBtnSetting();
            return SettingPanel.Instance;
        }

        /// <summary>The ALTEVEL login panel, opened from the settings' account panel (bind or change login).</summary>
        public static AELoginPanel OpenAccountLogin(bool change)
        {
            SettingPanel settings = OpenSettings();
            if (change) settings.OnBtnChangeAccount();
            else settings.OnBtnAccount();
            AccountPanel.Instance.OnBtnAEMobile();
            return AELoginPanel.Instance;
        }

        /// <summary>Runs frames until the server has logged a line after those it had, that contains the text.</summary>
        public bool ServerSawNew(int after, string text, double seconds = 10)
        {
            return Run(() => ServerLog.Skip(after).Any(l => l.Contains(text)), seconds);
        }

        /// <summary>
        /// Starts a new device (see AsNewDevice) and logs it in with that e-mail account from the first-launch choice,
        /// registering the account first. Disposing goes back to this device.
        /// </summary>
        public IDisposable AsNewDeviceLoggedIn(string email, string password)
        {
            RegisterAccount(email, password);
            IDisposable device = AsNewDevice();
            LoadingChoice("AEBtn").OnClick();
            AELoginPanel.Instance.EmailText.value = email;
            AELoginPanel.Instance.PwdText.value = password;
            AELoginPanel.Instance.OnLoginClick();
            if (!Run(() => ShowsHomeIsland))
            {
                device.Dispose();
                throw new InvalidOperationException("the new device did not log in with " + email);
            }
            return device;
        }


        /// <summary>Records the game's log (Debug output) from now until disposed; it still goes to the output too.</summary>
        public static LogRecord RecordLog()
        {
            return new LogRecord();
        }

        public sealed class LogRecord : TextWriter
        {
            private readonly TextWriter previous;
            private readonly StringBuilder text = new StringBuilder();

            public LogRecord()
            {
                previous = Debug.Output;
                Debug.Output = this;
            }

            public override Encoding Encoding => Encoding.UTF8;

            public override void Write(char value)
            {
                lock (text) text.Append(value);
                previous.Write(value);
            }

            public override void Write(string value)
            {
                lock (text) text.Append(value);
                previous.Write(value);
            }

            public override void WriteLine(string value)
            {
                lock (text) text.Append(value).Append('\n');
                previous.WriteLine(value);
            }

            public bool Contains(string part)
            {
                lock (text) return text.ToString().Contains(part);
            }

            protected override void Dispose(bool disposing)
            {
                if (Debug.Output == this) Debug.Output = previous;
                base.Dispose(disposing);
            }
        }
    }
}
