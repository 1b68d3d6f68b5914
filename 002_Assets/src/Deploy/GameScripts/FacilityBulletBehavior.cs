/*
 * Base flight logic for bullets fired by defense facilities. Fire places the bullet next to its
 * parent facility, records the target point, direction and remaining distance, and sets checkFire.
 * Each FrameUpdate then moves the bullet by speed times frame delta until the distance is used up.
 * At that point Bomb runs Hit once and clears checkFire, so Fire is accepted again. Subclasses
 * override FireEffect, Hit and HitEffect to change what happens at launch and impact.
 */
using UnityEngine;
using System;
/// <summary>
/// file:FaciltyBulletBehavior
/// desc:
/// Time:2012-10-15
/// </summary>
//建筑技能子弹
public class FacilityBulletBehavior : FrameBehaviour {
	/// <summary>
	/// A zero value means no speed has been chosen yet; GetSpeed then fills it in from
	/// CoreData.Type and caches it.
	/// </summary>
	[HideInInspector]
	public float SpeedX;//射击速度
	[HideInInspector]
	public float SpeedY;//射击速度	 	 	 	
	public ItemProperties CoreData;
	public DefenseFacilityBehavior ParentFacilityBehavior;
	/// <summary>
	/// Angle in radians, shifted by -π/2, that places the spawn point on a circle of the facility's
	/// Radius.
	/// </summary>
	public float AttackAngle;
	protected Vector3 _dir;//射击方向
	/// <summary>
	/// Set by Fire and cleared by Bomb, so Hit runs at most once per shot.
	/// </summary>
	bool _isNew;//新子弹
	protected TroopProperties _targetObject;//目标
	protected Vector3 _targetPosition;//射击目的地
	protected float _totalDistance;//和目标的距离	 
	protected float _damage;//单个子弹伤害
	Rigidbody _rigidBody;//重力属性组件
	protected SpriteRenderer _spriteRenderer;//图片组件
	/// <summary>
	/// True while a shot is in flight: Fire ignores calls while it is set, and FrameUpdate does
	/// nothing while it is clear.
	/// </summary>
	bool checkFire;
	Transform mTransform;
	/// <summary>
	/// Set by Bomb and cleared by HideGameObject; subclasses use it to drive per-frame hit effects.
	/// </summary>
	protected bool _isHitted;
	protected bool _isFire;
	Vector3[] paths = new Vector3[3];
	#region 接口
	/// <summary>
	/// 初始化	 	 
	/// </summary>
	public override void OnInit () {
		// Bullets start hidden and only become visible in Fire.
		this.gameObject.SetActive(false);
		mTransform = transform;
		_rigidBody = this.GetComponent<Rigidbody>();
		if(null==_spriteRenderer) {
			_spriteRenderer = mTransform.GetChild(0).GetComponent<SpriteRenderer>();
		}	
	}	
	
	public void Fire(Vector3 tar) {
		// Fires with zero damage and no target, so the base Hit deals no damage.
		Fire(tar,0f,null);
	}

	public void Fire(Vector3 targetPosition, float damage,TroopProperties targetObject) {
		// A second Fire while the bullet is still in flight is dropped.
		if(checkFire) {
			return;
		}	
		float begin=Time.realtimeSinceStartup;
		checkFire=true;
		if(this.gameObject==null) {
			return;
		}
		if (ParentFacilityBehavior.CoreData.Type == (int)BuildingType.RANDOMSKILLONE) {
			var collider = mTransform.FindChild("Collider");
			if(collider!=null){
				collider.gameObject.SetActive(false);
			}
		}
		if (ParentFacilityBehavior.CoreData.Type != (int)BuildingType.RANDOMSKILLFIVE) {
			FireEffect();				
		}	    		
		if(null==_spriteRenderer) {
			_spriteRenderer = mTransform.GetChild(0).GetComponent<SpriteRenderer>();
		}	
	    if(null!=_spriteRenderer) {
			// HEALTH3 bullets are drawn fully transparent; all others are reset to opaque white,
			// because a subclass may have hidden the sprite on an earlier shot.
			if ((BuildingType)ParentFacilityBehavior.Controller.Properties.Type==BuildingType.HEALTH3) {
				_spriteRenderer.color = new Color(0,0,0,0);	
			}else{
				_spriteRenderer.color = new Color(1,1,1,1);
			}				
		}	    	
		_isNew=true;
        _isFire = false;
        _isHitted = false;
        this.gameObject.SetActive(true);
        // Example: AttackAngle 0 gives cos(-π/2)=0 and sin(-π/2)=-1, so the bullet spawns Hight
        // above the facility and Radius units toward -z.
        if (ParentFacilityBehavior.CoreData.Type == (int)BuildingType.RANDOMSKILLTHREE)
            mTransform.position = ParentFacilityBehavior.transform.FindChild("Role").position;
        else
		    mTransform.position = ParentFacilityBehavior.transform.position + Vector3.up*ParentFacilityBehavior.Hight + new Vector3(Mathf.Cos(AttackAngle - (float)Math.PI/2f)	, 0, Mathf.Sin(AttackAngle - (float)Math.PI/2f))*ParentFacilityBehavior.Radius;
		_damage=damage;
		// A null target does not clear _targetObject, so the target from an earlier shot stays
		// assigned.
		if(targetObject!=null){
			_targetObject=targetObject;
		}
		_targetPosition=targetPosition;
		 // Distance and direction are measured from the spawn point, so they must come after the
		 // position is set.
		 _totalDistance=(_targetPosition-mTransform.position).magnitude;
		_dir=_targetPosition-mTransform.position;
		_dir.Normalize();
		// Lob for RANDOMSKILLONE: the flight time is t = distance / speed, and the upward velocity
		// g·t/2 rises and falls back over t. For example, 20 units at speed 10 gives t=2 and
		// SpeedY≈9.81. Zeroing _dir.y leaves vertical motion to the Rigidbody.
		if (ParentFacilityBehavior.CoreData.Type == (int)BuildingType.RANDOMSKILLONE) {
			var time=_totalDistance/GetSpeed();
			SpeedY=9.81f*time/2f;	
			_rigidBody.velocity=new Vector3(0,SpeedY,0);
			_dir.y=0;
		}
	}
	protected virtual void FireEffect() {
		
	}
	/// <summary>
	/// 每帧执行逻辑
	/// </summary>
	/// 
	public override void FrameUpdate() {
		if(!checkFire) {
			return;
		}
		// Example: speed 30 with a 0.02 delta moves 0.6 units a frame. The last step can
		// overshoot, and Bomb fires on the first frame the remaining distance is at or below zero.
		if(_totalDistance>0) {
			SpeedY-=9.80f;
		    var force = GetSpeed()*_dir*FrameManager.Instance.DeltaTime; 
			mTransform.position += force;
		    _totalDistance-=force.magnitude;
			mTransform.localRotation = Quaternion.LookRotation(_dir);
		}else{
			Bomb();
		}	
	}

	/// <summary>
	/// Clearing checkFire first stops further movement and lets the facility fire this bullet
	/// again.
	/// </summary>
	private void Bomb() {
		checkFire = false;
		if(_isNew) {
			_isNew=false;
			this._isHitted = true;
			// The hit sound is skipped when the clip name is null or empty.
			if(null!=ParentFacilityBehavior.HitAudioClip && ""!=ParentFacilityBehavior.HitAudioClip) {
				AudioManager.Current.PlaySound(ParentFacilityBehavior.HitAudioClip,false,true);
			}			
			Hit();			
		}		
	}
	/// <summary>
	/// 击打目标	 
	/// </summary>
	protected virtual void Hit () {
		// Only the single assigned target is damaged here; area subclasses replace this.
		if(null!=_targetObject){			
			_targetObject.GotDamage(_damage,this.gameObject);
		}
	}
	/// <summary>
	/// 显示击中效果	 
	/// </summary>
	protected virtual void HitEffect() {
		// Hides the bullet without moving it back to the facility, unlike HideGameObject.
		this.gameObject.SetActive(false);
	}
	/// <summary>
	/// 隐藏子弹
	/// </summary>
	protected virtual void HideGameObject() {
		// Parenting to the facility and zeroing the local position moves the bullet onto the
		// facility. Reparenting to the facility's parent then keeps that world position, so the
		// next Fire starts from a known place.
		_isHitted = false;
		this.gameObject.SetActive(false);	
		this.gameObject.transform.parent=ParentFacilityBehavior.transform;
		this.gameObject.transform.localPosition=Vector3.zero;
		this.gameObject.transform.parent=ParentFacilityBehavior.transform.parent;
		
	}

	float GetSpeed() {
		// Speed is looked up from the bullet's own CoreData, not the parent facility's, and only
		// once, because later calls reuse the non-zero SpeedX.
		if(SpeedX==0f) {
			switch(CoreData.Type) {
			case (int)BuildingType.RANDOMSKILLONE:
			case (int)BuildingType.DAMAGECOMPENSATEONE:
				SpeedX=10;
				break;
			case (int)BuildingType.RANDOMSKILLFOUR:
				SpeedX=30;
				break;
			case (int)BuildingType.RANDOMSKILLFIVE:
				SpeedX=15;
				break;
			case (int)BuildingType.FUNCTIONONE:
			case (int)BuildingType.CRITICALPROBABILITY:
				SpeedX=60;
				break;
			default:
				SpeedX=30;
				break;
			}
		}
		return SpeedX;
	}
	#endregion
}
