/*
 * Stores the saved state of one armory technology: its type, level, research flag and research
 * start time. The research duration is looked up in the loaded configs rather than serialized.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

public class ArmoryTechnology
{
    public ArmoryTechnology() { }

    public static readonly List<int> InitializedTechnologies = new List<int>
    {
        2000001,
        12000000,
        3000001,
        2000002
    };

    public int Type { get; set; }

    public int Level { get; set; }

    public bool IsResearching { get; set; }

    public int BeginReseachTime { get; set; }

    [JsonIgnore]
    public int TotalResearchTime
    {
        get
        {
            // Type selects the config and Level is used as an index into its Levels array, so both
            // must be in range or the lookup throws.
            return NetworkDataAcquisition.ArmoryTechnologyConfigs[Type].Levels[Level].ResearchTime;
        }
    }
}
