/*
 * Drives the main screen's shortcut buttons and badges. Update polls two things every frame: a
 * one-shot flag in GlobalContext that triggers a recount of new activity-log entries onto the map
 * button's badge, and the diamond cost of the one-key completion, read from the Islands component
 * on the object named "Main Camera". Other panels are opened on demand through
 * DynamicPanelController and their static Instance. Before a panel opens, island gestures are
 * disabled and any building placement is cancelled. The building shop later calls
 * ShopCreateCallback, which re-enables gestures and places the chosen building. Load must run for
 * the achievement count that SetIconTipState reads to be current.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

///  主界面Panel
///  负责界面快捷按钮显示和功能操作
public class MainUIPanel:PanelCommon {

    /// <summary>
    /// Set in Awake and cleared in Delete, so other code can reach the live panel, or see null once
    /// it is gone.
    /// </summary>
    public static MainUIPanel Instance;

    public GameObject BtnReinForce;
    public GameObject BtnReinSpeed;
    public GameObject BtnMenu;
    public GameObject BtnAchieve;
    public GameObject BtnRank;
    public GameObject BtnSetting;
    public GameObject BtnBuilding;
    public GameObject BtnMap;
    public GameObject IconTips;

    public UILabel ReinSpeedCost;
    public UILabel AchieveCount;
    public UILabel BuildingCount;

    /// <summary>
    /// Holds the last value returned by the popup list's OnBtnPop; while it is true, the tip icon
    /// stays hidden.
    /// </summary>
    bool isMenuMoving;
    /// <summary>
    /// Number of achievements counted by RefreshAchieveButton; SetIconTipState shows the tip icon
    /// only when this is above zero.
    /// </summary>
    int achieveCount;

    /// <summary>
    /// Looks the camera object up by name on every read, so each access costs a scene search. It
    /// yields null when no object named "Main Camera" exists, and also when that object has no
    /// Islands component.
    /// </summary>
    Islands islands
    {
        get
        {
            if (GameObject.Find("Main Camera") != null)
            {
                return GameObject.Find("Main Camera").GetComponent<Islands>();
            }
            return null;
        }
    }

    void Awake()
    {
        Instance = this;
        isMenuMoving = false;
    }

    void Update()
    {
        // The flag is cleared before the recount, so each time it is set the badge is recounted
        // exactly once.
        if (GlobalContext.Current.getActiveLog)
        {
            GlobalContext.Current.getActiveLog = false;
            CheckNewMessage();
        }
        // 1键加速按钮显示
        if (islands != null)
        {
            int cost = 0;
            // Recomputed every frame while an Islands component is found, so the label follows
            // cost changes without any explicit refresh call.
            cost = HomeIslands.OneKeyNeedDiamond(islands);
            ReinSpeedCost.text = cost.ToString();
        }
    }

    /// <summary>
    /// 事件提示更新
    /// </summary>
    void CheckNewMessage()
    {
        int num = 0;
        // A null log box counts as zero new entries, which hides the badge.
        if (NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox != null)
        {
            num = NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox.Count(a => a.isNew);
        }
        // 有新消息
        if (num > 0)
        {
            // The map button's first child is the badge, and it carries the UILabel for the count;
            // for example, three entries with isNew set show "3".
            BtnMap.transform.GetChild(0).gameObject.SetActive(true);
            BtnMap.transform.GetChild(0).GetComponent<UILabel>().text = num.ToString();
        }
        else
        {
            BtnMap.transform.GetChild(0).gameObject.SetActive(false);
        }
    }

    public override void Delete()
    {
        base.Delete();
        Instance = null;
    }

    /// <summary>
    /// 面板数据加载
    /// </summary>
    public void Load()
    {
        RefreshAchieveButton();
        // The building badge is updated only when the shop panel already exists; otherwise it
        // keeps its previous state.
        if (BuildingShopPanel.Instance != null)
        {
            ShowActiveBuildingCount(BuildingShopPanel.Instance.ActiveBuildingCount);
        }

        // Runs after RefreshAchieveButton so that it reads the fresh achieveCount.
        SetIconTipState();
    }

    public void SetIconTipState()
    {
        // The tip is visible only when achieveCount is above zero and isMenuMoving is false; every
        // other combination hides it.
        if (achieveCount > 0)
        {
            if (!isMenuMoving)
            {
                IconTips.SetActive(true);
            }
            else
            {
                IconTips.SetActive(false);
            }
        }
        else
        {
            IconTips.SetActive(false);
        }
    }

    /// <summary>
    /// 展开或收起功能列表
    /// </summary>
    public void OnBtnMenu()
    {
        // The bool returned by the popup list is stored and the tip state is recomputed at once,
        // so the icon hides or reappears together with the menu toggle.
        isMenuMoving = BtnMenu.GetComponent<PopupButtonList>().OnBtnPop();

        SetIconTipState();
    }

    public void OnBtnAchieve()
    {
        // Gestures are disabled and any pending placement is cancelled before the panel appears;
        // the rank, setting and building buttons use the same sequence.
        Islands.IslandsGestureDisabled = true;
        islands.CancelBuilding();
        // 成就面板显示
        if (AchievementPanel.Instance == null)
        {
            // A newly created achievement panel is initialised with Init, while an existing one
            // only reloads its data.
            DynamicPanelController.Instance.CreatePanel("AchievementPanel", CommonRoot.Instance.transform);
            AchievementPanel.Instance.Init();
        }
        else
        {
            AchievementPanel.Instance.Load();
        }
    }

    public void OnBtnRank()
    {
        Islands.IslandsGestureDisabled = true;
        islands.CancelBuilding();
        // 排行榜显示
        if (RankPanel.Instance == null)
        {
            // RankPanel.Instance is read right after creation, and RankPanel's Awake is where it
            // is assigned. Load runs in both cases and fills and shows the list.
            DynamicPanelController.Instance.CreatePanel("RankPanel", CommonRoot.Instance.transform);
        }
        RankPanel.Instance.Load();
    }

    public void OnBtnSetting()
    {
        Islands.IslandsGestureDisabled = true;
        islands.CancelBuilding();
        // 设置界面显示
        if (SettingPanel.Instance == null)
        {
            DynamicPanelController.Instance.CreatePanel("SettingPanel", CommonRoot.Instance.transform);
        }
        SettingPanel.Instance.Load();
    }

    /// <summary>
    /// 进入建筑商店界面
    /// </summary>
    public void OnBtnBuilding()
    {
        // The shop's Load runs only on first creation; later presses just show the existing panel.
        if (BuildingShopPanel.Instance == null)
        {
            DynamicPanelController.Instance.CreatePanel("BuildingShopPanel", CommonRoot.Instance.transform);
            BuildingShopPanel.Instance.Load();
        }
        Islands.IslandsGestureDisabled = true;
        islands.CancelBuilding();
        BuildingShopPanel.Instance.Show();

        // During the guided steps BuildTower and BuildShip, the matching shop handler is invoked
        // and GoonLeader advances the guide.
        if (GlobalContext.Current.ShowLeaderType == LeaderType.BuildTower)
        {
            BuildingShopPanel.Instance.OnBtnDefense();
            GlobalContext.Current.GoonLeader();
        }
        if (GlobalContext.Current.ShowLeaderType == LeaderType.BuildShip)
        {
            BuildingShopPanel.Instance.OnBtnSupport();
            GlobalContext.Current.GoonLeader();
        }
    }

    /// <summary>
    /// 一键加固
    /// </summary>
    public void OnBtnReinForce()
    {
        // Both one-key actions look up HomeIslands on the object named "Initializer" at every
        // press.
        GameObject.Find("Initializer").GetComponent<HomeIslands>().OnKeyReinforce();
    }

    /// <summary>
    /// 一键完成
    /// </summary>
    public void OnBtnReinSpeed()
    {
        GameObject.Find("Initializer").GetComponent<HomeIslands>().OneKeyCompleteReinforce();
    }

    /// <summary>
    /// 进入/离开 世界地图
    /// </summary>
    public void OnBtnMap()
    {
        // Does nothing while an object named "AchieveCanvas" exists in the scene.
        if (GameObject.Find("AchieveCanvas") != null)
        {
            return;
        }

        // 之前位于侦查场景
        if (Islands.CurrentLanding == LandingType.Detect && !AttackScene.IsVisitOtherUser)
        {
            // When coming from a Detect landing for the player's own data, the Version counter is
            // bumped and the landing becomes WorldMap. IsIsland is left untouched, so the branch
            // below still follows that flag.
            NetworkDataAcquisition.LogonUserJson.Version++;
            Islands.CurrentLanding = LandingType.WorldMap;
        }
        // A VisitPlayer landing forces IsIsland to false, which sends the call into the
        // "WorldMap2D" branch below.
        if (Islands.CurrentLanding == LandingType.VisitPlayer)
        {
            GlobalContext.Current.IsIsland = false;
        }

        // 进入世界地图
        if (GlobalContext.Current.IsIsland)
        {
            // 岛ID清空
            GlobalContext.Current.LoadName = string.Empty;
            // IsIsland works as a toggle. When it is true, the camera is moved, state is reset to
            // a Home landing and "HomeIslands" is loaded through the LoadingCloud scene. Otherwise
            // "WorldMap2D" is loaded and IsIsland is set to true.
            GlobalContext.Current.WorldMapCameraPosition = new Vector3(0.3f, 0.49f, -20);
            iTween.MoveTo(Camera.main.gameObject, GlobalContext.Current.WorldMapCameraPosition, 1f);

            GlobalContext.LastSelectIsland = "Island_1";
            Camera.main.GetComponent<Camera>().orthographicSize = 1f;

            Islands.CurrentLanding = LandingType.Home;
            GlobalContext.Current.IsIsland = false;

            // 访问他人岛屿标识清除
            if (AttackScene.IsVisitOtherUser)
            {
                AttackScene.IsVisitOtherUser = false;
            }

            // In both branches, NextScene is assigned before the asynchronous load of
            // "LoadingCloud" starts.
            Islands.IsLoad = false;
            LoadingCloud.NextScene = "HomeIslands";
            Application.LoadLevelAsync("LoadingCloud");
            // If the guide is waiting at LeadBackIsland, it is advanced after the load has been
            // started.
            if (GlobalContext.Current.ShowLeaderType == LeaderType.LeadBackIsland)
                GlobalContext.Current.GoonLeader();
        }
        else
        {
            GlobalContext.Current.InvadeIslands();
            GlobalContext.Current.IsIsland = true;
            GlobalContext.Current.LoadName = string.Empty;
            LoadingCloud.NextScene = "WorldMap2D";
            Islands.CurrentLanding = LandingType.WorldMap;
            Application.LoadLevelAsync("LoadingCloud");
        }
    }

    /// <summary>
    /// 建筑商店点击购买时，回调执行
    /// </summary>
    /// <param name="type">建筑索引</param>
    public void ShopCreateCallback(int type)
    {
        // Gestures were disabled when the shop opened in OnBtnBuilding; they are re-enabled before
        // the building with this index is created.
        Islands.IslandsGestureDisabled = false;
        islands.CreateBuilding(type);
        if (GlobalContext.Current.ShowLeaderType == LeaderType.BuildTower || GlobalContext.Current.ShowLeaderType == LeaderType.BuildShip)
        {
            GlobalContext.Current.GoonLeader();
        }
        if (BtnMap != null) 
        {
            BtnMap.SetActive(true);
        }
    }

    /// <summary>
    /// 显示成就按钮上的未完成成就数目
    /// </summary>
    public void ShowAchievementCount()
    {
        // The GlobalContext flag is consumed here: the count is refreshed once and the flag is
        // cleared, so repeated calls do nothing until it is set again.
        if (GlobalContext.Current.AchievementShowRefresh)
        {
            RefreshAchieveButton();
            GlobalContext.Current.AchievementShowRefresh = false;
        }

    }

    public void ShowActiveBuildingCount(int count)
    {
        // A count of zero or below hides the label instead of showing a number.
        if (count > 0)
        {
            BuildingCount.text = count.ToString();
            BuildingCount.gameObject.SetActive(true);
        }
        else
        {
            BuildingCount.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 显示一键加固和完成按钮
    /// </summary>
    /// <param name="tag">是否显示</param>
    public void ShowOneKey(bool tag = false)
    {
		// Both buttons are hidden first, so any call away from a Home landing, or with tag false,
		// leaves them hidden.
		BtnReinForce.SetActive (false);
		BtnReinSpeed.SetActive (false);

		// 仅在基地岛上才可以显示一键加固/完成
		if(Islands.CurrentLanding != LandingType.Home)
			return;

        if (tag)
        {
            // Uses Camera.main here rather than the by-name lookup of the islands property.
            Islands islands = Camera.main.gameObject.GetComponent<Islands>();
            BtnReinForce.SetActive(islands.CanReinforce);
            int num = HomeIslands.OneKeyNeedDiamond(islands);
            ReinSpeedCost.text = num.ToString();
            // The speed button needs a positive cost and CanReinforceComplete; for example, a cost
            // of 0 hides it even when completion is allowed.
            BtnReinSpeed.SetActive(num > 0 && islands.CanReinforceComplete);
        }

    }

    /// <summary>
    /// 成就已完成数目更新
    /// </summary>
    void RefreshAchieveButton()
    {
        int num = 0;
        Dictionary<int, UserAchievementDetail> achieveDic = NetworkDataAcquisition.LogonUserJson.UserAchievement.AllUserAchievementInfos;
        foreach (int rid in achieveDic.Keys)
        {
            // An entry counts when GetStep is below FinishStep: GetStep 2 with FinishStep 3
            // counts, but 3 with 3 does not.
            if (achieveDic[rid].GetStep < achieveDic[rid].FinishStep)
            {
                num++;
            }
        }
        // A count of zero hides the label rather than showing "0".
        if (num == 0)
        {
            AchieveCount.gameObject.SetActive(false);
        }
        else
        {
            AchieveCount.gameObject.SetActive(true);
            AchieveCount.text = num.ToString();
        }

        achieveCount = num;
    }
}
