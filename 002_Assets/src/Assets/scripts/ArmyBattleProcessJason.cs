/*
 * One troop's battle log: its ID, type and timed actions.
 */
using System.Collections.Generic;

/// <summary>
/// 战斗日志：兵战斗过程
/// </summary>
public class ArmyBattleProcessJason
{
    public string ID;
    public int Type;
    public List<ElementAction> Actions;
}
