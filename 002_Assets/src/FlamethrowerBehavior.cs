/*
 * A flamethrower facility that fires short, frequent bursts from a 20-bullet pool. InitBullet sets
 * the burst interval, per-burst damage and afterburn damage. Each Attack picks a random troop in
 * range instead of using the base's nearest target. A muzzle-flame effect is created on first use,
 * re-aimed on every attack and switched off by FrameUpdate once one second passes without an
 * attack.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlamethrowerBehavior : DefenseFacilityBehavior
{
		private GameObject _effect;
		private float _effecttime = 1f;

		protected override void InitBullet ()
		{
				_fireAudioClip = _audioPath + "Flamethrower_Fire";
				_bulletResourcePath = "Prefabs/Bullet/Bullet";
				_bulletCount = 20;
				_fireInterval = 0.15f;
				// Per-burst damage is DamagePerSecond × 1.75 / 12, so 120 per second gives 17.5,
				// before the technology gain; because this runs inside OnInit after its own damage
				// setup, it replaces that value.
				DamagePerShoot = CoreData.DamagePerSecond * 1.75f / 12f;
				SecondDamage = CoreData.TotalAfterBurnDamage;
				if (BattleManager.Instance.battleData.defencerData.IdolTechnologyInfos != null) {
						DamagePerShoot *= (1 + NetworkDataAcquisition.IdolTechnologyGain (5000006, BattleManager.Instance.battleData.defencerData.IdolTechnologyInfos [5000006]));
				}
				base.InitBullet ();
		}

		public override void Attack (Vector3 attacktarget)
		{
				if (!_canAttack)
						return;
				List<TroopProperties> inRange = new List<TroopProperties> ();
				for (int i = 0; i < BattleManager.Instance.DeployTroops.Count; i++) {
						var item = BattleManager.Instance.DeployTroops [i];
						// The range check uses strictly less than RangeEnd and ignores RangeStart.
						if (item.CanBeAttack && !item.IsDead && Helper.GetTwoPositionDistance (item.transform.localPosition, transform.localPosition) < RangeEnd * 1f) {
								inRange.Add (item);
						}
				}
				if (inRange.Count == 0)
						return;
				// The target is one entry of the in-range list, picked with
				// BattleManager.RandomInt.
				target = inRange [BattleManager.Instance.RandomInt (0, inRange.Count, "defensefacilityBehavior", 557, string.Empty)];
				if (_controller.BuildingAnimation != null) {
						Vector3 dir = target.transform.position - transform.position;
						_attackAngle = Mathf.Atan (dir.z / dir.x);
						if (dir.x > 0)
								_attackAngle += Mathf.PI * 0.5f;
						else if (dir.x < 0)
								_attackAngle += Mathf.PI * 1.5f;
						_controller.BuildingAnimation.Attack (_attackAngle);
				}
				// The base Attack fires the next pooled bullet at the chosen troop's local
				// position; the effect timer is then reset to 1 second.
				base.Attack (target.transform.localPosition);
				FireEffect ();
				_effecttime = 1f;
		}

		private void FireEffect ()
		{
				if (_effect == null) {
						// The effect is created once, 1.9 units up and pulled 5 units toward the
						// camera, and parented to the facility so it moves with it.
						_effect = Instantiate (Resources.Load<GameObject> ("Prefabs/Bullet/qiangkouhuoyan"), transform.position + transform.up * 1.9f + Helper.GetTwoPositionDirection (Camera.main.transform.position, transform.position) * -5, Quaternion.identity) as GameObject;
						_effect.transform.parent = transform;
				}
				if (!_effect.activeSelf)
						_effect.SetActive (true);
				_effect.transform.LookAt (target.transform.position);
		}

		public override void FrameUpdate ()
		{
				base.FrameUpdate ();
				if (_effect != null && _effect.activeSelf) {
						_effecttime -= FrameManager.Instance.DeltaTime;
						if (_effecttime < 0)
								_effect.SetActive (false);
				}
		}
}
