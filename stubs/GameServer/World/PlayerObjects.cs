// Stand-in for the game server, the objects of a PlayerStaticInfo (buildings, landing crafts, natural resources,
// researches) found by id and by the game's type numbers, as NetworkDataAcquisition.ConvertPlayerData maps them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VelveNo.DDay.DataModels;

namespace DDay.Server
{
    public static class PlayerObjects
    {
        /// <summary>Building lists of PlayerStaticInfo and the facility type each becomes on the client.</summary>
        public static readonly Dictionary<string, int> BuildingLists = new Dictionary<string, int>
        {
            { "BaseStations", 1000000 }, { "GemResearches", 1300002 }, { "GemWorkShops", 1300001 },
            { "Billets", 1000001 }, { "Woodyards", 1000002 }, { "Stoneyards", 1000003 }, { "Steelyards", 1000004 },
            { "GoldDepots", 1000005 }, { "WoodDepots", 1000006 }, { "StoneDepots", 1000007 }, { "SteelDepots", 1000008 },
            { "SafeValuts", 1000009 }, { "Detectors", 1000010 }, { "BattleShips", 1000015 }, { "LandingCrafts", 1000017 },
            { "Labs", 1000018 }, { "ArrowTowers", 1000020 }, { "Mortars", 1000021 }, { "MachineGuns", 1000022 },
            { "Bazookas", 1000023 }, { "FlameThrowers", 1000024 }, { "Cannons", 1000026 }, { "AdvancedCannons", 1000028 },
            { "StaticThrowers", 1000049 }, { "Landmines", 12000000 }, { "AdvancedLandmines", 12000001 }
        };

        /// <summary>Research fields of PlayerStaticInfo (their names are the ObjectIds of Upgrade) and their type numbers.</summary>
        public static readonly Dictionary<string, int> Researches = new Dictionary<string, int>
        {
            { "MissileSkill", 3000001 }, { "SignalSkill", 3000002 }, { "HealSkill", 3000003 }, { "ShockSkill", 3000004 },
            { "MultipleMissileSkill", 3000005 }, { "SmokeSkill", 3000006 },
            { "InfantryForce", 2000001 }, { "ArmourForce", 2000002 }, { "CannoneerForce", 2000003 },
            { "HammerForce", 2000004 }, { "TankForce", 2000005 }, { "MedicForce", 2000006 },
            { "LandmineSkill", 12000000 }, { "AdvancedLandmineSkill", 12000001 }
        };

        /// <summary>Class names of the natural resources and their type numbers.</summary>
        public static readonly Dictionary<string, int> NaturalResources = new Dictionary<string, int>
        {
            { "RedTree", 8000000 }, { "AdultRedTree", 8000001 }, { "RedTreeCluster", 8000002 }, { "RedTreeForest", 8000003 },
            { "Stone", 8000004 }, { "HugeStone", 8000005 }, { "RedTreeP1", 8000006 }, { "RedTreeP2", 8000007 },
            { "RedTreeP3", 8000008 }
        };

        static FieldInfo Field(string name)
        {
            return typeof(PlayerStaticInfo).GetField(name);
        }

        /// <summary>The list field of a building type number, or null.</summary>
        public static string ListOfType(int type)
        {
            return BuildingLists.Where(p => p.Value == type).Select(p => p.Key).FirstOrDefault();
        }

        /// <summary>The list field whose elements are of the named class (the part of an ObjectId before '#'), or null.</summary>
        public static string ListOfClass(string className)
        {
            foreach (var name in BuildingLists.Keys)
            {
                if (Field(name).FieldType.GetGenericArguments()[0].Name == className)
                    return name;
            }
            return null;
        }

        /// <summary>The list of that field, made when absent.</summary>
        public static IList List(PlayerStaticInfo info, string listName)
        {
            var field = Field(listName);
            var list = (IList)field.GetValue(info);
            if (list == null)
            {
                list = (IList)Activator.CreateInstance(field.FieldType);
                field.SetValue(info, list);
            }
            return list;
        }

        /// <summary>Every building with the type number of its list.</summary>
        public static IEnumerable<KeyValuePair<DDayObject, int>> Buildings(PlayerStaticInfo info)
        {
            foreach (var pair in BuildingLists)
            {
                var list = (IList)Field(pair.Key).GetValue(info);
                if (list == null)
                    continue;
                foreach (DDayObject item in list)
                    yield return new KeyValuePair<DDayObject, int>(item, pair.Value);
            }
        }

        public static DDayObject FindBuilding(PlayerStaticInfo info, string id, out int type)
        {
            foreach (var pair in Buildings(info))
            {
                if (pair.Key.Id == id)
                {
                    type = pair.Value;
                    return pair.Key;
                }
            }
            type = 0;
            return null;
        }

        public static bool RemoveBuilding(PlayerStaticInfo info, DDayObject building)
        {
            foreach (var name in BuildingLists.Keys)
            {
                var list = (IList)Field(name).GetValue(info);
                if (list != null && list.Contains(building))
                {
                    list.Remove(building);
                    return true;
                }
            }
            return false;
        }

        /// <summary>The research of that name (MissileSkill, InfantryForce, ...), made at level 1 when absent.</summary>
        public static DDayUObject Research(PlayerStaticInfo info, string name)
        {
            int type;
            if (!Researches.TryGetValue(name, out type))
                return null;
            var field = Field(name);
            var research = (DDayUObject)field.GetValue(info);
            if (research == null)
            {
                research = (DDayUObject)Activator.CreateInstance(field.FieldType);
                research.Id = name;
                research.Level = 1;
                field.SetValue(info, research);
            }
            return research;
        }

        /// <summary>Every research the player has, with its type number.</summary>
        public static IEnumerable<KeyValuePair<DDayUObject, int>> ResearchesOf(PlayerStaticInfo info)
        {
            foreach (var pair in Researches)
            {
                var research = (DDayUObject)Field(pair.Key).GetValue(info);
                if (research != null)
                    yield return new KeyValuePair<DDayUObject, int>(research, pair.Value);
            }
        }

        /// <summary>Level and upgrade end of a building or research (DDayMUObject or DDayUObject); false for others.</summary>
        public static bool GetUpgrade(DDayObject item, out int level, out double? upgradeCompleteTime)
        {
            var mu = item as DDayMUObject;
            if (mu != null)
            {
                level = mu.Level;
                upgradeCompleteTime = mu.UpgradeCompleteTime;
                return true;
            }
            var u = item as DDayUObject;
            if (u != null)
            {
                level = u.Level;
                upgradeCompleteTime = u.UpgradeCompleteTime;
                return true;
            }
            level = 0;
            upgradeCompleteTime = null;
            return false;
        }

        public static void SetUpgrade(DDayObject item, int level, double? upgradeCompleteTime)
        {
            var mu = item as DDayMUObject;
            if (mu != null)
            {
                mu.Level = level;
                mu.UpgradeCompleteTime = upgradeCompleteTime;
                return;
            }
            var u = item as DDayUObject;
            if (u != null)
            {
                u.Level = level;
                u.UpgradeCompleteTime = upgradeCompleteTime;
            }
        }

        public static void SetPosition(DDayObject item, double x, double y, double z)
        {
            var property = item.GetType().GetProperty("Position");
            if (property != null)
                property.SetValue(item, new Position { X = x, Y = y, Z = z });
        }

        /// <summary>Sets the time of the last gathering of a producing building (those with GatherTime).</summary>
        public static bool SetGatherTime(DDayObject item, double time)
        {
            var property = item.GetType().GetProperty("GatherTime");
            if (property == null)
                return false;
            property.SetValue(item, (double?)time);
            return true;
        }

        public static NaturalResource FindNaturalResource(PlayerStaticInfo info, int resourceId)
        {
            return info.NaturalResources == null ? null : info.NaturalResources.FirstOrDefault(r => r.ResourceId == resourceId);
        }
    }
}
