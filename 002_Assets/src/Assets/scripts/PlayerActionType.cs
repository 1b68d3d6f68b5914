/// <summary>
/// 战斗日志中玩家的行为
/// </summary>
public enum PlayerActionType
{
    GameOver
}
