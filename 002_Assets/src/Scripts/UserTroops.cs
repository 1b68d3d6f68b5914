/*
 * Tracks troops per landing craft index in two dictionaries, one for available troops and one for
 * troops in training. Reinforce sets training to the craft's capacity minus the troops already
 * available, and sets the training time. CompleteOne and CompleteAll move units from training to
 * available, capped at capacity, and drop the training entry once it is empty. Reinforce and
 * CancelReinforce bump LogonUserJson.Version; Reduce and the completion methods do not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class UserTroops
{
    //兵船中可用的兵力
    public Dictionary<int, TroopsData> AvailableTroops = new Dictionary<int, TroopsData>();

    //训练中的兵力
    public Dictionary<int, TroopsData> TrainingTroops = new Dictionary<int, TroopsData>();

    public UserTroops()
    {
       
    }
   

    public void Reduce(int landingCraftIndex, int amount = 1)
    {        
        if (!AvailableTroops.ContainsKey(landingCraftIndex))
            return;        
        // Unknown craft indexes are ignored and the amount never goes below zero.
        AvailableTroops[landingCraftIndex].Amount =  Math.Max(0, AvailableTroops[landingCraftIndex].Amount - amount);
    }

    public void Reinforce(int landingCraftIndex, int landingCraftLevel, int type)    {

        bool isFirst = false;      

        // Switching a craft to another troop type discards its available troops.
        if (AvailableTroops.ContainsKey(landingCraftIndex) && AvailableTroops[landingCraftIndex].Type != type)        {
            AvailableTroops[landingCraftIndex].Amount = 0;
            AvailableTroops[landingCraftIndex].Type = type; 
        }
        
        // isFirst becomes true only when a training entry already exists, which selects the
        // time-extension branch below.
        if (!TrainingTroops.ContainsKey(landingCraftIndex))        {
            TrainingTroops[landingCraftIndex] = new TroopsData();       
        }
        else
        {
            isFirst = true;
        }


        int max = GetCurrentMax(landingCraftLevel, type);
        int currentCount = 0;
        int newCount = 0;
        int dValue = 0;        

        TrainingTroops[landingCraftIndex].Type = type;
                    
        if (AvailableTroops.ContainsKey(landingCraftIndex) && AvailableTroops[landingCraftIndex].Type == type)
        {
            currentCount = AvailableTroops[landingCraftIndex].Amount;
        }        
        
        // For example, capacity for 20 units with 12 available gives newCount 8; with 5 already
        // training, dValue is 3.
        newCount = max - currentCount;
        dValue = newCount - TrainingTroops[landingCraftIndex].Amount;

        
        TrainingTroops[landingCraftIndex].Amount = newCount;

        if(isFirst)
        {
            // Existing training keeps its BeginTime and its TotalTime grows by TrainingTime per
            // extra unit (30 for TrainingTime 10 and dValue 3); a negative dValue shortens it.
            TrainingTroops[landingCraftIndex].TotalTime += NetworkDataAcquisition.TroopsConfigs[type].TrainingTime * dValue;
        }
        else
        {
            // A new entry starts now and lasts TrainingTime per unit, 80 for 8 units at 10.
            TrainingTroops[landingCraftIndex].BeginTime = GlobalContext.ServerTime.UtcTimestamp;
            TrainingTroops[landingCraftIndex].TotalTime = NetworkDataAcquisition.TroopsConfigs[type].TrainingTime * newCount;
        }        

        NetworkDataAcquisition.LogonUserJson.Version++;
    }

    public int GetCurrentMax(int landingCraftLevel, int type)
    {      
        // landingCraftLevel must be at least 1. Integer division floors, so capacity 20 with unit
        // size 3 allows 6.
        return NetworkDataAcquisition.SupportBuildingsConfigs[TypeManager.LandingCraft].Levels[landingCraftLevel - 1].TroopsCapacity / NetworkDataAcquisition.TroopsConfigs[type].UnitSize;
    }

    public void CompleteOne(int landingCraftIndex, int landingCraftLevel)
    {
        if (!TrainingTroops.ContainsKey(landingCraftIndex))
            return;

        if (!AvailableTroops.ContainsKey(landingCraftIndex))
        {
            AvailableTroops[landingCraftIndex] = new TroopsData() { Type = TrainingTroops[landingCraftIndex].Type };
        }

        int max = GetCurrentMax(landingCraftLevel, TrainingTroops[landingCraftIndex].Type);

        // One unit leaves training even when available is already at max, so that unit is lost.
        AvailableTroops[landingCraftIndex].Amount = Math.Min(max, AvailableTroops[landingCraftIndex].Amount + 1);
        TrainingTroops[landingCraftIndex].Amount = Math.Max(0, TrainingTroops[landingCraftIndex].Amount - 1);

        if (TrainingTroops[landingCraftIndex].Amount == 0)       
        {
            TrainingTroops.Remove(landingCraftIndex);
        }
    }

    public void CompleteAll(int landingCraftIndex, int landingCraftLevel)
    {
        if (!TrainingTroops.ContainsKey(landingCraftIndex))
            return;

        if (!AvailableTroops.ContainsKey(landingCraftIndex))
        {
            AvailableTroops[landingCraftIndex] = new TroopsData() { Type = TrainingTroops[landingCraftIndex].Type };
        }

        int max = GetCurrentMax(landingCraftLevel, TrainingTroops[landingCraftIndex].Type);
        // Units beyond max are dropped, e.g. 5 available plus 4 training at max 8 leaves 8; the
        // training entry is removed either way.
        AvailableTroops[landingCraftIndex].Amount = Math.Min(max, AvailableTroops[landingCraftIndex].Amount + TrainingTroops[landingCraftIndex].Amount);
        TrainingTroops.Remove(landingCraftIndex);       
    }

    public void CancelReinforce(int landingCraftIndex, int landingCraftLevel)
    {
        if (!TrainingTroops.ContainsKey(landingCraftIndex))
            return;

        TrainingTroops.Remove(landingCraftIndex);

        NetworkDataAcquisition.LogonUserJson.Version++;
    }

    public bool IsReinforcing(int landingCraftIndex)
    {
        return TrainingTroops.ContainsKey(landingCraftIndex);
    }

    //检查船是否在训练中
    //true为开始 或训练结束
    //false为正在训练
    public bool CheckCraftIsTrainning(int id)
    {
        // Reads the logged-in user's troops, not this instance. Returns false only when a training
        // entry exists and BeginTime plus TotalTime is at or before now; e.g. TotalTime 80 begun
        // 50 earlier gives dt 30 and true.
        UserAllInfo userAllInfo = NetworkDataAcquisition.LogonUserJson;
        if (userAllInfo.Troops.TrainingTroops == null || !userAllInfo.Troops.TrainingTroops.ContainsKey(id))
        {
            return true;
        }
        else
        {
            int all = userAllInfo.Troops.TrainingTroops[id].TotalTime;
            int spend = GlobalContext.ServerTime.UtcTimestamp - userAllInfo.Troops.TrainingTroops[id].BeginTime;
            int dt = all - spend;

            if (dt <= 0)
            {
                return false;
            }
            return true;
        }
    }
}

/// <summary>
/// BeginTime is in ServerTime.UtcTimestamp units and TotalTime is a duration in the same units.
/// </summary>
public class TroopsData
{
    public TroopsData()
    {
    }

    public int Type { get; set; }
    public int Amount { get; set; }
    public int BeginTime { get; set; }
    public int TotalTime { get; set; }
}
