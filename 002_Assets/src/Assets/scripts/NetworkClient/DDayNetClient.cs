/*
 * Client for a flag-matched request/response socket protocol. Send gives each request a rising
 * flag number and stores its callback under that flag, and DataReceived routes the server's reply
 * with the same flag back to that callback. Connect must run first: it clears pending requests,
 * starts a background thread that checks for expired requests once a second, and stores a
 * connect-timeout entry under key -100. Replies are either compressed JSON text or compressed
 * binary entities decoded into the callback's response type. Flag 0 carries server notifications.
 * Callbacks can also be invoked from the timeout thread.
 */
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using GameServer.DataObjects;
using GameServer.Network;
using GameServer.Responses;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ionic;

namespace BoomBeach
{
    internal class DDayNetClient
    {
        public ClientStatus ClientStatus = ClientStatus.Disconnected;
        /// <summary>
        /// Incremented under lock(this) in Send, so flags start at 1 and never use 0, which
        /// DataReceived treats as a notification.
        /// </summary>
        int _Flag = 0;
        ClientSession _Session = null;
        /// <summary>
        /// Holds pending requests by flag, plus key -100 for the connect attempt. Every access
        /// locks it because senders, socket callbacks and the timeout thread all share it.
        /// </summary>
        Dictionary<int, RequestRecord> _Callbacks = new Dictionary<int, RequestRecord>();
        /// <summary>
        /// The timeout loop runs only while this field refers to its own thread. Setting it to null
        /// in Connect or Dispose ends the old loop after its current pass.
        /// </summary>
        Thread _RequestCheckThread;
        /// <summary>
        /// Set by Dispose so the SessionClosed that follows does not raise Disconnected.
        /// </summary>
        bool _manuallyDisconnected = false;

        public event DDayClientDisconncetedEventHandler Disconnected;

        public event DDayNetClientConncetedEventHandler Connected;

        public event DDayNotificationEventHandler Notified;

        /// <summary>
        /// Expires at most one request per pass, with one pass a second. Five requests that all
        /// expire together therefore take about five seconds to be reported.
        /// </summary>
        void CheckRequestTimeout()
        {
            while (_RequestCheckThread == Thread.CurrentThread)
            {
                Thread.Sleep(1000);
                int nRequestTimeOut = 0;
                Delegate callback = null;
                DDayCommand command;
                lock (_Callbacks)
                {
                    // When no entry is older than 60 seconds, FirstOrDefault returns a default
                    // pair with a null Value, and the loop skips to the next pass.
                    var data = _Callbacks.FirstOrDefault(x => DateTime.Now.Subtract(x.Value.RequestTime) > TimeSpan.FromSeconds(60));
                    if (data.Value == null)
                    {
                        continue;
                    }
                    nRequestTimeOut = data.Key;
                    callback = data.Value.Callback;
                    command = data.Value.Command;
                    if (nRequestTimeOut != 0)
                    {
                        _Callbacks.Remove(nRequestTimeOut);
                    }
                }
                //超时处理
                if (callback != null && command != DDayCommand.DownloadRank)
                {
                    // The callback's parameter count decides how the timeout is reported. Two
                    // parameters (entity callbacks and the connect handler) get null and a
                    // TimeoutException. One parameter (JSON callbacks) gets JSON text with
                    // ErrorCode -100000. No parameters means a bare call. Expired DownloadRank
                    // requests are removed without any call.
                    var paramList = callback.Method.GetParameters();
                    if (paramList.Length > 1)
                    {
                        callback.DynamicInvoke(null, new TimeoutException());
                    }
                    else if (paramList.Length == 1)
                    {
                        callback.DynamicInvoke("{\"ErrorCode\":-100000}");
                    }
                    else
                    {
                        callback.DynamicInvoke();
                    }
                }
            }
        }
        bool trytime = false;
        /// <summary>
        /// Acts only from Disconnected. The first attempt uses ServerUrl. Once trytime is set,
        /// every call uses ServerIpUrl, and nothing in this class clears it again.
        /// </summary>
        public void Connect()
        {
            if (ClientStatus != ClientStatus.Disconnected)
                return;
            ClientStatus = ClientStatus.Connecting;
            lock (_Callbacks)
            {
                // Replies from an earlier session can no longer be matched, so these callbacks are
                // dropped without being invoked.
                _Callbacks.Clear();
            }
            if (_RequestCheckThread != null)
            {
                try
                {
                    // Dropping the reference is what stops the old timeout thread, because its
                    // loop condition no longer holds.
                    _RequestCheckThread = null;
                }
                catch
                {
                    AEDebugger.Info("中止线程");
                }
            }
            _RequestCheckThread = new Thread(CheckRequestTimeout);
            _RequestCheckThread.Start();
            if (!trytime)
            {
                SwallowNet.SwallowClient<ClientSessionFactory, ClientSession>
                .CreateSession(GlobalContext.Current.NetAddress.ServerUrl, GlobalContext.Current.NetAddress.ServerPort, SessionCreated);
            }
            else
            {
                SwallowNet.SwallowClient<ClientSessionFactory, ClientSession>
                .CreateSession(GlobalContext.Current.NetAddress.ServerIpUrl, GlobalContext.Current.NetAddress.ServerPort, SessionCreated);
            }

            // Stored under -100 with no command. If SessionCreated has not removed it within 60
            // seconds, CheckRequestTimeout calls it with (null, TimeoutException). Its first
            // firing sets trytime, so later attempts use the IP address.
            Action<Response, Exception> timeoutHandler = (r, e) =>
            {
                if (!trytime)
                {
                    AEDebugger.Info("域名创建Session失败，采用ip地址创建");
                    trytime = true;
                    if (ClientStatus == ClientStatus.Connecting)
                        ClientStatus = ClientStatus.WaitConnecting;
                    Connect();
                }
                else
                {
                    AEDebugger.Info("ip地址创建Sessioin失败");
                }
            };
            lock (_Callbacks)
            {
                _Callbacks[-100] = new RequestRecord
                {
                    RequestTime = DateTime.Now,
                    Callback = timeoutHandler
                };
            }
        }

        /// <summary>
        /// Stops the timeout loop and closes the session. Without a session, the manual-disconnect
        /// flag is left unset.
        /// </summary>
        public void Dispose()
        {
            _RequestCheckThread = null;
            if (_Session == null)
                return;
            _manuallyDisconnected = true;
            _Session.Dispose();
        }

        /// <summary>
        /// Runs on both success and failure, and always removes the -100 entry first. Status
        /// becomes WaitLogin, so Send passes only the login-phase commands until status is set to
        /// Login. A null session on the first attempt sets trytime and calls Connect. On the IP
        /// attempt it returns without raising Connected.
        /// </summary>
        private void SessionCreated(ClientSession session, Exception error, object state)
        {
            ClientStatus = ClientStatus.WaitLogin;
            lock (_Callbacks)
            {
                _Callbacks.Remove(-100);
            }
            if (session == null)
            {
                if (trytime)
                    return;
                ClientStatus = ClientStatus.WaitConnecting;
                trytime = true;
                Connect();
                return;
            }
            if (session != null)
            {
                session.Read += DataReceived;
                session.Close += SessionClosed;

                _Session = session;
            }

            if (Connected != null)
            {
                // The error from session creation is passed through and may be non-null.
                Connected(this, error);
            }
        }

        private void SessionClosed(SwallowNet.IConnectionSession session)
        {
            // Close events from any session other than the current one are ignored, so a stale
            // session cannot tear down a newer one.
            if (_Session == null || _Session != session)
                return;
            _Session.Read -= DataReceived;
            _Session.Close -= SessionClosed;
            lock (_Callbacks)
            {
                // Pending callbacks are discarded without being invoked, so their callers get
                // neither a reply nor a timeout.
                _Callbacks.Clear();
            }
            _Session = null;

            //If this is manually disconnect, should not trigger on lost connection event
            if (_manuallyDisconnected)
            {
                _manuallyDisconnected = false;
                return;
            }

            if (Disconnected != null)
            {
                Disconnected(this);
            }
        }

        /// <summary>
        /// Each frame starts with an int flag. Flag 0 is a notification whose text goes to
        /// Notified. Any other flag selects the pending record and removes it, so a late duplicate
        /// reply is ignored.
        /// </summary>
        private void DataReceived(SwallowNet.IConnectionSession session, NetworkEntityStream data)
        {
            int flag = data.ReadInt();
            if (flag == 0)
            {
                if (Notified != null)
                {
                    string content = data.ReadString(data.stringLength);
                    Notified(this, content);
                }
            }
            else
            {
                Delegate callback = null;
                Type responseType = null;
                lock (_Callbacks)
                {
                    RequestRecord record;
                    if (!_Callbacks.TryGetValue(flag, out record))
                    {
                        //Request already timeout and invoked before any response arrive.
                        return;
                    }

                    callback = record.Callback;
                    responseType = record.ResponseType;
                    _Callbacks.Remove(flag);
                }



                string content = data.ReadString(data.stringLength);
                if (responseType != null)
                {
                    //Answer to an entity request: base64(bzip2(bytes of the matching Response's WriteToStream)).
                    var response = (NetworkEntity)Activator.CreateInstance(responseType);
                    response.ReadFromStream(new NetworkEntityStream(GZipHelper.DecompressBytes(content)));
                    if (callback != null)
                        callback.DynamicInvoke(response, null);
                    return;
                }
                // JSON reply path, used when the record has no response type.
                content = GZipHelper.Decompress(content);
                JObject obj = JObject.Parse(content);
                string ErrorCode = obj["ErrorCode"].ToString();
                // While logged in, ErrorCode 0 and the codes listed go to the callback as usual.
                // Any other code also goes to the callback, or triggers
                // GlobalContext.Current.DelayTimeOut when the request had no callback. Outside
                // Login, a reply reaches only its callback.
                if (ClientStatus == ClientStatus.Login)
                {
                    if (ErrorCode != "0" && ErrorCode != "-100006" && ErrorCode != "-100007" && ErrorCode != "9" && ErrorCode != "48")
                    {
                        if (callback == null)
                            GlobalContext.Current.DelayTimeOut();
                        else
                            callback.DynamicInvoke(content);
                    }
                    else
                    {
                        if (callback != null)
                            callback.DynamicInvoke(content);
                    }
                }
                else
                {
                    if (callback != null)
                    {
                        callback.DynamicInvoke(content);
                    }
                }
            }
        }

        /// <summary>
        /// Sends the request's WriteToStream bytes as the payload of the frame. The server answers in the frame of the
        /// JSON replies (same flag) with the text base64(bzip2(bytes)), the bytes being what the WriteToStream of the
        /// Response class that the callback (Action&lt;XResponse, Exception&gt;) takes writes (Int16 ErrorCode first).
        /// </summary>
        public void SendCommand(DDayCommand command, NetworkEntity request, Delegate callback)
        {
            var requestStream = new NetworkEntityStream();
            request.WriteToStream(requestStream);
            // The response type is the first generic argument of the callback's delegate type, so
            // Action<XResponse, Exception> yields XResponse. With no callback, Response is used.
            Send(command, requestStream.GetData(), callback, callback == null ? typeof(Response) : callback.GetType().GetGenericArguments()[0]);
        }
        public void SendCommand(DDayCommand command, string content, Delegate callback = null, bool reload = false)
        {
            // A null response type marks the reply as JSON text for DataReceived.
            Send(command, Encoding.UTF8.GetBytes(content), callback, null);
        }
        void Send(DDayCommand command, byte[] buffer, Delegate callback, Type responseType)
        {
            // Before Login, only None, GetBindStatus, Binding and Login are sent. Any other
            // command is dropped without invoking its callback.
            if (ClientStatus != ClientStatus.Login && command != DDayCommand.None && command != DDayCommand.GetBindStatus
                && command != DDayCommand.Binding && command != DDayCommand.Login)
                return;

            if (_Session == null)
            {
                // With no session, Disconnected is raised instead of sending, and no record is
                // stored.
                if (Disconnected != null)
                    Disconnected(this);
                return;
            }
            int flag = 0;
            lock (this)
            {
                flag = ++_Flag;
            }
            // The frame is a 5-byte header, then flag, command and payload. The header is first
            // written as zero placeholders and rewritten after Reset.
            var bodyStream = new NetworkEntityStream();
            bodyStream.WriteByte(0);
            bodyStream.WriteInt(0);
            bodyStream.WriteInt(flag);//Flag
            bodyStream.WriteInt((int)command);//Command
            //Write request data.
            bodyStream.Write(buffer, 0, buffer.Length);
            bodyStream.Reset();
            //Write packet header.
            bodyStream.WriteByte(255);//EntryFlag
            // The length excludes the 5 header bytes. A 10-byte payload gives 23 bytes in all, so
            // 18 is written.
            bodyStream.WriteInt(bodyStream.Length - 5);
            lock (_Callbacks)
            {
                // The record is stored before the write so that a fast reply can already find its
                // callback.
                _Callbacks[flag] = new RequestRecord
                {
                    RequestTime = DateTime.Now,
                    Callback = callback,
                    Command = command,
                    ResponseType = responseType
                };
            }
            _Session.NetworkWrite(bodyStream);
        }

        private void GetPlayerData()
        {
            // The reply is JSON text, and PlayerDataLoad does nothing with it.
            SendCommand(DDayCommand.LoadPlayer, "{}", new Action<string>(PlayerDataLoad));
        }
        void PlayerDataLoad(string content)
        {
        }
        /// <summary>
        /// A null ResponseType means the reply is JSON text. Otherwise it names the NetworkEntity
        /// type that DataReceived creates and fills from the reply.
        /// </summary>
        private class RequestRecord
        {
            public DateTime RequestTime;
            public Delegate Callback;
            public DDayCommand Command;
            public Type ResponseType;
        }
    }
}
