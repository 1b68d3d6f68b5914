/*
 * Base behaviour for defence facilities. OnInit reads damage, fire interval and range from
 * CoreData, then builds a pool of bullet objects whose component depends on the facility type. In
 * live play, each FrameUpdate gathers deployed troops inside the ring between RangeStart and
 * RangeEnd, picks the nearest as the target, turns the building animation toward it and adds up
 * frame time until a shot is due. Attack then fires the next pooled bullet in round-robin order.
 * In replay, no targeting runs; recorded Attack, Dead and Hurt actions are applied once war time
 * reaches their timestamps.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using System.Globalization;
/// <summary>
/// 防御设施对象行为
/// </summary>
public class DefenseFacilityBehavior : FacilityBehavior  //防御建筑物基类
{
		public float RangeStart;
		public float RangeEnd;

		/// <summary>
		/// Time gathered toward the next shot; it is reset to 0 whenever there is no target or the
		/// target cannot be attacked.
		/// </summary>
		private float fireTime;
		protected float _fireInterval;
		/// <summary>
		/// Number of pooled bullets InitBullet creates; subclasses raise it before calling
		/// base.InitBullet.
		/// </summary>
		protected float _bulletCount = 1f;
		protected List<FacilityBulletBehavior> _bullets;
		/// <summary>
		/// Index of the next pooled bullet to fire; it wraps back to 0 after the last one.
		/// </summary>
		protected int _bulletIndex;

		/// <summary>
		/// 发射一颗子弹造成的物理伤害
		/// </summary>
		public float DamagePerShoot = 0f;

		public float SecondDamage = 0f;

		/// <summary>
		/// 目标对象
		/// </summary>
		public TroopProperties target;

		protected string _bulletResourcePath;
		/// <summary>
		/// 音频资源 
		/// </summary>
		protected string _audioPath = "Audio/AttackScene/DefenseFacility/";
		protected string _fireAudioClip;
		public string HitAudioClip;

		protected InteractController _controller;

		/// <summary>
		/// Cleared by SmokeGrenade for its duration; Attack and the subclass Attack overrides do
		/// nothing while it is false.
		/// </summary>
		protected bool _canAttack = true;

		protected float _attackAngle;

		/// <summary>
		/// Used only by the five slower facility classes listed in FrameUpdate, whose first shot
		/// waits 2 seconds of gathered time instead of _fireInterval.
		/// </summary>
		private bool _isFirstShoot = true;

		public float Hight = 1.7f;
		public float Radius = 0.78f;
		/// <summary>
		/// Per-type Hight and Radius values keyed by facility Type; both tables have the same keys,
		/// so OnInit can read _radius whenever _hights has the key.
		/// </summary>
		private static Dictionary<int, float> _hights = new Dictionary<int, float>() {
			{1000021,1.7f },
			{1000022,1.28f },
			{1000026,1.33f },
			{1000028,1.33f },
			{1000023,1.7f },
			{1000049,2.12f },
			{1000030,2.33f },
			{1000029,1.28f },
		};
		private static Dictionary<int, float> _radius = new Dictionary<int, float>() {
			{1000021,0.78f },
			{1000022,2.17f },
			{1000026,1.62f },
			{1000028,2.4f },
			{1000023,1.97f },
			{1000049,0 },
			{1000030,0.62f },
			{1000029,2.49f },
		};
		private List<InteractController> _trees;

		private float checktreefade = 1;

		/// <summary>
		/// Reused every frame to collect the troops in range; it is cleared before being filled.
		/// </summary>
		private List<TroopProperties> armys = new List<TroopProperties>();

  /// <summary>
  /// 初始化属性及开始攻击。
  /// </summary>
  public override void OnInit()
  {
    base.OnInit();
    DamagePerShoot = CoreData.DamagePerShoot;
				if (BattleManager.Instance.battleData.defencerData.IdolTechnologyInfos != null)
				{
						// The technology gain for key 5000006 multiplies damage by (1 + gain), and
						// only when the defender has technology info.
						DamagePerShoot *= (1 + NetworkDataAcquisition.IdolTechnologyGain(5000006, BattleManager.Instance.battleData.defencerData.IdolTechnologyInfos[5000006]));
				}
				// Set before InitBullet, so subclass overrides such as the flamethrower's can
				// replace the interval and the damage.
				_fireInterval = CoreData.AttackSpeed;

				_controller = gameObject.GetComponent<InteractController>();

				// CoreData ranges are divided by 100; for example, a stored 900 becomes 9 units.
				RangeEnd = CoreData.RangeEnd / 100f;
				RangeStart = CoreData.RangeStart / 100f;

				InitBullet ();

				_trees = new List<InteractController> ();

				if (_hights.ContainsKey (Controller.Properties.Type)) {
						Hight = _hights [Controller.Properties.Type];
						Radius = _radius [Controller.Properties.Type];
				}
  }


		protected virtual void InitBullet ()
		{
				// An empty path falls back to the plain bullet prefab.
				if (string.IsNullOrEmpty (_bulletResourcePath))
						_bulletResourcePath = "Prefabs/Bullet/Bullet";
				_bullets = new List<FacilityBulletBehavior> ();
				for (int i = 0; i < _bulletCount; i++) {
						var objRes = (GameObject)Resources.Load (_bulletResourcePath);
						GameObject objInstance = Instantiate (objRes, transform.localPosition, Quaternion.identity) as GameObject;
						// Bullets share the facility's parent, so the local positions passed to
						// Fire are in the same space as the facility.
						objInstance.transform.parent = transform.parent;
						objInstance.layer = transform.parent.gameObject.layer;
						objInstance.name = name + "_Bullet_" + i.ToString ();
      //对象层级所有神经元 改为当前层
      GameObject[] _neuronAll = GameObjectHelper.getChildAll(objInstance);
						// All descendants get the facility's own layer, while the root instance
						// got the parent's layer just above.
						foreach (var neuron in _neuronAll) {
								neuron.gameObject.layer = this.gameObject.layer;
						}

						// The component depends on CoreData.Type and receives CoreData and a back
						// reference before Initialize runs.
						FacilityBulletBehavior fb = AddBulletBehavior(objInstance);
						fb.CoreData = CoreData;
						fb.ParentFacilityBehavior=this;
						_bullets.Add(fb);
						// Only type 1000021 bullets also get a Rigidbody.
						if (CoreData.Type == 1000021)
						{
								objInstance.gameObject.AddComponent<Rigidbody>();
						}
						fb.Initialize();
								
				}
		}

		private FacilityBulletBehavior AddBulletBehavior (GameObject obj)
		{
				// Types not listed get the base FacilityBulletBehavior.
				switch (CoreData.Type) {
				case 1000020:
						return obj.AddComponent<HeavyMachineGunBulletBehavior> ();
				case 1000022:
						return obj.AddComponent<HeavyMachineGunBulletBehavior> ();
				case 1000029:
						return obj.AddComponent<HeavyMachineGunBulletBehavior> ();
				case 1000021:
						return obj.AddComponent<MortarBulletBehavior> ();
				case 1000024:
						return obj.AddComponent<FlameThrowerBulletBehavior> ();
				case 1000023:
						return obj.AddComponent<RocketLauncherBulletBehavior> ();
				case 1000049:
						return obj.AddComponent<BlastRocketBulletBehavior> ();
				case 1000026:
						return obj.AddComponent<CannonBulletBehavior> ();
				case 1000028:
						return obj.AddComponent<CannonBulletBehavior> ();
				case 1000030:
						return obj.AddComponent<MortarBulletBehavior> ();
				default:
						return obj.AddComponent<FacilityBulletBehavior> ();
				}
		}

		/// <summary>
		/// 攻击目标地形(隔离.需要Resource对象)
		/// </summary>
		/// <param name="targetPosition"></param>
		public virtual void Attack(Vector3 targetPosition)
		{
				if (_canAttack == false)
						return;
				if (_bullets.Count <= 0)
						return;
				// An index left out of range is wrapped to 0 before use.
				if (_bulletIndex >= _bullets.Count)
						_bulletIndex = 0;

				if (!string.IsNullOrEmpty(_fireAudioClip))
						AudioManager.Current.PlaySound(_fireAudioClip, false, true);
				_bullets [_bulletIndex].AttackAngle = _attackAngle;
				// In replay the bullet flies only to the recorded position, with no damage or
				// target. Live shots pass DamagePerShoot, plus the target troop for types not
				// listed in the condition below.
				if (PublicData.IsReplay)//回放
				{
						_bullets [_bulletIndex].Fire (targetPosition);
				} else { // 射击	// 方向（不同武器逻辑不一样）
						if (CoreData.Type == 1000022 || CoreData.Type == 1000029 || CoreData.Type == 1000030 || CoreData.Type == 1000021 || CoreData.Type == 1000049 || CoreData.Type == 1000023) {
								_bullets [_bulletIndex].Fire (targetPosition, DamagePerShoot, null);

						} else {
								_bullets [_bulletIndex].Fire (targetPosition, DamagePerShoot, target);
						}
				}

				// Round-robin advance; for example, with 20 bullets, index 19 goes back to 0.
				if (_bulletIndex < _bullets.Count - 1)
						_bulletIndex++;
				else
						_bulletIndex = 0;
  }

		public void SmokeGrenade(float durationTime)
		{
				_canAttack = false;
				// SmokeBegin runs when the delay ends and turns attacking back on.
				BattleScheduler.Instance.SchedulerAfterDelay(SmokeBegin, durationTime);
		}
		private void SmokeBegin()
		{
				_canAttack = true;
		}

		public override void FrameUpdate()
		{
				if (PublicData.IsReplay)
				{
						if (ReplayProcessData != null && ReplayProcessData.Actions.Count > 0)
						{
								// Only the first queued action is checked each frame and removed
								// once applied, so several actions sharing a timestamp play out
								// over successive frames.
								if (PublicData.WarTime >= ReplayProcessData.Actions[0].time)
								{
										switch (ReplayProcessData.Actions[0].type)
										{
												case ElementActionType.Attack:
														Attack(Helper.Vector3FromString(ReplayProcessData.Actions[0].tag));
														ReplayProcessData.Actions.RemoveAt(0);
														break;
												case ElementActionType.Dead:
														Dead();
														ReplayProcessData.Actions.RemoveAt(0);
														break;
												case ElementActionType.Hurt:
														// Hurt values are parsed with the invariant culture,
														// so the decimal separator does not depend on device
														// locale.
														Hurt(float.Parse(ReplayProcessData.Actions[0].tag, CultureInfo.InvariantCulture));
														ReplayProcessData.Actions.RemoveAt(0);
														break;
										}
								}
						}
				} else {
						// Live targeting runs only while the facility is alive and valid, the game
						// is not over, and the building is neither being built nor upgraded.
						if (!IsDead && !AttackScene.Current.IsGameOver && !_isInvalid && !Controller.Properties.CoreJson.IsBuilding && !Controller.Properties.CoreJson.IsUpgrading)
						{
								if (BattleManager.Instance.DeployTroops.Count > 0)
								{
										// Losing the target, or its attackability, restarts the
										// shot timer, so a new target waits a full interval.
										if (target == null || !target.CanBeAttack)
												fireTime = 0;
										armys.Clear();
										// Mines also consider troops whose CanBeAttack is false;
										// other facilities require it.
										if (this is MineBehavior) {
												for (int i = 0; i < BattleManager.Instance.DeployTroops.Count; i++) {
														var item = BattleManager.Instance.DeployTroops [i];
														if (!item.IsDead) {
																float sporeRange = 0;
																// For troop type 2000005 the whole ring moves out by
																// 1 unit; for example, RangeStart 0 and RangeEnd 3
																// become 1 to 4.
																if (item.Type == 2000005) {
																		sporeRange = 1f;
																}
																// Vector3Minus gives the troop the facility's
																// height, so the distance is measured horizontally.
																float distancemag = Vector3Minus (item.mTransform.position, mTransform.position).magnitude;
																if (distancemag <= RangeEnd * 1f + sporeRange && distancemag >= RangeStart * 1f + sporeRange) {
																		armys.Add (item);
																}
														}
												}
										} else {
												for (int i = 0; i < BattleManager.Instance.DeployTroops.Count; i++) {
														var item = BattleManager.Instance.DeployTroops [i];
														if (item.CanBeAttack && !item.IsDead) {
																float sporeRange = 0;
																if (item.Type == 2000005) {
																		sporeRange = 1f;
																}
																float distancemag = Vector3Minus (item.mTransform.position, mTransform.position).magnitude;
																if (distancemag <= RangeEnd * 1f + sporeRange && distancemag >= RangeStart * 1f + sporeRange) {
																		armys.Add (item);
																}
														}
												}
										}
										int count = armys.Count;
										if (count > 0) {
												// A mine that finds any troop in its ring is marked
												// dead in the same frame it picks its target.
												if (this is MineBehavior)
														IsDead = true;
												target = null;
												// The nearest troop wins by
												// Helper.GetTwoPositionDistance on local positions,
												// and a tie keeps the earlier troop.
												float distance = 999999f;
												for (int i = 0; i < count; i++) {
														float dis = Helper.GetTwoPositionDistance (armys [i].mTransform.localPosition, mTransform.localPosition);
														if (distance > dis) {
																distance = dis;
																target = armys [i];
														}
												}
												if (target != null) {
														if (Controller.Properties.Type != 1000024) {
																if (_controller.BuildingAnimation != null) {
																		Vector3 dir = target.mTransform.position - mTransform.position;
																		// The angle is atan(z/x), shifted by π/2 when x > 0
																		// and by 3π/2 when x < 0; for example, dir (1, 0, 1)
																		// gives π/4 + π/2 = 3π/4. When x is exactly 0, no
																		// shift is added.
																		_attackAngle = Mathf.Atan (dir.z / dir.x);
																		if (dir.x > 0)
																				_attackAngle += Mathf.PI * 0.5f;
																		else if (dir.x < 0)
																				_attackAngle += Mathf.PI * 1.5f;
																		_controller.BuildingAnimation.Attack (_attackAngle);
																}
														}
														// These five classes wait 2 seconds before the first
														// shot, then fire every _fireInterval, aiming at the
														// troop's ShadowPoint when it has one.
														if (this is RocketLauncherBehavior || this is BlastRocketBehavior || this is CannonBehavior || this is MortarBehavior || this is MegaCannonBehavior) {
																if (_isFirstShoot) {
																		if (fireTime < 2) {
																				fireTime += FrameManager.Instance.DeltaTime;
																		}
																		if (fireTime >= 2) {
																				if (target.armySprite.ArmyAnimation.ShadowPoint != null)
																						Attack (target.armySprite.ArmyAnimation.ShadowPoint.position);
																				else
																						Attack (target.mTransform.position);
																				_isFirstShoot = false;
																		}
																} else {
																		if (fireTime < _fireInterval)
																				fireTime += FrameManager.Instance.DeltaTime;

																		if (fireTime >= _fireInterval) {
																				// Subtracting the interval instead of zeroing keeps
																				// the leftover time; for example, interval 1.0 and
																				// fireTime 1.03 leaves 0.03 toward the next shot.
																				fireTime -= _fireInterval;
																				if (target.armySprite.ArmyAnimation.ShadowPoint != null)
																						Attack (target.armySprite.ArmyAnimation.ShadowPoint.position);
																				else
																						Attack (target.mTransform.position);
																		}
																}
														} else {
																// All other facilities fire every _fireInterval at
																// the troop's transform position, with no first-shot
																// delay.
																if (fireTime < _fireInterval)
																		fireTime += FrameManager.Instance.DeltaTime;

																if (fireTime >= _fireInterval) {
																		fireTime -= _fireInterval;
																		Attack (target.mTransform.position);
																}
														}
												}
										}
								}
								// A dead target is dropped, so the next frame starts the timer
								// over.
								if (target != null && target.IsDead)
										target = null;
						}
				}

				base.FrameUpdate();
		}

		public override void Dead ()
		{
				int i = 0;
				// Destroys pooled bullets and removes them from the front of the list until it is
				// empty; i falls back to 0 after each removal.
				while (_bullets != null && _bullets.Count > 0) {
						if (_bullets [i] != null) {
								Destroy (_bullets [i].gameObject);
								_bullets [i] = null;
								_bullets.RemoveAt (i);
								i--;
						}
						i++;
				}

				_trees = null;
				target = null;
				base.Dead ();
		}

		private Vector3 Vector3Minus (Vector3 target, Vector3 local)
		{
				// The target's y is replaced by local's, so the returned offset is horizontal with
				// a zero y component.
				return new Vector3 (target.x, local.y, target.z) - local;
		}
}
