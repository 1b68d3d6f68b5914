/*
 * A defence facility that sets its fire sound and the mortar bullet prefab before the shared
 * bullet setup, and rebuilds its per-shot damage before each shot.
 */
using UnityEngine;

/// <summary>
/// 加农炮
/// </summary>
public class CannonBehavior : DefenseFacilityBehavior
{
  protected override void InitBullet()
  {
    _fireAudioClip = _audioPath + "Cannon_Fire";
    _bulletResourcePath = "Prefabs/Bullet/BulletMortar";
    base.InitBullet();
  }

		public override void Attack (Vector3 targetPosition)
		{
				TroopProperties tar = target;
				if (!_canAttack)
						return;
				// Damage is reset from CoreData on every shot and doubled against troop type
				// 2000005, then scaled by the technology gain for key 5000006. For example, base
				// 100 with gain 0.1 gives 110, or 220 against that type.
				if (tar != null && tar.Type == 2000005)
						DamagePerShoot = CoreData.DamagePerShoot * 2f;
				else
						DamagePerShoot = CoreData.DamagePerShoot;
				if (BattleManager.Instance.battleData.defencerData.IdolTechnologyInfos != null) {
						DamagePerShoot *= (1 + NetworkDataAcquisition.IdolTechnologyGain (5000006, BattleManager.Instance.battleData.defencerData.IdolTechnologyInfos [5000006]));
				}
				base.Attack (targetPosition);
		}
}
