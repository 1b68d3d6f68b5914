/*
 * Fires a troop's bullets at a target object. AttackTarget stores the target, turns the sprite
 * toward it and schedules one OnAttackEvent through BattleScheduler. That event checks that the
 * troop can still shoot, plays the attack animation, sets the bullet's angle and fires the current
 * bullet from the shoot point. It then advances bulletIndex round-robin through the bullet pool.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TroopAttack : FrameBehaviour
{
    protected GameObject target;

    public TroopsConfig data;
    public TroopLevel levelData;

    protected TroopProperties properties;
    protected ArmyAnimation animator;
    protected Vector3 dir;

    protected List<ArmyBulletBehavior> bulletBehaviors;
    protected int bulletIndex;

    protected float attackDelay = 0.3f;

    public override void OnInit()
    {
        properties = GetComponent<TroopProperties>();
        data = properties.attackData;
        levelData = properties.attackLevelData;
        animator = GetComponent<ArmySprite>().ArmyAnimation;
        bulletBehaviors = new List<ArmyBulletBehavior>();
        InitBullets();
        // The field starts at 0.3 but is reset here after the bullets are made, so AttackTarget
        // schedules shots with no delay unless the value is set again later.
        attackDelay = 0;
    }

    public virtual void InitBullets()
    {
        // bulletBehaviors must already exist, which OnInit ensures. The name suffix is Count + 1,
        // so the first bullet is named Type_1.
        ArmyBulletBehavior bulletBehavior = BulletFactory.Instance.CreateBullet(properties.mTransform, properties.Type);
        bulletBehavior.name = properties.Type + "_" + (bulletBehaviors.Count + 1).ToString();
        bulletBehavior.ArmyBehavior = properties;
        bulletBehavior.Initialize();
        bulletBehaviors.Add(bulletBehavior);
    }

    public virtual void Break()
    {
        target = null;
        animator.Stand();
    }

    public void BreakToNewTarget(GameObject newTarget)
    {
        target = null;
        dir = newTarget.transform.position - transform.position;
        animator.Stand(dir);
    }

    public virtual void Freeze()
    {
    }

    public virtual void AttackTarget(GameObject _target)
    {
        target = _target;
        dir = target.transform.position - transform.position;
        animator.AttackStand(dir);
        StartAttackAfterDelay(attackDelay);
    }

    public virtual void DoAttack(Vector3 bulletPosition)
    {
        // Damage is DamagePerShoot scaled by 1 + AttackRatio, so 40 with an AttackRatio of 0.25
        // gives 50. The target's FacilityBehavior component is passed to Fire as well.
        bulletBehaviors[bulletIndex].Fire(bulletPosition, target.transform.localPosition, levelData.DamagePerShoot * (properties.AttackRatio + 1.0f), target.GetComponent<FacilityBehavior>());
    }

    public override void FrameUpdate()
    {

    }

    void StartAttackAfterDelay(float _attackDelay)
    {
        BattleScheduler.Instance.SchedulerAfterDelay(OnAttackEvent, _attackDelay);
    }

    void OnAttackEvent()
    {
        // The scheduled event can run after the target was cleared, the troop died or it started
        // retreating, and any of these cancels the shot. Troops other than Type 2000006 also skip
        // the shot while moving.
        if (target == null)
        {
            return;
        }
        if (properties.IsDead)
        {
            return;
        }
        if (properties.IsRetreat)
        {
            return;
        }
        if (properties.Type != 2000006 && properties.IsMoving)
        {
            return;
        }
        animator.Attack(dir);
        // The angle comes from the z/x slope of dir, shifted by π when dir.x > 0 and by 3π/2
        // otherwise. For example, dir (1,0,1) gives π/4 + π = 5π/4.
        float angle = Mathf.Atan(dir.z / dir.x);
        if (dir.x > 0)
        {
            angle += Mathf.PI;
        }
        else
        {
            angle += Mathf.PI * 3 / 2;
        }
        bulletBehaviors[bulletIndex].AttackAngle = angle;
        Vector3 v = properties.armySprite.ArmyAnimation.GetShootPoint(properties.mTransform.localPosition) + properties.mTransform.localPosition;
        DoAttack(v);
        // Round-robin over the bullets: with three bullets the index runs 0, 1, 2, 0.
        if (bulletIndex < bulletBehaviors.Count - 1)
        {
            bulletIndex ++;
        }
        else
        {
            bulletIndex = 0;
        }
    }
}
