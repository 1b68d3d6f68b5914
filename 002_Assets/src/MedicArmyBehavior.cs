/*
 * A troop that can show a healing effect at a target position, pulled 5 units toward the camera.
 * The effect is created when none exists and otherwise reactivated and moved. Each call schedules
 * CureDelay after 0.2 seconds, which destroys the effect, so a later call creates it again.
 */
using UnityEngine;

public class MedicArmyBehavior : ArmyBehavior
{
		private GameObject _fireEffect;

		public override void Attack (Vector3 targetLocalPosition)
		{
				base.Attack (targetLocalPosition);
		}

		public void FireEffect (Vector3 targetpos)
		{
				if (_fireEffect == null) {
						_fireEffect = Instantiate (Resources.Load<GameObject> ("Prefabs/Effects/Ship/yiyaobao"), targetpos + Helper.GetTwoPositionDirection (Camera.main.transform.position, targetpos) * -5, Quaternion.identity) as GameObject;
						_fireEffect.transform.localScale = new Vector3 (2.2f, 2.2f, 2.2f);
				} else {
						_fireEffect.SetActive (true);
						_fireEffect.transform.position = targetpos + Helper.GetTwoPositionDirection (Camera.main.transform.position, targetpos) * -5;
				}
				BattleScheduler.Instance.SchedulerAfterDelay (CureDelay, 0.2f);
		}
		//延迟回收治疗效果
		private void CureDelay ()
		{
				if (_fireEffect == null)
						return;
				_fireEffect.SetActive (false);
				Destroy (_fireEffect);
				_fireEffect = null;
		}
}
