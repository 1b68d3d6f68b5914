using System.Collections.Generic;

/// <summary>
/// 战斗日志：玩家的行为
/// </summary>
public class PlayerBattleActionJason
{
    public List<PlayerAction> Actions;
}
