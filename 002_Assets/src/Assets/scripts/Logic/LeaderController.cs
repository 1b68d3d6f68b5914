/// <summary>
/// 新手引导
/// </summary>
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Decides whether a newcomer guide step should be shown, reading and updating the logged-in user's
/// LeaderInfo flags.
/// </summary>
public class LeaderController : MonoBehaviour
{
    /// <summary>
    /// While this is true, CheckLeader returns false for every step type.
    /// </summary>
    public bool _isShowLeader = false;

    /// <summary>
    /// Returns true when the given step should be shown now. Steps form a chain: BuildTower, then
    /// BuildArmy once ArrowTower#1 exists, then BuildShip, LoadArmy and LeadWar, then LeadInWar and
    /// LeadBackIsland, and FinishNewer after LeadBackIsland. BuildArmy and LoadArmy can also mark
    /// themselves done and report that when their guide is not needed.
    /// </summary>
    public bool CheckLeader(LeaderType type)
    {
        if (_isShowLeader)
            return false;
        // Created on demand so that the flag reads below work for users whose data has no
        // LeaderInfo.
        if (NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo == null)
        {
            NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo = new LeaderInfo();
        }

        switch (type)
        {
            case LeaderType.FirstLogin:
                // A null, empty or blank user name clears FirtLogin, and that makes this step
                // return true. For example, a name made only of spaces trims to empty and shows
                // the step.
                if(string.IsNullOrEmpty(NetworkDataAcquisition.LogonUserJson.UserBase.UserName))
                {
                    NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.FirtLogin = false;
                }
                else if (string.IsNullOrEmpty(NetworkDataAcquisition.LogonUserJson.UserBase.UserName.Trim()))
                {
                    NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.FirtLogin = false;
                }
                if (!NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.FirtLogin)
                    return true;
                break;
            case LeaderType.BuildTower:
                // Shown only while no object named ArrowTower#1 exists. BuildArmy needs that
                // object, so in one scene state the two steps are never both true.
                if (!NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.BuildTower
                    && GameObject.Find("ArrowTower#1") == null)
                    return true;
                break;
            case LeaderType.BuildArmy:
                if (!NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.BuildArmy
                    && GameObject.Find("ArrowTower#1") != null)
                {
                    // Finds the facility of type 1000020; the step then needs that facility to
                    // exist and not be under construction.
                    var facility =
                        NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.FirstOrDefault(p => p.Type == 1000020);

                    // If troop type 0 is already available, or none is in training, the step is
                    // marked done, reported through OnlineActionHelper.Leader and skipped. Only
                    // while type 0 is still training does it return true.
                    if (!facility.IsBuilding)
                    {
                        //识别兵营状态，是否可以引导出怪兽
                        if (NetworkDataAcquisition.LogonUserJson.Troops.AvailableTroops.ContainsKey(0))
                        {
                            NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.BuildArmy = true;
                            OnlineActionHelper.Leader("BuildArmy");
                            return false;
                        }
                        else 
                        {
                            if (NetworkDataAcquisition.LogonUserJson.Troops.CheckCraftIsTrainning(0))
                            {
                                return true;
                            }
                            else
                            {
                                NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.BuildArmy = true;
                                OnlineActionHelper.Leader("BuildArmy");
                                return false;
                            }
                        }
                    }
                }
                break;
            case LeaderType.BuildShip:
                // Needs BuildArmy done and a training list that is non-null and empty, so the step
                // waits until no troops are training.
                if (!NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.BuildShip
                    && NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.BuildArmy
                    && NetworkDataAcquisition.LogonUserJson.Troops.TrainingTroops != null
                    && NetworkDataAcquisition.LogonUserJson.Troops.TrainingTroops.Count <= 0)
                    return true;
                break;
            case LeaderType.LoadArmy:
                if (!NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.LoadArmy
                    && NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.BuildShip)
                {
                    // Counts facilities of type 1000017 that are neither being built nor upgraded.
                    // The step goes on only with exactly two, so one or three such facilities fall
                    // through to false.
                    var facilitys = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.Where(p => p.Type == 1000017 && !p.IsBuilding && !p.IsUpgrading).ToList();
                    // Then follows the same rule as BuildArmy for troop type 1: if one is
                    // available or none is training, the step is marked done and reported; if one
                    // is training, it returns true.
                    if (facilitys.Count == 2)
                    {
                        //识别兵营状态，是否可以引导出怪兽
                        if (NetworkDataAcquisition.LogonUserJson.Troops.AvailableTroops.ContainsKey(1))
                        {
                            NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.LoadArmy = true;
                            OnlineActionHelper.Leader("LoadArmy");
                            return false;
                        }
                        else
                        {
                            if (NetworkDataAcquisition.LogonUserJson.Troops.CheckCraftIsTrainning(1))
                            {
                                return true;
                            }
                            else
                            {
                                NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.LoadArmy = true;
                                OnlineActionHelper.Leader("LoadArmy");
                                return false;
                            }
                        }
                    }
                }
                break;
            case LeaderType.LeadWar:
                // Uses the same empty-training wait as BuildShip, but comes after LoadArmy.
                if (!NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.LeadWar
                    && NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.LoadArmy
                    && NetworkDataAcquisition.LogonUserJson.Troops.TrainingTroops != null
                    && NetworkDataAcquisition.LogonUserJson.Troops.TrainingTroops.Count <= 0)
                    return true;
                break;
            case LeaderType.LeadInWar:
                // LeadInWar and LeadBackIsland both depend on LeadWar alone, so either may be
                // shown first.
                if (!NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.LeadInWar
                    && NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.LeadWar)
                    return true;
                break;
            case LeaderType.LeadBackIsland:
                if (!NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.LeadBackIsland
                    && NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.LeadWar)
                    return true;
                break;
            case LeaderType.FinishNewer:
                if (!NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.FinishNewer
                    && NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.LeadBackIsland)
                    return true;
                break;
        }
        // Reached by any type without a case and by every step whose conditions fail.
        return false;
    }
}
