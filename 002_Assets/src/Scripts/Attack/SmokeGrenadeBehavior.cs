/*
 * Marks deployed troops as being in smoke while a smoke effect runs. PlayEffect registers the
 * weapon, spawns the smoke prefab and schedules DelayRemoveEffect after _durationTime. While
 * isStart is set, FrameUpdate recomputes which living troops are within _rangeOfTroops.
 * DelayRemoveEffect destroys the prefab, clears the flags and calls PlayEffectOver.
 */
using UnityEngine;
using System.Collections.Generic;

public class SmokeGrenadeBehavior : WarShipAidArmyBehavior {

    bool isStart = false;
    /// <summary>
    /// Troops flagged on the last frame, kept so their IsInSmoke can be reset before the next range
    /// check.
    /// </summary>
    List<TroopProperties> troops = new List<TroopProperties>();

    GameObject _fireEffect;

    protected override bool BeforeInitCoolDownEffect()
    {
        _coolDownCircleSprite = AttackScene.Current.CircleWhite;
        return true;
    }
    protected override void PlayEffect()
    {
        AttackScene.Current.WarShipWeaponInUse[Type].Add(this, new List<Vector3> { transform.localPosition, new Vector3(_rangeOfTroops * 1.0f, 0, 0) });
        _fireEffect = (GameObject)Instantiate((GameObject)Resources.Load<GameObject>("Prefabs/Effects/Ship/yanwu"), gameObject.transform.position + Helper.GetTwoPositionDirection(Camera.main.transform.position, transform.position) * -5.0f, Quaternion.identity);
        troops.Clear();
        isStart = true;
        BattleScheduler.Instance.SchedulerAfterDelay(DelayRemoveEffect, _durationTime);
        base.PlayEffect();
    }
    public override void FrameUpdate()
    {
        if (isStart)
        {
            // Resetting every flag first means a troop that left the range loses IsInSmoke, while
            // one still inside is set again below.
            for (int index = 0; index < troops.Count; index++)
            {
                troops[index].IsInSmoke = false;
            }
            troops.Clear();
            for (int index = 0; index < BattleManager.Instance.DeployTroops.Count; index++)
            {
                TroopProperties t = BattleManager.Instance.DeployTroops[index];
                if (!t.IsDead && Helper.GetTwoPositionDistance(t.transform.position, transform.position) <= _rangeOfTroops * 1)
                {
                    t.IsInSmoke = true;
                    troops.Add(t);
                }
            }
        }
        base.FrameUpdate();
    }
    private void DelayRemoveEffect()
    {
        if (_fireEffect != null)
        {
            Destroy(_fireEffect);
        }
        // Clearing isStart stops FrameUpdate from flagging troops again after this reset.
        isStart = false;
        for (int index = 0; index < troops.Count; index++)
        {
            troops[index].IsInSmoke = false;
        }
        PlayEffectOver();
    }
}
