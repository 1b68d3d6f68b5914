/*
 * Per-island record that MapIslandsConfig.Clone creates, serialized with Json.NET. Members marked
 * JsonIgnore are neither written nor read, so after a JSON round trip they hold their defaults
 * until they are set again.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

public class MapIslandsInfo
{
    public string IslandId { get; set; }

    [JsonIgnore]
    public string IslandSkin { get; set; }

    public OwnerType OwnerType { get; set; }

    [JsonIgnore]
    public bool CanAttack { get; set; }

    [JsonIgnore]
    public int LimitLevel { get; set; }

    public bool UnLock { get; set; }

    public int ResourceLevel { get; set; }

    public int ResourceStep{get;set;}

    public int BuildLevel { get; set; }

    public int LevelsBeforeAddNewFacility { get; set; }

    [JsonIgnore]
    public BaseType BaseType { get; set; }

    [JsonIgnore]
    public int ResourcePerHour { get; set; }

    /// <summary>
    /// Clone leaves this null, so readers must handle a missing array.
    /// </summary>
    public int[] CurrentLoot { get; set; }

    public int LastCollectTime { get; set; }

    public int DiamondReward { get; set; }

    public string InvadePlayerId { get; set; }
    public int InvadeId { get; set; }
    public string InvadeName { get; set; }
    public int InvadeLevel { get; set; }
    public int InvadedTime { get; set; }
}
