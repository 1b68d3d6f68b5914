/*
 * A troop that triggers HammerEffect on its current facility target right after the base attack.
 */
using UnityEngine;

public class HammerArmyBehavior : ArmyBehavior
{
		public override void Attack (Vector3 targetLocalPosition)
		{
				base.Attack (targetLocalPosition);
				FireEffect ();
		}

		private void FireEffect ()
		{
				_targetObject.HammerEffect ();
		}

}
