/// <summary>
/// 建筑攻击配置（FacilityBehavior.AttackConfig）
/// </summary>
public class FacilityAttackConfig
{
}
