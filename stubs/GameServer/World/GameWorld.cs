// Stand-in for the game server, its stored state: each player's PlayerStaticInfo (a JSON file per DataId) and server
// record, the bind table (account -> DataId) and the combats. Everything is read at start and written on each change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using VelveNo.DDay.DataModels;

namespace DDay.Server
{
    public class GameWorld
    {
        /// <summary>Lock of all the state; commands and HTTP requests that touch it hold it.</summary>
        public readonly object Sync = new object();

        public readonly ConfigTables Configs;
        readonly string _playersFolder;
        readonly string _bindsFile;
        readonly string _combatsFile;
        readonly Action<string> _log;

        readonly Dictionary<string, PlayerStaticInfo> _players = new Dictionary<string, PlayerStaticInfo>();
        readonly Dictionary<string, PlayerMeta> _metas = new Dictionary<string, PlayerMeta>();
        readonly Dictionary<int, string> _dataIdById = new Dictionary<int, string>();

        /// <summary>Bind table: account (e-mail or Facebook id) -> DataId of its game data.</summary>
        public Dictionary<string, string> Binds = new Dictionary<string, string>(StringComparer.Ordinal);

        public List<CombatRecord> Combats = new List<CombatRecord>();

        static readonly JsonSerializerSettings FileSettings = new JsonSerializerSettings { Formatting = Formatting.Indented };

        public GameWorld(string dataFolder, ConfigTables configs, Action<string> log)
        {
            Configs = configs;
            _log = log;
            _playersFolder = Path.Combine(dataFolder, "players");
            _bindsFile = Path.Combine(dataFolder, "binds.json");
            _combatsFile = Path.Combine(dataFolder, "combats.json");
            Directory.CreateDirectory(_playersFolder);
            Load();
        }

        /// <summary>Current Unix time in seconds.</summary>
        public static double Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        void Load()
        {
            foreach (var file in Directory.GetFiles(_playersFolder, "*.json"))
            {
                if (file.EndsWith(".meta.json", StringComparison.Ordinal))
                    continue;
                var info = JsonConvert.DeserializeObject<PlayerStaticInfo>(File.ReadAllText(file));
                if (info == null || string.IsNullOrEmpty(info.DataId))
                    continue;
                _players[info.DataId] = info;
                _dataIdById[info.Id] = info.DataId;
                var metaFile = MetaFile(info.DataId);
                _metas[info.DataId] = File.Exists(metaFile)
                    ? JsonConvert.DeserializeObject<PlayerMeta>(File.ReadAllText(metaFile)) ?? new PlayerMeta()
                    : new PlayerMeta();
            }
            if (File.Exists(_bindsFile))
                Binds = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(_bindsFile)) ?? Binds;
            if (File.Exists(_combatsFile))
                Combats = JsonConvert.DeserializeObject<List<CombatRecord>>(File.ReadAllText(_combatsFile)) ?? Combats;
            _log(string.Format("data: {0} players, {1} binds, {2} combats", _players.Count, Binds.Count, Combats.Count));
        }

        /// <summary>A stored name made safe as a file name (escaped, dots too).</summary>
        public static string FileNameOf(string name)
        {
            return Uri.EscapeDataString(name).Replace(".", "%2E");
        }

        string PlayerFile(string dataId)
        {
            return Path.Combine(_playersFolder, FileNameOf(dataId) + ".json");
        }

        string MetaFile(string dataId)
        {
            return Path.Combine(_playersFolder, FileNameOf(dataId) + ".meta.json");
        }

        public IEnumerable<PlayerStaticInfo> Players
        {
            get { return _players.Values; }
        }

        public PlayerStaticInfo Player(string dataId)
        {
            PlayerStaticInfo info;
            return dataId != null && _players.TryGetValue(dataId, out info) ? info : null;
        }

        public PlayerStaticInfo PlayerById(int id)
        {
            string dataId;
            return _dataIdById.TryGetValue(id, out dataId) ? Player(dataId) : null;
        }

        public PlayerMeta Meta(string dataId)
        {
            PlayerMeta meta;
            if (!_metas.TryGetValue(dataId, out meta))
            {
                meta = new PlayerMeta();
                _metas[dataId] = meta;
            }
            return meta;
        }

        /// <summary>The player of that DataId, made as a new player (level 1, starting island) when there is none.</summary>
        public PlayerStaticInfo PlayerOrNew(string dataId)
        {
            var info = Player(dataId);
            if (info != null)
                return info;
            var id = _dataIdById.Count == 0 ? 1 : _dataIdById.Keys.Max() + 1;
            info = StarterPlayer.Create(id, dataId, Now(), Configs, _log);
            _players[dataId] = info;
            _dataIdById[id] = dataId;
            var meta = Meta(dataId);
            meta.DrStartTime = Now();
            Save(dataId);
            _log(string.Format("new player {0} (Id {1})", dataId, id));
            return info;
        }

        public void Save(string dataId)
        {
            var info = Player(dataId);
            if (info == null)
                return;
            Write(PlayerFile(dataId), JsonConvert.SerializeObject(info, FileSettings));
            Write(MetaFile(dataId), JsonConvert.SerializeObject(Meta(dataId), FileSettings));
        }

        public void SaveBinds()
        {
            Write(_bindsFile, JsonConvert.SerializeObject(Binds, FileSettings));
        }

        public void SaveCombats()
        {
            Write(_combatsFile, JsonConvert.SerializeObject(Combats, FileSettings));
        }

        /// <summary>Writes a file whole (to a temporary file first, then moved over the old one).</summary>
        public static void Write(string path, string text)
        {
            var temporary = path + ".tmp";
            File.WriteAllText(temporary, text);
            File.Move(temporary, path, true);
        }

        /// <summary>The combat of that id, or null.</summary>
        public CombatRecord Combat(string id)
        {
            return Combats.FirstOrDefault(c => c.Id == id);
        }

        /// <summary>The running combat (begun, not ended, not past the timeout) against that player's base or island, or null.</summary>
        public CombatRecord RunningCombatAgainst(string dataId, int timeout, double now)
        {
            return Combats.FirstOrDefault(c => !c.Ended && c.TargetDataId == dataId && now - c.BeginTime < timeout);
        }
    }
}
