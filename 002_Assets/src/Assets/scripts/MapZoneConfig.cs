/*
 * Defines the static world-map configuration (zones, islands and their bases) and the per-user
 * records built from it, which Newtonsoft.Json serializes. IslandConfig.Clone and
 * BaseOnIslandConfig.Clone turn one island's configuration into a fresh user record. The user
 * classes then carry ownership, loot and invasion data. Reverser is a comparer that orders objects
 * by a public property named at construction and read through reflection.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class MapZoneConfig
{

    public string Id { get; set; }
    public AEVector3 Position { get; set; }
    public int UnlockLevel { get; set; }

    public string PrefabName { get; set; }

    public int Coins { get; set; }


    public List<IslandConfig> ZoneIslands { get; set; }
}

public class IslandConfig
{
    public string Id { get; set; }
    public string IslandSkin { get; set; }
    public int LimitLevel { get; set; }
    public bool CanAttack { get; set; }
    public BaseOnIslandConfig BaseOnIsland { get; set; }
    /// <summary>
    /// Always returns a record with a non-null BaseOnIsland. When the config has no base, that
    /// record is empty and its zone and island IDs stay unset.
    /// </summary>
    public IslandUser Clone(string _zoneID)
    {
        IslandUser _user = new IslandUser();
        _user.id = Id;
        _user.BaseOnIsland = new BaseOnIslandUser();

        if (BaseOnIsland == null)
        {
            return _user;
        }
        // IslandSkin is passed as the Clone argument, which BaseOnIslandConfig.Clone stores as the
        // skin; ZoneID and IslandID are set here afterward.
        _user.BaseOnIsland = BaseOnIsland.Clone(IslandSkin);
        _user.BaseOnIsland.ZoneID = _zoneID;
        _user.BaseOnIsland.IslandID = Id;

        return _user;
    }
}

public class BaseOnIslandConfig
{

    public BaseType BaseType { get; set; }
    public CrystalType CrystalType { get; set; }
    public OwnerType OwnerType { get; set; }
    public int ResourceLevel { get; set; }
    public int BuildLevel { get; set; }
    public int ResourcePerHour { get; set; }
    public string BaseDetail { get; set; }

    /// <summary>
    /// Copies OwnerType and BaseDetail, stores the argument as IslandSkin, sets CurrentLoot to null
    /// and OtherPlayerID to -1. Every other field, BaseType among them, keeps its default.
    /// </summary>
    public BaseOnIslandUser Clone(string _zoneID)
    {
        return new BaseOnIslandUser
        {
            IslandSkin = _zoneID,
            OwnerType = this.OwnerType,

            CurrentLoot = null,
            BaseDetail = BaseDetail,
            OtherPlayerID = -1
        };
    }
}
public class MapZoneUser
{
    public string id { get; set; }
    public List<IslandUser> MapIslands { get; set; }
    public bool isUnlocked { get; set; }
}

public class IslandUser
{
    public string id { get; set; }
    public BaseOnIslandUser BaseOnIsland { get; set; }
}

public class BaseOnIslandUser
{
    public int OtherPlayerID { get; set; }
    public string ZoneID { get; set; }
    public string IslandID { get; set; }
    public string IslandSkin { get; set; }
    public OwnerType OwnerType { get; set; }

    /// <summary>
    /// Excluded from JSON, so a deserialized record carries the default BaseType;
    /// WorldMapInfo.TotalFreeIsland reads the base type from the island config.
    /// </summary>
    [JsonIgnoreAttribute]
    public BaseType BaseType { get; set; }
    public bool CanAttack { get; set; }
    public int LastCollectTime { get; set; }
    public string BaseDetail { get; set; }
    public int[] CurrentLoot { get; set; }
    public int Level { get; set; }
    public int LevelsBeforeAddNewFacility { get; set; }
    public List<FacilityJson> Buildings { get; set; }

    #region 抢夺
    public int DiamondReward { get; set; }
    public int MetalReward { get; set; }
    public int InvadedTime { get; set; }
    public string OtherPlayerName { get; set; }
    #endregion
}
/// <summary>
/// Comparer for sorting by one public property; the direction decides whether the two values are
/// swapped before they are compared.
/// </summary>
public class Reverser<T> : IComparer<T>
{
    private Type type;
    private ReverserInfo info;

    public Reverser(Type type, string name, ReverserInfo.Direction direction)
    {
        this.type = type;
        info.name = name;
        // With a Positive direction the field is not assigned here and keeps its default.
        if (direction != ReverserInfo.Direction.Positive)
            info.direction = direction;
    }

    public Reverser(string className, string name, ReverserInfo.Direction direction)
    {
        try
        {
            // Passing true makes Type.GetType throw when the name cannot be resolved; the catch
            // rethrows with only the message.
            type = Type.GetType(className, true);
            info.name = name;
            info.direction = direction;

        }
        catch (Exception exp)
        {
            throw new Exception(exp.Message);
        }
    }

    public Reverser(T t, string name, ReverserInfo.Direction direction)
    {
        type = t.GetType();
        info.name = name;
        info.direction = direction;
    }

    /// <summary>
    /// Reads the named property from both items by reflection and compares the values with
    /// CaseInsensitiveComparer, which ignores case for strings. A non-Positive direction swaps the
    /// values and so reverses the order. For example, "b" and "A" sort ascending as "A", "b".
    /// </summary>
    int IComparer<T>.Compare(T t1, T t2)
    {
        object x = type.InvokeMember(info.name, System.Reflection.BindingFlags.GetProperty | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public, null, t1, null);
        object y = type.InvokeMember(info.name, System.Reflection.BindingFlags.GetProperty | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public, null, t2, null);

        if (info.direction != ReverserInfo.Direction.Positive)
            Swap(ref x, ref y);

        return (new System.Collections.CaseInsensitiveComparer()).Compare(x, y);
    }


    private void Swap(ref object x, ref object y)
    {
        object temp = null;
        temp = x;
        x = y;
        y = temp;
    }
}
