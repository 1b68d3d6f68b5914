namespace GameServer
{
    /// <summary>
    /// Kind of rank list asked for with DownloadRank ("Type", an int on the wire).
    /// </summary>
    public enum DDayRankType
    {
        Global = 0,
        Local = 1
    }
}
