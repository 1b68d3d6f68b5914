/*
 * A troop bullet that runs the FireEffect hook right after launch, and on impact asks the target
 * facility whether to show an explosion.
 */
using UnityEngine;

public class ShermanBulletBehavior : ArmyBulletBehavior
{
		public override void Fire(Vector3 armyLocalPosition, Vector3 targetLocalPosition, float damage, FacilityBehavior tarObject)
		{
				base.Fire(armyLocalPosition, targetLocalPosition, damage, tarObject);
				FireEffect();
		}


		protected override void FireEffect()
		{
				base.FireEffect();
		}

		protected override void HitEffect()
		{
				base.HitEffect(); 
				// With no target facility the explosion is shown; otherwise ShermanEffect's result
				// decides. The explosion is pulled 5 units toward the camera and destroyed after 2
				// seconds.
				bool flag = true;
				if (_targetObject != null)
				{
						flag = _targetObject.ShermanEffect();
				}
				if (flag)
				{
						GameObject go = Instantiate(Resources.Load<GameObject>("Prefabs/Effects/Ship/xiaobaozha"), gameObject.transform.position + Helper.GetTwoPositionDirection(Camera.main.transform.position, transform.position) * -5, Quaternion.identity) as GameObject;
						Destroy(go, 2);
				}
		}
}
