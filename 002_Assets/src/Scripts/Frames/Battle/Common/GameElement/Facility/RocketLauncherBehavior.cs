/*
 * Rocket launcher that loads six bullets and ignores the target position passed to Attack. Instead
 * it schedules six shots 0.35 seconds apart. Each shot picks, at that moment, the nearest live
 * attackable troop within its range band and fires at it through the base Attack.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class RocketLauncherBehavior : DefenseFacilityBehavior
{
    protected override void InitBullet()
    {
        _fireAudioClip = _audioPath + "RocketLauncher_Fire";
        _bulletResourcePath = "Prefabs/Bullet/BulletMultiBarrelRocketGun";
        _bulletCount = 6;
        base.InitBullet();
    }

    public override void Attack(Vector3 targetPosition)
    {
        if (!_canAttack)
            return;

        // The stored target is cleared because each scheduled shot chooses its own troop.
        target = null;

        for (int i = 0; i < 0 + 6; i++)
        {
            // Shots go out at 0, 0.35, 0.7, 1.05, 1.4 and 1.75 seconds.
            BattleScheduler.Instance.SchedulerAfterDelay(Wait, i * 0.35f);
        }
    }

    void Wait()
    {
        // While the launcher is disabled that shot is skipped, but shots scheduled later still
        // run.
        if (_isInvalid)
        {
            return;
        }

        List<TroopProperties> troops = new List<TroopProperties>();

        for (int i = 0; i < BattleManager.Instance.DeployTroops.Count; i++)
        {
            var troop = BattleManager.Instance.DeployTroops[i];

            if (!troop.CanBeAttack || troop.IsDead)
                continue;

            float distance = Helper.GetTwoPositionDistance(BattleManager.Instance.DeployTroops[i].mTransform.position, this.transform.position);
            // Only troops between RangeStart and RangeEnd, measured in world positions, are
            // candidates.
            if (distance <= RangeEnd * 1f && distance >= RangeStart * 1f)
            {
                troops.Add(BattleManager.Instance.DeployTroops[i]);
            }
        }

        if (troops.Count > 0)
        {
            // The nearest troop is chosen by local-position distance, and the base Attack receives
            // its world position.
            var nearestTroop = troops.OrderBy(p => Helper.GetTwoPositionDistance(p.mTransform.localPosition, this.transform.localPosition)).FirstOrDefault();
            base.Attack(nearestTroop.mTransform.position);
        }
    }
}
