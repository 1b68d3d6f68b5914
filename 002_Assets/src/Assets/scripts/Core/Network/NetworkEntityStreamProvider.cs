/*
 * Splits incoming bytes into framed packets: each frame is a 0xff byte, a 4-byte length and that
 * many payload bytes. Each complete frame becomes a NetworkEntityStream, and outgoing streams are
 * turned back into byte arrays.
 */
using System;
using SwallowNet;

namespace GameServer.Network
{
    internal class NetworkEntityStreamProvider : IDataProvider<NetworkEntityStream>
    {
        public NetworkEntityStreamProvider()
        {
        }

        public NetworkEntityStream CreateData(byte[] buffer, int offset, int count, out int handled)
        {
            throw new NotSupportedException();
        }

        public NetworkEntityStream CreateAsyncData(byte[] buffer, int offset, int count, out int handled)
        {
            // handled ends as 0 for fewer than five bytes, -1 for an incomplete payload, or the
            // frame size; with count 12, length 7 gives 12 and length 8 gives -1.
            handled = 0;

            // 数据格式：ffl---lllllllrrrrrrrr------rrrrr，f-包头，l-数据长度，r-数据
            var i = count;
            if (i < 5) // 传过来的数据不足包头5字节
                return null;
            if (buffer[offset + 0] != 0xff)
                throw new Exception("invalid data.");
            var len = BitConverter.ToInt32(buffer, offset + 1);
            if (len < 0)
                throw new Exception("invalid data.");
            if (len > i - 5) // 不够一个完整包，无法处理
            {
                handled = -1; //后续补数据
                return null;
            }

            var data = new byte[len];
            Buffer.BlockCopy(buffer, offset + 5, data, 0, len);
            handled = len + 5;

            return new NetworkEntityStream(data) {stringLength = len - 4};
        }

        public byte[] CreateBuffer(NetworkEntityStream data)
        {
            // Returns only the stream's bytes; nothing here adds the frame header.
            return data.GetData();
        }
    }
}
