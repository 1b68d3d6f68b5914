/*
 * Keeps the player's facility records and applies build, upgrade, cancel, complete, move and
 * demolish actions to them. Each action edits the building's FacilityJson flags and
 * BeginUpgradeTime, and either adds its controller to Islands.BuildOrUpgradeList or hands it to
 * Islands.Cancle_Complete. Every action except the two complete methods bumps
 * LogonUserJson.Version (Remove only when it removed something), and Build and Upgrade also upload
 * at once. The limit checks read the headquarters level from the logged-in user's buildings and
 * from tables in NetworkDataAcquisition, not from this instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class UserBuildings
{
    public String MapFileName;//日志地图编号

    public List<FacilityJson> Facilitys;

    public UserBuildings()
    {
    }   

    public int GetFacilityTypeCount(int facilityType)
    {
        // Returns 0 when no facility has the type.
        return Facilitys.Count(item => item.Type ==facilityType);
    }

    public FacilityJson GetFacilityTypeJson(int facilityType)
    {
        // Null when no facility has the type.
        return Facilitys.FirstOrDefault(item => item.Type == facilityType);
    }

    //需求限制总部等级、当前建筑的数量
    /// <summary>
    /// 是否到达建筑最大数量
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public bool ReachBuildingMaxAmount(int type)
    {
        int baseLevel;
        int currentBuildingAmount;
        // First throws if the user has no headquarters; baseLevel must be at least 1 because it
        // indexes the limit table at baseLevel-1.
        baseLevel = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.First(p => p.Type == TypeManager.Headquarters).Level;
        currentBuildingAmount = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.Count(f => f.Type == type);
    
        // Types missing from the first limit table have no count cap.
        if (!NetworkDataAcquisition.BuildingCountLimit[0].ContainsKey(type))
            return false;
            // The cap is the smaller of the limit at the current headquarters level and the limit
            // at the highest level (headquarters config level count minus one); e.g. limits 2 and
            // 4 with 2 built give true.
            int maxAmount = Math.Min(NetworkDataAcquisition.BuildingCountLimit[baseLevel-1][type],
                NetworkDataAcquisition.BuildingCountLimit[NetworkDataAcquisition.BaseConfigs[TypeManager.Headquarters].Levels.Length - 1][type]);
            return maxAmount <= currentBuildingAmount;
    }

    //需求限制总部等级、当前建筑的等级
    public bool ReachBuildingMaxLevel(int type, int currentLevel)
    {
        int baseLevel;
        baseLevel = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.First(p => p.Type == TypeManager.Headquarters).Level; 
         
        BuildingsConfig buildingsConfig = NetworkDataAcquisition.BuildingsConfigs[type];
        // Headquarters is gated by the user's XP level and other types by headquarters level; true
        // means the Levels entry at currentLevel needs more than the player has.
        if (type == TypeManager.Headquarters)
            return buildingsConfig.Levels[currentLevel].XpLevel > NetworkDataAcquisition.LogonUserJson.UserBase.Level;
        
        return buildingsConfig.Levels[currentLevel].Headquarters > baseLevel;
    }

    #region 建造、快速建造、加速建造
    public void Build(InteractController buildItem)
    {
        FacilityJson json = buildItem.Properties.CoreJson;
        json.IsBuilding = true;
        json.BeginUpgradeTime = GlobalContext.ServerTime.UtcTimestamp;
        // Nothing checks for duplicates, so building the same record twice lists it twice.
        Facilitys.Add(json);
        
        Islands.BuildOrUpgradeList.Add(buildItem);

        NetworkDataAcquisition.LogonUserJson.Version++;
        GlobalContext.Current.UploadDataImmediately();
    }

    public void CompleteBuild(InteractController completeBuildItem)
    {
        FacilityJson json = completeBuildItem.Properties.CoreJson;
        json.IsBuilding = false;
        json.BeginUpgradeTime = 0;
        Islands.Cancle_Complete(completeBuildItem);
    }

    public void CancelBuild(InteractController cancleBuildItem)
    {
        FacilityJson json = cancleBuildItem.Properties.CoreJson;
        if (Facilitys.Contains(json))
        {
            Facilitys.Remove(json);
        }
        Islands.Cancle_Complete(cancleBuildItem);
        NetworkDataAcquisition.LogonUserJson.Version++;
    }
    #endregion

    #region 移动建筑
    public void Move()
    {
        NetworkDataAcquisition.LogonUserJson.Version++;
    }
    #endregion

    #region 升级、快速升级、加速升级
    public void Upgrade(InteractController upgradeItem)
    {
        FacilityJson json = upgradeItem.Properties.CoreJson;
        json.BeginUpgradeTime = GlobalContext.ServerTime.UtcTimestamp;
        json.IsUpgrading = true;
        Islands.BuildOrUpgradeList.Add(upgradeItem);
        NetworkDataAcquisition.LogonUserJson.Version++;
        GlobalContext.Current.UploadDataImmediately();
    }

    public void CompleteUpgrade(InteractController completeItem)
    {
        FacilityJson json = completeItem.Properties.CoreJson;
        json.IsUpgrading = false;
        // The level rises only on completion, not when the upgrade starts.
        json.Level++;        
        Islands.Cancle_Complete(completeItem);
    }

    public void CancelUpgrade(InteractController cancleItem)
    {
        FacilityJson json = cancleItem.Properties.CoreJson;
        json.IsUpgrading = false;
        json.BeginUpgradeTime = 0;
        Islands.Cancle_Complete(cancleItem);
        NetworkDataAcquisition.LogonUserJson.Version++;
    }
    #endregion

    #region 拆除
    public void Remove(FacilityJson json)
    {
        // Version changes only when the record was actually in the list.
        if (Facilitys.Contains(json))
        {
            Facilitys.Remove(json);
            NetworkDataAcquisition.LogonUserJson.Version++;
        }
    }
    #endregion
}
