/*
 * Shows one troop type as a card for one landing craft and lets the player load it. Load must run
 * first. It stores the item, troop type and callbacks, works out how many of this troop still fit,
 * the gold and time needed and whether loading is allowed, and fills the labels to match.
 * OnBtnTrainning then either repeats the blocking reason or closes the panel and opens a Reinforce
 * confirmation, whose answer picks one of the two callbacks.
 */
using System;
using UnityEngine;

/// <summary>
/// A troop that a landing craft can be loaded with, on the troop choice panel.
/// </summary>
public class TrainningCard : MonoBehaviour
{
    public UI2DSprite Icon;
    public UILabel NameLabel;
    public UILabel AmountLabel;
    public UILabel TimeLabel;
    public UILabel CostLabel;
    public UILabel RequiredLabel;

    [HideInInspector]
    public int type;
    [HideInInspector]
    public ItemProperties properties;
    [HideInInspector]
    public Action<bool> callback;
    [HideInInspector]
    public Action<int> reinForceCallback;
    /// <summary>
    /// Set by Load: true when the headquarters level is high enough and at least one troop still
    /// fits.
    /// </summary>
    [HideInInspector]
    public bool canTrainning;

    public void Load(ItemProperties prop, int troopType, Sprite sprite, Action<bool> _callback, Action<int> _reinForceCallback)
    {
        properties = prop;
        type = troopType;
        callback = _callback;
        reinForceCallback = _reinForceCallback;

        UserAllInfo user = NetworkDataAcquisition.LogonUserJson;
        TroopsConfig config = NetworkDataAcquisition.TroopsConfigs[type];
        int total = user.Troops.GetCurrentMax(properties.Level, type);
        // -1 and 0 stand for an empty craft, so no type matches and no cost is credited.
        int loadedType = -1;
        int loadedAmount = 0;
        int loadedCost = 0;
        if (user.Troops.AvailableTroops.ContainsKey(properties.LandingCraftIndex))
        {
            loadedType = user.Troops.AvailableTroops[properties.LandingCraftIndex].Type;
            loadedAmount = user.Troops.AvailableTroops[properties.LandingCraftIndex].Amount;
        }
        if (loadedType == type)
        {
            // With the same troop loaded, only the free room counts: capacity 20 with 12 loaded
            // gives 8, and Max keeps it at 0 when full.
            total = Math.Max(0, total - loadedAmount);
        }
        else if (loadedAmount > 0)
        {
            // With a different troop loaded, its training value is credited: 5 troops at cost 30
            // give 150.
            loadedCost = loadedAmount * NetworkDataAcquisition.TroopsConfigs[loadedType].Levels[user.ArmoryTechnologies[loadedType].Level - 1].TrainingCost;
        }
        canTrainning = config.Headquarters <= user.Headquarters && total > 0;

        Icon.sprite2D = sprite;
        NameLabel.text = DDayLocalization.GetString(NetworkDataAcquisition.ArmoryTechnologyConfigs[type].Name);
        AmountLabel.gameObject.SetActive(canTrainning);
        TimeLabel.gameObject.SetActive(canTrainning);
        CostLabel.gameObject.SetActive(canTrainning);
        RequiredLabel.gameObject.SetActive(!canTrainning);
        if (canTrainning)
        {
            // Example: cost 40 for 20 troops minus the 150 credit gives 650 gold, and the result
            // never drops below 0.
            int goldCost = Math.Max(0, config.Levels[user.ArmoryTechnologies[type].Level - 1].TrainingCost * total - loadedCost);
            AmountLabel.text = string.Format("{0}x", total);
            // Training time covers the whole count, with no credit for troops already loaded.
            TimeLabel.text = Formatter.TimeToString(config.TrainingTime * total);
            CostLabel.text = goldCost.ToString();
            CostLabel.color = goldCost > user.UserBase.Gold ? Color.red : Color.white;
        }
        else if (config.Headquarters > user.Headquarters)
        {
            RequiredLabel.text = string.Format(DDayLocalization.GetString("Level {0} Headquarters Required"), config.Headquarters);
        }
        else
        {
            // When room is 0, the same troop loaded means the craft is full of it; otherwise there
            // is no room at all.
            RequiredLabel.text = DDayLocalization.GetString(type == loadedType ? "Dropship already loaded with this troop!" : "Not enough room!");
        }
    }

    public void OnBtnTrainning()
    {
        if (!canTrainning)
        {
            GlobalContext.WaringMessager.NewMessage(RequiredLabel.text, false);
            return;
        }

        // Advances the tutorial when it waits at the build-army or load-army step.
        if (GlobalContext.Current.ShowLeaderType == LeaderType.BuildArmy || GlobalContext.Current.ShowLeaderType == LeaderType.LoadArmy)
        {
            GlobalContext.Current.GoonLeader();
        }

        TrainningTroopPanel.Instance.OnClose();
        ConfirmCanvasController.Confirm(ConfirmAction.Reinforce, properties.LandingCraftIndex, properties.Level, type, delegate(string result)
        {
            // The answer "1" reinforces with this troop type; any other answer calls
            // callback(true).
            if (result == "1")
            {
                reinForceCallback(type);
            }
            else
            {
                callback(true);
            }
        });
    }
}
