/*
 * Runs a continuous asynchronous receive loop on one socket. Each completed read is appended to a
 * ReceivedBuffer, and HandleRecv is offered the unconsumed bytes repeatedly until it cannot take
 * more. The next read is then posted after the leftover bytes. Any failure, including the peer
 * closing the connection, is reported through OnError, and no further read is started.
 */
using System;
using System.Net.Sockets;

namespace SwallowNet {
    internal class ReceiveManager {
        private Socket _Socket;

        private const int DefaultBufferLength = 1024 * 64;

        private int _Offset = 0;

        private ReceivedBuffer _Buffer = new ReceivedBuffer(DefaultBufferLength);

        public ReceiveManager(Socket socket)
        {
            _Socket = socket;
        }

        internal void StartReceive()
        {
            try
            {
                // Reads land after any bytes kept from the previous pass and fill the rest of the
                // buffer.
                _Socket.BeginReceive(_Buffer.InternalBuffer, _Offset, _Buffer.InternalBuffer.Length - _Offset, SocketFlags.None, ProcessReceive, null);
            }
            catch (Exception e)
            {
                OnError(e);
            }
        }

        private void ProcessReceive(IAsyncResult ar)
        {
            try
            {
                int count = _Socket.EndReceive(ar);
                // A zero-byte read means the remote side closed the connection; throwing routes it
                // to OnError.
                if (count == 0)
                {
                    AEDebugger.Info("socket closed");
                    throw new Exception("socket closed.");
                }

                if (!ar.IsCompleted)
                {
                    AEDebugger.Info("not completed");
                    throw new Exception("not completed");
                }

                _Buffer.Recv(count);

                while (true)
                {
                    _Buffer.PrepareToHandle();
                    int handledCount;
                    //回调消息解析方法
                    HandleRecv(_Buffer.InternalBuffer, _Buffer.Offset, _Buffer.Count, out handledCount);
                    // The handler returns -1 for a partial message; this is treated as zero bytes
                    // consumed, so the loop exits and waits for more data.
                    if(handledCount == -1)
                    {
                        //不是完整数据
                        handledCount = 0;
                        _Offset = _Buffer.Count;
                    }
                    _Buffer.Handle(handledCount);

                    if (handledCount == 0)
                    {
                        // 剩余数据不足以处理   
                        break;
                    }
                    else
                    {
                        // Example: 30 bytes hold a 10-byte message and a partial one. The first
                        // pass consumes 10, the second returns -1, and 20 bytes stay for the next
                        // read.
                        if (_Buffer.Count == 0)
                        {
                            // 全部处理完成
                            _Offset = 0;
                            break;
                        }
                        // 剩余数据未全部处理完，还可继续
                    }
                }

                _Buffer.MoveData();
                // The next read starts right after the leftover bytes, so the rest of a split
                // message is appended to them.
                _Offset = _Buffer.Offset + _Buffer.Count;
                StartReceive();
            }
            catch (Exception e)
            {
                AEDebugger.Info("Client Error:" + e.Message.ToString());
                OnError(e);
            }

        }

        public void Reset()
        {
            _Socket = null;
            HandleRecv = null;
            _Buffer.Reset();
        }

        public void Init()
        {
        }

        /// <summary>
        /// This is invoked without a null check, so it must be assigned before StartReceive.
        /// </summary>
        internal Action<Exception> OnError { get; set; }

        internal HandleRecvHandler HandleRecv { get; set; }
    }


}
