/*
 * Holds the world map zone configs, indexes their islands by ID on first lookup, and builds a
 * fresh per-user world map from them. WorldMapInfo is that user state; it counts free islands by
 * joining user ownership with the config looked up through NetworkDataAcquisition.MapzoneConfigs.
 */
using System.Collections.Generic;

public class WorldMapConfig
{
    private Dictionary<string, IslandConfig> MapIslands;

    public List<MapZoneConfig> MapZoneJsons { get; set; }

    /// <summary>
    /// Builds the index once, so later changes to MapZoneJsons are not reflected; Dictionary.Add
    /// throws if two islands share an ID.
    /// </summary>
    private void Read()
    {
        if (MapIslands == null)
        {
            MapIslands = new Dictionary<string, IslandConfig>();
            foreach (var item in MapZoneJsons)
            {
                foreach (var subItme in item.ZoneIslands)
                {
                    MapIslands.Add(subItme.Id, subItme);
                }
            }
        }
    }

    internal IslandConfig Get(string id)
    {
        Read();
        if (MapIslands.ContainsKey(id))
        {
            return MapIslands[id];
        }
        return null;
    }

    /// <summary>
    /// Creates one MapZoneUser per zone, in order. Only the first zone starts unlocked, and its
    /// diamond-point islands get a DiamondReward of 10. MapIslands[j] matches ZoneIslands[j]
    /// because each island adds exactly one entry.
    /// </summary>
    public WorldMapInfo Clone()
    {
        WorldMapInfo _worldMapInfo = new WorldMapInfo();
        _worldMapInfo.MapZoneUserInfos = new List<MapZoneUser>();

        for (int i = 0; i < MapZoneJsons.Count; i++)
        {
            MapZoneUser _mapZoneUser = new MapZoneUser();
            _mapZoneUser.id = MapZoneJsons[i].Id;
            _mapZoneUser.isUnlocked = false;

            _mapZoneUser.MapIslands = new List<IslandUser>();

            if(i==0)
            {
                _mapZoneUser.isUnlocked = true; 
            }

            for (int j = 0; j < MapZoneJsons[i].ZoneIslands.Count; j++)
            {
                _mapZoneUser.MapIslands.Add(MapZoneJsons[i].ZoneIslands[j].Clone(_mapZoneUser.id));

                if (i == 0 && MapZoneJsons[i].ZoneIslands[j].BaseOnIsland.BaseType == BaseType.DiamondPoint)
                {
                    _mapZoneUser.MapIslands[j].BaseOnIsland.DiamondReward = 10;
                }
            }
            
            _worldMapInfo.MapZoneUserInfos.Add(_mapZoneUser);
        }
        return _worldMapInfo;
    }
}

public class WorldMapInfo
{
    public List<MapZoneUser> MapZoneUserInfos { get; set; }
    
    public int TotalFreeIsland()
    {
        int freeCount = 0;
        foreach (var mapInfos in MapZoneUserInfos)
        {
            foreach (var iszlan in mapInfos.MapIslands)
            {
                var islandConfig = NetworkDataAcquisition.MapzoneConfigs.Get(iszlan.id);
                // Ownership comes from the user record and the base type from the config, because
                // the user-side BaseType is neither copied by Clone nor serialized.
                if (iszlan.BaseOnIsland.OwnerType == OwnerType.None && islandConfig.BaseOnIsland.BaseType == BaseType.FreeBase)
                {
                    freeCount++;
                }
            }
        }
        return freeCount;
    }
}
