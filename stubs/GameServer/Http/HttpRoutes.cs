// Stand-in for the game's HTTP servers: what they answer, by Host:
//   configserver.example  /config/address          the NetAddress, every address 127.0.0.1 on this program's ports
//   login.example, login-cn.example /Social/aeuser* the ALTEVEL accounts
//   tracking.example      POST /v1/dday/<table>     accepted (appended to tracking/<table>.txt)
//   paycert.example       POST                      the purchase check: always refused
//   127.0.0.1, localhost  /game/<Dir>/<name> (GET), /v2/game/<Dir>/<name> (POST): storage
// Anything else: 404.
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DDay.Server
{
    public class HttpRoutes
    {
        public const string DownloadPrefix = "/game/";
        public const string UploadPrefix = "/v2/game/";

        readonly ConfigTables _configs;
        readonly AccountBook _accounts;
        readonly string _storageFolder;
        readonly string _trackingFolder;
        readonly Func<int> _tcpPort;
        readonly Func<int> _httpPort;

        public HttpRoutes(ConfigTables configs, AccountBook accounts, string dataFolder, Func<int> tcpPort, Func<int> httpPort)
        {
            _configs = configs;
            _accounts = accounts;
            _storageFolder = Path.Combine(dataFolder, "storage");
            _trackingFolder = Path.Combine(dataFolder, "tracking");
            _tcpPort = tcpPort;
            _httpPort = httpPort;
        }

        public HttpAnswer Handle(HttpMessage request)
        {
            switch (request.Host)
            {
                case "configserver.example":
                    return request.Path == "/config/address" ? ConfigAddress() : HttpAnswer.NotFound(null);
                case "login.example":
                case "login-cn.example":
                    return Accounts(request);
                case "tracking.example":
                    return Tracking(request);
                case "paycert.example":
                    return PurchaseCheck(request);
                case "127.0.0.1":
                case "localhost":
                    return Storage(request);
            }
            return HttpAnswer.NotFound("no such host here");
        }

        /// <summary>The NetAddress the game reads at start (GlobalContext.DDAddressGet): all on 127.0.0.1.</summary>
        HttpAnswer ConfigAddress()
        {
            var http = "http://127.0.0.1:" + _httpPort();
            var address = new NetAddress
            {
                TimeUrl = http + "/time",
                TimeIpUrl = http + "/time",
                StorageDownloadUrl = http + DownloadPrefix,
                StorageDownloadIpUrl = http + DownloadPrefix,
                StorageUploadUrl = http + UploadPrefix,
                StorageUploadIpUrl = http + UploadPrefix,
                ServerUrl = "127.0.0.1",
                ServerIpUrl = "127.0.0.1",
                ServerPort = _tcpPort()
            };
            return HttpAnswer.Json(JsonConvert.SerializeObject(address), "net address");
        }

        HttpAnswer Accounts(HttpMessage request)
        {
            var parameters = request.QueryParameters();
            if (request.Method == "POST")
            {
                foreach (var pair in new HttpMessage { Query = request.BodyText }.QueryParameters())
                    parameters[pair.Key] = pair.Value;
            }
            string note;
            string reply;
            var action = request.Path.StartsWith("/Social/", StringComparison.Ordinal) ? request.Path.Substring(8) : string.Empty;
            if (action == "aeuserPassword")
            {
                string email;
                parameters.TryGetValue("email", out email);
                reply = _accounts.ForgotPassword(email, out note);
                return HttpAnswer.Json(reply, note);
            }
            if (action != "aeuserLogin" && action != "aeuserRegister" && action != "aeuserChangePass")
                return HttpAnswer.NotFound(null);
            string message;
            System.Collections.Generic.Dictionary<string, string> values = null;
            if (parameters.TryGetValue("message", out message))
            {
                try
                {
                    values = AccountBook.Decrypt(message);
                }
                catch (Exception)
                {
                    values = null;
                }
            }
            if (values == null)
                return HttpAnswer.Json(AccountBook.Malformed(), action + ": message could not be read");
            switch (action)
            {
                case "aeuserLogin":
                    reply = _accounts.Login(values, out note);
                    break;
                case "aeuserRegister":
                    reply = _accounts.Register(values, out note);
                    break;
                default:
                    reply = _accounts.ChangePassword(values, out note);
                    break;
            }
            return HttpAnswer.Json(reply, note);
        }

        HttpAnswer Tracking(HttpMessage request)
        {
            const string prefix = "/v1/dday/";
            if (request.Method != "POST" || !request.Path.StartsWith(prefix, StringComparison.Ordinal) || request.Path.Length == prefix.Length)
                return HttpAnswer.NotFound(null);
            var table = Uri.UnescapeDataString(request.Path.Substring(prefix.Length));
            Directory.CreateDirectory(_trackingFolder);
            lock (this)
                File.AppendAllText(Path.Combine(_trackingFolder, GameWorld.FileNameOf(table) + ".txt"), request.BodyText.Replace("\n", " ") + "\n");
            return HttpAnswer.Text(string.Empty, "tracking " + table + " accepted");
        }

        /// <summary>
        /// The receipt check of AndroidManager.StartSecondConsume: a RePurchaseSignatureData whose Result (a JSON string)
        /// is a PurchaseSignatureResult with Result false. No receipt is ever taken as paid here.
        /// </summary>
        HttpAnswer PurchaseCheck(HttpMessage request)
        {
            if (request.Method != "POST")
                return HttpAnswer.NotFound(null);
            string orderId = null;
            try
            {
                var message = JObject.Parse(request.BodyText);
                var purchase = JObject.Parse((string)message["PurchaseInfo"]);
                orderId = (string)purchase["orderId"];
            }
            catch (Exception)
            {
            }
            var result = new JObject { ["OrderId"] = orderId, ["Result"] = false, ["Error"] = "-10002" };
            var reply = new JObject { ["Result"] = result.ToString(Formatting.None), ["Signature"] = string.Empty };
            return HttpAnswer.Json(reply.ToString(Formatting.None), "purchase " + (orderId ?? "(no order id)") + " refused");
        }

        /// <summary>
        /// Config/&lt;name&gt;: the file of the config folder, as GZipHelper.Compress makes stored texts (NetworkDataAcquisition
        /// decompresses what it downloads). UserData/&lt;name&gt; and Replays/&lt;name&gt;: the text last posted (404 when none).
        /// </summary>
        HttpAnswer Storage(HttpMessage request)
        {
            string rest;
            if (request.Path.StartsWith(UploadPrefix, StringComparison.Ordinal))
                rest = request.Path.Substring(UploadPrefix.Length);
            else if (request.Path.StartsWith(DownloadPrefix, StringComparison.Ordinal))
                rest = request.Path.Substring(DownloadPrefix.Length);
            else
                return HttpAnswer.NotFound(null);
            var slash = rest.IndexOf('/');
            if (slash <= 0 || slash == rest.Length - 1)
                return HttpAnswer.NotFound(null);
            var dir = rest.Substring(0, slash);
            var name = Uri.UnescapeDataString(rest.Substring(slash + 1));
            if (dir == "Config")
            {
                if (request.Method != "GET")
                    return new HttpAnswer { Status = 405, Note = "Config is read only" };
                var text = _configs.ReadConfigText(name);
                return text == null ? HttpAnswer.NotFound("no config " + name) : HttpAnswer.Text(GZipHelper.Compress(text), "config " + name);
            }
            if (dir != "UserData" && dir != "Replays")
                return HttpAnswer.NotFound(null);
            var folder = Path.Combine(_storageFolder, dir);
            var file = Path.Combine(folder, GameWorld.FileNameOf(name));
            if (request.Method == "POST")
            {
                Directory.CreateDirectory(folder);
                lock (this)
                    GameWorld.Write(file, request.BodyText);
                return HttpAnswer.Text(string.Empty, string.Format("stored {0}/{1} ({2} bytes)", dir, name, request.Body.Length));
            }
            if (request.Method != "GET")
                return new HttpAnswer { Status = 405 };
            if (!File.Exists(file))
                return HttpAnswer.NotFound(string.Format("no {0}/{1}", dir, name));
            var stored = File.ReadAllText(file);
            return HttpAnswer.Text(stored, string.Format("{0}/{1} ({2} bytes)", dir, name, Encoding.UTF8.GetByteCount(stored)));
        }
    }
}
