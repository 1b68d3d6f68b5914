/*
 * Plain data holder for one item's values: group, type and a FacilityJson reference, plus display,
 * level and hit point values. It also carries build and upgrade times and costs, capacities,
 * production per hour, combat figures and a Moveable flag. It has no logic except the derived
 * TotalSize.
 */
using UnityEngine;

public class ItemProperties
{
    public FacilityJson CoreJson;

    public TypeManager.ItemGroup Group;
    public int Type;

    public string Id;
    public int Size;
    public string Name;
    public string Description;

    public int Level;
    public int MaxLevel;

    public float Hp;
    public float MaxHp;

    public int BuildTime;
    public int UpgradeTime;

    public int UpgradeCostGold;
    public int UpgradeCostWood;
    public int UpgradeCostStone;
    public int UpgradeCostIron;

    public int LandingCraftIndex;

    public int GoldCapacity;
    public int WoodCapacity;
    public int StoneCapacity;
    public int IronCapacity;

    public float Protected;

    public int GoldPerHour;
    public int WoodPerHour;
    public int StonePerHour;
    public int IronPerHour;

    public bool Moveable;

    public float DamagePerSecond { get; set; }
    public float DamagePerShoot { get; set; }
    public float TotalAfterBurnDamage { get; set; }
    public float AttackSpeed { get; set; }
    public float RangeStart { get; set; }
    public float RangeEnd { get; set; }
    public float StunTime { get; set; }

    public int TroopsCapacity { get; set; }
    public int EnergyCapacity { get; set; }

    public int ExplorableRegionsCumulative { get; set; }

    public int StatuesCapcity { get; set; }

    /// <summary>
    /// TotalSize is twice Size, so a Size of 3 gives 6.
    /// </summary>
    public int TotalSize
    {
        get
        {
            return 2 * Size;
        }
    }
}
