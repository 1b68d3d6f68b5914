/*
 * Heavy troop attack that fires pooled bullets at the current target, with random scatter.
 */
using UnityEngine;

public class HeavyAttack : TroopAttack {
    public override void InitBullets() {
        base.InitBullets();

        for (int i = 0; i < 15; i++) {
            var bullet = (GameObject)Instantiate(bulletBehaviors[0].gameObject);
            bullet.transform.parent = bulletBehaviors[0].transform.parent;
            // The name uses the list size plus one. For example, with one bullet already in the
            // list, the first clone is named Type_2.
            bullet.name = properties.Type + "_" + (bulletBehaviors.Count + 1).ToString();

            var behavior = bullet.GetComponent<ArmyBulletBehavior>();
            behavior.ArmyBehavior = properties;
            behavior.Initialize();

            bulletBehaviors.Add(behavior);
        }
    }

    public override void DoAttack(Vector3 bulletPosition) {
        var bulletTarget = target.transform.localPosition;
        // Moves the aim point by up to one unit on x and z. Damage is DamagePerShoot times (1 +
        // AttackRatio), so 10 with a ratio of 0.2 gives 12.
        bulletTarget += new Vector3(BattleManager.Instance.RandomFloat(-1f, 1f), 0f, BattleManager.Instance.RandomFloat(-1f, 1f));
        bulletBehaviors[bulletIndex].Fire(bulletPosition, bulletTarget, levelData.DamagePerShoot * (1 + properties.AttackRatio), target.GetComponent<FacilityBehavior>());
    }
}
