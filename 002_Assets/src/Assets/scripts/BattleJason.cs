/*
 * Root of a battle log. Each dictionary maps a building or troop ID to its pre-battle or in-battle
 * record.
 */
using System.Collections.Generic;

/// <summary>
/// 战斗日志：玩家行为，建筑与兵的战前属性和战斗过程（按 ID）
/// </summary>
public class BattleJason
{
    public PlayerBattleActionJason PlayerJasons;
    public Dictionary<string, FacilityBattleInitInfoJson> FacilityInitInfoJasons;
    public Dictionary<string, FacilityBattleProcessJason> FacilityProcessJasons;
    public Dictionary<string, ArmyBattleInitInfoJason> ArmyInitInfoJasons;
    public Dictionary<string, ArmyBattleProcessJason> ArmyProcessJasons;
}
