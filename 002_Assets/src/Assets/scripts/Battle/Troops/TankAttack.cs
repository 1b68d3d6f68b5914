/*
 * Gives the tank three bullet objects instead of one. After the base bullet is created, two copies
 * are instantiated under the same parent and named Type_2 and Type_3, and TroopAttack cycles its
 * shots through all three.
 */
using UnityEngine;

public class TankAttack : TroopAttack
{
    public override void InitBullets()
    {
        base.InitBullets();
        for (int i = 0; i < 2; i++)
        {
            GameObject Obj = (GameObject)GameObject.Instantiate(bulletBehaviors[0].gameObject);
            Obj.transform.parent = bulletBehaviors[0].transform.parent;
            Obj.name = properties.Type + "_" + (bulletBehaviors.Count + 1).ToString();
            ArmyBulletBehavior bulletBehavior = Obj.GetComponent<ArmyBulletBehavior>();
            bulletBehavior.ArmyBehavior = properties;
            bulletBehavior.Initialize();
            bulletBehaviors.Add(bulletBehavior);
        }
    }
}
