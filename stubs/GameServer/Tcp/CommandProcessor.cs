// Stand-in for the game server: answers each DDayCommand from the stored state. JSON requests
// get a JSON reply with ErrorCode, as GZipHelper compresses it; NetworkEntity requests (their payload is not a JSON
// object) get the bytes of the matching Response class, base64(bzip2(...)). One line of log per command.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using GameServer;
using GameServer.Network;
using GameServer.Responses;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VelveNo.DDay.DataModels;

namespace DDay.Server
{
    public partial class CommandProcessor
    {
        /// <summary>ErrorCode: the target base's owner is online.</summary>
        public const int OwnerOnline = -100006;

        /// <summary>ErrorCode: the base is being attacked.</summary>
        public const int BeingAttacked = -100007;

        readonly GameWorld _world;
        readonly ServerSettings _settings;
        readonly Action<string> _log;

        /// <summary>Who is online: DataId -> the connection it is logged in on.</summary>
        readonly Dictionary<string, SwallowConnection> _online = new Dictionary<string, SwallowConnection>();

        /// <summary>Connections refused at Login because their base is attacked: DataId -> the connections waiting for its end.</summary>
        readonly Dictionary<string, List<SwallowConnection>> _waitingForCombat = new Dictionary<string, List<SwallowConnection>>();

        /// <summary>Notifications the command being handled causes, to send once its reply is out.</summary>
        List<KeyValuePair<SwallowConnection, DDayError>> _pendingNotifications = new List<KeyValuePair<SwallowConnection, DDayError>>();

        readonly Random _random = new Random();

        public CommandProcessor(GameWorld world, ServerSettings settings, Action<string> log)
        {
            _world = world;
            _settings = settings;
            _log = log;
        }

        ConfigTables Configs
        {
            get { return _world.Configs; }
        }

        /// <summary>A reply to one command: its JSON (or entity) text before compression, and what to log.</summary>
        class Reply
        {
            public object Json;
            public NetworkEntity Entity;
            public string Note;
            public int ErrorCode;
        }

        static Reply Ok(object result = null, string note = null)
        {
            var json = new JObject { ["ErrorCode"] = 0 };
            if (result != null)
                json["Result"] = result as JToken ?? JToken.FromObject(result);
            return new Reply { Json = json, Note = note };
        }

        static Reply Error(int code, string note)
        {
            return new Reply { Json = new JObject { ["ErrorCode"] = code }, Note = note, ErrorCode = code };
        }

        /// <summary>Handles one request frame and sends its reply (and any notification it causes).</summary>
        public void Process(SwallowConnection connection, int flag, int commandNumber, byte[] payload)
        {
            var command = (DDayCommand)commandNumber;
            var entityRequest = IsEntityRequest(payload);
            Reply reply;
            string who;
            List<KeyValuePair<SwallowConnection, DDayError>> notifications;
            lock (_world.Sync)
            {
                who = connection.DataId;
                _pendingNotifications = notifications = new List<KeyValuePair<SwallowConnection, DDayError>>();
                try
                {
                    reply = Dispatch(connection, command, payload, entityRequest);
                }
                catch (Exception e)
                {
                    reply = entityRequest
                        ? Entity(new Response { ErrorCode = DDayError.Unknown }, "failed: " + e.Message)
                        : Error((int)DDayError.Unknown, "failed: " + e.Message);
                }
                who = connection.DataId ?? who ?? "-";
            }
            var text = Encode(reply);
            if (SwallowConnection.Frame(flag, text).Length > SwallowServer.MaxFrame)
            {
                var size = SwallowConnection.Frame(flag, text).Length;
                reply = entityRequest
                    ? Entity(new Response { ErrorCode = DDayError.Unknown }, "reply of " + size + " bytes is over the client's 64 KiB")
                    : Error((int)DDayError.Unknown, "reply of " + size + " bytes is over the client's 64 KiB");
                text = Encode(reply);
            }
            var errorCode = reply.Entity != null ? (int)((Response)reply.Entity).ErrorCode : reply.ErrorCode;
            var name = Enum.IsDefined(typeof(DDayCommand), command) ? command.ToString() : "command " + commandNumber;
            var sent = connection.Send(flag, text);
            _log(string.Format("tcp #{0} {1} {2} flag={3} -> {4}{5}{6}", connection.Number, who, name, flag,
                errorCode, reply.Note == null ? string.Empty : " " + reply.Note, sent ? string.Empty : " (reply not sent)"));
            foreach (var notification in notifications)
            {
                notification.Key.Notify(notification.Value);
                _log(string.Format("tcp #{0} notified {1}", notification.Key.Number, notification.Value));
            }
        }

        /// <summary>The reply's text: the Response bytes compressed, or the JSON as GZipHelper compresses it.</summary>
        static string Encode(Reply reply)
        {
            if (reply.Entity == null)
                return GZipHelper.Compress(JsonConvert.SerializeObject(reply.Json));
            var stream = new NetworkEntityStream();
            reply.Entity.WriteToStream(stream);
            return CompressBytes(stream.GetData());
        }

        /// <summary>Whether the payload is a NetworkEntity request: it is not a JSON object.</summary>
        static bool IsEntityRequest(byte[] payload)
        {
            return AsJson(payload) == null;
        }

        /// <summary>
        /// A text as DDayNetClient reads entity replies: base64 of the bzip2 of the bytes. The client's decoder (Ionic
        /// BZip2InputStream) fails on a block of a single distinct byte value (00 00, the bare Response of ErrorCode None,
        /// is one), so such bytes get one more, different byte; the Response reads its fields and never reaches it.
        /// </summary>
        static string CompressBytes(byte[] bytes)
        {
            if (bytes.Length > 0 && bytes.All(b => b == bytes[0]))
                bytes = bytes.Concat(new[] { (byte)(bytes[0] ^ 1) }).ToArray();
            using (var memory = new MemoryStream())
            {
                using (var bzip2 = new Ionic.BZip2.BZip2OutputStream(memory))
                    bzip2.Write(bytes, 0, bytes.Length);
                return Convert.ToBase64String(memory.ToArray());
            }
        }

        /// <summary>The payload as a JSON object (an empty payload is an empty object), or null when it is an entity.</summary>
        static JObject AsJson(byte[] payload)
        {
            if (payload.Length == 0)
                return new JObject();
            var text = Encoding.UTF8.GetString(payload).Trim();
            if (!text.StartsWith("{", StringComparison.Ordinal))
                return null;
            try
            {
                return JObject.Parse(text);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        Reply Dispatch(SwallowConnection connection, DDayCommand command, byte[] payload, bool entityRequest)
        {
            if (entityRequest)
                return DispatchEntity(connection, command, payload);
            var request = AsJson(payload);

            switch (command)
            {
                case DDayCommand.None:
                    return Ok();
                case DDayCommand.GetBindStatus:
                    return GetBindStatus(connection, request);
                case DDayCommand.Binding:
                    return Binding(request);
                case DDayCommand.Login:
                    return Login(connection, request);
                case DDayCommand.Time:
                    return Ok(new JObject { ["Time"] = GameWorld.Now() });
            }

            if (!Enum.IsDefined(typeof(DDayCommand), command))
                return Error((int)DDayError.Unknown, "unknown command");
            var info = _world.Player(connection.DataId);
            if (info == null)
                return Error((int)DDayError.Unknown, "not logged in");
            var now = GameWorld.Now();
            Settle(info, now);

            Reply reply;
            switch (command)
            {
                case DDayCommand.LoadPlayer: reply = LoadPlayer(info, request, now); break;
                case DDayCommand.Logout: reply = Logout(connection); break;
                case DDayCommand.Create: reply = Create(info, request, now); break;
                case DDayCommand.RemoveNaturalResource: reply = RemoveNaturalResource(info, request); break;
                case DDayCommand.Cancel: reply = Cancel(info, request); break;
                case DDayCommand.Upgrade: reply = Upgrade(info, request, now); break;
                case DDayCommand.CompleteIt: reply = CompleteIt(info, request, now); break;
                case DDayCommand.Gather: reply = Gather(info, request); break;
                case DDayCommand.Move: reply = Move(info, request); break;
                case DDayCommand.CreateForce: reply = CreateForce(info, request, now); break;
                case DDayCommand.DynamicInfo: reply = DynamicInfo(info, now); break;
                case DDayCommand.CollectResource: reply = AddResource(info, request, "Resource"); break;
                case DDayCommand.CollectDailyReward: reply = CollectDailyReward(info, request, now); break;
                case DDayCommand.RefreshEnemyPlayer: reply = RefreshEnemyPlayer(info, request, now); break;
                case DDayCommand.BeginIslandCombat: reply = BeginIslandCombat(info, request, now); break;
                case DDayCommand.EndIslandCombat: reply = EndIslandCombat(info, request, now); break;
                case DDayCommand.GetCombatList: reply = GetCombatList(info); break;
                case DDayCommand.DetectIsland: reply = DetectIsland(info, request, now); break;
                case DDayCommand.CollectAchievementReward: reply = CollectAchievementReward(info, request); break;
                case DDayCommand.DownloadRank: reply = DownloadRank(info, request); break;
                case DDayCommand.RefreshInvadeLogsStatus: reply = RefreshInvadeLogsStatus(info, request); break;
                case DDayCommand.CollectInvadeLogAward: reply = CollectInvadeLogAward(info, request); break;
                case DDayCommand.BuyGoods: reply = BuyGoods(info, request); break;
                case DDayCommand.CollectIslandDiamond: reply = CollectIslandDiamond(info, request); break;
                case DDayCommand.Leader: reply = Leader(info, request); break;
                case DDayCommand.BuyWorker: reply = BuyWorker(info, request); break;
                case DDayCommand.EditPlayerName: reply = EditPlayerName(info, request); break;
                case DDayCommand.RemoveNaturalResourceFromResourceIsland: reply = AddResource(info, request, "Resource"); break;
                case DDayCommand.RateUs: reply = RateUs(info); break;
                case DDayCommand.ProductGem: reply = ProductGem(info, request); break;
                case DDayCommand.CancelProductGem: reply = CancelProductGem(info, request); break;
                case DDayCommand.CompleteGem: reply = CompleteGem(info, request); break;
                case DDayCommand.OpenGemstone: reply = OpenGemstone(info, request); break;
                case DDayCommand.CompoundGem: reply = CompoundGem(info, request); break;
                case DDayCommand.UpgradeIdol: reply = UpgradeIdol(info, request); break;
                default:
                    // UpdateResourceIsland is an entity request only.
                    return Error((int)DDayError.Unknown, "expects an entity request");
            }
            if (reply.ErrorCode == 0)
            {
                Settle(info, now);
                _world.Save(info.DataId);
            }
            return reply;
        }

        // ---- reading requests ----

        static string Str(JObject request, string name)
        {
            var value = request[name];
            return value == null || value.Type == JTokenType.Null ? null : value.ToString();
        }

        static int Int(JObject request, string name, int fallback = 0)
        {
            var value = request[name];
            if (value == null || value.Type == JTokenType.Null)
                return fallback;
            double number;
            return double.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? (int)number : fallback;
        }

        static double Double(JObject request, string name, double fallback = 0)
        {
            var value = request[name];
            if (value == null || value.Type == JTokenType.Null)
                return fallback;
            double number;
            return double.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? number : fallback;
        }

        static bool Bool(JObject request, string name)
        {
            var value = request[name];
            return value != null && value.Type != JTokenType.Null && (value.Type == JTokenType.Boolean ? (bool)value : value.ToString() == "1" || value.ToString().Equals("true", StringComparison.OrdinalIgnoreCase));
        }

        static ResourceExpress Resources(JObject request, string name)
        {
            var value = request[name];
            return value == null || value.Type == JTokenType.Null ? ResourceExpress.Zero : value.ToObject<ResourceExpress>() ?? ResourceExpress.Zero;
        }

        static string Describe(ResourceExpress r)
        {
            return string.Format(CultureInfo.InvariantCulture, "gold {0} wood {1} stone {2} steel {3} diamonds {4}", r.Gold, r.Wood, r.Stone, r.Steel, r.Diamond);
        }

        // ---- resources ----

        /// <summary>Takes what the client reports as spent (never below zero).</summary>
        static void Spend(PlayerStaticInfo info, ResourceExpress cost)
        {
            Gain(info, -cost);
        }

        static void Gain(PlayerStaticInfo info, ResourceExpress amount)
        {
            var r = (info.Resource ?? ResourceExpress.Zero) + amount;
            info.Resource = ResourceExpress.From(Math.Max(0, r.Gold), Math.Max(0, r.Wood), Math.Max(0, r.Stone), Math.Max(0, r.Steel), Math.Max(0, r.Diamond));
        }

        static void GainDiamonds(PlayerStaticInfo info, double diamonds)
        {
            Gain(info, ResourceExpress.From(0, 0, 0, 0, diamonds));
        }

        // ---- online time ----

        static long Day(double unixTime)
        {
            return (long)Math.Floor(unixTime / 86400);
        }

        /// <summary>Seconds the player was online today, the running session included.</summary>
        int OnlineToday(string dataId, double now)
        {
            var meta = _world.Meta(dataId);
            var seconds = meta.OnlineDay == Day(now) ? meta.OnlineSeconds : 0;
            SwallowConnection connection;
            if (_online.TryGetValue(dataId, out connection))
                seconds += (int)(now - Math.Max(connection.LoginTime, Day(now) * 86400.0));
            return seconds;
        }

        /// <summary>Ends the session of the player logged in on a connection: adds its time to today's online time.</summary>
        void EndSession(SwallowConnection connection, double now)
        {
            var dataId = connection.DataId;
            if (dataId == null)
                return;
            var meta = _world.Meta(dataId);
            var today = Day(now);
            if (meta.OnlineDay != today)
            {
                meta.OnlineDay = today;
                meta.OnlineSeconds = 0;
            }
            meta.OnlineSeconds += (int)(now - Math.Max(connection.LoginTime, today * 86400.0));
            SwallowConnection current;
            if (_online.TryGetValue(dataId, out current) && current == connection)
                _online.Remove(dataId);
            connection.DataId = null;
            if (_world.Player(dataId) != null)
                _world.Save(dataId);
        }

        public void Disconnected(SwallowConnection connection)
        {
            lock (_world.Sync)
            {
                EndSession(connection, GameWorld.Now());
                foreach (var waiting in _waitingForCombat.Values)
                    waiting.Remove(connection);
            }
        }

        /// <summary>The connections of a player: the one logged in and those waiting at Login for a combat on their base to end.</summary>
        List<SwallowConnection> ConnectionsOf(string dataId)
        {
            var connections = new List<SwallowConnection>();
            var online = OnlineConnection(dataId);
            if (online != null)
                connections.Add(online);
            List<SwallowConnection> waiting;
            if (dataId != null && _waitingForCombat.TryGetValue(dataId, out waiting))
            {
                connections.AddRange(waiting.Where(c => !connections.Contains(c)));
                _waitingForCombat.Remove(dataId);
            }
            return connections;
        }

        void NotifyLater(SwallowConnection connection, DDayError error)
        {
            _pendingNotifications.Add(new KeyValuePair<SwallowConnection, DDayError>(connection, error));
        }

        SwallowConnection OnlineConnection(string dataId)
        {
            SwallowConnection connection;
            return dataId != null && _online.TryGetValue(dataId, out connection) ? connection : null;
        }
    }
}
