/// <summary>
/// 战斗日志：兵战前属性
/// </summary>
public class ArmyBattleInitInfoJason
{
    /// <summary>
    /// Troop ID, the key used in BattleJason's army dictionaries.
    /// </summary>
    public string ID;
    public int Type;
    public int Level;
    public float HP;
    public float Speed;
}
