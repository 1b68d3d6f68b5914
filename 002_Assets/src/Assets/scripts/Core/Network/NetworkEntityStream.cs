/*
 * Wraps a MemoryStream as a sequential binary reader and writer for network messages. Fixed-size
 * values go through BitConverter in the host's byte order; strings and byte arrays carry a 4-byte
 * length prefix, with -1 for null. An expected length, set by some constructors, bounds Write and
 * drives IsCompleted and LackBytesCount. Reads and writes share one position, so a stream that has
 * been written must be rewound with Reset before it is read.
 */
using System;
using System.IO;
using System.Text;

namespace GameServer.Network
{
    public class NetworkEntityStream
    {
        /// <summary>
        /// 内部存储
        /// </summary>
        private MemoryStream _Stream;
        /// <summary>
        /// 期望长度
        /// </summary>
        private Int32 _ExpectLength;
        /// <summary>
        /// Set by NetworkEntityStreamProvider to the payload length minus four; this class never
        /// reads it.
        /// </summary>
        public Int32 stringLength;

        #region Static-Method

        /// <summary>
        /// Preallocates len bytes and expects exactly len, so Write throws once more than len bytes
        /// have been written.
        /// </summary>
        internal NetworkEntityStream(Int32 len)
        {
            this._ExpectLength = len;
            this._Stream = new MemoryStream(len);
        }

        /// <summary>
        /// Wraps the slice read-only; _ExpectLength stays 0, so IsCompleted holds only at position
        /// 0.
        /// </summary>
        internal NetworkEntityStream(Byte[] buffer, Int32 offset, Int32 count)
        {
            _Stream = new MemoryStream(buffer, offset, count, false);
        }

        public NetworkEntityStream(byte[] data)
        {
            _ExpectLength = data.Length;
            _Stream = new MemoryStream(data);
        }

        /// <summary>
        /// Growable, with Int32.MaxValue as the expected length, so Write's length check
        /// effectively never fires.
        /// </summary>
        public NetworkEntityStream()
        {
            _ExpectLength = Int32.MaxValue;
            _Stream = new MemoryStream();
        }

        #endregion

        /// <summary>
        /// Bytes still expected: an expected length of 20 at position 12 gives 8.
        /// </summary>
        public Int32 LackBytesCount { get { return this._ExpectLength - (Int32)this._Stream.Position; } }

        /// <summary>
        /// 重置读取进度
        /// </summary>
        public void Reset()
        {
            // Only moves the position to 0; contents and length stay, so later writes overwrite
            // from the start.
            this._Stream.Seek(0L, SeekOrigin.Begin);
        }

        internal Boolean IsCompleted()
        {
            return this._Stream.Position == this._ExpectLength;
        }

        public void Write(Byte[] buffer, Int32 offset, Int32 count)
        {
            this._Stream.Write(buffer, offset, count);
            // The check runs after writing, so the excess bytes are already in the stream when
            // this throws.
            if (this._Stream.Position > this._ExpectLength)
                throw new Exception("invalid packet length.");
        }

        public Byte[] GetBuffer()
        {
            // MemoryStream.GetBuffer returns the whole underlying array, possibly longer than
            // Length, and throws for streams that wrap a caller's array.
            return this._Stream.GetBuffer();
        }

        public Byte[] GetData()
        {
            var bytes = new Byte[this._Stream.Length];
            // Copies exactly Length bytes, dropping spare capacity; through GetBuffer it needs a
            // stream from the len or parameterless constructor.
            Buffer.BlockCopy(this._Stream.GetBuffer(), 0, bytes, 0, (Int32)this._Stream.Length);
            return bytes;
        }

        public Int32 Length
        {
            get
            {
                return (Int32)this._Stream.Length;
            }
        }

        public Boolean CanReadMore()
        {
            return this._Stream.Position < this._Stream.Length;
        }

        public byte ReadByte()
        {
            // At the end of the stream MemoryStream.ReadByte returns -1, which this cast turns
            // into 255.
            return (byte)this._Stream.ReadByte();
        }

        public void WriteByte(byte value)
        {
            this._Stream.WriteByte(value);
        }

        public void WriteNullableInt(Int32? value)
        {
            // A null value costs one byte (0); a present value costs five: a 1 byte, then the int.
            WriteBoolean(value.HasValue);
            if (value.HasValue)
                WriteInt(value.Value);
        }

        public Int32? ReadNullableInt()
        {
            if (ReadBoolean())
                return ReadInt();
            return null;
        }

        public short ReadShort()
        {
            var bytes = new Byte[2];
            // If fewer than two bytes remain, Read fills fewer and the rest of the array stays
            // zero; ReadInt, ReadLong, ReadFloat and ReadDouble behave the same way.
            this._Stream.Read(bytes, 0, 2);
            // BitConverter uses the host's byte order, so on a little-endian machine 1 is written
            // as 01 00.
            return BitConverter.ToInt16(bytes, 0);
        }

        public void WriteShort(short value)
        {
            var bytes = BitConverter.GetBytes(value);
            _Stream.Write(bytes, 0, bytes.Length);
        }

        public int ReadInt()
        {
            var bytes = new Byte[4];
            _Stream.Read(bytes, 0, 4);
            return BitConverter.ToInt32(bytes, 0);
        }
        public void WriteInt(int value)
        {
            var bytes = BitConverter.GetBytes(value);
            _Stream.Write(bytes, 0, bytes.Length);
        }

        public long ReadLong()
        {
            var bytes = new Byte[8];
            _Stream.Read(bytes, 0, 8);
            return BitConverter.ToInt64(bytes, 0);
        }
        public void WriteLong(long value)
        {
            var bytes = BitConverter.GetBytes(value);
            _Stream.Write(bytes, 0, bytes.Length);
        }

        public string ReadString()
        {
            var length = this.ReadInt();
            // -1 is WriteString's null marker; a length of 0 yields an empty string.
            if (length == -1)
                return null;
            // With 10 bytes left, a length of 12 throws.
            CheckReadLength(length);
            var bytes = new Byte[length];
            this._Stream.Read(bytes, 0, length);
            return Encoding.UTF8.GetString(bytes, 0, length);
        }

        /// <summary>
        /// The byte length comes from the caller instead of from a prefix in the stream.
        /// </summary>
        public string ReadString(int len)
        {
            if (len == -1)
                return null;
            CheckReadLength(len);
            var bytes = new Byte[len];
            this._Stream.Read(bytes, 0, len);
            return Encoding.UTF8.GetString(bytes, 0, len);
        }

        public void WriteString(string value)
        {
            if (value == null)
                this.WriteInt(-1);
            else
            {
                // The prefix is the UTF-8 byte count: "é" takes two bytes.
                var bytes = Encoding.UTF8.GetBytes(value);
                this.WriteInt(bytes.Length);
                this._Stream.Write(bytes, 0, bytes.Length);
            }
        }

        public Byte[] ReadByteArray()
        {
            var length = this.ReadInt();
            if (length == -1)
                return null;
            CheckReadLength(length);
            var bytes = new Byte[length];
            this._Stream.Read(bytes, 0, length);
            return bytes;
        }

        private void CheckReadLength(Int32 length)
        {
            // Measured against the bytes remaining from the current position, not the whole
            // stream.
            if (length < 0 || length > this._Stream.Length - this._Stream.Position)
                throw new Exception("invalid packet length.");
        }

        public void WriteByteArray(Byte[] bytes)
        {
            // Reads bytes.Length directly, so this overload needs a non-null array; only the
            // three-argument overload emits the -1 marker.
            this.WriteByteArray(bytes, 0, bytes.Length);
        }

        public void WriteByteArray(Byte[] bytes, Int32 offset, Int32 count)
        {
            if (bytes == null)
                this.WriteInt(-1);
            else
            {
                // The prefix is count, so the reader gets only the slice.
                this.WriteInt(count);
                this._Stream.Write(bytes, offset, count);
            }
        }

        public DateTime ReadDateTime()
        {
            var ticks = this.ReadLong();
            // Only Ticks travel, so the result has DateTimeKind.Unspecified whatever the sender's
            // Kind was.
            var dt = new DateTime(ticks);
            return dt;
        }

        public void WriteDateTime(DateTime value)
        {
            this.WriteLong(value.Ticks);
        }

        public float ReadFloat()
        {
            var bytes = new Byte[4];
            this._Stream.Read(bytes, 0, 4);
            return BitConverter.ToSingle(bytes, 0);
        }

        public void WriteFloat(float value)
        {
            var bytes = BitConverter.GetBytes(value);
            this._Stream.Write(bytes, 0, bytes.Length);
        }

        public double ReadDouble()
        {
            var bytes = new Byte[8];
            this._Stream.Read(bytes, 0, 8);
            return BitConverter.ToDouble(bytes, 0);
        }

        public void WriteDouble(double value)
        {
            var bytes = BitConverter.GetBytes(value);
            this._Stream.Write(bytes, 0, bytes.Length);
        }

        public void WriteBoolean(bool value)
        {
            if (value)
                this.WriteByte(1);
            else
                this.WriteByte(0);
        }

        public bool ReadBoolean()
        {
            // Any non-zero byte reads as true.
            return (this.ReadByte() != 0);
        }

        #region Entity

        public T ReadEntity<T>() where T : NetworkEntity, new()
        {
            // Reads from the current position, so entities must be read in the order they were
            // written.
            T entity = new T();
            entity.ReadFromStream(this);
            return entity;
        }

        #endregion
    }
}
