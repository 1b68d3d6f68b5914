/*
 * Names the numeric command ids. Each member has an explicit value, running without gaps from 0 to
 * 41, so reordering members changes no id.
 */
namespace GameServer
{
    /// <summary>
    /// Command id written after the flag of every request frame; the game server uses the same numbers.
    /// </summary>
    public enum DDayCommand
    {
        /// <summary>
        /// Zero is also the default value of an unassigned DDayCommand field or array element.
        /// </summary>
        None = 0,
        Login = 1,
        LoadPlayer = 2,
        Time = 3,
        GetBindStatus = 4,
        Binding = 5,
        Create = 6,
        RemoveNaturalResource = 7,
        Cancel = 8,
        Upgrade = 9,
        CompleteIt = 10,
        Gather = 11,
        Move = 12,
        CreateForce = 13,
        DynamicInfo = 14,
        CollectResource = 15,
        CollectDailyReward = 16,
        RefreshEnemyPlayer = 17,
        BeginIslandCombat = 18,
        EndIslandCombat = 19,
        GetCombatList = 20,
        DetectIsland = 21,
        CollectAchievementReward = 22,
        DownloadRank = 23,
        RefreshInvadeLogsStatus = 24,
        CollectInvadeLogAward = 25,
        BuyGoods = 26,
        CollectIslandDiamond = 27,
        Logout = 28,
        Leader = 29,
        BuyWorker = 30,
        EditPlayerName = 31,
        RemoveNaturalResourceFromResourceIsland = 32,
        RateUs = 33,
        ProductGem = 34,
        CancelProductGem = 35,
        CompleteGem = 36,
        OpenGemstone = 37,
        CompoundGem = 38,
        UpgradeIdol = 39,
        RefreshResourceIsland = 40,
        /// <summary>
        /// This is the highest id in use, so a new command needs a number not listed here.
        /// </summary>
        UpdateResourceIsland = 41
    }
}
