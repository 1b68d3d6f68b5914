/*
 * Holds battle-wide static state (the live facility and army lists, the battle clock and the
 * replay flag) and records a battle log in BattleLogs. The Log methods add or overwrite entries in
 * BattleLogs and create each of its collections on first use. Process and player actions are
 * stamped with the current WarTime. The Get methods read entries back by id as new objects and
 * return null when nothing is logged. BattleLogs must be assigned before any Log call, because
 * those methods use it without a null check.
 */
using UnityEngine;
using System.Collections.Generic;

public class PublicData
{
    // Buildings whose battle display differs, by building type id (see TypeManager).
    public enum BuildingArmyType
    {
        Headquarters = TypeManager.Headquarters,
        HomeIslandHeadquarters = TypeManager.Outpost,
        AchievementAchieve = TypeManager.BossHeadquarters,
        Barbette = TypeManager.Cannon
    }

    // 改为公开，公开性质较强，请勿修改。
    public static List<FacilityBehavior> Facilitys;
    // 改为公开，公开性质较强，请勿修改。
    public static List<ArmyBehavior> Armys;
    /// <summary>
    /// Every logged action takes its timestamp from this value at the moment of the Log call.
    /// Nothing in this class advances it.
    /// </summary>
    public static float WarTime;
    public static float BaseTime;
    /// <summary>
    /// When true, LogBattlePlayer records nothing. The other Log methods do not read this flag.
    /// </summary>
    public static bool IsReplay;
    public static FishAStarPathFinder FishPathFinder = null;

    /// <summary>
    /// war log
    /// </summary>
    public static BattleJason BattleLogs;

    #region For PVE
    /// <summary>
    /// 日志玩家输入行为
    /// </summary>
    public static void LogBattlePlayer(PlayerActionType _type, string _tag)
    {
        if (IsReplay)
            return;
        // The container and its Actions list are created together, so once PlayerJasons exists,
        // Actions is expected to be non-null.
        if (BattleLogs.PlayerJasons == null)
        {
            BattleLogs.PlayerJasons = new PlayerBattleActionJason();
            BattleLogs.PlayerJasons.Actions = new List<PlayerAction>();
        }
        PlayerAction action = new PlayerAction() { time = WarTime, type = _type, tag = _tag };
        BattleLogs.PlayerJasons.Actions.Add(action);
    }

    /// <summary>
    /// 日志建筑初始状态
    /// </summary>
    public static void LogBattleFacilityInitInfo(string id, FacilityBattleInitInfoJson obj)
    {
        if (BattleLogs.FacilityInitInfoJasons == null)
        {
            BattleLogs.FacilityInitInfoJasons = new Dictionary<string, FacilityBattleInitInfoJson>();
        }

        // Logging the same id twice replaces the first object, so the last state logged for an id
        // wins.
        if (BattleLogs.FacilityInitInfoJasons.ContainsKey(id))
        {
            BattleLogs.FacilityInitInfoJasons[id] = obj;
        }
        else
        {
            BattleLogs.FacilityInitInfoJasons.Add(id,obj);
        }
    }

    /// <summary>
    /// 日志兵初始状态
    /// </summary>
    public static void LogBattleArmyInitInfo(string id, ArmyBattleInitInfoJason obj)
    {
        if (BattleLogs.ArmyInitInfoJasons == null)
        {
            BattleLogs.ArmyInitInfoJasons = new Dictionary<string, ArmyBattleInitInfoJason>();
        }

        // As with facilities, a repeated army id keeps only the most recently logged object.
        if (BattleLogs.ArmyInitInfoJasons.ContainsKey(id))
        {
            BattleLogs.ArmyInitInfoJasons[id] = obj;
        }
        else
        {
            BattleLogs.ArmyInitInfoJasons.Add(id, obj);
        }
    }


    /// <summary>
    /// 日志建筑战斗过程
    /// </summary>
    public static void LogBattleFacilityProcess(string id, int _facilitytype, ElementActionType _type, string _tag)
    {
        if (BattleLogs.FacilityProcessJasons == null)
        {
            BattleLogs.FacilityProcessJasons = new Dictionary<string, FacilityBattleProcessJason>();
        }

        // Only the first call for an id sets ID and Type. A later call with a different
        // _facilitytype still appends its action under the type recorded first.
        if (!BattleLogs.FacilityProcessJasons.ContainsKey(id))
        {
            FacilityBattleProcessJason tmp = new FacilityBattleProcessJason();
            tmp.ID = id;
            tmp.Type = _facilitytype;
            tmp.Actions = new List<ElementAction>();
            BattleLogs.FacilityProcessJasons.Add(id, tmp);
        }

        // Actions are kept in call order. For example, calls at WarTime 1.5 and then 3.0 give a
        // list holding those two times in that order.
        BattleLogs.FacilityProcessJasons[id].Actions.Add(new ElementAction() { time = WarTime, type = _type, tag = _tag });
    }

    /// <summary>
    /// 日志兵的战斗过程
    /// </summary>
    public static void LogBattleArmyProcess(string id, int armytype, ElementActionType _type, string _tag)
    {
        if (BattleLogs.ArmyProcessJasons == null)
        {
            BattleLogs.ArmyProcessJasons = new Dictionary<string, ArmyBattleProcessJason>();
        }

        if (!BattleLogs.ArmyProcessJasons.ContainsKey(id))
        {
            ArmyBattleProcessJason tmp = new ArmyBattleProcessJason();
            tmp.ID = id;
            tmp.Type = armytype;
            tmp.Actions = new List<ElementAction>();
            BattleLogs.ArmyProcessJasons.Add(id, tmp);
        }

        BattleLogs.ArmyProcessJasons[id].Actions.Add(new ElementAction() { time = WarTime, type = _type, tag = _tag });
    }

    /// <summary>
    /// 获得兵战前属性日志
    /// </summary>
    public static ArmyBattleInitInfoJason GetArmyBattleInitInfoJason(string id)
    {
        // Each guard returns null instead of throwing. Callers therefore get null whether there is
        // no log, nothing of this kind, or no entry for the id.
        if (BattleLogs == null)
            return null;

        if (BattleLogs.ArmyInitInfoJasons == null)
            return null;

        if (!BattleLogs.ArmyInitInfoJasons.ContainsKey(id))
            return null;

        // Builds a new object field by field, with ID taken from the argument. Fields not listed
        // here keep their defaults.
        return new ArmyBattleInitInfoJason()
        {
            ID = id,
            HP = BattleLogs.ArmyInitInfoJasons[id].HP,
            Speed = BattleLogs.ArmyInitInfoJasons[id].Speed,
            Level = BattleLogs.ArmyInitInfoJasons[id].Level,
            Type = BattleLogs.ArmyInitInfoJasons[id].Type
        };
    }

    /// <summary>
    /// 获得兵战斗日志
    /// </summary>
    public static ArmyBattleProcessJason GetArmyBattleProcessJason(string id)
    {
        if (BattleLogs == null)
            return null;

        if (BattleLogs.ArmyProcessJasons == null)
            return null;

        if (!BattleLogs.ArmyProcessJasons.ContainsKey(id))
            return null;

        // Actions is copied into a new List, so adding to or removing from the returned list
        // leaves the stored log unchanged. The elements themselves are not recreated.
        return new ArmyBattleProcessJason()
        {
            ID = id,
            Type =BattleLogs.ArmyProcessJasons[id].Type,
            Actions=new List<ElementAction>(BattleLogs.ArmyProcessJasons[id].Actions)
        };
    }

    /// <summary>
    /// 获得建筑战前属性日志
    /// </summary>
    public static FacilityBattleInitInfoJson GetFacilityBattleInitInfoJason(string id)
    {
        if (BattleLogs == null)
            return null;

        if (BattleLogs.FacilityInitInfoJasons == null)
            return null;

        if (!BattleLogs.FacilityInitInfoJasons.ContainsKey(id))
            return null;

        // Like the army getter, this returns a new object whose listed fields are copied from the
        // stored entry, with ID set from the lookup key.
        return new FacilityBattleInitInfoJson()
        {
            ID = id,
            HP = BattleLogs.FacilityInitInfoJasons[id].HP,
            IsUpgrading = BattleLogs.FacilityInitInfoJasons[id].IsUpgrading,
            Level = BattleLogs.FacilityInitInfoJasons[id].Level,
            Position = BattleLogs.FacilityInitInfoJasons[id].Position,
            Type = BattleLogs.FacilityInitInfoJasons[id].Type
        };
    }

    /// <summary>
    /// 获得建筑战斗日志
    /// </summary>
    public static FacilityBattleProcessJason GetFacilityBattleProcessJason(string id)
    {
        if (BattleLogs == null)
            return null;

        if (BattleLogs.FacilityProcessJasons == null)
            return null;

        if (!BattleLogs.FacilityProcessJasons.ContainsKey(id))
            return null;

        // Copies the action list the same way as GetArmyBattleProcessJason, so the caller can
        // change the returned list without touching the log.
        return new FacilityBattleProcessJason()
        {
            ID = id,
            Type = BattleLogs.FacilityProcessJasons[id].Type,
            Actions = new List<ElementAction>(BattleLogs.FacilityProcessJasons[id].Actions)
        };
    }
    #endregion
}
