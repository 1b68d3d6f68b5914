// Stand-in for the game server, the Islands table of a player (PlayerStaticInfo.Islands, "Island_n" -> Island) built
// from the map configuration (Resources Data/MapIslandsConfig_1_0_0_7) the way
// NetworkDataAcquisition.ConvertToMapIslands reads it back: Owner -1 NPC or resource island (ConfigId = its
// NPC/resource detail), -2 boss, 0 the player's own, another player's Id.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using VelveNo.DDay.DataModels;

namespace DDay.Server
{
    public static class IslandTable
    {
        public const int NpcOwner = -1;
        public const int BossOwner = -2;
        public const int OwnOwner = 0;

        /// <summary>The islands of the map configuration (the Resources file the client uses first, else the config).</summary>
        public static IEnumerable<JToken> MapIslands(ConfigTables configs)
        {
            var map = configs.Resource("Data/MapIslandsConfig_1_0_0_7") ?? configs.Config("MapIslandsConfig");
            var islands = map == null ? null : map["MapIslands"] as JArray;
            return islands ?? new JArray();
        }

        public static JToken IslandConfig(ConfigTables configs, string islandId)
        {
            return MapIslands(configs).FirstOrDefault(i => (string)i["Id"] == islandId);
        }

        /// <summary>The game's enum value named (or numbered) by the JSON value, or null.</summary>
        static T? EnumOf<T>(JToken value) where T : struct
        {
            T result;
            return value != null && value.Type != JTokenType.Null && Enum.TryParse(value.ToString(), true, out result) ? result : (T?)null;
        }

        public static BaseType? BaseTypeOf(JToken islandConfig)
        {
            return EnumOf<BaseType>(islandConfig == null ? null : islandConfig["BaseOnIsland"]?["BaseType"]);
        }

        public static bool IsResource(BaseType? baseType)
        {
            return baseType == BaseType.Gold || baseType == BaseType.Iron || baseType == BaseType.Stone || baseType == BaseType.Wood;
        }

        public static bool IsResourceIsland(ConfigTables configs, string islandId)
        {
            return IsResource(BaseTypeOf(IslandConfig(configs, islandId)));
        }

        /// <summary>First resource step of a resource island of that type and level (Data/ResourcesIslandLevelConfig).</summary>
        public static int FirstStep(ConfigTables configs, BaseType? baseType, int level)
        {
            var levels = configs.Resource("Data/ResourcesIslandLevelConfig") as JArray;
            var entry = levels == null || baseType == null ? null : levels.FirstOrDefault(l => (int)l["BaseType"] == (int)baseType.Value && (int)l["Level"] == level);
            var steps = entry == null ? null : entry["Steps"] as JArray;
            return steps == null || steps.Count == 0 ? level : steps.Min(s => (int)s);
        }

        /// <summary>Last resource step known for a resource island type, or 180 (the client's limit).</summary>
        public static int LastStep(ConfigTables configs, BaseType? baseType)
        {
            var levels = configs.Resource("Data/ResourcesIslandLevelConfig") as JArray;
            var steps = levels == null || baseType == null
                ? new List<int>()
                : levels.Where(l => (int)l["BaseType"] == (int)baseType.Value && l["Steps"] is JArray).SelectMany(l => l["Steps"]).Select(s => (int)s).ToList();
            return steps.Count == 0 ? 180 : steps.Max();
        }

        /// <summary>
        /// The entry a new player's table has for an island, or null for islands the client adds by itself: diamond points
        /// (always appended by the client) and islands above the player's level (added locked until unlocked).
        /// </summary>
        public static Island Seed(ConfigTables configs, JToken islandConfig, int playerLevel, double now, bool ignoreLevel)
        {
            var baseOnIsland = islandConfig["BaseOnIsland"];
            var baseType = BaseTypeOf(islandConfig);
            var ownerType = EnumOf<OwnerType>(baseOnIsland == null ? null : baseOnIsland["OwnerType"]);
            var detail = baseOnIsland == null ? null : (string)baseOnIsland["BaseDetail"];
            var limitLevel = islandConfig["LimitLevel"] == null ? 0 : (int)islandConfig["LimitLevel"];
            if (baseType == BaseType.DiamondPoint)
                return null;
            if (IsResource(baseType))
            {
                var resourceLevel = baseOnIsland["ResourceLevel"] == null ? 1 : (int)baseOnIsland["ResourceLevel"];
                return new Island
                {
                    Owner = NpcOwner,
                    ConfigId = detail,
                    InvadeLevel = resourceLevel,
                    ResourceStep = FirstStep(configs, baseType, resourceLevel),
                    InvadeTime = now,
                    OwnerName = string.Empty
                };
            }
            if (!ignoreLevel && limitLevel > playerLevel)
                return null;
            if ((ownerType == OwnerType.NormalAI || ownerType == OwnerType.BossAI) && !string.IsNullOrEmpty(detail))
            {
                return new Island
                {
                    Owner = ownerType == OwnerType.BossAI ? BossOwner : NpcOwner,
                    ConfigId = detail,
                    InvadeTime = now,
                    OwnerName = string.Empty
                };
            }
            return new Island { Owner = OwnOwner, OwnerName = string.Empty };
        }

        /// <summary>The Islands table of a new player.</summary>
        public static Dictionary<string, Island> NewTable(ConfigTables configs, int playerLevel, double now)
        {
            var table = new Dictionary<string, Island>();
            foreach (var islandConfig in MapIslands(configs))
            {
                var island = Seed(configs, islandConfig, playerLevel, now, false);
                if (island != null)
                    table[(string)islandConfig["Id"]] = island;
            }
            return table;
        }

        /// <summary>The player's entry of an island, added from the map configuration when the table lacks it; null if unknown.</summary>
        public static Island Entry(ConfigTables configs, PlayerStaticInfo info, string islandId, double now)
        {
            if (string.IsNullOrEmpty(islandId))
                return null;
            if (info.Islands == null)
                info.Islands = new Dictionary<string, Island>();
            Island island;
            if (info.Islands.TryGetValue(islandId, out island))
                return island;
            var islandConfig = IslandConfig(configs, islandId);
            if (islandConfig == null)
                return null;
            island = Seed(configs, islandConfig, info.Level, now, true);
            if (island == null)
                return null;
            info.Islands[islandId] = island;
            return island;
        }
    }
}
