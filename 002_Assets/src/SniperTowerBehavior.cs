using UnityEngine;

/// <summary>
/// 狙击塔
/// </summary>
public class SniperTowerBehavior : DefenseFacilityBehavior
{
		
		/// <summary>
		/// This uses the same generic bullet prefab as the flamethrower.
		/// </summary>
		protected override void InitBullet ()
		{
				_fireAudioClip = _audioPath + "SniperTower_Fire";
				// default bullet is single
				_bulletResourcePath = "Prefabs/Bullet/Bullet";
				base.InitBullet ();
		}
		
}
