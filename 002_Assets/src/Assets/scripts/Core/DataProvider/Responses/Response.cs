/*
 * Base for the reply classes: a DDayError code sent as a 2-byte short ahead of any subclass
 * fields, which is why subclasses call the base methods first.
 */
using GameServer.Network;

namespace GameServer.Responses
{
    internal class Response : NetworkEntity
    {
        public DDayError ErrorCode = DDayError.None;

        public Response()
        {
        }

        public override void ReadFromStream(NetworkEntityStream stream)
        {
            ErrorCode = (DDayError) stream.ReadShort();
        }

        public override void WriteToStream(NetworkEntityStream stream)
        {
            stream.WriteShort((short) ErrorCode);
        }
    }
}
