/// <summary>
/// Deals one burst of damage on landing. PlayEffect applies the level's Damage to each living,
/// active deployed troop within _rangeOfTroops and triggers untriggered mines that are close
/// enough. It spawns a 1.5-second explosion and shakes the camera, hides the smoke child after 0.5
/// seconds and ends the weapon after 2 seconds. It never adds itself to the in-use table and has no
/// cool-down circle, so PlayEffectOver only destroys this object.
/// </summary>
public class WarShipMissileBehavior : WarShipAidArmyBehavior
{
	UnityEngine.Transform smoke;

    public override void OnInit()
    {
        base.OnInit();

		// The child is looked up by name once. DelayRemoveSmoke does nothing if the child is
		// absent.
		smoke = transform.FindChild ("fire 15");
    }

    protected override void PlayEffect()
    {
        for (int i = 0; i < BattleManager.Instance.DeployTroops.Count; ++i)
        {
            if (BattleManager.Instance.DeployTroops[i].IsDead || !BattleManager.Instance.DeployTroops[i].gameObject.activeSelf)
            {
                continue;
            }
            
            if(Helper.GetTwoPositionDistance(transform.position, BattleManager.Instance.DeployTroops[i].transform.position) <= _rangeOfTroops * 1f)
                BattleManager.Instance.DeployTroops[i].GotDamage(AtkToolsConfig.Levels[_level].Damage, gameObject);
        }

        foreach (MineBehavior mineBehavior in AttackScene.Current.Mines)
        {
            // A mine is reached when its distance is within _range plus its RangeEnd. For example,
            // _range 2 and RangeEnd 3 trigger a mine up to 5 units away.
            if (!mineBehavior.IsAttacked && Helper.GetTwoPositionDistance(mineBehavior.transform.position, transform.position) <= _range + mineBehavior.RangeEnd)
            {
                mineBehavior.Attack(mineBehavior.transform.position);
            }
        }

        UnityEngine.GameObject go1 = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<UnityEngine.GameObject>("Prefabs/Effects/Ship/baozha"), gameObject.transform.position + Helper.GetTwoPositionDirection(UnityEngine.Camera.main.transform.position, transform.position) * (-5f), UnityEngine.Quaternion.identity) as UnityEngine.GameObject;
        UnityEngine.Object.Destroy(go1, 1.5f);
        ShakeCamera();

        BattleScheduler.Instance.SchedulerAfterDelay(DelayRemoveEffect, 2.0f);
        BattleScheduler.Instance.SchedulerAfterDelay(DelayRemoveSmoke, 0.5f);
    }

    private void DelayRemoveEffect()
    {
        PlayEffectOver();
    }

    private void DelayRemoveSmoke()
    {
        if (smoke != null)
        {
            smoke.gameObject.SetActive(false);
        }
    }
}
