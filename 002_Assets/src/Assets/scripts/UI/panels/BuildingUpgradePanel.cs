/*
 * Fills a building upgrade panel from an InteractController and shows it. Load reads the
 * building's current level and the next level's entry in the building config. It fills in the
 * name, icons and costs, with red marking any cost the player can't pay, and checks the level
 * requirement. It then calls UpdateInfo to build the stat cards and, for headquarters, the unlock
 * cards. The buttons close the panel through OnClose before asking the controller to upgrade, and
 * OnClose, OnBtnQuickFinish and OnBtnUpgrade all use the controller stored by Load, so Load must
 * run first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Building upgrade panel.
/// </summary>
public class BuildingUpgradePanel : PanelCommon
{
    /// <summary>
    /// Set in Awake and cleared in Delete, so it is null once the panel has been deleted.
    /// </summary>
    public static BuildingUpgradePanel Instance;


    public UILabel NameLabel;
    public UILabel LevelLabel;
    public UILabel NextLevelLabel;
    public UI2DSprite Icon2D;

	public GameObject UpgradeRequired;
    public UILabel RequiredTitle;
	public UILabel RequiredInfo;

    public GameObject UpgradeCost;
    public UILabel WoodCost;
    public UILabel StoneCost;
    public UILabel IronCost;
    public UILabel QuickDiamonCost;
	public UILabel QuickFinishLabel;

    public UILabel UpgradeTime;
    public UILabel UpgradeTimeLabel;
    public UILabel TimeCostLabel;

	public UILabel UnlockLabel;

    /// <summary>
    /// Parent of the stat cards; UpdateInfo places each card at the position of an entry in
    /// pointList, and OnClose removes the cards but keeps children whose names contain "Point".
    /// </summary>
    public GameObject UpgradeInfo;
    public List<GameObject> pointList;
    public GameObject InfoPrefab;

    public GameObject UnLock;
    public GameObject UnLockScrollView;
    /// <summary>
    /// Grid under UnLockScrollView that holds the headquarters unlock cards; UpdateInfo clears it
    /// each time it runs.
    /// </summary>
    public GameObject Grid;
    public GameObject UnLockPrefab;

    /// <summary>
    /// Shared description popup handed to every unlock card; OnBtnBackGround hides it.
    /// </summary>
    public GameObject UnLockDesLabel;

	public UnityEngine.Sprite spriteIronMine;

    /// <summary>
    /// Controller of the building being upgraded, stored by Load; OnClose and both upgrade buttons
    /// use it.
    /// </summary>
    private InteractController data;
    private UserAllInfo userInfo;
    /// <summary>
    /// Per-level config of this building type; index level holds the stats after the upgrade and
    /// level - 1 the current stats.
    /// </summary>
    private BuildingsConfig buildingConfig;
    /// <summary>
    /// Current level of the building; for example, level 3 compares Levels[2] (now) with Levels[3]
    /// (after the upgrade).
    /// </summary>
    private int level;

    private void Awake()
    {
        Instance = this;
    }

    public override void  Delete()
    {
        base.Delete();
        Instance = null;
    }

    public override void Show()
    {
        base.Show();
    }

    public override void Hide()
    {
        base.Hide();
    }

    /// <summary>
    /// Destroys the stat cards from the last child down, so the indices still to visit stay valid.
    /// It gives island gestures back and shows the building's action canvas again before hiding the
    /// panel.
    /// </summary>
    public override void OnClose()
    {
        for (int i = UpgradeInfo.transform.childCount - 1; i >= 0; i--)
        {
            if (!UpgradeInfo.transform.GetChild(i).name.Contains("Point"))
            {
                Destroy(UpgradeInfo.transform.GetChild(i).gameObject);
            }
        }
        
        Islands.IslandsGestureDisabled = false;
        data.ToggleActionCanvas(true);
        Hide();
    }

    /// <summary>
    /// Hides every open description: the unlock popup and the description tag of each stat card.
    /// Cards and the unlock scroll view call it on tap or on drag start.
    /// </summary>
    public void OnBtnBackGround()
    {
        UnLockDesLabel.SetActive(false);
        for (int i = 0; i < UpgradeInfo.transform.childCount; i++)
        {
            BuildingInfoCard current = UpgradeInfo.transform.GetChild(i).GetComponent<BuildingInfoCard>();
            if (current != null)
            {
                current.SetDescriptionTag(false);
            }
        }
    }

    /// <summary>
    /// OnClose runs first so gestures and the action canvas are restored before the controller
    /// takes over the instant upgrade.
    /// </summary>
    public void OnBtnQuickFinish()
    {
        OnClose();
        data.InstantUpgrade();
    }

    /// <summary>
    /// Closes the panel, then asks the controller to start the normal upgrade.
    /// </summary>
    public void OnBtnUpgrade()
    {
        OnClose();
        data.ApplyUpgrade();
    }

    /// <summary>
    /// Load the specified data.
    /// </summary>
    /// <param name="_data">Data.</param>
    public void Load(InteractController _data)
    {
        TimeCostLabel.text = DDayLocalization.GetString("Need Time:");
        UnlockLabel.text = DDayLocalization.GetString("Unlocks:");
        data = _data;
        userInfo = NetworkDataAcquisition.LogonUserJson;
        // Looks up the config by building type; the dictionary indexer throws if this type has no
        // entry.
        buildingConfig = NetworkDataAcquisition.BuildingsConfigs[data.Properties.Type];
        level = data.Properties.Level;
        // At or past the last configured level there is no next level to show, so the panel stays
        // hidden and none of its labels change.
        if (level >= buildingConfig.Levels.Length)
        {
            return;
        }

        // Hides all three cost labels first so a reused panel drops the last building's costs;
        // only costs above zero are shown again below.
        WoodCost.gameObject.SetActive(false);
        StoneCost.gameObject.SetActive(false);
        IronCost.gameObject.SetActive(false);

        // The title uses level + 1, the level the building will reach, while the cost and stat
        // lookups below use index level.
        NameLabel.text = string.Format(GetString("Upgrade {0} to Level {1}"), GetString(buildingConfig.Name), level + 1);
        LevelLabel.text = "Lv." + level;
        NextLevelLabel.text = "Lv." + (level + 1);
        // Iron mines use the sprite set on this panel; every other type uses the controller's
        // icon.
        Icon2D.sprite2D = (data.Properties.Type == TypeManager.GroupAssembly.IronMine)?spriteIronMine:data.Icon;
        
        //if the main panel not has icon use the build.png
        if (Icon2D.sprite2D == null)
        {
            // Fallback when there is still no icon: finds the child of the build image list named
            // after the type number and takes its UI Image sprite.
            Icon2D.sprite2D = HomeIslands.BuildImageList.transform.FindChild(data.Properties.Type.ToString()).gameObject.GetComponent<UnityEngine.UI.Image>().sprite;
        }
        Icon2D.MakePixelPerfect();

        // The instant-finish price is the sum of four separate diamond conversions of the next
        // level's wood, stone, iron and time costs; for example, 10 + 5 + 0 + 20 gives 35.
        int quickDiamonds = Expression.WoodExchangeDiamonds(buildingConfig.Levels[level].UpgradeCostWood) +
                            Expression.StoneExchangeDiamonds(buildingConfig.Levels[level].UpgradeCostStone) +
                            Expression.IronExchangeDiamonds(buildingConfig.Levels[level].UpgradeCostIron) +
                            Expression.TimeExchangeDiamonds(buildingConfig.Levels[level].UpgradeTime);
        QuickDiamonCost.text = quickDiamonds.ToString();
		QuickFinishLabel.text = DDayLocalization.GetString("Instant");
        // The price shows in the normal color while the player's diamonds cover it, including an
        // exact match, and in red when they don't.
        if (quickDiamonds <= userInfo.UserBase.Diamonds)
        {
            QuickDiamonCost.color = new Color(0.1f, 0.13f, 0.0f, 1.0f);
        }
        else
        {
            QuickDiamonCost.color = Color.red;
        }
        
		// The time shown comes from the building's own properties, not from the level config.
		UpgradeTime.text = Formatter.TimeToString(data.Properties.UpgradeTime);
		UpgradeTimeLabel.text = GetString("Upgrade");


        
        // The same pattern repeats for iron and stone. The label shows only when the next level
        // costs some of the resource, and turns red when the cost is above what the player holds.
        if (buildingConfig.Levels[level].UpgradeCostWood > 0)
        {
            int currentWood = buildingConfig.Levels[level].UpgradeCostWood;
            WoodCost.text = currentWood.ToString();
            WoodCost.color = new Color(0.1f, 0.13f, 0.0f, 1.0f);
            if (currentWood > userInfo.UserBase.Wood)
            {
                WoodCost.color = Color.red;
            }
            WoodCost.gameObject.SetActive(true);
        }

        if (buildingConfig.Levels[level].UpgradeCostIron > 0)
        {
            int currentIron = buildingConfig.Levels[level].UpgradeCostIron;
            IronCost.text = currentIron.ToString();
            IronCost.color = new Color(0.1f, 0.13f, 0.0f, 1.0f);
            if (currentIron > userInfo.UserBase.Iron)
            {
                IronCost.color = Color.red;
            }
            IronCost.gameObject.SetActive(true);
        }

        if (buildingConfig.Levels[level].UpgradeCostStone > 0)
        {
            int currentStone = buildingConfig.Levels[level].UpgradeCostStone;
            StoneCost.text = currentStone.ToString();
            StoneCost.color = new Color(0.1f, 0.13f, 0.0f, 1.0f);
            if (currentStone > userInfo.UserBase.Stone)
            {
                StoneCost.color = Color.red;
            }
            StoneCost.gameObject.SetActive(true);
        }

        // Headquarters are gated by the player's experience level; every other building is gated
        // by the headquarters level in userInfo below.
        if (data.Properties.Type == TypeManager.GroupAssembly.HeadQuarter)
        {
            // Headquarters icons are drawn at 80% scale.
            Icon2D.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
			// If the player's level is too low, the requirement note replaces the whole cost
			// block, so the upgrade costs are not shown.
			if (buildingConfig.Levels[level].XpLevel > userInfo.UserBase.Level)
            {
				RequiredInfo.text = string.Format(GetString("You need to reach Experience Level {0}!"), buildingConfig.Levels[level].XpLevel);
                RequiredTitle.text = DDayLocalization.GetString("Note!");
				UpgradeRequired.SetActive(true);
				UpgradeCost.SetActive(false);
            }
            else
            {
				UpgradeRequired.SetActive(false);
				UpgradeCost.SetActive(true);
            }
        }
        else
        {
            // For example, a next level that needs headquarters level 5 while the player has 4
            // shows the note and hides the costs.
            if (buildingConfig.Levels[level].Headquarters > userInfo.Headquarters)
            {
                string requiredHQ =  string.Format(GetString("To upgrade this building, you first need Headquarters level {0}!"), buildingConfig.Levels[level].Headquarters);

				RequiredInfo.text = requiredHQ;
                RequiredTitle.text = DDayLocalization.GetString("Note!");
				UpgradeRequired.SetActive(true);
				UpgradeCost.SetActive(false);
            }
            else
            {
				UpgradeRequired.SetActive(false);
				UpgradeCost.SetActive(true);
            }
        }     

		//the quarry icon is shown at 128*128
		if (data.Properties.Type == TypeManager.GroupAssembly.QuarryMine)
		{
			// Set after the icon is assigned so it overrides the pixel-perfect size from
			// MakePixelPerfect.
			Icon2D.width = 128;
			Icon2D.height = 128;
		}

        // Both unlock labels start hidden; UpdateInfo shows the unlock heading again only for
        // headquarters.
        UnLockDesLabel.SetActive(false);
        UnlockLabel.gameObject.SetActive(false);
        // Builds the cards from the data, buildingConfig and level set above, so it must not run
        // before them.
        UpdateInfo();

        Show();
    }


    /// <summary>
    /// Fills the upgrade info cards.
    /// </summary>
    public void UpdateInfo()
    {
        List<string> info = new List<string>();
        List<string> logoSprite = new List<string>();
        List<string> currentValue = new List<string>();
        List<string> upgradeValue = new List<string>();
        List<string> optionName = new List<string>();

        // Clears the old unlock cards. Unity's Destroy takes effect at the end of the frame, so
        // childCount and the indices don't change inside this loop.
        for (int i = 0; i < Grid.transform.childCount; i++)
        {
            Destroy(Grid.transform.GetChild(i).gameObject);
        }
        //Support building
        if (data.Properties.Group == TypeManager.ItemGroup.SupportBuilding)
        {
            if (data.Properties.Type == TypeManager.GroupAssembly.Radar)
            {
                // The radar's gain is the difference between cumulative explorable regions; for
                // example, 5 now and 7 next gives "+2".
                int rate = buildingConfig.Levels[level].ExplorableRegionsCumulative - buildingConfig.Levels[level - 1].ExplorableRegionsCumulative;

                info = new List<string> { GetString("Health"), GetString("Unlock Resource Base"), GetString("Experience Points") };
                logoSprite = new List<string> { "Icon_Hp", "Icon_Radar_Resource", "Icon_Experience" };
                // Gains that need no second column, such as experience, sit in the current-value
                // column inside the label's color markup, and their upgrade column is empty.
                currentValue = new List<string> { Mathf.FloorToInt(buildingConfig.Levels[level - 1].HitPoints).ToString(), "[00960E]+" + rate + "[-]", "[00960E]+" + buildingConfig.Levels[level].XpGain + "[-]" };
                upgradeValue = new List<string> { "+" + Mathf.FloorToInt(buildingConfig.Levels[level].HitPoints - buildingConfig.Levels[level - 1].HitPoints), string.Empty, string.Empty };
                optionName = new List<string> { "Button_HP", "Button_Radar", "Button_Exp" };

                // Radar icons are shown at 128 by 128; this runs after Load has sized the icon, so
                // it wins.
                Icon2D.width = 128;
                Icon2D.height = 128;
            }
            else if (data.Properties.Type == TypeManager.GroupAssembly.EnergyCenter)
            {
                info = new List<string> { GetString("Energy"), GetString("Experience Points") };
                logoSprite = new List<string> { "Icon_Energy", "Icon_Experience" };
                currentValue = new List<string> { buildingConfig.Levels[level - 1].EnergyCapacity.ToString(), "[00960E]+" + buildingConfig.Levels[level].XpGain + "[-]" };
                upgradeValue = new List<string> { "+" + (buildingConfig.Levels[level].EnergyCapacity - buildingConfig.Levels[level - 1].EnergyCapacity), string.Empty };
                optionName = new List<string> { "Button_Energy", "Button_Exp" };
            }
            else if (data.Properties.Type == TypeManager.GroupAssembly.StarPort)
            {
                info = new List<string> { GetString("Troop capacity"), GetString("Experience Points") };
                logoSprite = new List<string> { "Icon_Space", "Icon_Experience" };
                currentValue = new List<string> { buildingConfig.Levels[level - 1].TroopsCapacity.ToString(), "[00960E]+" + buildingConfig.Levels[level].XpGain + "[-]" };
                upgradeValue = new List<string> { "+" + (buildingConfig.Levels[level].TroopsCapacity - buildingConfig.Levels[level - 1].TroopsCapacity), string.Empty };
                optionName = new List<string> { "Button_Space", "Button_Exp" };
            }
            else if(data.Properties.Type == TypeManager.GroupAssembly.HeadQuarter)
            {
                // The unlock list compares the allowed count of each building at the current and
                // next headquarters level.
                BaseConfig headquartersConfig = NetworkDataAcquisition.BaseConfigs[TypeManager.GroupAssembly.HeadQuarter];
                info = new List<string> { GetString("Health"), GetString("Experience Points") };
                logoSprite = new List<string> { "Icon_Hp", "Icon_Experience" };
                currentValue = new List<string> { Mathf.FloorToInt(buildingConfig.Levels[level - 1].HitPoints).ToString(), "[00960E]+" + buildingConfig.Levels[level].XpGain + "[-]" };
				upgradeValue = new List<string> { "+" + (buildingConfig.Levels[level].HitPoints - buildingConfig.Levels[level - 1].HitPoints), string.Empty };
                optionName = new List<string> { "Button_HP" , "Button_Exp" };

                //unlock building
                Dictionary<int, int> unLockList = new Dictionary<int, int>();
                List<int> unLockListWithoutCount = new List<int>();
                // Walks only the keys of the current level's BuildingCount; each key must also
                // exist at the next level, or the lookup throws.
                int count = headquartersConfig.Levels[level - 1].BuildingCount.Count;
                int[] keyList = headquartersConfig.Levels[level - 1].BuildingCount.Keys.ToArray();
                for (int i = 0; i < count; i++)
                {
                    // Only buildings whose allowed count rises are listed. For example, 2 now and
                    // 3 next records an increase of 1, while 0 now and 1 next also marks the
                    // building as new.
                    if (headquartersConfig.Levels[level].BuildingCount[keyList[i]] - headquartersConfig.Levels[level - 1].BuildingCount[keyList[i]] > 0)
                    {
                        if (unLockList.ContainsKey(keyList[i]))
                        {
                            unLockList[keyList[i]]++;
                        }
                        else
                        {
                            unLockList[keyList[i]] = headquartersConfig.Levels[level].BuildingCount[keyList[i]] -
                                                     headquartersConfig.Levels[level - 1].BuildingCount[keyList[i]];
                            if (headquartersConfig.Levels[level - 1].BuildingCount[keyList[i]] == 0)
                            {
                                unLockListWithoutCount.Add(keyList[i]);
                            }
                        }
                    }
                }
                int index = 0;

                // Resource bases never get an unlock card.
                if (unLockList.ContainsKey(TypeManager.GroupAssembly.ResourceBase))
                {
                    unLockList.Remove(TypeManager.GroupAssembly.ResourceBase);
                }
           
                int[] keyListArray = unLockList.Keys.ToArray();
                // index walks keyListArray in step with the foreach, so keyListArray[index] is
                // always the current key.
                foreach (int key in keyListArray)
                {
                    bool isNew = false;
                    int count2 = 0;
                    GameObject current = (GameObject)Instantiate(UnLockPrefab);
                    current.transform.name = key.ToString();
                    // Each card is named after its building key and placed in the grid;
                    // UIGrid.Reposition lays out its final position below.
                    current.transform.parent = Grid.transform;
                    current.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                    current.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    // Lets a drag on a card scroll the unlock list.
                    current.GetComponent<UIDragScrollView>().scrollView = UnLockScrollView.GetComponent<UIScrollView>();

                    // New buildings pass a count of 0; others pass the increase, for example 1 for
                    // 2 to 3.
                    if (unLockListWithoutCount.Contains(keyListArray[index]))
                    {
                        isNew = true;
                        count2 = 0;
                    }
                    else
                    {
                        isNew = false;
                        count2 = unLockList[keyListArray[index]];
                    }
                    Action b = () => {
                        OnBtnBackGround(); };
                    index++;
                    current.GetComponent<UnLockCard>().Load(isNew, count2, key.ToString(), key, UnLockDesLabel, b );
                }
                // Starting a drag in the unlock list closes any open description.
                UnLockScrollView.GetComponent<UIScrollView>().onDragStarted = OnBtnBackGround;
                Grid.GetComponent<UIGrid>().enabled = true;
                Grid.GetComponent<UIGrid>().Reposition();
                UnLockScrollView.SetActive(true);
                UnlockLabel.gameObject.SetActive(true);
            }
            else if(data.Properties.Type == TypeManager.GroupAssembly.RpBase || data.Properties.Type == TypeManager.GroupAssembly.GoldMine)
            {
                info = new List<string> { GetString("Health"), GetString("Experience Points") };
                logoSprite = new List<string> { "Icon_Hp", "Icon_Experience" };
                currentValue = new List<string> { Mathf.FloorToInt(buildingConfig.Levels[level - 1].HitPoints).ToString(), "[00960E]+" + buildingConfig.Levels[level].XpGain + "[-]" };
                upgradeValue = new List<string> { "+" + (buildingConfig.Levels[level].HitPoints - buildingConfig.Levels[level - 1].HitPoints), string.Empty };
                optionName = new List<string> { "Button_HP", "Button_Exp" };
            }
        }
        //Economy building
        else if (data.Properties.Group == TypeManager.ItemGroup.EconomyBuilding)
        {
            //resource production
            EconomyBuildingsConfig economyConfig = NetworkDataAcquisition.EconomyBuildingsConfigs[data.Properties.Type];
            // Production buildings get four cards: health, storage, hourly production and
            // experience. Storage and production both use the resource icon from GetLogoType.
            if (data.Properties.Type == TypeManager.GroupAssembly.GoldFactory || data.Properties.Type == TypeManager.GroupAssembly.LumberMill || data.Properties.Type == TypeManager.GroupAssembly.QuarryMine || data.Properties.Type == TypeManager.GroupAssembly.IronMine)
            {
                info = new List<string> { GetString("Health"), GetString("Storage capacity") };
                logoSprite = new List<string> { "Icon_Hp", GetLogoType(), GetLogoType(), "Icon_Experience" };
                currentValue = new List<string> { Mathf.FloorToInt(economyConfig.Levels[level - 1].HitPoints).ToString() };
                upgradeValue = new List<string> { "+" + Mathf.FloorToInt(economyConfig.Levels[level].HitPoints - economyConfig.Levels[level - 1].HitPoints) };
                optionName = new List<string> { "Button_HP" };

                // The first resource with nonzero capacity on this building picks the storage and
                // production rows, and the chain falls back to iron. Two current values and two
                // gains are added for these two rows.
                if (data.Properties.GoldCapacity != 0)
                {
                    info.Add(string.Format(GetString("{0} per hour"), GetString("Gold")));
                    currentValue.Add(data.Properties.GoldCapacity.ToString());
                    currentValue.Add(data.Properties.GoldPerHour.ToString());
                    upgradeValue.Add("+" + (economyConfig.Levels[level].GoldCapacity - economyConfig.Levels[level - 1].GoldCapacity));
                    upgradeValue.Add("+" + (economyConfig.Levels[level].GoldPerHour - economyConfig.Levels[level - 1].GoldPerHour));
                    optionName.Add("Button_GoldCapacity");
                }
                else if (data.Properties.WoodCapacity != 0)
                {
                    info.Add(string.Format(GetString("{0} per hour"), GetString("Wood")));
                    currentValue.Add(data.Properties.WoodCapacity.ToString());
                    currentValue.Add(data.Properties.WoodPerHour.ToString());
                    upgradeValue.Add("+" + (economyConfig.Levels[level].WoodCapacity - economyConfig.Levels[level - 1].WoodCapacity));
                    upgradeValue.Add("+" + (economyConfig.Levels[level].WoodPerHour - economyConfig.Levels[level - 1].WoodPerHour));
                    optionName.Add("Button_WoodCapacity");
                }
                else if (data.Properties.StoneCapacity != 0)
                {
                    info.Add(string.Format(GetString("{0} per hour"), GetString("Stone")));
                    currentValue.Add(data.Properties.StoneCapacity.ToString());
                    currentValue.Add(data.Properties.StonePerHour.ToString());
                    upgradeValue.Add("+" + (economyConfig.Levels[level].StoneCapacity - economyConfig.Levels[level - 1].StoneCapacity));
                    upgradeValue.Add("+" + (economyConfig.Levels[level].StonePerHour - economyConfig.Levels[level - 1].StonePerHour));
                    optionName.Add("Button_StoneCapacity");
                }
                else
                {
                    info.Add(string.Format(GetString("{0} per hour"), GetString("Iron")));
                    currentValue.Add(data.Properties.IronCapacity.ToString());
                    currentValue.Add(data.Properties.IronPerHour.ToString());
                    upgradeValue.Add("+" + (economyConfig.Levels[level].IronCapacity - economyConfig.Levels[level - 1].IronCapacity));
                    upgradeValue.Add("+" + (economyConfig.Levels[level].IronPerHour - economyConfig.Levels[level - 1].IronPerHour));
                    optionName.Add("Button_IronCapacity");
                }
                // Names for the production and experience cards are added after the resource
                // branch so the five lists stay in the same order.
                optionName.Add("Button_ProductionPerHour");
                optionName.Add("Button_Exp");

                info.Add(GetString("Experience Points"));
                currentValue.Add("[00960E]+" + economyConfig.Levels[level].XpGain + "[-]");
                upgradeValue.Add(string.Empty);
            }
            else if (data.Properties.Type == TypeManager.GroupAssembly.WarChest)
            {
                info = new List<string> { GetString("Health") };
                logoSprite = new List<string> { "Icon_Hp" };
                // Current health here comes from the building's MaxHp, not from the level config.
                currentValue = new List<string> { Mathf.FloorToInt(data.Properties.MaxHp).ToString() };
                upgradeValue = new List<string> { "+" + Mathf.FloorToInt(economyConfig.Levels[level].HitPoints - economyConfig.Levels[level - 1].HitPoints) };
                optionName = new List<string> { "Button_HP" };

                if (economyConfig.Levels[level].GoldCapacity > 0)
                {
                    info.Add(GetString("Storage capacity"));
                    logoSprite.Add("Icon_Gold_1");
                    currentValue.Add(data.Properties.GoldCapacity.ToString());
                    upgradeValue.Add("+" + (economyConfig.Levels[level].GoldCapacity - economyConfig.Levels[level - 1].GoldCapacity));
                    optionName.Add("Button_GoldCapacity");
                }
                if (economyConfig.Levels[level].WoodCapacity > 0)
                {
                    info.Add(GetString("Storage capacity"));
                    logoSprite.Add("Icon_Wood_1");
                    currentValue.Add(data.Properties.WoodCapacity.ToString());
                    upgradeValue.Add("+" + (economyConfig.Levels[level].WoodCapacity - economyConfig.Levels[level - 1].WoodCapacity));
                    optionName.Add("Button_WoodCapacity");
                }
                if (economyConfig.Levels[level].StoneCapacity > 0)
                {
                    info.Add(GetString("Storage capacity"));
                    logoSprite.Add("Icon_Stone_1");
                    currentValue.Add(data.Properties.StoneCapacity.ToString());
                    upgradeValue.Add("+" + (economyConfig.Levels[level].StoneCapacity - economyConfig.Levels[level - 1].StoneCapacity));
                    optionName.Add("Button_StoneCapacity");
                }
                if (economyConfig.Levels[level].IronCapacity > 0)
                {
                    info.Add(GetString("Storage capacity"));
                    logoSprite.Add("Icon_Iron_1");
                    currentValue.Add(data.Properties.IronCapacity.ToString());
                    upgradeValue.Add("+" + (economyConfig.Levels[level].IronCapacity - economyConfig.Levels[level - 1].IronCapacity));
                    optionName.Add("Button_IronCapacity");
                }
                if (data.Properties.Protected > 0)
                {
                    info.Add(GetString("Protected"));
                    logoSprite.Add("Icon_Protected");
                    // Protection is a fraction shown as a floored percentage; for example, 0.2
                    // shows as "20%". The gain is floored the same way but has no percent sign.
                    currentValue.Add(Mathf.FloorToInt(data.Properties.Protected * 100) + "%");
                    upgradeValue.Add("+" + Mathf.FloorToInt((economyConfig.Levels[level].Protected - economyConfig.Levels[level - 1].Protected) * 100));
                    optionName.Add("Button_Protected");
                }

                info.Add(GetString("Experience Points"));
                logoSprite.Add("Icon_Experience");
                currentValue.Add("[00960E]+" + economyConfig.Levels[level].XpGain + "[-]");
                upgradeValue.Add(string.Empty);
                optionName.Add("Button_Exp");
            }
            else
            {
            // Other economy buildings get three cards; slot 1 starts as a "0" placeholder with an
            // empty name and is filled by the first resource with nonzero capacity.
            info = new List<string> { GetString("Health"), GetString("Storage capacity"), GetString("Experience Points") };
            logoSprite = new List<string> { "Icon_Hp", GetLogoType(), "Icon_Experience" };
            currentValue = new List<string> { Mathf.FloorToInt(data.Properties.MaxHp).ToString(), "0", "[00960E]+" + economyConfig.Levels[level].XpGain + "[-]" };
            // This health gain is not floored, unlike the other branches.
            upgradeValue = new List<string> { "+" + (economyConfig.Levels[level].HitPoints - economyConfig.Levels[level - 1].HitPoints), "0", string.Empty };
            optionName = new List<string> { "Button_HP", string.Empty, "Button_Exp" };

            if (data.Properties.GoldCapacity != 0)
            {
                currentValue[1] = (data.Properties.GoldCapacity).ToString();
                upgradeValue[1] = "+" + (economyConfig.Levels[level].GoldCapacity - economyConfig.Levels[level - 1].GoldCapacity);
                optionName[1] = "Button_GoldCapacity";
            }
            else if (data.Properties.WoodCapacity != 0)
            {
                currentValue[1] = data.Properties.WoodCapacity.ToString();
                upgradeValue[1] = "+" + (economyConfig.Levels[level].WoodCapacity - economyConfig.Levels[level - 1].WoodCapacity);
                optionName[1] = "Button_WoodCapacity";
            }
            else if (data.Properties.StoneCapacity != 0)
            {
                currentValue[1] = data.Properties.StoneCapacity.ToString();
                upgradeValue[1] = "+" + (economyConfig.Levels[level].StoneCapacity - economyConfig.Levels[level - 1].StoneCapacity);
                optionName[1] = "Button_StoneCapacity";
            }
            else
            {
                currentValue[1] = data.Properties.IronCapacity.ToString();
                upgradeValue[1] = "+" + (economyConfig.Levels[level].IronCapacity - economyConfig.Levels[level - 1].IronCapacity);
                optionName[1] = "Button_IronCapacity";
            }
            }
        }
        //Defensive building
        else if (data.Properties.Group == TypeManager.ItemGroup.DefensiveBuilding)
        {
            // Current values come from buildingConfig; only the experience gain is read from the
            // defensive config.
            DefensiveBuildingsConfig defensiveConfig = NetworkDataAcquisition.DefensiveBuildingsConfigs[data.Properties.Type];

            if (data.Properties.Type == TypeManager.GroupAssembly.ElectricTower)
            {
                info = new List<string> { GetString("Health"), GetString("Damage per second"), GetString("Shock duration"), GetString("Experience Points") };
                logoSprite = new List<string> { "Icon_Hp", "Icon_Damage", "Icon_Info_TrainingTime", "Icon_Experience" };
                currentValue = new List<string>
                               {
                                   Mathf.FloorToInt(buildingConfig.Levels[level - 1].HitPoints).ToString(),
                                   Mathf.FloorToInt(buildingConfig.Levels[level - 1].DamagePerSecond).ToString(),
                                   buildingConfig.Levels[level - 1].StunTime.ToString(CultureInfo.InvariantCulture) + " " + GetString("s"),
                                   "[00960E]+" + defensiveConfig.Levels[level].XpGain + "[-]"
                               };
                upgradeValue = new List<string>
                               {
                                   "+" + Mathf.FloorToInt(buildingConfig.Levels[level].HitPoints - buildingConfig.Levels[level - 1].HitPoints),
                                   "+" + Mathf.FloorToInt(buildingConfig.Levels[level].DamagePerSecond - buildingConfig.Levels[level - 1].DamagePerSecond),
                                   "+" + (buildingConfig.Levels[level].StunTime - buildingConfig.Levels[level - 1].StunTime).ToString(CultureInfo.InvariantCulture),
                                   string.Empty
                               };
                optionName = new List<string> { "Button_HP", "Button_Damage", "Button_Shock", "Button_Exp" };
            }
            else
            {
                info = new List<string> { GetString("Health"), GetString("Damage per second"), GetString("Experience Points") };
                logoSprite = new List<string> { "Icon_Hp", "Icon_Damage", "Icon_Experience" };
                currentValue = new List<string>
                               {
                                   Mathf.FloorToInt(buildingConfig.Levels[level - 1].HitPoints).ToString(),
                                   Mathf.FloorToInt(buildingConfig.Levels[level - 1].DamagePerSecond).ToString(),
                                   "[00960E]+" + defensiveConfig.Levels[level].XpGain + "[-]"
                               };
                upgradeValue = new List<string>
                               {
                                   "+" + Mathf.FloorToInt(buildingConfig.Levels[level].HitPoints - buildingConfig.Levels[level - 1].HitPoints),
                                   "+" + Mathf.FloorToInt(buildingConfig.Levels[level].DamagePerSecond - buildingConfig.Levels[level - 1].DamagePerSecond),
                                   string.Empty
                               };
                optionName = new List<string> { "Button_HP", "Button_Damage", "Button_Exp" };
            }
        }
        // Picks the first anchor so the cards fill the point list: 1 to 3 cards start at point 2,
        // 4 to 6 at point 1, and 7 at point 0. Any other count also starts at 0. pointList must
        // hold at least headPos + info.Count entries.
        int headPos = 0;
        if (info.Count == 1 || info.Count == 2 || info.Count == 3)
        {
            headPos = 2;
        }
        else if (info.Count == 4 || info.Count == 5 || info.Count == 6)
        {
            headPos = 1;
        }
        else if (info.Count == 7)
        {
            headPos = 0;
        }

        for (int i = 0; i < info.Count; i++)
        {
            // Each card is named after its option name; OnClose relies on these names not
            // containing "Point" when it removes the cards.
            GameObject current = (GameObject)Instantiate(InfoPrefab);
            current.transform.name = optionName[i];
            current.transform.parent = UpgradeInfo.transform;
            current.transform.localPosition = pointList[headPos + i].transform.localPosition;
            current.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            Action a = () => { OnBtnBackGround(); };
            // Each card gets the controller and a callback that closes all open descriptions.
            current.GetComponent<BuildingInfoCard>().LoadUpgrade(info[i], logoSprite[i], currentValue[i], upgradeValue[i], optionName[i], data, a);
        }
    }

    private string GetString(string str)
    {
        return (DDayLocalization.GetString(str));
    }

    /// <summary>
    /// Picks the resource icon for the building type. The eight type numbers pair up onto four
    /// icons, and any other type gets the gold icon.
    /// </summary>
    private string GetLogoType()
    {
        switch (data.Properties.Type)
        {
            case 1000001:
            case 1000005:
                return "Icon_Gold_1";
            case 1000002:
            case 1000006:
                return "Icon_Wood_1";
            case 1000003:
            case 1000007:
                return "Icon_Stone_1";
            case 1000004:
            case 1000008:
                return "Icon_Iron_1";
        }
        return "Icon_Gold_1";
    }
}
