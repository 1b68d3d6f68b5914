/// <summary>
/// 战舰技能，数值即攻击道具类型（AttackScene.WarShipWeaponInUse 的键）
/// </summary>
public enum WarShipWeaponEnum
{
    FlareFlash = TypeManager.Flare,
    /// <summary>
    /// ScreenHeal takes the Medkit item type, so ToString gives ScreenHeal, not Medkit.
    /// </summary>
    ScreenHeal = TypeManager.Medkit,
    SmokeScreen = TypeManager.SmokeBomb
}
