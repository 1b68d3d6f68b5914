using GameServer.Network;

namespace GameServer.Responses
{
    /// <summary>
    /// Only the inherited ErrorCode short is written and read for this reply.
    /// </summary>
    internal class UpdateResourceIslandResponse : Response
    {
        public UpdateResourceIslandResponse()
        {
        }
    }
}
