namespace GameServer
{
    /// <summary>
    /// Error code of the entity responses (Int16 on the wire) and of the server's notifications
    /// (sent as decimal text); the game server uses the same numbers.
    /// </summary>
    public enum DDayError : short
    {
        None = 0,
        Unknown = 1,
        PlayerInAttacked = 2,
        PlayerKeepOnline = 3,
        KickedByAttacked = 4,
        CombatEnd = 5,
        KickUser = 6,
        // the code the Login reply carries when the game must be updated
        ForceUpdate = 32
    }
}
