/*
 * A troop bullet with Range 2 whose area hit spawns a healing effect that is destroyed after 0.5
 * seconds.
 */
using UnityEngine;

public class MedicBulletBehavior :ArmyBulletBehavior
{
		public TroopProperties targetTroop;
		/// <summary>
		/// Raises the initialize event.
		/// </summary>
		public override void OnInit ()
		{
				base.OnInit ();
				Range = 2;
		}
		
		protected override void FireEffect ()
		{
				Vector3 targetpos = _targetLocalPosition;
				// With a target troop set, the effect appears at that troop's position, shifted 5
				// units toward the camera; otherwise it appears at the stored target point.
				if (targetTroop != null) {
						targetpos = targetTroop.mTransform.localPosition;
						targetpos += Helper.GetTwoPositionDirection (Camera.main.transform.position, _targetLocalPosition) * -5;
				}

				GameObject go = Instantiate (Resources.Load<GameObject> ("Prefabs/Effects/Ship/yiyaobao"), targetpos, Quaternion.identity) as GameObject;
				Destroy (go, 0.5f);
		}

}
