/*
 * A mortar facility that sets its fire and hit sounds and the mortar bullet prefab before the
 * shared bullet setup.
 */
using UnityEngine;

public class MortarBehavior : DefenseFacilityBehavior
{
		protected override void InitBullet ()
		{
				_fireAudioClip = _audioPath + "Mortar_Fire";
				HitAudioClip = _audioPath + "Mortar_Hit";
				_bulletResourcePath = "Prefabs/Bullet/BulletMortar";
				base.InitBullet ();
		}
}
