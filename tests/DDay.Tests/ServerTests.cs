using System;
using System.Linq;
using BoomBeach;
using GameServer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using VelveNo.DDay.DataModels;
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
            string content = null;
            send(c => content = c);
            return game.Run(() => content != null, seconds) ? JObject.Parse(content) : null;
        }

        private PlayerStaticInfo LoadPlayer()
        {
            JObject reply = Reply(callback => OnlineActionHelper.LoadPlayer(null, callback));
            Assert.Equal(0, (int)reply["ErrorCode"]);
            return JsonConvert.DeserializeObject<PlayerStaticInfo>(reply["Result"].ToString());
        }

        [Fact]
        public void AnUpgradeChangesWhatTheNextLoadPlayerReturns()
        {
            using (game.AsNewDevice())
            {
                Game.LoadingChoice("GuestBtn").OnClick();
                Assert.True(game.RunThroughLoadingToHome());
                PlayerStaticInfo before = LoadPlayer();
                BaseStation station = before.BaseStations.Single();
                Assert.Null(station.UpgradeCompleteTime);

                JObject upgraded = Reply(callback => OnlineActionHelper.ApplyUpgrade(station.Id, ResourceExpress.From(300, 200, 0, 0, 0), 0, 0, false,
                    ResourceExpress.From(0, 0, 0, 0, 0), callback));

                Assert.Equal(0, (int)upgraded["ErrorCode"]);
                PlayerStaticInfo after = LoadPlayer();
                Assert.Equal(station.Level, after.BaseStations.Single().Level);
                Assert.True(after.BaseStations.Single().UpgradeCompleteTime > GlobalContext.ServerTime.UtcTimestamp);
                Assert.Equal(before.Resource.Gold - 300, after.Resource.Gold);
                Assert.Equal(before.Resource.Wood - 200, after.Resource.Wood);
            }
        }

        [Fact]
        public void ARequestTheClientStatusForbidsNeverReachesTheServer()
        {
            Assert.Equal(ClientStatus.Login, GlobalContext.DDayNetClient.ClientStatus);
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
            Assert.True(game.ReloadHome());
            Assert.Equal(ClientStatus.Login, GlobalContext.DDayNetClient.ClientStatus);
        }
    }
}
