/*
 * Tracks each user's progress toward tiered achievements, one record per achievement id from 1 to
 * the number of entries in NetworkDataAcquisition.AchievementsConfigs. AddAchievement and
 * SetAchievement change a progress count and then call CheckAchieveComplete, which moves each
 * record's reached tier (0 to 3) forward against that achievement's Level1Count, Level2Count and
 * Level3Count thresholds. SetVictoryNoLost sets the tier of the one achievement measured by level
 * directly. Any tier advance sets GlobalContext.Current.AchievementShowRefresh to true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UserAchievementInfo
{
    /// <summary>
    /// Keyed by the integer value of AchieveType, so an AchieveType outside 1..config count throws
    /// KeyNotFoundException on lookup.
    /// </summary>
    public Dictionary<int,UserAchievementDetail> AllUserAchievementInfos;
    public UserAchievementInfo()
    {
        AllUserAchievementInfos = new Dictionary<int, UserAchievementDetail>();
        // Ids start at 1, matching the "Achievement" + id keys used to find each config.
        for (int i = 1; i <= NetworkDataAcquisition.AchievementsConfigs.Count; i++)
        {
            AllUserAchievementInfos.Add(i, new UserAchievementDetail());
        }
    }
    public void AddAchievement(AchieveType type,int count)
    {
        AddAchievement(type,count, true);
    }

    public void AddAchievement(AchieveType type,int count,bool upload)
    {
         
       // Tier 3 is the top, so progress stops counting once it is reached.
       if (AllUserAchievementInfos[(int)type].FinishStep == 3) return;
            AllUserAchievementInfos[(int)type].Count += count;
        CheckAchieveComplete();
    }

    public void SetAchievement(AchieveType type, int count, bool upload = true)
    {
        if (AllUserAchievementInfos[(int)type].FinishStep == 3)
            return;
       
        // Only raises the count; a smaller value leaves progress unchanged.
        if (AllUserAchievementInfos[(int)type].Count < count)
        {
            AllUserAchievementInfos[(int)type].Count = count;
        }
        CheckAchieveComplete();
    }

    /// <summary>
    /// Level thresholds map to tiers: 10 or more gives tier 1, 20 or more tier 2, 50 or more tier
    /// 3. Math.Max keeps a lower level from undoing an earlier tier; for example level 25 after
    /// tier 3 leaves tier 3.
    /// </summary>
    public void SetVictoryNoLost(int level)
    {
        if (level >= 50)
        {
            AllUserAchievementInfos[(int)AchieveType.VictoryNoLostIsland].FinishStep = Math.Max(AllUserAchievementInfos[(int)AchieveType.VictoryNoLostIsland].FinishStep, 3);
            // Count is set to the tier 3 threshold so the stored progress matches a full
            // achievement.
            AllUserAchievementInfos[(int)AchieveType.VictoryNoLostIsland].Count = NetworkDataAcquisition.AchievementsConfigs["Achievement" + (int)AchieveType.VictoryNoLostIsland].Level3Count;
            GlobalContext.Current.AchievementShowRefresh = true;
        }
        else if (level >= 20)
        {
            AllUserAchievementInfos[(int)AchieveType.VictoryNoLostIsland].FinishStep = Math.Max(AllUserAchievementInfos[(int)AchieveType.VictoryNoLostIsland].FinishStep, 2);
            AllUserAchievementInfos[(int)AchieveType.VictoryNoLostIsland].Count = 1;
            GlobalContext.Current.AchievementShowRefresh = true;
        }
        else if (level >= 10)
        {
            AllUserAchievementInfos[(int)AchieveType.VictoryNoLostIsland].FinishStep = Math.Max(AllUserAchievementInfos[(int)AchieveType.VictoryNoLostIsland].FinishStep, 1);
            AllUserAchievementInfos[(int)AchieveType.VictoryNoLostIsland].Count = 1;
            GlobalContext.Current.AchievementShowRefresh = true;
        }
    }

    /// <summary>
    /// Scans every record, so one call after any change picks up all pending tier advances.
    /// </summary>
    public void CheckAchieveComplete()
    {
        foreach (var key in AllUserAchievementInfos.Keys)
        {
            if (((AchieveType)key) == AchieveType.VictoryNoLostIsland)
            {
                // For this achievement the count is read as a tier: FinishStep becomes
                // max(FinishStep, Count) capped at 3, so Count 1 after tier 2 leaves tier 2.
                AllUserAchievementInfos[key].FinishStep = Math.Max(AllUserAchievementInfos[key].FinishStep, AllUserAchievementInfos[key].Count);
                AllUserAchievementInfos[key].FinishStep = AllUserAchievementInfos[key].FinishStep > 3 ? 3 : AllUserAchievementInfos[key].FinishStep;
                // The refresh flag is raised while the reached tier is above GetStep.
                if (AllUserAchievementInfos[key].FinishStep > AllUserAchievementInfos[key].GetStep)
                {
                    GlobalContext.Current.AchievementShowRefresh = true;
                }

            }
            else
            {
                switch (AllUserAchievementInfos[key].FinishStep)
                {
                    // Each case cascades through higher thresholds so one large jump can pass
                    // several tiers; for example with thresholds 5, 10, 20 a count of 12 from tier
                    // 0 ends at tier 2.
                    case 0:
                        if (AllUserAchievementInfos[key].Count >= NetworkDataAcquisition.AchievementsConfigs["Achievement"+key].Level1Count)
                        {
                            AllUserAchievementInfos[key].FinishStep = 1;
                            GlobalContext.Current.AchievementShowRefresh = true;
                            if (AllUserAchievementInfos[key].Count >= NetworkDataAcquisition.AchievementsConfigs["Achievement" + key].Level2Count)
                            {
                                AllUserAchievementInfos[key].FinishStep = 2;
                                if (AllUserAchievementInfos[key].Count >= NetworkDataAcquisition.AchievementsConfigs["Achievement" + key].Level3Count)
                                {
                                    AllUserAchievementInfos[key].FinishStep = 3;
                                }
                            }
                        }
                        break;
                    case 1:
                        if (AllUserAchievementInfos[key].Count >= NetworkDataAcquisition.AchievementsConfigs["Achievement" + key].Level2Count)
                        {
                            AllUserAchievementInfos[key].FinishStep = 2;
                            GlobalContext.Current.AchievementShowRefresh = true;
                            if (AllUserAchievementInfos[key].Count >= NetworkDataAcquisition.AchievementsConfigs["Achievement" + key].Level3Count)
                            {
                                AllUserAchievementInfos[key].FinishStep = 3;
                            }
                        }
                        break;
                    case 2:
                        if (AllUserAchievementInfos[key].Count >= NetworkDataAcquisition.AchievementsConfigs["Achievement" + key].Level3Count)
                        {
                            AllUserAchievementInfos[key].FinishStep = 3;
                            // Progress is clamped to the tier 3 threshold when the last tier is
                            // reached from tier 2.
                            AllUserAchievementInfos[key].Count = NetworkDataAcquisition.AchievementsConfigs["Achievement" + key].Level3Count;
                            GlobalContext.Current.AchievementShowRefresh = true;
                        }
                        break;

                }
            }
        }
    }
}
/// <summary>
/// Per-achievement state: Count is progress, FinishStep the tier reached (0 to 3), and GetStep the
/// tier that CheckAchieveComplete compares FinishStep against.
/// </summary>
public class UserAchievementDetail
{
    public int Count;
    public int FinishStep;
    public int GetStep;

    public UserAchievementDetail()
    {
        Count = 0;
        FinishStep = 0;
        GetStep = 0;
    }
}
