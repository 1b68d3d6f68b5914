/// <summary>
/// Turns the landed projectile into a healing zone. PlayEffect registers it in the in-use table
/// with its position, troop radius and heal rate, spawns a scaled effect and sets isStart. While
/// isStart is set, FrameUpdate heals every living deployed troop within _rangeOfTroops on each
/// frame. DelayRemoveEffect, scheduled for _durationTime, clears the flag and ends the weapon.
/// </summary>
public class MedikitBehavior : WarShipAidArmyBehavior
{
    private bool isStart;
    private float hurt;
    private UnityEngine.GameObject _fireEffect;

    protected override bool BeforeInitCoolDownEffect()
    {
        _coolDownCircleSprite = AttackScene.Current.CircleYellow;
        return true;
    }

    protected override void PlayEffect()
    {
        AttackScene.Current.WarShipWeaponInUse[Type].Add(this, new System.Collections.Generic.List<UnityEngine.Vector3>() { transform.localPosition, new UnityEngine.Vector3(_rangeOfTroops * 1f, 0, 0), new UnityEngine.Vector3(GetCurFeature().Levels[_level].Damage * GetCurFeature().Shoots / GetCurFeature().Levels[_level].Duration, 0, 0) });
        _fireEffect = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<UnityEngine.GameObject>("Prefabs/Effects/Ship/yiyaobao"), gameObject.transform.position + Helper.GetTwoPositionDirection(UnityEngine.Camera.main.transform.position, transform.position) * (-5f), UnityEngine.Quaternion.identity) as UnityEngine.GameObject;
        _fireEffect.transform.localScale = new UnityEngine.Vector3(2.2f, 2.2f, 2.2f);
        isStart = true;
        // The heal rate per second is Damage times Shoots divided by Duration. For example, Damage
        // 100, Shoots 3 and Duration 10 give 30 per second.
        hurt = GetCurFeature().Levels[_level].Damage * GetCurFeature().Shoots / GetCurFeature().Levels[_level].Duration;
        BattleScheduler.Instance.SchedulerAfterDelay(DelayRemoveEffect, _durationTime);
        base.PlayEffect();
    }

    public override void FrameUpdate()
    {
        if (isStart)
        {
            for (int i = 0; i < BattleManager.Instance.DeployTroops.Count; ++i)
            {
                var troop = BattleManager.Instance.DeployTroops[i];
                if (!troop.IsDead && Helper.GetTwoPositionDistance(troop.transform.position, transform.position) <= _rangeOfTroops * 1f)
                    troop.GotDamage(-hurt * FrameManager.Instance.DeltaTime, gameObject);
            }
        }
        base.FrameUpdate();
    }

    private void DelayRemoveEffect()
    {
        if (_fireEffect != null)
        {
            UnityEngine.Object.Destroy(_fireEffect);
        }

        // isStart is cleared before PlayEffectOver so no further healing ticks run.
        isStart = false;
        PlayEffectOver();
    }
}
