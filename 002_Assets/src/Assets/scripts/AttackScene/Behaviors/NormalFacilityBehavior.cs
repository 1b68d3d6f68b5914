/*
 * Plays back a facility's recorded battle actions during replay. Each frame it applies the oldest
 * queued death or hurt action whose time the war clock has reached, removes it, and then runs the
 * base frame update.
 */
using UnityEngine;
using System.Globalization;

/// <summary>
/// 建筑类
/// </summary>
public class NormalFacilityBehavior : FacilityBehavior
{

    // 帧更新。
    public override void FrameUpdate()
    {
        // 若是回放，且回放的过程json对象不为空，而且其过程json对象中的动作集合大于0。
        if (PublicData.IsReplay && ReplayProcessData != null && ReplayProcessData.Actions.Count > 0)
        {
            // 若是过程json对象中动作时间小于等于战斗总时长，则依照类型，做具体动作
            if (PublicData.WarTime >= ReplayProcessData.Actions[0].time)
            {
                // Only the head of the list is checked, so at most one action runs per frame and
                // the actions must be in time order.
                switch (ReplayProcessData.Actions[0].type)
                {
                    case ElementActionType.Dead:
                        Dead();
                        ReplayProcessData.Actions.RemoveAt(0);
                        break;
                    case ElementActionType.Hurt:
                        // The hurt amount is parsed with invariant culture, so the decimal
                        // separator does not depend on the device locale.
                        Hurt(float.Parse(ReplayProcessData.Actions[0].tag, CultureInfo.InvariantCulture));
                        ReplayProcessData.Actions.RemoveAt(0);
                        break;
                }
            }
        }

        base.FrameUpdate();
    }
}
