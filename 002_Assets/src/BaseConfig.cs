/*
 * Holds base building configuration as an array of per-level records. Each record gives hit
 * points, upgrade time and costs, resource capacities, experience values, an int-to-int
 * BuildingCount map and a prefab name.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

public class BaseConfig
{
    public BaseConfig() { }

    public BaseBuildingLevel[] Levels { get; set; }
}

public class BaseBuildingLevel
{
    public BaseBuildingLevel() { }

    public int Level { get; set; }

    public float HitPoints { get; set; }

    public int UpgradeTime { get; set; }

    public int UpgradeCostWood { get; set; }

    public int UpgradeCostStone { get; set; }

    public int UpgradeCostIron { get; set; }

    public int GoldCapacity { get; set; }

    public int WoodCapacity { get; set; }

    public int StoneCapacity { get; set; }

    public int IronCapacity { get; set; }

    public int XpLevel { get; set; }

    public int XpGain { get; set; }

    public Dictionary<int, int> BuildingCount { get; set; }

    public string Prefab { get; set; }
}
