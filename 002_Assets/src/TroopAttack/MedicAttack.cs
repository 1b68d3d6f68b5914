/*
 * Fires with zero attack delay and adds two clones of the first bullet at initialisation. Each
 * shot sets the current bullet's target troop and fires negated DamagePerShoot at the target.
 */
using UnityEngine;

public class MedicAttack : TroopAttack {
    public override void OnInit() {
        base.OnInit();
        attackDelay = 0;
    }

    public override void InitBullets() {
        base.InitBullets();
        for (int i = 0; i < 2; i++) {
            var bullet = (GameObject)Instantiate(bulletBehaviors[0].gameObject);
            bullet.transform.parent = bulletBehaviors[0].transform.parent;
            // With one existing bullet, clones are named Type_2 then Type_3, since Count grows
            // after each Add.
            bullet.name = properties.Type + "_" + (bulletBehaviors.Count + 1).ToString();

            var behavior = bullet.GetComponent<ArmyBulletBehavior>();
            behavior.ArmyBehavior = properties;
            behavior.Initialize();
            behavior.Range = 2f;

            bulletBehaviors.Add(behavior);
        }
    }

    public override void DoAttack(Vector3 bulletPosition) {
        ((MedicBulletBehavior)bulletBehaviors[bulletIndex]).targetTroop = target.GetComponent<TroopProperties>();
        // The cast requires every bullet in bulletBehaviors to be a MedicBulletBehavior.
        bulletBehaviors[bulletIndex].Fire(bulletPosition, this.target.transform.localPosition, -levelData.DamagePerShoot, null);
    }
}
