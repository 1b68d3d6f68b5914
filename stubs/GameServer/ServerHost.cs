// The game-server stand-in as one object: the TCP game server and the HTTP side, on 127.0.0.1, over one data folder.
// Tests start it on free ports (port 0) in-process and stop it; Program runs it until Ctrl+C or SIGTERM.
using System;
using System.IO;

namespace DDay.Server
{
    public class ServerHost : IDisposable
    {
        readonly ServerSettings _settings;
        readonly Action<string> _log;
        SwallowServer _tcp;
        HttpFrontEnd _http;

        public ServerHost(ServerSettings settings, Action<string> log = null)
        {
            _settings = settings;
            _log = log ?? (line => Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + line));
        }

        public ServerSettings Settings
        {
            get { return _settings; }
        }

        /// <summary>The TCP port listened on (the one picked when 0 was asked for).</summary>
        public int TcpPort
        {
            get { return _tcp == null ? 0 : _tcp.Port; }
        }

        /// <summary>The HTTP port listened on; http_proxy=http://127.0.0.1:HttpPort sends the game's HTTP here.</summary>
        public int HttpPort
        {
            get { return _http == null ? 0 : _http.Port; }
        }

        public GameWorld World { get; private set; }

        public AccountBook Accounts { get; private set; }

        public void Start()
        {
            _settings.ResolveFolders();
            Directory.CreateDirectory(_settings.DataFolder);
            var configs = new ConfigTables(_settings.ConfigFolder, _settings.ResourcesFolder);
            World = new GameWorld(_settings.DataFolder, configs, _log);
            Accounts = new AccountBook(_settings.DataFolder);
            var processor = new CommandProcessor(World, _settings, _log);
            _tcp = new SwallowServer(processor, _log);
            _tcp.Start(_settings.TcpPort);
            var routes = new HttpRoutes(configs, Accounts, _settings.DataFolder, () => TcpPort, () => HttpPort);
            _http = new HttpFrontEnd(routes.Handle, _log);
            _http.Start(_settings.HttpPort);
            _log(string.Format("game server on 127.0.0.1:{0}, HTTP on 127.0.0.1:{1}; data {2}; config {3}; resources {4}",
                TcpPort, HttpPort, _settings.DataFolder, _settings.ConfigFolder, _settings.ResourcesFolder));
        }

        public void Stop()
        {
            if (_tcp != null)
                _tcp.Stop();
            if (_http != null)
                _http.Stop();
            _tcp = null;
            _http = null;
            _log("stopped");
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
