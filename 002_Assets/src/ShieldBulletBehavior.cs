/*
 * A troop bullet whose OnInit replaces the base one, so the base speed changes are skipped, and
 * creates a hidden hit image as a child. On hit it hides itself and returns to its troop.
 */
using UnityEngine;

public class ShieldBulletBehavior : ArmyBulletBehavior
{
		
		protected GameObject _effect;

		public override void OnInit()
		{
				gameObject.SetActive(false);

				var image3D = ControlFactory.Create3DImage(transform, AttackScene.Current.BulletHit);
				_effect = image3D.Image;

				_effect.SetActive(false);//待起爆
				_isHitted = true;
		}
		protected void PlayEffect()
		{
				// On the first call, the image is shown at the bullet, scaled to 3 and facing the
				// main camera. Every call shrinks it by 0.2, and once x drops below 0.3 the image
				// and the bullet are hidden; for example, 3 reaches 0.2 after 14 calls.
				if (!_effect.activeSelf)
				{
						if (_spriteRenderer != null)
						{
								_spriteRenderer.color = new Color(0, 0, 0, 0);
						}
        _effect.SetActive(true);
						_effect.transform.localScale = new Vector3(3, 3, 1);
						_effect.transform.LookAt(AttackScene.Current.MainCamera.transform);
        _effect.transform.localPosition = Vector3.zero;
						_effect.transform.position -= Camera.main.transform.forward * 20;
				}
    _effect.transform.localScale -= new Vector3(0.2f, 0.2f, 0.2f);
    if (_effect.transform.localScale.x < 0.3f)
    {
								_effect.SetActive(false);
								HideGameObject();
    }
		}

		protected override void HitEffect()
		{
				base.HitEffect();
				HideGameObject();
		}
}
