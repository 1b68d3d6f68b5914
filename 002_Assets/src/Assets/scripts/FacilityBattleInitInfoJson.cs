/// <summary>
/// 战斗日志：建筑战前属性
/// </summary>
public class FacilityBattleInitInfoJson
{
    public string ID;
    public int Type;
    public int Level;
    public float HP;
    /// <summary>
    /// True when the building was being upgraded at the time the battle began.
    /// </summary>
    public bool IsUpgrading;
    public Point Position;
}
