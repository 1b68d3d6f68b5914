/*
 * Machine-gun bullet with an on-hit flash. Hit damages the assigned target, or else tries a
 * distance-based hit roll against the first eligible troop within 1 unit of the bullet. After
 * impact, FrameUpdate shrinks the flash each frame and then returns the bullet to its facility.
 * RANDOMSKILLTWO and RANDOMSKILLSIX bullets also stop early when a troop comes within 1 unit.
 */
using UnityEngine;
/// <summary>
/// file:HeavyMachineGunBulletBehavior
/// desc:
/// Time:2012-11-02
/// </summary>

public class HeavyMachineGunBulletBehavior : FacilityBulletBehavior {
	protected GameObject _effect;

	#region 接口
	/// <summary>
	/// 初始化	 	 
	/// </summary>
	public override void OnInit () {			
		//重机枪这里用简单的粒子
		var obj=ControlFactory.Create3DImage(this.transform,AttackScene.Current.BulletHit);
		// The flash is created before base.OnInit deactivates the bullet, and it stays hidden
		// until PlayEffect.
		_effect=obj.Image;
		_effect.SetActive(false);
		base.OnInit();		
	}	
	
	/// <summary>
	/// 击打目标	 
	/// </summary>
	protected override void Hit () {	
		if(null!=_targetObject){
			_targetObject.GotDamage(_damage,this.gameObject);
		}else{	
			for(int i=0;i<BattleManager.Instance.DeployTroops.Count;i++) {				
				TroopProperties properties=BattleManager.Instance.DeployTroops[i];
				if(!properties.CanBeAttack
					|| properties.IsDead
					|| Helper.GetTwoPositionDistance(properties.transform.localPosition,this.transform.localPosition)>=1)
					continue;
				float roleDistance=Helper.GetTwoPositionDistance(properties.transform.localPosition,ParentFacilityBehavior.transform.position);
				float missPitch=0;
				if (ParentFacilityBehavior.CoreData.Type == (int)BuildingType.RANDOMSKILLSIX) {
					// The hit chance falls with distance from the facility. At distance 10,
					// RANDOMSKILLSIX gives (0.2−0.15)·100=5 and other types give (0.9−0.8)·100=10.
					// Beyond about 13.3 or 11.25 units the chance is zero or less, so the shot
					// never lands.
					missPitch = (0.2f-0.015f*roleDistance)*100;				 
				}else{
					missPitch = (0.9f - 0.08f * roleDistance) * 100;
				}
				if(BattleManager.Instance.RandomInt(0,100,"FacilityBulletBehavior",270, string.Empty) < missPitch) {
					properties.GotDamage(_damage,this.gameObject);
				}
				// Only the first eligible troop is tried, even when its roll misses.
				break;
			}		
		}
	}
	/// <summary>
	/// 播放击中目标动画	 
	/// </summary>
	protected void PlayEffect() {
		// On the first call the sprite is hidden and the flash is shown at scale 0.7, facing the
		// camera.
		if(!_effect.activeSelf){
			if(null!=_spriteRenderer) {
				_spriteRenderer.color = new Color(0,0,0,0);	
			}
			_effect.SetActive(true);
			_effect.transform.localScale=new Vector3(0.7f,0.7f,0.7f);
			_effect.transform.LookAt(AttackScene.Current.MainCamera.transform);
		}
		_effect.transform.localScale-=new Vector3(0.05f,0.05f,0.05f);
		// Each call shrinks the flash by 0.05, so it drops below 0.1 on the 13th call and the
		// bullet is then hidden and returned.
		if(_effect.transform.localScale.x<0.1f){
			_effect.SetActive(false);
			HideGameObject();
		}
	}
	/// <summary>
	/// 每帧执行逻辑
	/// </summary>
	/// 
	public override void FrameUpdate() {
		// Bomb sets _isHitted inside base.FrameUpdate, so the flash starts on the frame after
		// impact.
		if(_isHitted) {
			PlayEffect();
		}
		if(this.gameObject.activeSelf && _totalDistance>0) {
			if (ParentFacilityBehavior.CoreData.Type == (int)BuildingType.RANDOMSKILLTWO
				|| ParentFacilityBehavior.CoreData.Type == (int)BuildingType.RANDOMSKILLSIX) {
				for(int i=0;i<BattleManager.Instance.DeployTroops.Count;i++) {		
					TroopProperties properties=BattleManager.Instance.DeployTroops[i];
					if(!properties.CanBeAttack
						|| properties.IsDead
						|| Helper.GetTwoPositionDistance(properties.transform.localPosition,this.transform.localPosition)>=1)
						continue;
					// A negative distance makes the base FrameUpdate below call Bomb in this same
					// frame.
					_totalDistance=-1;
					break;
				}		
			}			
		}		
		base.FrameUpdate();

	}	
	#endregion

}
