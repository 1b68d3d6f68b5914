/*
 * Area-damage bullet. On impact it shows an explosion at the target point, gathers every living
 * troop within _radius of that point, and then calls DoDamage on the gathered list. Subclasses
 * change the radius, the effect or DoDamage.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// file:MortarBulletBehavior
/// desc:炮弹类型，会抛物线，有轨迹动画
/// Time:2012-10-27
/// </summary>

public class MortarBulletBehavior : FacilityBulletBehavior {
	/// <summary>
	/// Reused for every shot and cleared at the start of each Hit.
	/// </summary>
	protected List<TroopProperties> _targetList=new List<TroopProperties>();
	/// <summary>
	/// The default radius is 1.2; subclasses replace it.
	/// </summary>
	public float _radius=1.2f;
	#region 接口	

	/// <summary>
	/// 触发效果
	/// </summary>
	protected override void FireEffect() {	
	}
	/// <summary>
	/// 击打目标	 
	/// </summary>
	protected override void Hit () {	
		_targetList.Clear();
		//显示击中效果
		HitEffect();
		for(int i=0;i<BattleManager.Instance.DeployTroops.Count;i++) {
			TroopProperties properties=BattleManager.Instance.DeployTroops[i];
			if(properties.IsDead) {
				continue;
			}
			float distance=(properties.transform.position-_targetPosition).magnitude;
			// The test is strict, so a troop at exactly 1.2 units from the target point is not
			// hit.
			if(distance<1*_radius) {
				_targetList.Add(properties);
			}
		}
		//炮弹造成范围伤害
		DoDamage();
		
	}

	/// <summary>
	/// 炮弹造成范围伤害
	/// </summary>
	protected virtual void DoDamage() {
		// Every gathered troop takes the same full _damage, and an empty list does nothing.
		for(int i=0;i<_targetList.Count;i++) {
		    _targetList[i].GotDamage(_damage,this.gameObject);		
		}
	}

	protected override void HitEffect() {
		// The effect is placed from the target point rather than the bullet and is removed after
		// 1.4 seconds.
		GameObject effect = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Effects/Ship/xiaobaozha"), _targetPosition + Helper.GetTwoPositionDirection(Camera.main.transform.position,_targetPosition) * -5, Quaternion.identity) as GameObject;
		Destroy(effect, 1.4f);
		HideGameObject();
	}
	
	#endregion
	
}
