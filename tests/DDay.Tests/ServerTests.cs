using System;
using System.Linq;
using GameServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace DDay.Tests
{
    /// <summary>The server stand-in's exchanges with the game's own DDayNetClient and OnlineActionHelper, as GlobalContext joins them.</summary>
    [Collection("Game")]
    public class ServerTests
    {
        private readonly Game game;

        public ServerTests(Game game)
        {
            this.game = game;
        }

        /// <summary>Sends a command through the game's client and runs frames until its reply; null when none came.</summary>
        private JObject Reply(Action<Action<string>> send, double seconds = 10)
        {
            // The callback given to send stores the raw reply text. Frames run until that text is
            // set or the time runs out, so a missing reply yields null instead of a parse of null.
            string content = null;
            send(c => content = c);
            return game.Run(() => content != null, seconds) ? JObject.Parse(content) : null;
        }

        [Fact]
        public void ARequestTheClientStatusForbidsNeverReachesTheServer()
        {
            Assert.Equal(ClientStatus.Login, GlobalContext.DDayNetClient.ClientStatus);
            // The server log already holds earlier lines, and skipping this many keeps the checks
            // to what follows the logout.
            int seen = game.ServerLog.Length;
            OnlineActionHelper.Logout();
            Assert.Equal(ClientStatus.WaitConnecting, GlobalContext.DDayNetClient.ClientStatus);
            Assert.True(game.ServerSawSince(seen, "logged out", 5));

            bool answered = false;
            OnlineActionHelper.LoadPlayer(null, c => answered = true);
            GlobalContext.DDayNetClient.SendCommand(DDayCommand.Time, string.Empty, new Action<string>(c => answered = true));
            JObject status = Reply(callback => OnlineActionHelper.GetBindStatus(string.Empty, SystemInfo.deviceUniqueIdentifier, callback));

            Assert.Equal(0, (int)status["ErrorCode"]);
            Assert.False(answered);
            string[] log = game.ServerLog.Skip(seen).ToArray();
            Assert.Contains(log, l => l.Contains("GetBindStatus"));
            Assert.DoesNotContain(log, l => l.Contains("LoadPlayer") || l.Contains(" Time "));
            // ReloadHome logs the client back in, which brings the status back to Login.
            Assert.True(game.ReloadHome());
            Assert.Equal(ClientStatus.Login, GlobalContext.DDayNetClient.ClientStatus);
        }
    }
}
