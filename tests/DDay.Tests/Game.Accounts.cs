using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DDay.Tests
{
    /// <summary>Devices and accounts: the first-launch login choice, another device, ALTEVEL accounts and their panels.</summary>
    public sealed partial class Game
    {
        /// <summary>The Loading scene's button of that name when it is shown, else null.</summary>
        public static UIButton LoadingChoice(string name)
        {
            Loading loading = UnityEngine.Object.FindObjectOfType<Loading>();
            if (loading == null) return null;
            // Any name other than "GuestBtn" or "FBBtn" picks AEBtn. A button that exists but is
            // inactive in the hierarchy also gives null.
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
            // Only keys that are present are copied, so Dispose can tell a key to delete from a
            // key to restore.
            var device = new DeviceScope(this, DeviceKeys.Where(PlayerPrefs.HasKey).ToDictionary(k => k, k => PlayerPrefs.GetString(k)));
            // Deleted only after the copy above; the reverse order would lose this device's
            // values.
            foreach (string key in DeviceKeys) PlayerPrefs.DeleteKey(key);
            // Must follow the deletion, so the bind state takes the device id of the new device.
            Restarted();
            StartReload();
            // Waits for the Loading scene first, then its guest button. On failure this device is
            // put back before throwing, so later tests do not run as the new one.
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
                    // A key this device lacked is deleted, not set to an empty string.
                    if (own.ContainsKey(key)) PlayerPrefs.SetString(key, own[key]);
                    else PlayerPrefs.DeleteKey(key);
                }
                // Runs after the keys are back, so the bind state carries this device's id again.
                Restarted();
                if (!game.ReloadHome()) throw new InvalidOperationException("the game did not come back to its own player");
            }
        }

        /// <summary>An e-mail address no test used before.</summary>
        public static string NewEmail()
        {
            // "N" formats 32 hex digits without hyphens. The first 12 are kept, giving "p", 12 hex
            // digits, then the domain.
            return "p" + Guid.NewGuid().ToString("N").Substring(0, 12) + "@mail.example.com";
        }

        /// <summary>An ALTEVEL account as the server stores one that registered.</summary>
        public void RegisterAccount(string email, string password)
        {
            string note;
            // Neither the note nor the reply is checked.
            Server.Accounts.Register(new Dictionary<string, string> { { "email", email }, { "password", password } }, out note);
        }

        /// <summary>Whether the server takes that password for that account.</summary>
        public bool AccountAccepts(string email, string password)
        {
            string note;
            // Accepted only when the reply holds an empty ERROR field written in exactly this
            // spacing; any error text counts as refused.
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

        /// <summary>
        /// Starts a new device (see AsNewDevice) and logs it in with that e-mail account from the first-launch choice,
        /// registering the account first. Disposing goes back to this device.
        /// </summary>
        public IDisposable AsNewDeviceLoggedIn(string email, string password)
        {
            RegisterAccount(email, password);
            IDisposable device = AsNewDevice();
            // AsNewDevice has already waited for the login choice to show.
            LoadingChoice("AEBtn").OnClick();
            AELoginPanel.Instance.EmailText.value = email;
            AELoginPanel.Instance.PwdText.value = password;
            AELoginPanel.Instance.OnLoginClick();
            // The device is restored before throwing, as in AsNewDevice.
            if (!RunUntilHome())
            {
                device.Dispose();
                throw new InvalidOperationException("the new device did not log in with " + email);
            }
            return device;
        }
    }
}
