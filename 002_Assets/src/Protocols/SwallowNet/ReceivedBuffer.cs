/*
 * Fixed-size receive buffer tracked as a window. Offset is where the unhandled bytes start, Count
 * is how many there are, and Remain is the free space after them. Recv grows the window after
 * bytes are written at Offset + Count, Handle consumes bytes from its front, and MoveData compacts
 * it.
 */
using System;
using System.IO;

namespace SwallowNet
{
    // 
    // InternalBuffer  |   Count   |    Remain    |
    //      |              |                   |
    //      +-- Offset ----+                   |
    //      |                                  |
    //      +---- Length ----------------------+
    //
    
    internal class ReceivedBuffer
    {
        private byte[] _Buffer;

        private MemoryStream _Stream;

        public ReceivedBuffer(int length)
        {
            _Buffer = new byte[length];
            _Stream = new MemoryStream(_Buffer);
        }

        public byte[] InternalBuffer
        {
            get { return _Buffer; }
        }

        public int Offset { get; internal set; }

        public int Count { get; internal set; }

        public int Length
        {
            get { return _Buffer.Length; }
        }

        public int Remain
        {
            get { return Length - Offset - Count; }
        }

        internal void Recv(int count)
        {
            Count += count;
        }

        /// <summary>
        /// Throws when more is consumed than was received, e.g. Handle(12) with Count 10, and by
        /// then Offset has already advanced.
        /// </summary>
        internal void Handle(int count)
        {
            Offset += count;
            Count -= count;
            if (Count < 0)
            {
                throw new Exception("out of range.");
            }
        }

        /// <summary>
        /// Compacts only when the window is empty or reaches the buffer end. With Length 1024,
        /// Offset 1000 and Count 24, the 24 bytes move to index 0 and Remain becomes 1000; data
        /// that ends before the buffer end stays where it is.
        /// </summary>
        internal void MoveData()
        {
            if (Count == 0)
            {
                Offset = 0;
            }
            else if (Offset + Count == Length)
            {
                Buffer.BlockCopy(_Buffer, Offset, _Buffer, 0, Count);
                Offset = 0;
            }
        }

        internal void Reset()
        {
            Offset = Count = 0;
        }

        internal void PrepareToHandle()
        {
            _Stream.Position = Offset;
        }
    }
}
