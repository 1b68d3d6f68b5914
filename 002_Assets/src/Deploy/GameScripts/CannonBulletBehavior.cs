/*
 * Single-target bullet: the base Hit damages the assigned target, then an explosion is spawned
 * near the bullet and the bullet is returned to its facility.
 */
using UnityEngine;
/// <summary>
/// file:CannonBulletBehavior
/// desc:炮弹类型，会抛物线，有轨迹动画
/// Time:2012-10-27
/// </summary>

public class CannonBulletBehavior : FacilityBulletBehavior {
    #region 接口
    protected override void Hit()
    {
        base.Hit();
        HitEffect();
    }
	protected override void FireEffect() {
	}

	protected override void HitEffect() {
		// The effect is placed at the bullet's position, shifted by -5 times the camera-to-bullet
		// direction, and destroyed after two seconds.
		GameObject effect = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Effects/Ship/xiaobaozha"), this.gameObject.transform.position + Helper.GetTwoPositionDirection(Camera.main.transform.position, this.transform.position) * -5, Quaternion.identity) as GameObject;
		Destroy(effect, 2f);//播放完后销毁
		HideGameObject();
	}	
	#endregion

}
