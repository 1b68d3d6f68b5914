/*
 * Wraps a connected socket in a typed message session. Outgoing TData values pass through a
 * QueueTask, are turned into bytes by the data provider and handed to a SendManager. Bytes from a
 * ReceiveManager are turned back into TData and raised through Read. The constructor wires both
 * managers' callbacks to this class, so any reported error disposes the session, and each
 * completed send wakes the queue before Write is raised. Start must be called before anything is
 * received, and Dispose tears down once, closing the socket and raising Close.
 */
using System;
using System.Net.Sockets;

namespace SwallowNet {
    /// <summary>
    /// Picks the provider method HandleRecv uses: CreateData for Synchronous, CreateAsyncData for
    /// Asynchronous.
    /// </summary>
    public enum DataReadMethod {
        Synchronous,
        Asynchronous
    }

    public abstract class ProtocolSession<TDataProvider, TData> : IConnectionSession where TDataProvider : IDataProvider<TData> {
        #region base member
        private Socket _Socket;
        private bool _Disposed = false;

        private ReceiveManager _RecvManager;
        private SendManager _SendManager;

        private TDataProvider _DataProvider;

        private QueueTask<SendInfo<TData>> _SendTask;

        public ProtocolSession(Socket socket)
        {
            _RecvManager = CreateNewSaeaForReceive(socket);
            _RecvManager.OnError = OnError;
            _RecvManager.HandleRecv = HandleRecv;

            _SendManager = CreateNewSaeaForSend(socket);
            _SendManager.OnError = OnError;
            _SendManager.HandleSent = OnWrite;

            // Activator builds the provider through its parameterless constructor, so a
            // TDataProvider without one makes this constructor throw.
            _DataProvider = Activator.CreateInstance<TDataProvider>();

            // Asynchronous stays the default until a caller sets DataReadMethod.
            DataReadMethod = DataReadMethod.Asynchronous;

            _Socket = socket;

            _SendTask = new QueueTask<SendInfo<TData>>();
            // Each queued SendInfo is handed to StartSending.
            _SendTask.Work = StartSending;
        }

        public event ConnectionSessionCloseHandler Close;

        public event ProtocolSessionReadHandler<TData> Read;

        public event ProtocolSessionWriteHandler Write;

        private void OnError(Exception e)
        {
            Dispose();
        }

        public void Start()
        {
            _RecvManager.StartReceive();
        }

        private void OnClose()
        {
            if (Close != null)
            {
                Close.Invoke(this);
            }
        }

        public void Dispose()
        {
            // Dispose can be reached from either manager's OnError, from StartSending and from
            // callers. The lock and flag let only the first call continue, so Close is raised at
            // most once.
            lock (this)
            {
                if (_Disposed) { return; }

                _Disposed = true;
            }
            try
            {
                _SendTask.Cancel();
                // Clearing Work after Cancel drops the queue's reference to StartSending.
                _SendTask.Work = null;
            }
            catch(Exception e) { }   

            try
            {
                _Socket.Close();
            }
            catch (Exception e) { }

            OnClose();
        }

        private static ReceiveManager CreateNewSaeaForReceive(Socket socket)
        {
            ReceiveManager result = new ReceiveManager(socket);

            return result;
        }

        private static SendManager CreateNewSaeaForSend(Socket socket)
        {
            SendManager result = new SendManager(socket);

            return result;
        }
        #endregion

        public bool IsConnected
        {
            get
            {
                return _Socket.Connected;
            }
        }

        public object Tag { get; set; }

        protected TDataProvider DataProvider
        {
            get { return _DataProvider; }
        }

        public DataReadMethod DataReadMethod { get; set; }

        /// <summary>
        /// Turns one queued item into bytes and passes them, with its token, to SendManager.Send.
        /// Any exception goes to OnError, which disposes the session.
        /// </summary>
        private bool StartSending(SendInfo<TData> info)
        {
            try
            {
                byte[] bytes = _DataProvider.CreateBuffer(info.Data);

                _SendManager.Send(bytes, info.UserToken);
            }
            catch (Exception e)
            {
                OnError(e);
            }
            return false;
        }

        /// <summary>
        /// The receive manager calls this with its buffer. The provider method chosen by
        /// DataReadMethod sets handled, and Read is raised only when that method returns a non-null
        /// object.
        /// </summary>
        private void HandleRecv(byte[] buffer, int offset, int count, out int handled)
        {
            TData dataObj;
            if (this.DataReadMethod == DataReadMethod.Synchronous)
            {
                dataObj = _DataProvider.CreateData(buffer, offset, count, out handled);
            }
            else
            {
                dataObj = _DataProvider.CreateAsyncData(buffer, offset, count, out handled);
            }

            if (dataObj != null)
            {
                OnRead(dataObj);
            }
        }

        private void OnRead(TData data)
        {
            if (Read != null)
            {
                Read(this, data);
            }
        }

        private void OnWrite(object userToken)
        {
            // The queue is woken without an item on every completed send, before Write is raised.
            _SendTask.Wakeup();
            if (Write != null)
            {
                Write(this, userToken);
            }
        }

        /// <summary>
        /// Data is not sent here. It is packed with its token into a SendInfo and passed to the
        /// queue, and StartSending does the actual send.
        /// </summary>
        public void NetworkWrite(TData data, object userToken)
        {
            SendInfo<TData> info = new SendInfo<TData>()
            {
                Data = data,
                UserToken = userToken,
            };
            _SendTask.Wakeup(info);
        }

        public void NetworkWrite(TData data)
        {
            NetworkWrite(data, null);
        }
    }

    /// <summary>
    /// Holds one pending write, its data and caller token, while it waits in the send queue.
    /// </summary>
    internal class SendInfo<TData> {
        public TData Data;

        public object UserToken;

        public int Completed = 0;
    }
}
