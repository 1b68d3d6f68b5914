// Stand-in for the game server, the game's configuration files (002_Assets/Config, named by VersionManager_1_2_3_0) and
// Resources data files as it reads them for what it computes from them: upgrade, research, training and gem times,
// experience, rewards.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using VelveNo.DDay.DataModels;

namespace DDay.Server
{
    public class ConfigTables
    {
        public const string VersionManagerName = "VersionManager_1_2_3_0";

        readonly string _configFolder;
        readonly string _resourcesFolder;
        readonly Dictionary<string, JToken> _cache = new Dictionary<string, JToken>();

        public ConfigTables(string configFolder, string resourcesFolder)
        {
            _configFolder = configFolder;
            _resourcesFolder = resourcesFolder;
        }

        /// <summary>The text of the config file of that name (name.json, name, or name.* in the config folder), or null.</summary>
        public string ReadConfigText(string name)
        {
            return ReadText(_configFolder, name);
        }

        /// <summary>The text of a Resources file (path like Data/starting_home, any extension), or null.</summary>
        public string ReadResourceText(string path)
        {
            return ReadText(_resourcesFolder, path);
        }

        static string ReadText(string folder, string name)
        {
            if (string.IsNullOrEmpty(folder) || string.IsNullOrEmpty(name) || name.Contains("..") || Path.IsPathRooted(name))
                return null;
            var path = Path.Combine(folder, name.Replace('/', Path.DirectorySeparatorChar));
            var dir = Path.GetDirectoryName(path);
            if (!Directory.Exists(dir))
                return null;
            if (File.Exists(path + ".json"))
                return File.ReadAllText(path + ".json");
            if (File.Exists(path))
                return File.ReadAllText(path);
            var other = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
            return other == null ? null : File.ReadAllText(other);
        }

        /// <summary>A config of the kind VersionManager names (VariableConfig, BaseConfig, ...) as parsed JSON, or null.</summary>
        public JToken Config(string kind)
        {
            lock (_cache)
            {
                JToken token;
                if (_cache.TryGetValue(kind, out token))
                    return token;
                var text = ReadConfigText(ConfigName(kind));
                token = text == null ? null : JToken.Parse(text);
                _cache[kind] = token;
                return token;
            }
        }

        string ConfigName(string kind)
        {
            var manager = ReadConfigText(VersionManagerName);
            if (manager != null)
            {
                var name = (string)JObject.Parse(manager)[kind];
                if (!string.IsNullOrEmpty(name))
                    return name;
            }
            return kind;
        }

        /// <summary>A Resources data file as parsed JSON (cached), or null.</summary>
        public JToken Resource(string path)
        {
            lock (_cache)
            {
                JToken token;
                if (_cache.TryGetValue("res:" + path, out token))
                    return token;
                var text = ReadResourceText(path);
                token = text == null ? null : JToken.Parse(text);
                _cache["res:" + path] = token;
                return token;
            }
        }

        static readonly string[] BuildingKinds = { "BaseConfig", "EconomyBuildingsConfig", "DefensiveBuildingsConfig", "SupportBuildingsConfig" };
        static readonly string[] ResearchKinds = { "TroopsConfig", "AttackToolsConfig" };

        /// <summary>Entry index (0 = level 1) of the Levels of a type in the first of these configs that has it.</summary>
        JToken LevelEntry(IEnumerable<string> kinds, int type, int index)
        {
            foreach (var kind in kinds)
            {
                var config = Config(kind) as JObject;
                var entry = config == null ? null : config[type.ToString()];
                var levels = entry == null ? null : entry["Levels"] as JArray;
                if (levels != null)
                    return index >= 0 && index < levels.Count ? levels[index] : null;
            }
            return null;
        }

        static int IntOf(JToken entry, string name)
        {
            var value = entry == null ? null : entry[name];
            return value == null || value.Type == JTokenType.Null ? 0 : (int)Math.Round((double)value);
        }

        /// <summary>Whether the building configs have a level index+1 for the type.</summary>
        public bool BuildingLevelExists(int type, int index)
        {
            return LevelEntry(BuildingKinds, type, index) != null;
        }

        /// <summary>Whether the troop, weapon (or mine) configs have a level index+1 for the research type.</summary>
        public bool ResearchLevelExists(int type, int index)
        {
            return (LevelEntry(ResearchKinds, type, index) ?? LevelEntry(BuildingKinds, type, index)) != null;
        }

        /// <summary>Seconds to build (index 0) or to upgrade a building from level index to index+1.</summary>
        public int UpgradeTime(int type, int index)
        {
            return IntOf(LevelEntry(BuildingKinds, type, index), "UpgradeTime");
        }

        /// <summary>Experience given when a building reaches level index+1.</summary>
        public int BuildingXp(int type, int index)
        {
            return IntOf(LevelEntry(BuildingKinds, type, index), "XpGain");
        }

        /// <summary>Seconds to research a troop or warship weapon from level index to index+1.</summary>
        public int ResearchTime(int type, int index)
        {
            var entry = LevelEntry(ResearchKinds, type, index) ?? LevelEntry(BuildingKinds, type, index);
            return IntOf(entry, "ResearchTime");
        }

        /// <summary>Experience given when a research reaches level index+1.</summary>
        public int ResearchXp(int type, int index)
        {
            var entry = LevelEntry(ResearchKinds, type, index) ?? LevelEntry(BuildingKinds, type, index);
            return IntOf(entry, "XpGain");
        }

        /// <summary>Wood, stone and iron to build a type (index 0) or to upgrade it from level index to index+1.</summary>
        public ResourceExpress UpgradeCost(int type, int index)
        {
            var entry = LevelEntry(BuildingKinds, type, index);
            return ResourceExpress.From(0, IntOf(entry, "UpgradeCostWood"), IntOf(entry, "UpgradeCostStone"), IntOf(entry, "UpgradeCostIron"), 0);
        }

        /// <summary>What a type stores at level index+1 of the resource ("GoldCapacity", "WoodCapacity").</summary>
        public int Capacity(int type, int index, string field)
        {
            return IntOf(LevelEntry(BuildingKinds, type, index), field);
        }

        /// <summary>Gain of the idol technology at that level (GemTechnologyConfig), 0 when it has none.</summary>
        public double IdolGain(int id, int level)
        {
            var config = Config("GemTechnologyConfig") as JObject;
            var entry = (config == null ? null : config[id.ToString()] as JArray)?.FirstOrDefault(l => (int)l["Level"] == level);
            return entry == null ? 0 : (double)entry["Gain"];
        }

        /// <summary>Gold to research a troop or warship weapon from level index to index+1.</summary>
        public int ResearchCost(int type, int index)
        {
            var entry = LevelEntry(ResearchKinds, type, index) ?? LevelEntry(BuildingKinds, type, index);
            return IntOf(entry, "ResearchCost");
        }

        /// <summary>Gold to train one unit of a troop type at research level index+1.</summary>
        public int TrainingCost(int troopType, int index)
        {
            return IntOf(LevelEntry(new[] { "TroopsConfig" }, troopType, index), "TrainingCost");
        }

        /// <summary>Seconds to train one unit of a troop type.</summary>
        public int TrainingTime(int troopType)
        {
            var config = Config("TroopsConfig") as JObject;
            return IntOf(config == null ? null : config[troopType.ToString()], "TrainingTime");
        }

        /// <summary>Experience needed to leave each level (VariableConfig.ExpLevels[level-1].Exp).</summary>
        public int ExpToLeave(int level)
        {
            var config = Config("VariableConfig");
            var levels = config == null ? null : config["ExpLevels"] as JArray;
            if (levels == null || level < 1 || level > levels.Count)
                return 0;
            return IntOf(levels[level - 1], "Exp");
        }

        public JToken Gem(int id)
        {
            var config = Config("GemConfig") as JObject;
            return config == null ? null : config[id.ToString()];
        }

        public int GemProductTime(int id)
        {
            return IntOf(Gem(id), "ProductTime");
        }

        public IEnumerable<int> GemIds()
        {
            var config = Config("GemConfig") as JObject;
            return config == null ? Enumerable.Empty<int>() : config.Properties().Select(p => int.Parse(p.Name));
        }

        public IEnumerable<int> GemTechnologyIds()
        {
            var config = Config("GemTechnologyConfig") as JObject;
            return config == null ? Enumerable.Empty<int>() : config.Properties().Select(p => int.Parse(p.Name));
        }

        /// <summary>Diamonds of step (0-based) of the achievement of that number (AchievementsConfig "Achievement" + id), or 0.</summary>
        public int AchievementReward(int id, int step)
        {
            var config = Config("AchievementsConfig") as JObject;
            var achievement = config == null ? null : config["Achievement" + id];
            return achievement == null ? 0 : IntOf(achievement, "Reward" + (step + 1));
        }

        /// <summary>The Dr. Terror steps (DoctorConfig), from the config or else Resources Data/DoctorConfig_1_0_0_0.</summary>
        public JArray Doctors()
        {
            return (Config("DoctorConfig") as JArray) ?? (Resource("Data/DoctorConfig_1_0_0_0") as JArray) ?? new JArray();
        }
    }
}
