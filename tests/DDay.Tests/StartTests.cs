using System.Linq;
using Xunit;

namespace DDay.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        private readonly Game game;

        public StartTests(Game game)
        {
            this.game = game;
        }

        [Fact]
        public void StartLogsInDownloadsTheConfigsAndShowsThePlayersHomeIsland()
        {
            Assert.True(game.Started);
            string[] log = game.ServerLog;
            string[] steps = { "config/address", "GetBindStatus", "Login", "Time", "Config/VersionManager_1_2_3_0", "Config/GemTechnologyConfig", "LoadPlayer" };
            int at = 0;
            foreach (string step in steps)
            {
                int found = System.Array.FindIndex(log, at, l => l.Contains(step));
                Assert.True(found >= 0, "the server never saw " + step + " after line " + at);
                at = found;
            }
            Assert.Equal("HomeIslands", UnityEngine.Application.loadedLevelName);
            int buildings = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.Count;
            Assert.True(buildings > 0);
            Assert.Equal(buildings, Islands.buildingList.Count(b => b != null && b.Properties.Type != 0));
        }
    }
}
