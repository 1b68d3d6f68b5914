/*
 * Mortar bullet with a blast radius of 1.8 and its own explosion prefab.
 */
using UnityEngine;

/// <summary>
/// file:RocketLauncherBulletBehavior
/// desc:火箭筒子弹
/// Time:2012-10-31
/// </summary>
public class RocketLauncherBulletBehavior : MortarBulletBehavior {

	#region 接口	
	/// <summary>
	/// 击打目标	 
	/// </summary>
	protected override void Hit () {
		//击中部队
		_radius=1.8f;
		base.Hit();
	}	
	
	protected override void HitEffect() {
		GameObject effect = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Effects/Ship/baozha"), this.gameObject.transform.position + Helper.GetTwoPositionDirection(Camera.main.transform.position, this.transform.position) * -5, Quaternion.identity) as GameObject;
		Destroy(effect, 2f);//播放完后销毁
		// The bullet is only deactivated here, not moved back to the facility as HideGameObject
		// would do.
		gameObject.SetActive(false);
	}	
	#endregion


}
