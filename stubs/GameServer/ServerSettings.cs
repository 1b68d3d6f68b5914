// Settings of the game-server stand-in: ports, folders and the few rules a real server would be configured with.
// The ports, the data folder and the lowest client version come from the command line (--name value), else their default.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace DDay.Server
{
    public class ServerSettings
    {
        /// <summary>TCP port of the game server (SwallowNet); 0 picks a free port.</summary>
        public int TcpPort = 8777;

        /// <summary>HTTP port (config address, storage, accounts, tracking, purchase check); 0 picks a free port.</summary>
        public int HttpPort = 8780;

        /// <summary>Folder of the stored state: players, binds, accounts, combats, storage files.</summary>
        public string DataFolder;

        /// <summary>Folder of the game's configuration files (002_Assets/Config), served as Config/&lt;name&gt;.</summary>
        public string ConfigFolder;

        /// <summary>Folder of the game's Resources (002_Assets/Resources): Data/starting_home, Data/MapIslandsConfig_1_0_0_7, ...</summary>
        public string ResourcesFolder;

        /// <summary>Seconds after which a combat that was begun and never ended no longer holds its target.</summary>
        public int CombatTimeout = 240;

        /// <summary>Lowest client version let in; an older one gets the force-update code. Empty: any version.</summary>
        public string MinClientVersion = string.Empty;

        /// <summary>Seconds a day that a player may stay online before an attack on their base kicks them.</summary>
        public int DailyOnlineAllowance = 4 * 60 * 60;

        public static readonly string Usage = "GameServer [--tcp-port N] [--http-port N] [--data DIR] [--min-version VERSION]";

        /// <summary>Reads the settings from the command line; unknown options throw.</summary>
        public static ServerSettings FromArguments(string[] args)
        {
            var options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < args.Length; i++)
            {
                var name = args[i];
                if (!name.StartsWith("--", StringComparison.Ordinal) || i + 1 >= args.Length)
                    throw new ArgumentException("bad argument: " + name);
                options[name.Substring(2)] = args[++i];
            }

            var settings = new ServerSettings();
            settings.TcpPort = ReadInt(options, "tcp-port", settings.TcpPort);
            settings.HttpPort = ReadInt(options, "http-port", settings.HttpPort);
            settings.DataFolder = Read(options, "data", null);
            settings.MinClientVersion = Read(options, "min-version", settings.MinClientVersion);
            foreach (var name in options.Keys)
            {
                if (!Known.Contains(name))
                    throw new ArgumentException("unknown option: --" + name);
            }
            return settings;
        }

        static readonly HashSet<string> Known = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "tcp-port", "http-port", "data", "min-version"
        };

        /// <summary>Fills the folders left empty: data under the temp folder, config and resources from the repository.</summary>
        public void ResolveFolders()
        {
            if (string.IsNullOrEmpty(DataFolder))
                DataFolder = Path.Combine(Path.GetTempPath(), "dday-server");
            if (string.IsNullOrEmpty(ConfigFolder))
                ConfigFolder = FindAssetsFolder("Config");
            if (string.IsNullOrEmpty(ResourcesFolder))
                ResourcesFolder = FindAssetsFolder("Resources");
            DataFolder = Path.GetFullPath(DataFolder);
        }

        /// <summary>002_Assets/&lt;name&gt; of the repository, looked for upwards from the current folder and from the program.</summary>
        static string FindAssetsFolder(string name)
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    var candidate = Path.Combine(dir.FullName, "002_Assets", name);
                    if (Directory.Exists(Path.Combine(dir.FullName, "002_Assets")))
                        return candidate;
                }
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "002_Assets", name);
        }

        static string Read(Dictionary<string, string> options, string name, string fallback)
        {
            string value;
            return options.TryGetValue(name, out value) ? value : fallback;
        }

        static int ReadInt(Dictionary<string, string> options, string name, int fallback)
        {
            var text = Read(options, name, null);
            if (text == null)
                return fallback;
            int value;
            if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) || value < 0)
                throw new ArgumentException("--" + name + " must be a number: " + text);
            return value;
        }
    }
}
