/*
 * Short-range fire bullet. On impact it gathers living troops within 1 unit of the target point.
 * Each one takes the shot's direct damage and gets a five-second BurnBuff worth 20% of the parent
 * facility's SecondDamage. No explosion effect is shown.
 */
using UnityEngine;

/// <summary>
/// file:FlameThrowerBulletBehavior
/// desc:
/// Time:2012-12-11
/// </summary>
public class FlameThrowerBulletBehavior : MortarBulletBehavior {

	#region 接口	
	protected override void FireEffect() {
	}
	/// <summary>
	/// 击打目标	 
	/// </summary>
	protected override void Hit () {	
		// The radius is forced to 1 on every hit, overriding any value set in the inspector or at
		// init.
		_radius=1;
		_targetList.Clear();
		//显示击中效果
		HitEffect();
		for(int i=0;i<BattleManager.Instance.DeployTroops.Count;i++) {
			TroopProperties properties=BattleManager.Instance.DeployTroops[i];
			if(properties.IsDead) {
				continue;
			}
			float distance=(properties.transform.position-_targetPosition).magnitude;
			if(distance<1f*_radius) {
				_targetList.Add(properties);
			}
		}
		//炮弹造成范围伤害
		DoDamage();
	}	
	/// <summary>
	/// 攻击范围1，击中部队造成每秒伤害20%的灼烧伤害持续5秒
	/// </summary>
	protected override void DoDamage() {
		if(_targetList.Count==0) {
			return;
		}
		for(int i=0;i<_targetList.Count;i++) {
			BurnBuff burnBuff=_targetList[i].GetComponent<BurnBuff>();
			if(null==burnBuff) {
				burnBuff=_targetList[i].gameObject.AddComponent<BurnBuff>();
				burnBuff.Initialize();
			}
			// An existing BurnBuff is reused, and its five-second timer restarts.
			burnBuff.InitBuff(5f);
			// Example: a SecondDamage of 50 gives a burn value of 10.
			burnBuff.damage=ParentFacilityBehavior.SecondDamage*0.2f;
			_targetList[i].GotDamage(_damage,this.gameObject);
		}		
	}
	
	protected override void HitEffect() {
	}	
	#endregion


}
