namespace GameServer
{
    /// <summary>
    /// Platform of the client; the numbers are UnityEngine.RuntimePlatform's, which the requests send as "Platform".
    /// </summary>
    public enum PlatformType
    {
        Android = 11
    }
}
