/*
 * Pairs one building's ID and type with the list of actions logged for it.
 */
using System.Collections.Generic;

/// <summary>
/// 战斗日志：建筑战斗过程
/// </summary>
public class FacilityBattleProcessJason
{
    public string ID;
    public int Type;
    public List<ElementAction> Actions;
}
