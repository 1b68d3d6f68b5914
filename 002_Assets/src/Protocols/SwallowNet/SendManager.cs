/*
 * Sends one byte range over a socket with BeginSend, re-issuing the call for the remainder until
 * every byte is sent, then reports the caller's user token through HandleSent. Any exception is
 * passed to OnError. Only one send can be tracked at a time, because the range and progress are
 * held in fields.
 */
using System;
using System.Net.Sockets;

namespace SwallowNet {
    internal class SendManager {
        private int _Offset;
        private int _Count;
        private int _Completed;
        private byte[] _Buffer;
        private Socket _Socket;

        public SendManager(Socket socket)
        {
            _Socket = socket;
        }

        public void Send(byte[] buffer, int offset, int count, object userToken)
        {
            _Completed = 0;
            _Offset = offset;
            _Count = count;
            _Buffer = buffer;

            Send(userToken);
        }

        public void Send(byte[] buffer, object userToken)
        {
            Send(buffer, 0, buffer.Length, userToken);
        }

        private void Send(object userToken)
        {
            _Socket.BeginSend(_Buffer, _Offset + _Completed, _Count - _Completed, SocketFlags.None, ProcessSend, userToken);
        }

        private void ProcessSend(IAsyncResult ar)
        {
            try
            {
                int count = _Socket.EndSend(ar);
                if (!ar.IsCompleted)
                    throw new Exception("not completed");

                // A partial send continues from _Offset + _Completed: 100 bytes that go out as 60
                // and then 40 take two BeginSend calls, and HandleSent fires after the second one.
                if (count + _Completed < _Count)
                {
                    _Completed += count;
                    Send(ar.AsyncState);
                }
                else
                {
                    HandleSent(ar.AsyncState);
                }
            }
            catch (Exception e)
            {
                OnError(e);
            }
        }

        /// <summary>
        /// Reset detaches both handlers and clears progress, while Init clears the range and leaves
        /// the handlers in place.
        /// </summary>
        public void Reset()
        {
            OnError = null;
            HandleSent = null;
            _Completed = 0;
        }

        public void Init()
        {
            _Completed = 0;
            _Offset = 0;
            _Count = 0;
        }

        internal Action<Exception> OnError { get; set; }

        internal HandleSentHandler HandleSent { get; set; }
    }
}
