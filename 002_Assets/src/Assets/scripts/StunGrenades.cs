/// <summary>
/// On landing, PlayEffect registers position and troop radius in the in-use table, spawns an effect
/// and raises firstEffect. The following FrameUpdate gives each living deployed troop within
/// _rangeOfTroops a freeze lasting _durationTime, once. DelayRemoveEffect, scheduled for the same
/// duration, removes the effect and ends the weapon.
/// </summary>
public class StunGrenadesBehavior : WarShipAidArmyBehavior
{
    private bool firstEffect;
    private UnityEngine.GameObject _fireEffect;

    protected override bool BeforeInitCoolDownEffect()
    {
        _coolDownCircleSprite = AttackScene.Current.CircleBlue;
        return true;
    }

    public override void FrameUpdate()
    {
        if (firstEffect)
        {
            for (int i = 0; i < BattleManager.Instance.DeployTroops.Count; ++i)
            {
                var troop = BattleManager.Instance.DeployTroops[i];
                if (!troop.IsDead && Helper.GetTwoPositionDistance(transform.position, troop.transform.position) <= _rangeOfTroops * 1f)
                {
                    // A troop without a FreezeBuff gets one added and initialized first. A troop
                    // that already has one just has InitBuff called again with the new duration.
                    FreezeBuff freezeBuff = troop.GetComponent<FreezeBuff>();
                    if (freezeBuff == null)
                    {
                        freezeBuff = troop.gameObject.AddComponent<FreezeBuff>();
                        freezeBuff.Initialize();
                    }
                    freezeBuff.InitBuff(_durationTime);
                }
            }
            // Clearing the flag applies the freeze only once per landing.
            firstEffect = false;
        }
        base.FrameUpdate();
    }

    protected override void PlayEffect()
    {
        AttackScene.Current.WarShipWeaponInUse[Type].Add(this, new System.Collections.Generic.List<UnityEngine.Vector3>() { transform.localPosition, new UnityEngine.Vector3(_rangeOfTroops * 1f, 0, 0) });
        _fireEffect = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<UnityEngine.GameObject>("Prefabs/Effects/Ship/shandianwaiquan"), gameObject.transform.position + Helper.GetTwoPositionDirection(UnityEngine.Camera.main.transform.position, transform.position) * (-5f), UnityEngine.Quaternion.identity) as UnityEngine.GameObject;
        firstEffect = true;
        base.PlayEffect();

        BattleScheduler.Instance.SchedulerAfterDelay(DelayRemoveEffect, _durationTime);


    }

    private void DelayRemoveEffect()
    {
        if (_fireEffect != null)
        {
            UnityEngine.Object.Destroy(_fireEffect);
        }

        // PlayEffectOver removes the table entry and destroys the circle and this object.
        PlayEffectOver();
    }
}
