namespace GameServer
{
    /// <summary>
    /// State of the connection of DDayNetClient to the game server.
    /// </summary>
    public enum ClientStatus
    {
        Disconnected = 0,
        Connecting = 1,
        WaitConnecting = 2,
        WaitLogin = 3,
        Login = 4
    }
}
