/*
 * Mortar-style area bullet that also freezes what it hits. On impact, the inherited Hit damages
 * every living troop within 3.5 units of the target point. It then gives each of those troops a
 * FreezeBuff for 1.4 seconds. The explosion effect is enlarged to match the wider radius.
 */
using UnityEngine;

/// <summary>
/// file:BlastRocketBulletBehavior
/// desc:
/// Time:2013-01-17
/// </summary>
public class BlastRocketBulletBehavior : MortarBulletBehavior {
	private float _durationTime=1.4f;
	
	#region 接口	
	public override void OnInit() {
	    // Sets the wider blast radius at init, so every later Hit gathers targets within 3.5 units
	    // of the target point instead of the default 1.2.
	    _radius=3.5f;
		base.OnInit();
	}
	/// <summary>
	/// 击打目标	 
	/// </summary>
	protected override void Hit () {	
		// The base Hit has already cleared, filled and damaged _targetList by this point, so the
		// freeze only reaches troops that were inside the blast radius.
		base.Hit();
		_durationTime=1.4f;
		for(int i=0;i<_targetList.Count;i++) {
			// An existing FreezeBuff is reused and only its duration is reset, so repeated hits
			// refresh the freeze rather than stack it.
			FreezeBuff freezeBuff=_targetList[i].GetComponent<FreezeBuff>();
			if(null==freezeBuff) {
				freezeBuff=_targetList[i].gameObject.AddComponent<FreezeBuff>();
				freezeBuff.Initialize();
			}
			freezeBuff.InitBuff(_durationTime);
		}
	}
	
	protected override void HitEffect() {
		GameObject effect = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Effects/Ship/shandianwaiquan"), this.gameObject.transform.position + Helper.GetTwoPositionDirection(Camera.main.transform.position, this.transform.position) * -5, Quaternion.identity) as GameObject;
		// The particle size is pinned to 4.5 on the emitter of the effect's first child, so the
		// prefab's own size range is overridden.
		ParticleEmitter emitter=effect.transform.GetChild(0).GetComponent<ParticleEmitter>();
		emitter.maxSize=4.5f;
		emitter.minSize=4.5f;
		// The effect is kept for the same 1.4 seconds as the freeze it shows.
		Destroy(effect, _durationTime);//播放完后销毁
		HideGameObject();
	}	
	#endregion
	
}
