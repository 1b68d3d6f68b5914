namespace GameServer
{
    /// <summary>
    /// State of the connection of DDayNetClient to the game server. Every path that drops the connection
    /// (logout, reload, timeout) sets WaitConnecting and expects Connect() to connect again, and Connect()
    /// only runs when Disconnected: the two are one state.
    /// </summary>
    public enum ClientStatus
    {
        Disconnected = 0,
        WaitConnecting = Disconnected,
        Connecting = 1,
        WaitLogin = 2,
        Login = 3
    }
}
