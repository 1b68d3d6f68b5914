namespace VelveNo.DDay.DataModels
{
    /// <summary>
    ///     Reply of the LoadPlayer command
    /// </summary>
    public class LoadPlayerData
    {
        /// <summary>
        /// ErrorCode and Result arrive together in the reply to LoadPlayer.
        /// </summary>
        public int ErrorCode;
        public PlayerStaticInfo Result;
    }
}
