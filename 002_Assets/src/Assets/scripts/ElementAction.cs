/// <summary>
/// 战斗日志：建筑或兵在某一时刻的一个行为
/// </summary>
public class ElementAction
{
    public float time;
    public ElementActionType type;
    public string tag;
}
