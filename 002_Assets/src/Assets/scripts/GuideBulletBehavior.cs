/// <summary>
/// When the projectile lands, this hides trees that lie between the main camera and the landing
/// point. It then sends living deployed troops toward the landing point, unless a building was
/// already chosen, and becomes the only tracked entry of its type in the scene's in-use weapon
/// table. The base Bomb runs CheckFacility, which may set IsGuide2Object, and then calls
/// PlayEffect. PlayEffect adds trees to the shared, reference-counted TreesShouldHide map and
/// schedules DelayRemoveEffect. After the duration, DelayRemoveEffect releases those counts and
/// ends the weapon through PlayEffectOver.
/// </summary>
public class GuideBulletBehavior : WarShipAidArmyBehavior
{

    public bool IsGuide2Object { get; set; }
    private UnityEngine.GameObject _fireEffect;

    protected override bool BeforeInitCoolDownEffect()
    {
        _coolDownCircleSprite = AttackScene.Current.CircleRed;
        return true;
    }

    protected override void PlayEffect()
    {
        // The ray runs from the camera through this object. Each hit tagged Trees that has an
        // InteractController is recorded once in _trees.
        UnityEngine.RaycastHit[] hits = UnityEngine.Physics.RaycastAll(UnityEngine.Camera.main.transform.position, transform.position - UnityEngine.Camera.main.transform.position);
        if (hits.Length > 0)
        {
            foreach (var hit in hits)
            {
                if (hit.collider.gameObject.CompareTag("Trees"))
                {
                    InteractController controller = hit.collider.gameObject.GetComponent<InteractController>();
                    if (controller == null)
                        continue;

                    if (!_trees.Contains(controller))
                    {
                        _trees.Add(controller);
                    }

                    // TreesShouldHide counts how many running effects want a tree hidden. For
                    // example, two overlapping effects give a count of 2, and the tree is released
                    // only after both have ended.
                    if (!AttackScene.Current.TreesShouldHide.ContainsKey(controller))
                    {
                        AttackScene.Current.TreesShouldHide.Add(controller, 1);
                    }
                    else
                    {
                        AttackScene.Current.TreesShouldHide[controller]++;
                    }

                    // A tree still queued for revert from an earlier effect is taken off that
                    // queue so it stays hidden.
                    if (AttackScene.Current.TreesToRevert.Contains(controller))
                    {
                        AttackScene.Current.TreesToRevert.Remove(controller);
                    }
                }
            }
        }

        // This runs only when CheckFacility did not lock onto a building. In that case troops
        // target the ground point instead, and troops of type 2000006 keep their current target.
        if (!IsGuide2Object)
        {
            BattleManager.Instance.CurGuideSkill.isActive = true;
            BattleManager.Instance.CurGuideSkill.isBuilding = false;
            BattleManager.Instance.CurGuideSkill.pos = transform.position;
            for (int i = 0; i < BattleManager.Instance.DeployTroops.Count; ++i)
            {
                if (BattleManager.Instance.DeployTroops[i].IsDead)
                {
                    continue;
                }

                if (BattleManager.Instance.DeployTroops[i].Type != 2000006)
                {
                    BattleManager.Instance.DeployTroops[i].ChangeTarget(transform.position);
                }
            }
        }
        // This hides the cool-down circle of every type 3000002 weapon still in the table. The
        // bucket for this type is then emptied and refilled with this instance alone.
        foreach (System.Collections.Generic.KeyValuePair<WarShipAidArmyBehavior, System.Collections.Generic.List<UnityEngine.Vector3>> warShipWeaponData in AttackScene.Current.WarShipWeaponInUse[3000002])
        {
            ((GuideBulletBehavior)warShipWeaponData.Key)._coolDownEffect.transform.parent.gameObject.SetActive(false);
        }
        AttackScene.Current.WarShipWeaponInUse[Type].Clear();
        AttackScene.Current.WarShipWeaponInUse[Type].Add(this, new System.Collections.Generic.List<UnityEngine.Vector3>() { transform.localPosition, new UnityEngine.Vector3() });

        // The effect is placed -5 times the camera-to-point direction returned by
        // Helper.GetTwoPositionDirection.
        _fireEffect = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<UnityEngine.GameObject>("Prefabs/Effects/Ship/xinghaodan"), gameObject.transform.position + Helper.GetTwoPositionDirection(UnityEngine.Camera.main.transform.position, transform.position) * (-5f), UnityEngine.Quaternion.identity) as UnityEngine.GameObject;

        BattleScheduler.Instance.SchedulerAfterDelay(DelayRemoveEffect, _durationTime);
        base.PlayEffect();
    }

    private void DelayRemoveEffect()
    {
        if (_fireEffect != null)
        {
            UnityEngine.Object.Destroy(_fireEffect);
        }

        // Each recorded tree's count drops by one. At zero the tree leaves the map and is added to
        // TreesToRevert at most once.
        foreach (var item in _trees)
        {
            if (AttackScene.Current.TreesShouldHide.ContainsKey(item))
            {
                AttackScene.Current.TreesShouldHide[item]--;
                if (AttackScene.Current.TreesShouldHide[item] == 0)
                {
                    AttackScene.Current.TreesShouldHide.Remove(item);
                    if (!AttackScene.Current.TreesToRevert.Contains(item))
                        AttackScene.Current.TreesToRevert.Add(item);
                }
            }
        }

        // Clearing _trees stops a later call from decrementing the counts twice. PlayEffectOver
        // then unregisters the weapon and calls BreakFlare on living troops.
        _trees.Clear();
        PlayEffectOver();
    }
}
