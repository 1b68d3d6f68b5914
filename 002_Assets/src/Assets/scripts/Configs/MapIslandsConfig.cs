/*
 * Holds the island list MapIslands and answers lookups on it: by id, all diamond points, or the
 * first doctor island. Clone turns the list into new MapIslandsInfo records in the same order. It
 * reads GlobalContext for the resource-type test, the NPC list and the server time. Every member
 * dereferences MapIslands, so the list must be set before any call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

public class MapIslandsConfig
{
    public List<IslandConfig> MapIslands { get; set; }

    internal IslandConfig Get(string islandid)
    {
        // Returns null when no island has this id, and the first match wins if ids repeat.
        return MapIslands.FirstOrDefault(c=>c.Id == islandid);
    }

    /// <summary>
    /// The first matching branch sets the owner: resource islands first, then NormalAI or BossAI
    /// owners, then headquarters, then diamond points. Any other base type keeps the record's
    /// default OwnerType.
    /// </summary>
    public List<MapIslandsInfo> Clone()
    {
        List<MapIslandsInfo> list = new List<MapIslandsInfo>();

        int diamondDropCount = 0;

        foreach (IslandConfig ic in this.MapIslands)
        {
            MapIslandsInfo new_island = new MapIslandsInfo();
            new_island.IslandId = ic.Id;
            new_island.CurrentLoot = null;
            new_island.DiamondReward = 0;

            // This test comes before the owner test, so a resource island always becomes NormalAI,
            // whatever owner its config names.
            if (GlobalContext.IslandIsResource(ic.BaseOnIsland.BaseType))
            {
                new_island.ResourceLevel = ic.BaseOnIsland.ResourceLevel;
                new_island.BuildLevel = ic.BaseOnIsland.BuildLevel;
                new_island.InvadeLevel = ic.BaseOnIsland.ResourceLevel;
                new_island.InvadePlayerId = ic.BaseOnIsland.BaseDetail;
                new_island.InvadedTime = GlobalContext.ServerTime.UtcTimestamp;
                new_island.OwnerType = OwnerType.NormalAI;
            }
            else if (ic.BaseOnIsland.OwnerType == OwnerType.NormalAI||ic.BaseOnIsland.OwnerType == OwnerType.BossAI)
            {
                // An empty BaseDetail, or a name with no matching NPC, makes the island User-owned
                // instead of AI-owned.
                if (!String.IsNullOrEmpty(ic.BaseOnIsland.BaseDetail))
                {

                    var npc = GlobalContext.Current.NPCs.FirstOrDefault(c => c.Name == ic.BaseOnIsland.BaseDetail);
                    if (npc == null)
                    {
                        new_island.OwnerType = OwnerType.User;
                    }
                    else
                    {
                        // When the NPC is found, InvadeId is set to -1, and the level and name are
                        // taken from the NPC entry.
                        new_island.InvadeId = -1;
                        new_island.InvadePlayerId = ic.BaseOnIsland.BaseDetail;
                        new_island.InvadeLevel = npc.ExpLevel;
                        new_island.InvadeName = npc.Taskname;
                        new_island.InvadedTime = GlobalContext.ServerTime.UtcTimestamp;
                        new_island.OwnerType = ic.BaseOnIsland.OwnerType;
                    }
                }
                else
                {
                    new_island.OwnerType = OwnerType.User;
                }
            }
            else if ((int)ic.BaseOnIsland.BaseType == (int)BaseType.Headquarters)
            {
                new_island.OwnerType = OwnerType.User;
            }
            else if(ic.BaseOnIsland.BaseType == BaseType.DiamondPoint)//diamond
            {
                new_island.OwnerType = OwnerType.User;
                new_island.UnLock = true;
                // The count follows list order. The first three diamond islands get Range(2,6), an
                // integer from 2 to 5 because the upper bound is exclusive; the fourth and later
                // islands get 0.
                diamondDropCount ++;
                if(diamondDropCount <=3)
                    new_island.DiamondReward = UnityEngine.Random.Range(2,6);
                else
                    new_island.DiamondReward = 0;
            }

            list.Add(new_island);
        }

        return list;
    }

    public List<IslandConfig> GetAllDiamodIsland()
    {
        // Builds a new list on each call; the list is empty, not null, when there are no diamond
        // points.
        return this.MapIslands.Where(c => c.BaseOnIsland.BaseType == BaseType.DiamondPoint).ToList();
    }
      
    public IslandConfig GetDoctorIsland()
    {
       // Returns null when no island has the DoctorAI base type.
       return  this.MapIslands.FirstOrDefault(c => c.BaseOnIsland.BaseType == BaseType.DoctorAI);
    }

}
