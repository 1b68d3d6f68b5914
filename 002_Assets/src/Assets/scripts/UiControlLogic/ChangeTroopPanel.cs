/*
 * Shows a dropship's current troops and, when space remains, how many more fit along with their
 * training time and cost. From there it sends the player either to the troop-change panel or to a
 * reinforce confirmation. Load must run first: it stores the item, both callbacks and the troop
 * type that the button handlers read later.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class ChangeTroopPanel : PanelCommon
{
    /// <summary>
    /// Set in Awake and cleared in Delete, so other code can reach the live panel; it is null while
    /// none exists.
    /// </summary>
    public static ChangeTroopPanel Instance;

    public UILabel Title;
    public UI2DSprite Icon;

    public GameObject ChangeRoot;
    public UILabel ChangeTitle;
    public UI2DSprite ChangeIcon;
    public UILabel ChangeCount;
    public UILabel ChangeDesc;
    public UILabel ChangeLabel;

    public GameObject AddRoot;
    public UILabel AddTitle;
    public UI2DSprite AddIcon;
    public UILabel AddCount;
    public UILabel AddTime;
    public UILabel AddCost;
    public UILabel AddLabel;

    /// <summary>
    /// Searched by sprite name for the troop type; the sprite after a match is used for the large
    /// icon and the match itself for the smaller ones.
    /// </summary>
    public List<Sprite> TroopSprites;

    private ItemProperties properties;

    /// <summary>
    /// Receives the troop type after a reinforcement is confirmed.
    /// </summary>
    private Action<int> callback;

    /// <summary>
    /// Called with false when switching to the change panel, and passed on to that panel.
    /// </summary>
    private Action<bool> refeshCallback;

    private int type;

    private bool canAdd;

    void Awake()
    {
        Instance = this;
    }

    public override void Delete()
    {
        base.Delete();
        Instance = null;
    }

    public override void Hide()
    {
        base.Hide();
    }

    public override void Show()
    {
        base.Show();
    }

    /// <summary>
    /// Turns island gestures back on before hiding; OnBtnAdd also closes through here.
    /// </summary>
    public override void OnClose()
    {
        Islands.IslandsGestureDisabled = false;
        Hide();
    }

    public void OnBtnChange()
    {
        Hide();
        // Runs without a null check, so Load must have been given a callback before this button is
        // pressed.
        refeshCallback(false);

        MainUIPanel.Instance.ShowOneKey(true);

        // The panel is created on demand; the Load call below depends on Instance being set once
        // it exists.
        if (TrainningTroopPanel.Instance == null)
        {
            DynamicPanelController.Instance.CreatePanel("TrainningTroopPanel", CommonRoot.Instance.transform);
        }

        TrainningTroopPanel.Instance.Load(properties, refeshCallback, callback);
    }

    public void OnBtnAdd()
    {
        OnClose();
        ConfirmCanvasController.Confirm(ConfirmAction.Reinforce, properties.LandingCraftIndex, properties.Level, this.type,
            delegate(string result) { 
                    // Only a result of "1" counts as confirmed; the troop type comes from the
                    // field set in Load.
                    if(result == "1" && callback != null)
                    {
                        callback(this.type);
                    }
            });
    }

    public void Load(ItemProperties prop, Action<int> _callback, Action<bool> _refeshCallback)
    {
        properties = prop;
        callback = _callback;
        refeshCallback = _refeshCallback;

        UserAllInfo user = NetworkDataAcquisition.LogonUserJson;
        // The dropship's slot is looked up by LandingCraftIndex in the user's available troops.
        type = user.Troops.AvailableTroops[properties.LandingCraftIndex].Type;
        int index = 0;
        // If no sprite name matches the type, index stays 0.
        for (int i = 0; i < TroopSprites.Count; i++)
        {
            if (TroopSprites[i].name == type.ToString())
            {
                index = i;
                break;
            }
        }
        // Example: a match at index 4 shows sprite 5 here and sprite 4 in the change and add
        // icons.
        Icon.sprite2D = TroopSprites[index + 1];
        Icon.MakePixelPerfect();
        Icon.transform.localScale = new Vector3(0.7f, 0.7f, 1f);

        int existedCount = user.Troops.AvailableTroops[properties.LandingCraftIndex].Amount;
        int maxCount = user.Troops.GetCurrentMax(properties.Level, type);
        // Free space is the level's cap minus the troops aboard; for example, a cap of 20 with 15
        // aboard gives 5, and 0 or less hides the reinforce section.
        int canAddCount = maxCount - existedCount;

        this.ChangeCount.text = existedCount.ToString();
        this.ChangeIcon.sprite2D = TroopSprites[index];
        if (canAddCount > 0)
        {
            this.AddIcon.sprite2D = TroopSprites[index];
            this.AddCount.text = canAddCount.ToString();
            // Technology levels count from 1, so level 3 reads Levels[2]; a per-unit cost of 12
            // with 5 free slots shows 60, formatted with the invariant culture.
            string cost =
                (NetworkDataAcquisition.TroopsConfigs[type].Levels[user.ArmoryTechnologies[type].Level - 1].
                    TrainingCost
                 * canAddCount).ToString(CultureInfo.InvariantCulture);
            // Total time is the per-unit training time multiplied by the number of free slots.
            string endTime =
                Formatter.TimeToString(NetworkDataAcquisition.TroopsConfigs[type].TrainingTime * canAddCount);
            this.AddTime.text = endTime;
            this.AddCost.text = cost;
            this.AddRoot.SetActive(true);

            this.canAdd = true;
        }
        else
        {
            this.AddRoot.SetActive(false);
            this.canAdd = false;
        }

        Title.text = DDayLocalization.GetString("Dropship Troops");
        ChangeTitle.text = DDayLocalization.GetString("Current Troops:");
        ChangeLabel.text = DDayLocalization.GetString("Change&Troops");
        ChangeDesc.text = DDayLocalization.GetString("Your current troops' cost will be refunded");
        AddTitle.text = DDayLocalization.GetString("Available space:");
        AddLabel.text = DDayLocalization.GetString("Reinforce");

        Show();
    }
}
