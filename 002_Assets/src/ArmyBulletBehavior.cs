/*
 * A troop's projectile stays hidden until Fire places it at the shooter's local position, aims it
 * at a target point and sets a flight time from the distance and Speed. FrameUpdate then moves it
 * each frame along that fixed direction by the FrameManager delta time. When the time runs out,
 * the hit is resolved once: positive damage hurts the facility given to Fire, and otherwise every
 * living deployed troop within Range of the target point receives the value. checkFire blocks a
 * second Fire while a shot is flying, and _isHitted records that the hit has been resolved.
 */
using UnityEngine;

public class ArmyBulletBehavior : FrameBehaviour
{
		[HideInInspector]
		public float Speed = 30;
		public TroopProperties ArmyBehavior;
		public float Range;
		public float AttackAngle;
  // 子弹剩余飞行时间
  float _time;
		/// <summary>
		/// Unit direction from the launch point to the target, fixed when Fire runs, so the bullet
		/// does not follow a moving target.
		/// </summary>
		Vector3 _dir;
		protected FacilityBehavior _targetObject;

		protected Vector3 _targetLocalPosition;
		// 造成伤害的数值
		float _damage;

		protected SpriteRenderer _spriteRenderer;

		protected bool _isHitted;
		/// <summary>
		/// Raises the initialize event.
		/// </summary>
		public override void OnInit()
		{
				gameObject.SetActive(false);
				// Overrides the default Speed of 30 for two troop types: 15 for type 2000003 and
				// 1000 for type 2000006.
				if (ArmyBehavior.Type == 2000003)
						Speed = 15;
				if (ArmyBehavior.Type == 2000006)
						Speed = 1000;
				// Starting as already hit means no arrival can be resolved until Fire resets this
				// flag.
				_isHitted = true;
	}

	public void Fire(Vector3 armyLocalPosition, Vector3 targetLocalPosition)
	{
		// Fires with zero damage and no target facility, so the arrival takes the area branch in
		// FrameUpdate.
		Fire(armyLocalPosition, targetLocalPosition, 0, null);
	}

	private bool checkFire = false;
	/// <summary>
	/// 发射子弹，使其飞行并造成伤害
	/// </summary>
	/// <param name="damage"></param>
  public virtual void Fire(Vector3 armyLocalPosition, Vector3 targetLocalPosition, float damage,FacilityBehavior tarObject)
  {
		// While a shot is still flying, further calls are ignored; checkFire is cleared only when
		// the hit resolves in FrameUpdate.
		if (checkFire)
			return;
		checkFire = true;

		if (_spriteRenderer == null)
		{
				// The renderer is looked up once, from the first child, on the first Fire and then
				// kept.
				_spriteRenderer = gameObject.transform.GetChild(0).GetComponent<SpriteRenderer>();
		}
		if (_spriteRenderer != null)
		{
				// Types 2000004 and 2000006 fire a fully transparent bullet; all other types are
				// drawn opaque white.
				if (ArmyBehavior.Type == 2000004 || ArmyBehavior.Type == 2000006)
						_spriteRenderer.color = new Color(0, 0, 0, 0);
				else
						_spriteRenderer.color = new Color(1, 1, 1, 1);
		}

		_isHitted = false;
				gameObject.SetActive(true);

				_damage = damage;
		_targetLocalPosition = targetLocalPosition;

				// A null target leaves _targetObject as it was after the previous Fire.
				if (tarObject!=null)
				{
						_targetObject = tarObject;
				}
      // The bullet is placed first because the flight time and direction below are measured from
      // this launch position; for example, a target 12 units away at Speed 30 gives 0.4 s of
      // flight.
      transform.localPosition = armyLocalPosition;
				//// 飞行时间与距离有关
				_time = Vector3.Distance(targetLocalPosition, transform.localPosition) / Speed;
				_dir = targetLocalPosition - transform.localPosition;
				_dir.Normalize();
				transform.localRotation = Quaternion.LookRotation(_dir);
  }

		/// <summary>
		/// Hook for subclasses; the base does nothing here and calls it only after the area branch
		/// of a hit.
		/// </summary>
		protected virtual void FireEffect()
		{

		}

		protected virtual void HitEffect()
		{
				// Marks the hit as done and hides the sprite by setting its alpha to zero; this
				// relies on _spriteRenderer having been found in Fire.
				_isHitted = true; 
				_spriteRenderer.color = new Color(0, 0, 0, 0);
		}

		/// <summary>
		/// 每帧逻辑处理方法
		/// </summary>
		public override void FrameUpdate()
  {
   // Nothing moves until Fire has armed the bullet.
   if (checkFire==false)
			return;

   //// 飞行过程中。。。
   if (_time > 0)
   {
    _time -= FrameManager.Instance.DeltaTime;

				// Moving Speed × delta per frame along the normalized direction covers about the
				// measured distance by the time _time reaches zero.
				transform.localPosition += Speed * _dir * FrameManager.Instance.DeltaTime;
			}
   //// 飞行结束...
    else
    {
				// Clearing checkFire here and the _isHitted check make the arrival resolve only
				// once; the bullet then stops updating until the next Fire.
				if (_isHitted == false)
				{
						checkFire = false;
						// 击中

						if (ArmyBehavior.Type == 2000003)
						{
								AudioManager.Current.PlaySound("Audio/AttackScene/Army/Hit_RocketGunSoldier", false, true);
						}
						else if (ArmyBehavior.Type == 2000005)
						{
								AudioManager.Current.PlaySound("Audio/AttackScene/Army/Hit_ShermanSolider", false, true);
						}
						// Positive damage goes only to the stored facility. Zero or negative
						// damage is applied to each living deployed troop within Range of the
						// target point; for example, with Range 2 a troop at distance 1.5 is
						// affected and one at 2.5 is not.
						if (_damage > 0)
						{
								if (_targetObject != null)
										_targetObject.Hurt(_damage);
						}
						else
						{
								for (int i = 0; i < BattleManager.Instance.DeployTroops.Count; i++)
								{
										var item = BattleManager.Instance.DeployTroops[i];
										if (!item.IsDead)
										{
												if (Helper.GetTwoPositionDistance(item.transform.localPosition, _targetLocalPosition) <= Range)
												{
														item.GotDamage(_damage, gameObject);
												}
										}
								}
								FireEffect();
						}
						HitEffect();
				}


   }
  }
		/// <summary>
		/// 隐藏该游戏对象
		/// </summary>
		protected virtual void HideGameObject()
		{
				// The bullet is deactivated and parented to its troop with a zero local position,
				// which puts it on the troop. It is then reparented to the troop's parent, and
				// Unity's parent setter keeps the world position, so it stays at the troop's spot.
				_isHitted = false;
				gameObject.SetActive(false);
				gameObject.transform.parent = ArmyBehavior.transform;
				gameObject.transform.localPosition = Vector3.zero;
				gameObject.transform.parent = ArmyBehavior.transform.parent;
		}
}
