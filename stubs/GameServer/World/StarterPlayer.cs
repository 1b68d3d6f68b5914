// Stand-in for the game server, a new player as the client itself would start one
// (NetworkDataAcquisition.InitUserInfo): level 1, 1600 gold, 1000 wood, 50 diamonds, the buildings of Resources
// Data/starting_home and the map's Islands table.
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using VelveNo.DDay.DataModels;

namespace DDay.Server
{
    public static class StarterPlayer
    {
        public static PlayerStaticInfo Create(int id, string dataId, double now, ConfigTables configs, Action<string> log)
        {
            var info = new PlayerStaticInfo
            {
                Id = id,
                DataId = dataId,
                NickName = "Player" + id,
                Level = 1,
                Exp = 0,
                ThreadCount = 1,
                Medal = 0,
                GemstoneOpenCount = 3,
                ProductGemstoneLine = new List<GemProductLine>(),
                RateUs = false,
                Resource = ResourceExpress.From(1600, 1000, 0, 0, 50),
                LeaderInfo = new LeaderInfo(),
                NaturalResources = new List<NaturalResource>(),
                Achievements = new Dictionary<int, Achievement>(),
                BuyGoodsRecords = new List<BuyGoodsRecord>()
            };
            AddStartingHome(info, now, configs, log);
            info.Islands = IslandTable.NewTable(configs, info.Level, now);
            return info;
        }

        /// <summary>Puts the facilities of Data/starting_home (a UserBuildings: {"Facilitys":[FacilityJson...]}) into the lists.</summary>
        static void AddStartingHome(PlayerStaticInfo info, double now, ConfigTables configs, Action<string> log)
        {
            var home = configs.Resource("Data/starting_home");
            var facilities = home == null ? null : home["Facilitys"] as JArray;
            if (facilities == null)
            {
                log("Resources Data/starting_home is missing: the new player has no buildings");
                return;
            }
            var naturalIndex = 0;
            foreach (var facility in facilities)
            {
                var type = (int)facility["Type"];
                var objectId = (string)facility["Id"];
                var x = facility["Position"] == null ? 0 : (double)facility["Position"]["X"];
                var y = facility["Position"] == null ? 0 : (double)facility["Position"]["Y"];
                var level = facility["Level"] == null ? 1 : Math.Max(1, (int)facility["Level"]);
                string naturalClass = null;
                foreach (var pair in PlayerObjects.NaturalResources)
                {
                    if (pair.Value == type)
                        naturalClass = pair.Key;
                }
                if (naturalClass != null)
                {
                    naturalIndex++;
                    // RemoveNaturalResource names a resource by its ResourceId alone: each is the player's only one.
                    var resourceId = NumberAfterHash(objectId, naturalIndex);
                    while (info.NaturalResources.Exists(r => r.ResourceId == resourceId))
                        resourceId++;
                    info.NaturalResources.Add(new NaturalResource
                    {
                        ClassName = naturalClass,
                        ResourceId = resourceId,
                        Position = new Position { X = x, Y = y },
                        Removed = false
                    });
                    continue;
                }
                var listName = PlayerObjects.ListOfType(type);
                if (listName == null)
                {
                    log("starting_home: no list for facility type " + type + " (" + objectId + ")");
                    continue;
                }
                IList list = PlayerObjects.List(info, listName);
                var building = (DDayObject)Activator.CreateInstance(list.GetType().GetGenericArguments()[0]);
                building.Id = objectId;
                PlayerObjects.SetUpgrade(building, level, null);
                PlayerObjects.SetPosition(building, x, y, 0);
                PlayerObjects.SetGatherTime(building, now);
                list.Add(building);
            }
        }

        static int NumberAfterHash(string objectId, int fallback)
        {
            int number;
            var hash = objectId == null ? -1 : objectId.LastIndexOf('#');
            return hash >= 0 && int.TryParse(objectId.Substring(hash + 1), out number) ? number : fallback;
        }
    }
}
