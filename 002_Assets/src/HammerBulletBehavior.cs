/*
 * Skips flight entirely: hurts the given facility at once with the damage, then runs the
 * FireEffect hook.
 */
using UnityEngine;

public class HammerBulletBehavior : ArmyBulletBehavior
{
		public override void Fire (Vector3 armyLocalPosition, Vector3 targetLocalPosition, float damage, FacilityBehavior tarObject)
		{
			tarObject.Hurt (damage);
				FireEffect ();
	}
}
