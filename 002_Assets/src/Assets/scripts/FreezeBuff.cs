/*
 * Stuns a troop for a number of seconds. InitBuff starts or extends the stun and marks the troop's
 * properties as frozen, and FrameUpdate counts frame time down and lifts the stun when it runs
 * out. InitBuff relies on OnInit having found the properties first.
 */
using UnityEngine;

/// <summary>
/// 眩晕：部队在持续时间内停止行动
/// </summary>
public class FreezeBuff : FrameBehaviour
{
    private TroopProperties properties;
    private float remainTime;
    private bool isFreezing;

    public override void OnInit()
    {
        properties = GetComponent<TroopProperties>();
        remainTime = 0;
        isFreezing = false;
    }

    /// <summary>
    /// 眩晕 duration 秒；已在眩晕中则取较长的剩余时间
    /// </summary>
    public void InitBuff(float duration)
    {
        if (properties.IsDead)
        {
            return;
        }
        // A shorter stun never cuts a running one: with 2 s left, InitBuff(1) keeps 2 s.
        if (duration > remainTime)
        {
            remainTime = duration;
        }
        if (!isFreezing)
        {
            isFreezing = true;
            properties.IsFreeze = true;
            properties.Freeze();
            properties.armySprite.ArmyAnimation.Invalid(true);
        }
    }

    public override void FrameUpdate()
    {
        if (!isFreezing)
        {
            return;
        }
        remainTime -= FrameManager.Instance.DeltaTime;
        if (remainTime > 0)
        {
            return;
        }

        remainTime = 0;
        isFreezing = false;
        properties.IsFreeze = false;
        // A troop that died while stunned only loses the flag; its animation and movement are not
        // restored.
        if (!properties.IsDead)
        {
            properties.armySprite.ArmyAnimation.Invalid(false);
            properties.UnFreeze();
        }
    }
}
