/*
 * Builds a three-tab shop of building cards (economy, defense, support), one card per configured
 * building type, and sends card clicks on to building placement. Load resets the per-type
 * remaining-build counts, sets the tab labels and calls CreateBuildingListFromJson, which fills
 * each grid from the NetworkDataAcquisition configs. UpdateStatus then rebuilds any card whose
 * board type changed, moves unlocked cards to the front and refreshes the tab badges and the main
 * UI counter. Show picks a tab from the current leader and runs UpdateStatus every time the panel
 * opens. Every count property reads GlobalContext.Current.BuildingsLeftCount, which Load replaces
 * with an empty dictionary.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

public class BuildingShopPanel : PanelCommon
{
    /// <summary>
    /// Set in Awake and cleared in Delete, so it is null before the panel wakes and after it is
    /// deleted.
    /// </summary>
    public static BuildingShopPanel Instance;
    #region Component

    public UILabel EconomyCount;
    public UILabel DefenseCount;
    public UILabel SupportCount;
    public UILabel EconomyLabel;
    public UILabel DefenseLabel;
    public UILabel SupportLabel;
    public UILabel UnEconomyLabel;
    public UILabel UnDefenseLabel;
    public UILabel UnSupportLabel;

    public GameObject EconomyScrollView;
    public GameObject EconomyGrid;
    public GameObject DefenseScrollView;
    public GameObject DefenseGrid;
    public GameObject SupportScrollView;
    public GameObject SupportGrid;
    public GameObject Prefab;
    public GameObject BtnEconomy;
	public GameObject BtnDefense;
	public GameObject BtnSupport;

    /// <summary>
    /// Overwritten on every get, so it only holds the last computed value;
    /// CreateBuildingListFromJson also zeroes it.
    /// </summary>
    int activeBuildingCount;
    public int ActiveBuildingCount
    {
        get
        {
            activeBuildingCount = 0;
            if (GlobalContext.Current.BuildingsLeftCount != null)
            {
                // Sums every entry whatever its category, e.g. {typeA: 2, typeB: 1} gives 3; a
                // null dictionary gives 0.
                activeBuildingCount = GlobalContext.Current.BuildingsLeftCount.Sum(c => c.Value);
            }
            return activeBuildingCount;
        }
    }

    int economyBuildingCount;
    /// <summary>
    /// Counts only entries whose key is an economy config id, e.g. {economy id: 2, defense id: 1}
    /// returns 2; a key present in several config dictionaries is counted by each matching
    /// property.
    /// </summary>
    public int EconomyBuildingCount
    {
        get
        {
            economyBuildingCount = 0;
            if (GlobalContext.Current.BuildingsLeftCount != null)
            {
                foreach (var c in GlobalContext.Current.BuildingsLeftCount)
                {
                    if (NetworkDataAcquisition.EconomyBuildingsConfigs.ContainsKey(c.Key))
                    {
                        economyBuildingCount += c.Value;
                    }
                }
            }
            return economyBuildingCount;
        }
    }

    int defenseBuildingCount;
    /// <summary>
    /// Same sum as EconomyBuildingCount, filtered by the defensive config keys.
    /// </summary>
    public int DefenseBuildingCount
    {
        get
        {
            defenseBuildingCount = 0;
            if (GlobalContext.Current.BuildingsLeftCount != null)
            {
                foreach (var c in GlobalContext.Current.BuildingsLeftCount)
                {
                    if (NetworkDataAcquisition.DefensiveBuildingsConfigs.ContainsKey(c.Key))
                    {
                        defenseBuildingCount += c.Value;
                    }
                }
            }
            return defenseBuildingCount;
        }
    }

    int supportBuildingCount;
    /// <summary>
    /// Same sum as EconomyBuildingCount, filtered by the support config keys.
    /// </summary>
    public int SupportBuildingCount
    {
        get
        {
            supportBuildingCount = 0;
            if (GlobalContext.Current.BuildingsLeftCount != null)
            {
                foreach (var c in GlobalContext.Current.BuildingsLeftCount)
                {
                    if (NetworkDataAcquisition.SupportBuildingsConfigs.ContainsKey(c.Key))
                    {
                        supportBuildingCount += c.Value;
                    }
                }
            }
            return supportBuildingCount;
        }
    }

    #endregion


    void Awake()
    {
        Instance = this;

        // All toggles are cleared before economy is selected, so only one tab starts out selected.
        InitToggleState();
        BtnEconomy.GetComponent<ButtonToggle>().Select();
    }

    public override void Delete()
    {
        base.Delete();
        Instance = null;
    }

	/// <summary>
	/// A BuildTower leader opens the defense tab and a BuildShip leader opens the support tab; any
	/// other leader keeps the tab already selected. UpdateStatus runs before base.Show so cards and
	/// badges are current when the panel appears.
	/// </summary>
	public override void Show()
    {
        if (GlobalContext.Current.currentLeader == LeaderType.BuildTower)
        {
            InitToggleState();
            BtnDefense.GetComponent<ButtonToggle>().Select();
        }
        else if (GlobalContext.Current.currentLeader == LeaderType.BuildShip)
        {
            InitToggleState();
            BtnSupport.GetComponent<ButtonToggle>().Select();
        }
        UpdateStatus();
		base.Show();
        EconomyGrid.GetComponent<UIGrid>().enabled = true;
        DefenseGrid.GetComponent<UIGrid>().enabled = true;
        SupportGrid.GetComponent<UIGrid>().enabled = true;
    }

	public override void Hide()
    {
        // Island gestures are turned back on whenever the panel hides.
        Islands.IslandsGestureDisabled = false;
		base.Hide ();
	}

    /// <summary>
    /// Deactivates the panel, gives the per-type remaining counts a new empty dictionary, copies
    /// localized text to both the selected and unselected tab labels, then builds the cards. With
    /// the empty dictionary every count property returns 0, so all badges end up hidden.
    /// </summary>
    public void Load()
	{
        gameObject.SetActive(false);

        GlobalContext.Current.BuildingsLeftCount = null;
        GlobalContext.Current.BuildingsLeftCount = new Dictionary<int, int>();
        GlobalContext.Current.showFairworks = false;
        EconomyLabel.text = UnEconomyLabel.text = DDayLocalization.GetString("Economy");
        DefenseLabel.text = UnDefenseLabel.text = DDayLocalization.GetString("Defense");
        SupportLabel.text = UnSupportLabel.text = DDayLocalization.GetString("Support");
        CreateBuildingListFromJson();
    }

    /// <summary>
    /// Only clears the toggles; callers select one tab afterwards.
    /// </summary>
    public void InitToggleState()
    {
        BtnEconomy.GetComponent<ButtonToggle>().UnSelect();
        BtnDefense.GetComponent<ButtonToggle>().UnSelect();
        BtnSupport.GetComponent<ButtonToggle>().UnSelect();
    }

    public override void OnClose()
    {
        Hide();
    }

    public void OnBtnEconomy()
    {

    }

	public void OnBtnDefense()
    {

    }

	public void OnBtnSupport()
    {

    }

    /// <summary>
    /// Holds every card across all three grids; UpdateStatus swaps entries here when it rebuilds a
    /// card.
    /// </summary>
    List<BuildingShopCard> buildBoardControllerList = new List<BuildingShopCard>();
    /// <summary>
    /// These two lists split the cards by board type as they were at creation; UpdateStatus does
    /// not change them.
    /// </summary>
    List<BuildingShopCard> activeList = new List<BuildingShopCard>();
    List<BuildingShopCard> unActiveList = new List<BuildingShopCard>();
    /// <summary>
    /// Destroys existing grid children, then creates one card per config key in each category
    /// except the skipped ids, passing order type 1, 2 or 3 for economy, defense or support so
    /// OrderBuildBoard and UpdateStatus can find the category later. Card data is read from
    /// BuildingsConfigs, so each category key must also be a key there or the indexer throws
    /// KeyNotFoundException.
    /// </summary>
    public void CreateBuildingListFromJson()
    {

        DeleteGrid();
        int buildingCount = 0;
        activeBuildingCount = 0;
        buildBoardControllerList.Clear();
        activeList.Clear();
        unActiveList.Clear();

        if (NetworkDataAcquisition.EconomyBuildingsConfigs != null)
        {
            foreach (var i in NetworkDataAcquisition.EconomyBuildingsConfigs.Keys)
            {
                // These economy type ids get no card.
                if(i == 1000002 || i == 7000001 || i == 7000002 || i == 7000003 || i == 7000004 || i == 7000005)
                {
                    continue;
                }
                var go = ((GameObject)Instantiate(Prefab));
                go.transform.parent = EconomyGrid.transform;
                go.transform.localPosition = new Vector3(0, 0, 0);
                go.transform.localScale = new Vector3(1, 1, 1);
                go.GetComponent<UIDragScrollView>().scrollView = EconomyScrollView.GetComponent<UIScrollView>();
                // The lambda captures this iteration's go, so each card's button passes its own
                // GameObject to OnCreateClick.
                Action btnCallback = () => { OnCreateClick(go); };

                go.GetComponent<BuildingShopCard>().Load(NetworkDataAcquisition.BuildingsConfigs[i], btnCallback, 1, i);

                // Board types above Lock count as unlocked.
                if (go.GetComponent<BuildingShopCard>().BoardType > BuildBoardType.Lock)
                {
                    activeList.Add(go.GetComponent<BuildingShopCard>());
                }
                else
                {
                    unActiveList.Add(go.GetComponent<BuildingShopCard>());
                }
                buildBoardControllerList.Add(go.GetComponent<BuildingShopCard>());

                buildingCount++;
            }
            // Only the economy grid is repositioned here; the closing UpdateStatus repositions all
            // three.
            EconomyGrid.GetComponent<UIGrid>().Reposition();
        }

        if (NetworkDataAcquisition.DefensiveBuildingsConfigs != null)
        {
            buildingCount = 0;
            foreach (var i in NetworkDataAcquisition.DefensiveBuildingsConfigs.Keys)
            {
                if(i == 1000030 || i == 1000029)
                {
                    continue;
                }
                var go = ((GameObject)Instantiate(Prefab));
                go.transform.parent = DefenseGrid.transform;
                go.transform.localPosition = new Vector3(0, 0, 0);
                go.transform.localScale = new Vector3(1, 1, 1);
                go.GetComponent<UIDragScrollView>().scrollView = DefenseScrollView.GetComponent<UIScrollView>();
                Action btnCallback = () => { OnCreateClick(go); };

                go.GetComponent<BuildingShopCard>().Load(NetworkDataAcquisition.BuildingsConfigs[i], btnCallback, 2, i);

                if (go.GetComponent<BuildingShopCard>().BoardType > BuildBoardType.Lock)
                {
                    activeList.Add(go.GetComponent<BuildingShopCard>());
                }
                else
                {
                    unActiveList.Add(go.GetComponent<BuildingShopCard>());
                }
                buildBoardControllerList.Add(go.GetComponent<BuildingShopCard>());

                buildingCount++;
            }
        }

        if (NetworkDataAcquisition.SupportBuildingsConfigs != null)
        {
            buildingCount = 0;
            foreach (var i in NetworkDataAcquisition.SupportBuildingsConfigs.Keys)
            {
                if(i == 1000015 || i == 1000011)
                {
                    continue;
                }
                var go = ((GameObject)Instantiate(Prefab));
                go.transform.parent = SupportGrid.transform;
                go.transform.localPosition = new Vector3(0, 0, 0);
                go.transform.localScale = new Vector3(1, 1, 1);
                go.GetComponent<UIDragScrollView>().scrollView = SupportScrollView.GetComponent<UIScrollView>();
                Action btnCallback = () => { OnCreateClick(go); };

                go.GetComponent<BuildingShopCard>().Load(NetworkDataAcquisition.BuildingsConfigs[i], btnCallback, 3, i);

                if (go.GetComponent<BuildingShopCard>().BoardType > BuildBoardType.Lock)
                {
                    activeList.Add(go.GetComponent<BuildingShopCard>());
                }
                else
                {
                    unActiveList.Add(go.GetComponent<BuildingShopCard>());
                }
                buildBoardControllerList.Add(go.GetComponent<BuildingShopCard>());

                buildingCount++;
            }
        }

        UpdateStatus();
    }

    /// <summary>
    /// Refreshes every card: a card whose board type changed is destroyed and recreated in the same
    /// grid through Load with the same order type and build type, and any other card gets its own
    /// UpdateStatus. It then reorders the cards, repositions the grids, updates the tab badges and
    /// sends the total to the main UI.
    /// </summary>
    public void UpdateStatus()
    {
        // Changed cards are collected first because removing from buildBoardControllerList while
        // enumerating it would throw InvalidOperationException.
        List<BuildingShopCard> buildBoardTypeChangedList = new List<BuildingShopCard>();
        foreach (var i in buildBoardControllerList)
        {
            // The refreshed type is compared with the card's current BoardType to decide between a
            // rebuild and a simple update.
            if (i.RefreshBuildBoardType() != i.BoardType)
            {
                buildBoardTypeChangedList.Add(i);
            }
            else
            {
                i.UpdateStatus();
            }
        }

        if (buildBoardTypeChangedList.Count != 0)
        {
            foreach (var j in buildBoardTypeChangedList)
            {
                int orderType = j.OrderType;
                int buildType = j.BuildType;
                // Parent, order type and build type are read before the old card is destroyed so
                // the replacement lands in the same grid and category.
                Transform orgTransform = j.transform.parent;

                buildBoardControllerList.Remove(j);
                GameObject.Destroy(j.gameObject);

                var go = ((GameObject)Instantiate(Prefab));
                go.transform.parent = orgTransform;
                go.transform.localPosition = new Vector3(0, 0, 0);
                go.transform.localScale = new Vector3(1, 1, 1);
                // The scroll view is taken from the grid's parent object; if that object has no
                // UIScrollView, null is assigned.
                go.GetComponent<UIDragScrollView>().scrollView = orgTransform.parent.gameObject.GetComponent<UIScrollView>();
                Action btnCallback = () => { OnCreateClick(go); };
                go.GetComponent<BuildingShopCard>().Load(NetworkDataAcquisition.BuildingsConfigs[buildType], btnCallback, orderType, buildType);
                buildBoardControllerList.Add(go.GetComponent<BuildingShopCard>());

                orgTransform.gameObject.GetComponent<UIGrid>().repositionNow = true;
            }
        }


        OrderBuildBoard();
        EconomyGrid.GetComponent<UIGrid>().Reposition();
        DefenseGrid.GetComponent<UIGrid>().Reposition();
        SupportGrid.GetComponent<UIGrid>().Reposition();

        // Each count property is evaluated twice here, recomputing its sum each time; a zero count
        // hides the badge.
        if (EconomyBuildingCount > 0)
        {
            EconomyCount.text = EconomyBuildingCount.ToString();
            EconomyCount.gameObject.SetActive(true);
        }
        else
        {
            EconomyCount.gameObject.SetActive(false);
        }

        if (DefenseBuildingCount > 0)
        {
            DefenseCount.text = DefenseBuildingCount.ToString();
            DefenseCount.gameObject.SetActive(true);
        }
        else
        {
            DefenseCount.gameObject.SetActive(false);
        }

        if (SupportBuildingCount > 0)
        {
            SupportCount.text = SupportBuildingCount.ToString();
            SupportCount.gameObject.SetActive(true);
        }
        else
        {
            SupportCount.gameObject.SetActive(false);
        }

        // MainUIPanel.Instance must already exist when this runs.
        MainUIPanel.Instance.ShowActiveBuildingCount(ActiveBuildingCount);
    }

    /// <summary>
    /// Moves unlocked cards to the front of their grid in list order, e.g. [locked X, unlocked Y,
    /// unlocked Z] becomes Y at index 0, Z at 1, X after them; locked cards keep their relative
    /// order behind. The OrderType filters match the 1, 2 and 3 passed to Load.
    /// </summary>
    void OrderBuildBoard()
    {
        List<BuildingShopCard> economyBuildBoard = new List<BuildingShopCard>();
        List<BuildingShopCard> defenseBuildBoard = new List<BuildingShopCard>();
        List<BuildingShopCard> supportBuildBoard = new List<BuildingShopCard>();

        economyBuildBoard = buildBoardControllerList.Where(a => a.OrderType == 1).ToList();
        defenseBuildBoard = buildBoardControllerList.Where(a => a.OrderType == 2).ToList();
        supportBuildBoard = buildBoardControllerList.Where(a => a.OrderType == 3).ToList();

        int index = 0;

        foreach (var economy in economyBuildBoard)
        {
            if (economy.BoardType > BuildBoardType.Lock)
            {
                economy.transform.SetSiblingIndex(index);
                index++;
            }
        }

        index = 0;
        foreach (var defense in defenseBuildBoard)
        {
            if (defense.BoardType > BuildBoardType.Lock)
            {
                defense.transform.SetSiblingIndex(index);
                index++;
            }
        }

        index = 0;
        foreach (var support in supportBuildBoard)
        {
            if (support.BoardType > BuildBoardType.Lock)
            {
                support.transform.SetSiblingIndex(index);
                index++;
            }
        }
    }

    /// <summary>
    /// A missing card component does nothing. A locked card shows its unlock text as a warning; an
    /// unlocked one hides the panel and hands its build type to MainUIPanel.ShopCreateCallback.
    /// </summary>
    public void OnCreateClick(GameObject obj)
    {
        BuildingShopCard buildCard = obj.GetComponent<BuildingShopCard>();

        if (buildCard == null)
        {
            return;
        }
        if (buildCard.BoardType <= BuildBoardType.Lock)
        {
            GlobalContext.WaringMessager.NewMessage(buildCard.UnLock.text, false);
        }
        else
        {
            gameObject.SetActive(false);
            MainUIPanel.Instance.ShopCreateCallback(buildCard.BuildType);
        }
    }

    private void DeleteGrid()
    {
        // Counts down from the last child; Destroy takes effect at the end of the frame, so
        // childCount stays the same during the loop.
        for (int i = EconomyGrid.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(EconomyGrid.transform.GetChild(i).gameObject);
        }

        for (int i = DefenseGrid.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(DefenseGrid.transform.GetChild(i).gameObject);
        }

        for (int i = SupportGrid.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(SupportGrid.transform.GetChild(i).gameObject);
        }
    }

    public void ModifyGrid()
    {
        EconomyGrid.GetComponent<FixScrollViewAnchor>().countDown = 3;
        DefenseGrid.GetComponent<FixScrollViewAnchor>().countDown = 3;
        SupportGrid.GetComponent<FixScrollViewAnchor>().countDown = 3;
    }
}
