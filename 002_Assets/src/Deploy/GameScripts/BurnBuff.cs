/*
 * Each frame with time left, the frame's delta, capped at the remaining time, is added to a tick
 * timer, and damage is dealt once for each full second banked while the troop is alive. InitBuff
 * resets the timer only when the burn had ended.
 */
using UnityEngine;

/// <summary>
/// 灼烧：持续时间内每秒对部队造成 damage 点伤害
/// </summary>
public class BurnBuff : FrameBehaviour {
	public float damage;

	TroopProperties _properties;
	float _remainTime;
	float _tickTime;

	public override void OnInit() {
		_properties = GetComponent<TroopProperties>();
		_remainTime = 0;
		_tickTime = 0;
	}

	/// <summary>
	/// 灼烧 duration 秒（重新计时）
	/// </summary>
	public void InitBuff(float duration) {
		if(_remainTime <= 0) {
			_tickTime = 0;
		}
		_remainTime = duration;
	}

	public override void FrameUpdate() {
		if(_remainTime <= 0) {
			return;
		}
		float deltaTime = Mathf.Min(FrameManager.Instance.DeltaTime, _remainTime);
		_remainTime -= deltaTime;
		_tickTime += deltaTime;
		while(_tickTime >= 1f && !_properties.IsDead) {
			_tickTime -= 1f;
			_properties.GotDamage(damage, this.gameObject);
		}
	}
}
