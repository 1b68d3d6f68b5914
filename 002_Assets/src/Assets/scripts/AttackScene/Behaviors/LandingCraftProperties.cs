/*
 * StartPutTroop reads the landing parameters from the hashtable and schedules Count troop
 * creations through BattleScheduler, one every PutTroopInterval seconds starting at once.
 * Initialize must run first so that the cached transform is set.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 登陆艇：靠岸后依次放出艇上的部队
/// </summary>
public class LandingCraftProperties : MonoBehaviour
{
    public float PutTroopInterval = 0.2f;
    public float TroopSpacing = 0.6f;

    private Transform mTransform;

    public void Initialize()
    {
        mTransform = transform;
    }

    /// <summary>
    /// hash: TroopType, LandingIndex, BornPos, FlagPos, Count（LandingBehavior.Launch）
    /// </summary>
    public void StartPutTroop(Hashtable hash)
    {
        int troopType = (int)hash["TroopType"];
        int landingIndex = (int)hash["LandingIndex"];
        Vector3 bornPos = (Vector3)hash["BornPos"];
        Vector3 flagPos = (Vector3)hash["FlagPos"];
        int count = (int)hash["Count"];

        for (int i = 0; i < count; i++)
        {
            // Troops cycle across three lanes along the craft's forward axis: i=0 at
            // -TroopSpacing, i=1 at 0, i=2 at +TroopSpacing, and i=3 back at -TroopSpacing.
            Vector3 pos = bornPos + mTransform.forward * (((i % 3) - 1) * TroopSpacing);
            // pos is declared inside the loop, so each delayed closure captures its own position.
            Action put = () => TroopFactory.Instance.CreateTroop(troopType, landingIndex, pos, flagPos);
            BattleScheduler.Instance.SchedulerAfterDelay(put, i * PutTroopInterval);
        }
    }
}
