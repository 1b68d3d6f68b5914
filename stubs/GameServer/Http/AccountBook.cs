// Stand-in for the ALTEVEL account server.
// The ALTEVEL accounts of AELoginHelper (register, log in, forgotten password, change password), kept in
// accounts.json with SHA-256 password hashes. The encrypted "message" parameter is read as AELoginHelper writes it:
// AES-128-CBC (PKCS7), key = IV = the 16 characters the client inserted into the base64 at index (length-16) % 16.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DDay.Server
{
    public class AccountBook
    {
        public class Account
        {
            public string Email;
            public string Hash;
        }

        readonly string _file;
        readonly Dictionary<string, Account> _accounts;
        readonly object _sync = new object();

        public AccountBook(string dataFolder)
        {
            _file = Path.Combine(dataFolder, "accounts.json");
            _accounts = File.Exists(_file)
                ? JsonConvert.DeserializeObject<Dictionary<string, Account>>(File.ReadAllText(_file)) ?? new Dictionary<string, Account>()
                : new Dictionary<string, Account>();
        }

        static string Reply(string error, string code)
        {
            return new JObject { ["ERROR"] = error, ["ERRORCODE"] = code }.ToString(Formatting.None);
        }

        static readonly string Success = Reply(string.Empty, string.Empty);

        /// <summary>Decrypts the message parameter into its name=value pairs (not escaped inside), or null.</summary>
        public static Dictionary<string, string> Decrypt(string message)
        {
            if (string.IsNullOrEmpty(message) || message.Length < 16)
                return null;
            var index = (message.Length - 16) % 16;
            var key = Encoding.UTF8.GetBytes(message.Substring(index, 16));
            var cipher = Convert.FromBase64String(message.Remove(index, 16));
            using (var aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                using (var decryptor = aes.CreateDecryptor(key, key))
                {
                    var plain = Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
                    var values = new Dictionary<string, string>(StringComparer.Ordinal);
                    foreach (var pair in plain.Split('&'))
                    {
                        var equals = pair.IndexOf('=');
                        if (equals > 0)
                            values[pair.Substring(0, equals)] = pair.Substring(equals + 1);
                    }
                    return values;
                }
            }
        }

        static string Hash(string password)
        {
            return Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(password)));
        }

        static string KeyOf(string email)
        {
            return (email ?? string.Empty).Trim().ToLowerInvariant();
        }

        void Save()
        {
            GameWorld.Write(_file, JsonConvert.SerializeObject(_accounts, Formatting.Indented));
        }

        bool Matches(Account account, string password)
        {
            return account != null && password != null && account.Hash == Hash(password);
        }

        Account Find(string email)
        {
            Account account;
            return _accounts.TryGetValue(KeyOf(email), out account) ? account : null;
        }

        /// <summary>aeuserRegister: email, password; 4002 when the address is registered.</summary>
        public string Register(Dictionary<string, string> values, out string note)
        {
            string email, password;
            values.TryGetValue("email", out email);
            values.TryGetValue("password", out password);
            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
            {
                note = "register: email or password missing";
                return Reply("email and password are needed", "4000");
            }
            lock (_sync)
            {
                if (Find(email) != null)
                {
                    note = "register " + email + ": already registered";
                    return Reply("The email address is already registered", "4002");
                }
                _accounts[KeyOf(email)] = new Account { Email = email.Trim(), Hash = Hash(password) };
                Save();
            }
            note = "register " + email + ": ok";
            return Success;
        }

        /// <summary>aeuserLogin: account, password; 4001 for an unknown account or a wrong password.</summary>
        public string Login(Dictionary<string, string> values, out string note)
        {
            string email, password;
            values.TryGetValue("account", out email);
            values.TryGetValue("password", out password);
            lock (_sync)
            {
                var account = Find(email);
                if (!Matches(account, password))
                {
                    note = "log in " + email + ": " + (account == null ? "unknown account" : "wrong password");
                    return Reply("The account or password is wrong", "4001");
                }
            }
            note = "log in " + email + ": ok";
            return Success;
        }

        /// <summary>aeuserPassword: email; 4004 for an unknown account. No mail is sent from here; the request is logged.</summary>
        public string ForgotPassword(string email, out string note)
        {
            lock (_sync)
            {
                if (Find(email) == null)
                {
                    note = "forgotten password of " + email + ": unknown account";
                    return Reply("Account doesn't exist", "4004");
                }
            }
            note = "forgotten password of " + email + ": the reset would be mailed to " + email;
            return Success;
        }

        /// <summary>aeuserChangePass: email, oldpw, newpw; 4003 when the old password is wrong, 4004 for an unknown account.</summary>
        public string ChangePassword(Dictionary<string, string> values, out string note)
        {
            string email, oldPassword, newPassword;
            values.TryGetValue("email", out email);
            values.TryGetValue("oldpw", out oldPassword);
            values.TryGetValue("newpw", out newPassword);
            lock (_sync)
            {
                var account = Find(email);
                if (account == null)
                {
                    note = "change password of " + email + ": unknown account";
                    return Reply("Account doesn't exist", "4004");
                }
                if (!Matches(account, oldPassword))
                {
                    note = "change password of " + email + ": wrong old password";
                    return Reply("The original password is incorrect", "4003");
                }
                if (string.IsNullOrEmpty(newPassword))
                {
                    note = "change password of " + email + ": no new password";
                    return Reply("A new password is needed", "4000");
                }
                account.Hash = Hash(newPassword);
                Save();
            }
            note = "change password of " + email + ": ok";
            return Success;
        }

        public static string Malformed()
        {
            return Reply("The message could not be read", "4000");
        }
    }
}
