/// <summary>
/// 战斗日志：玩家在某一时刻的一个行为
/// </summary>
public class PlayerAction
{
    public float time;
    public PlayerActionType type;
    public string tag;
}
