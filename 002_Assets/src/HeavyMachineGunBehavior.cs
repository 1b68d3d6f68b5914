/*
 * A machine-gun facility with a 20-bullet pool whose every shot lands at a random point within 2
 * units of the aim point.
 */
using UnityEngine;

public class HeavyMachineGunBehavior : DefenseFacilityBehavior
{
		float _radius = 2f;
		protected override void InitBullet()
		{
				_fireAudioClip = _audioPath + "HeavyMachineGun_Fire";

    // default bullet is single
    _bulletResourcePath = "Prefabs/Bullet/Bullet";
				_bulletCount = 20;
    base.InitBullet();
  }

		public override void Attack(Vector3 attacktarget)
		{
				if (!_canAttack)
						return;
				// x is drawn within ±2 of the target, then z within ±√(4 − dx²), so each point
				// falls inside a circle of radius 2; for example, dx 1.2 allows z within ±1.6.
				float x = BattleManager.Instance.RandomFloat(attacktarget.x - _radius, attacktarget.x + _radius, 10000, "defenseFacilityBehavior", 491);
				float l = Mathf.Sqrt(Mathf.Abs(_radius * _radius - (x - attacktarget.x) * (x - attacktarget.x)));
				float z = BattleManager.Instance.RandomFloat(attacktarget.z - l, attacktarget.z + l, 10000, "defenseFacilityBehavior", 493);
				Vector3 AttackPosition = new Vector3(x, attacktarget.y, z);
    base.Attack(AttackPosition);
  }


}
