/*
 * Shows the logged-in user's name, level, resources, medals, diamonds and idle villagers from the
 * shared NetworkDataAcquisition.LogonUserJson data, and opens small detail popups when a stat
 * button is pressed. Refresh is the main data path: it first turns surplus experience into
 * level-ups, which changes the shared user data, and then fills the labels and bars. Each popup
 * handler starts with OnClearClick, which hides every popup and the close button, so the handler
 * then shows only its own popup together with BtnClose. The popup handlers return early while an
 * object named "AchieveCanvas" is active in the scene.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 用户的个人信息
/// </summary>
public class UserInfoPanel : PanelCommon {
	/// <summary>
	/// Static reference to the live panel. Awake sets it and Delete resets it to null, so other
	/// code can test whether the panel currently exists.
	/// </summary>
	public static UserInfoPanel Instance;
	/// <summary>
	/// Shown by every popup handler and hidden again by ClearUI.
	/// </summary>
	public GameObject BtnClose;
	public GameObject BtnTips;
	public GameObject BtnMedal;
	public GameObject BtnFarmer;
	public GameObject BtnDiamonds;
	public GameObject BtnDetectFarmer;
	public GameObject BtnDetectDiamonds;
	/// <summary>
	/// Refresh calls Reposition on this grid after it shows or hides BtnStone and BtnIron.
	/// </summary>
	public UIGrid ResGrid;
	public GameObject BtnGold;
	public GameObject BtnWood;
	public GameObject BtnStone;
	public GameObject BtnIron;
	/// <summary>
	/// Popup roots; the handlers fill their texts by looking up children named Label1, Label2 and
	/// so on, so renaming those children in the prefab makes FindChild return null.
	/// </summary>
	public GameObject LevelInfo;
	public GameObject MedalInfo;
	public GameObject GoldInfo;
	public GameObject WoodInfo;
	public GameObject StoneInfo;
	public GameObject IronInfo;
	public GameObject InfoBg;
	public UILabel NameLabel;
	public UILabel Level;
	public UIProgressBar LevelBar;
	public UILabel GoldCount;
	public UIProgressBar GoldBar;
	public UILabel WoodCount;
	public UIProgressBar WoodBar;
	public UILabel StoneCount;
	public UIProgressBar StoneBar;
	public UILabel IronCount;
	public UIProgressBar IronBar;
	public UILabel DiamondsCount;
	public UILabel FarmerCount;
	public UILabel DetectDiamondsCount;
	public UILabel DetectFarmerCount;
	public UILabel MedalCount;
	public UILabel TimeLabel;
	public UILabel tipsLabel;

	private void Awake()
	{
		Instance = this;
	}

	public override void Delete()
	{
		base.Delete();
		Instance = null;
	}

	/// <summary>
	/// Rewrites the online-time label every frame, so any text set elsewhere lasts at most one
	/// frame.
	/// </summary>
	void Update ()
	{
		TimeLabel.text = GlobalContext.FormatOnLineTimeText;
	}

	/// <summary>
	/// Refresh runs first so the data, including any level-ups, is current before visibility is
	/// adjusted.
	/// </summary>
	public override void Init()
	{
		Refresh();
		//探测玩家隐藏非必要信息
		if(GlobalContext.Current.LoadName == "Scout" || GlobalContext.Current.LoadName == "Resource")
		{
			InfoBg.SetActive(false);
			NameLabel.gameObject.SetActive(false);
			BtnMedal.SetActive(false);
			Level.gameObject.SetActive(false);
			BtnFarmer.SetActive(false);
			BtnDiamonds.SetActive(false);
			BtnDetectFarmer.SetActive(true);
			BtnDetectDiamonds.SetActive(true);
		}
		// Blanked here; Update fills it from GlobalContext.FormatOnLineTimeText from the next
		// frame on.
		TimeLabel.text = string.Empty;
		// The tips button appears only when there is online-time text. ClearUI applies the same
		// rule.
		BtnTips.SetActive(GlobalContext.FormatOnLineTimeText.Length > 0);
	}

	public void Refresh ()
	{
		NameLabel.text = NetworkDataAcquisition.LogonUserJson.UserBase.UserName;
		//升级
		var quire_exp = NetworkDataAcquisition.VariableConfigs.ExpLevels[NetworkDataAcquisition.LogonUserJson.UserBase.Level - 1].Exp;
		while (NetworkDataAcquisition.LogonUserJson.UserBase.UserExp >= quire_exp)
		{
			NetworkDataAcquisition.LogonUserJson.UserBase.Level++;
			NetworkDataAcquisition.LogonUserJson.UserBase.UserExp -= quire_exp;
			quire_exp = NetworkDataAcquisition.VariableConfigs.ExpLevels[NetworkDataAcquisition.LogonUserJson.UserBase.Level - 1].Exp;
		}
		Level.text = NetworkDataAcquisition.LogonUserJson.UserBase.Level.ToString();
		// Fraction of the current level completed; for example, 50 exp against a requirement of
		// 300 gives about 0.167. Zero or negative exp shows an empty bar.
		if (NetworkDataAcquisition.LogonUserJson.UserBase.UserExp <= 0)
		{
			LevelBar.value = 0;
		}
		else
		{
			LevelBar.value = (float)NetworkDataAcquisition.LogonUserJson.UserBase.UserExp / quire_exp;
		}

		// Each resource bar shows amount divided by capacity, computed in float; for example, Gold
		// 1500 with GoldCapacity 6000 gives 0.25. A non-positive amount gives an empty bar.
		GoldCount.text = NetworkDataAcquisition.LogonUserJson.UserBase.Gold.ToString();
		if (NetworkDataAcquisition.LogonUserJson.UserBase.Gold <= 0)
			GoldBar.value = 0;
		else
			GoldBar.value = (float)NetworkDataAcquisition.LogonUserJson.UserBase.Gold / NetworkDataAcquisition.LogonUserJson.UserBase.GoldCapacity;
		WoodCount.text = NetworkDataAcquisition.LogonUserJson.UserBase.Wood.ToString();
		if (NetworkDataAcquisition.LogonUserJson.UserBase.Wood <= 0)
			WoodBar.value = 0;
		else
			WoodBar.value = (float)NetworkDataAcquisition.LogonUserJson.UserBase.Wood / NetworkDataAcquisition.LogonUserJson.UserBase.WoodCapacity;
		StoneCount.text = NetworkDataAcquisition.LogonUserJson.UserBase.Stone.ToString();
		if (NetworkDataAcquisition.LogonUserJson.UserBase.Stone <= 0)
			StoneBar.value = 0;
		else {
			StoneBar.value = (float)NetworkDataAcquisition.LogonUserJson.UserBase.Stone / NetworkDataAcquisition.LogonUserJson.UserBase.StoneCapacity;
		}
		// The stone entry is visible only when the user has stone storage; iron follows the same
		// rule below. Gold and wood are not toggled here.
		BtnStone.SetActive(NetworkDataAcquisition.LogonUserJson.UserBase.HaveStoneStorage);
		IronCount.text = NetworkDataAcquisition.LogonUserJson.UserBase.Iron.ToString();
		if (NetworkDataAcquisition.LogonUserJson.UserBase.Iron <= 0)
			IronBar.value = 0;
		else {
			IronBar.value = (float)NetworkDataAcquisition.LogonUserJson.UserBase.Iron / NetworkDataAcquisition.LogonUserJson.UserBase.IronCapacity;
		}
		BtnIron.SetActive(NetworkDataAcquisition.LogonUserJson.UserBase.HaveIronStorage);	
		MedalCount.text = NetworkDataAcquisition.LogonUserJson.UserBase.Medal.ToString();
		
		// The same diamond text goes to both the normal and the detect label, so whichever one
		// Init made visible is current.
		string idt = NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds.ToString();
		DetectDiamondsCount.text = idt;
		DiamondsCount.text = idt;
		// Idle villagers are MaxVillagers minus BusyVillagers, clamped at zero. For example, Max 5
		// and Busy 2 shows "3/5", while Max 5 and Busy 7 shows "0/5".
		int num = NetworkDataAcquisition.LogonUserJson.UserBase.MaxVillagers - NetworkDataAcquisition.LogonUserJson.UserBase.BusyVillagers;
		num = num < 0 ? 0 : num;
		idt = string.Format("{0}/{1}",num,NetworkDataAcquisition.LogonUserJson.UserBase.MaxVillagers);
		FarmerCount.text = idt;
		DetectFarmerCount.text = idt;
		// Lays the grid out again after the stone and iron toggles, and then calls
		// Islands.ShowUpgrade.
		ResGrid.Reposition();
		Islands.ShowUpgrade();
	}

	/// <summary>
	/// Per-hour gold is scaled by 1 + GetIdolTechnologyGain for this resource's id and then
	/// truncated. For example, a rate of 1000 with a gain of 0.1 gives 1100. Each resource handler
	/// passes its own id.
	/// </summary>
	public void OnGoldButton(){
        // GameObject.Find returns only active objects, so the block lasts only while AchieveCanvas
        // is shown.
        if(GameObject.Find("AchieveCanvas") != null)
        {
            return;
        }
        AudioManager.Current.PlayButtonClickSound();
		// Hides any other popup before this one is filled and shown.
		OnClearClick();
		int gold_home = (int)(NetworkDataAcquisition.LogonUserJson.UserBase.GoldPerHourFromBase * (1 + NetworkDataAcquisition.LogonUserJson.GetIdolTechnologyGain(5000001)));
		int gold = (int)(NetworkDataAcquisition.LogonUserJson.UserBase.GoldPerHourFromFreeIslands * (1 + NetworkDataAcquisition.LogonUserJson.GetIdolTechnologyGain(5000001)));
		int count = NetworkDataAcquisition.LogonUserJson.FreeIslandsCount;
		int cap = NetworkDataAcquisition.LogonUserJson.UserBase.GoldCapacity;
		int protect = NetworkDataAcquisition.LogonUserJson.UserBase.GoldProtected;
		
		GoldInfo.transform.FindChild("Label1").GetComponent<UILabel>().text = DDayLocalization.GetString("Gold");
		GoldInfo.transform.FindChild("Label2").GetComponent<UILabel>().text = DDayLocalization.GetString("Production per hour:");
		// The total is home production plus island production. It still includes the island share
		// when the island lines are hidden.
		GoldInfo.transform.FindChild("Label3").GetComponent<UILabel>().text = (gold_home + gold).ToString();
		GoldInfo.transform.FindChild("Label4").GetComponent<UILabel>().text = DDayLocalization.GetString("From home:");
		GoldInfo.transform.FindChild("Label5").GetComponent<UILabel>().text = gold_home.ToString();
		GoldInfo.transform.FindChild("Label6").GetComponent<UILabel>().text = string.Format(DDayLocalization.GetString("From {0} resource bases:"), count);
		GoldInfo.transform.FindChild("Label7").GetComponent<UILabel>().text = gold.ToString();
		// The resource-base line and its value are hidden when there are no free islands.
		GoldInfo.transform.FindChild("Label6").gameObject.SetActive(count > 0);
		GoldInfo.transform.FindChild("Label7").gameObject.SetActive(count > 0);
		GoldInfo.transform.FindChild("Label8").GetComponent<UILabel>().text = DDayLocalization.GetString("Storage capacity:");
		GoldInfo.transform.FindChild("Label9").GetComponent<UILabel>().text = cap.ToString();
		var l10 = GoldInfo.transform.FindChild("Label10").GetComponent<UILabel>();
		var l11 = GoldInfo.transform.FindChild("Label11").GetComponent<UILabel>();
		// The vault lines are cleared and hidden on every open, and shown again only when
		// Islands.HaveVault is true. This keeps text from an earlier open from showing.
		l10.text = l11.text = string.Empty;
		l10.gameObject.SetActive(false);
		l11.gameObject.SetActive(false);
		if(Islands.HaveVault){
			l10.text = DDayLocalization.GetString("Protected by vault:");
			l11.text = protect.ToString();
			l10.gameObject.SetActive(true);
			l11.gameObject.SetActive(true);
		}
		GoldInfo.SetActive(true);
		BtnClose.SetActive(true);
	}

	/// <summary>
	/// Same layout and steps as OnGoldButton, using wood rates, WoodIslandsCount and wood capacity.
	/// </summary>
	public void OnWoodButton(){
        if(GameObject.Find("AchieveCanvas") != null)
        {
            return;
        }
        AudioManager.Current.PlayButtonClickSound();
		OnClearClick();
		int wood_home = (int)(NetworkDataAcquisition.LogonUserJson.UserBase.WoodPerHourFromBase * (1 + NetworkDataAcquisition.LogonUserJson.GetIdolTechnologyGain(5000002)));
		int wood = (int)(NetworkDataAcquisition.LogonUserJson.UserBase.WoodPerHourFromResourceIslands * (1 + NetworkDataAcquisition.LogonUserJson.GetIdolTechnologyGain(5000002)));
		int count = NetworkDataAcquisition.LogonUserJson.WoodIslandsCount;
		int cap = NetworkDataAcquisition.LogonUserJson.UserBase.WoodCapacity;
		int protect = NetworkDataAcquisition.LogonUserJson.UserBase.WoodProtected;

		WoodInfo.transform.FindChild("Label1").GetComponent<UILabel>().text = DDayLocalization.GetString("Wood");
		WoodInfo.transform.FindChild("Label2").GetComponent<UILabel>().text = DDayLocalization.GetString("Production per hour:");
		WoodInfo.transform.FindChild("Label3").GetComponent<UILabel>().text = (wood_home + wood).ToString();
		WoodInfo.transform.FindChild("Label4").GetComponent<UILabel>().text = DDayLocalization.GetString("From home:");
		WoodInfo.transform.FindChild("Label5").GetComponent<UILabel>().text = wood_home.ToString();
		WoodInfo.transform.FindChild("Label6").GetComponent<UILabel>().text = string.Format(DDayLocalization.GetString("From {0} resource bases:"), count);
		WoodInfo.transform.FindChild("Label7").GetComponent<UILabel>().text = wood.ToString();
		WoodInfo.transform.FindChild("Label6").gameObject.SetActive(count > 0);
		WoodInfo.transform.FindChild("Label7").gameObject.SetActive(count > 0);
		WoodInfo.transform.FindChild("Label8").GetComponent<UILabel>().text = DDayLocalization.GetString("Storage capacity:");
		WoodInfo.transform.FindChild("Label9").GetComponent<UILabel>().text = cap.ToString();
		var l10 = WoodInfo.transform.FindChild("Label10").GetComponent<UILabel>();
		var l11 = WoodInfo.transform.FindChild("Label11").GetComponent<UILabel>();
		l10.text = l11.text = string.Empty;
		l10.gameObject.SetActive(false);
		l11.gameObject.SetActive(false);
		if(Islands.HaveVault){
			l10.text = DDayLocalization.GetString("Protected by vault:");
			l11.text = protect.ToString();
			l10.gameObject.SetActive(true);
			l11.gameObject.SetActive(true);
		}
		WoodInfo.SetActive(true);
		BtnClose.SetActive(true);
	}

	/// <summary>
	/// Same layout and steps as OnGoldButton, using stone rates, StoneIslandsCount and stone
	/// capacity.
	/// </summary>
	public void OnStoneButton(){
        if(GameObject.Find("AchieveCanvas") != null)
        {
            return;
        }
        AudioManager.Current.PlayButtonClickSound();
		OnClearClick();
		int stone_home = (int)(NetworkDataAcquisition.LogonUserJson.UserBase.StonePerHourFromBase * (1 + NetworkDataAcquisition.LogonUserJson.GetIdolTechnologyGain(5000003)));
		int stone = (int)(NetworkDataAcquisition.LogonUserJson.UserBase.StonePerHourFromResourceIslands * (1 + NetworkDataAcquisition.LogonUserJson.GetIdolTechnologyGain(5000003)));
		int count = NetworkDataAcquisition.LogonUserJson.StoneIslandsCount;
		int cap = NetworkDataAcquisition.LogonUserJson.UserBase.StoneCapacity;
		int protect = NetworkDataAcquisition.LogonUserJson.UserBase.StoneProtected;

		StoneInfo.transform.FindChild("Label1").GetComponent<UILabel>().text = DDayLocalization.GetString("Stone");
		StoneInfo.transform.FindChild("Label2").GetComponent<UILabel>().text = DDayLocalization.GetString("Production per hour:");
		StoneInfo.transform.FindChild("Label3").GetComponent<UILabel>().text = (stone_home + stone).ToString();
		StoneInfo.transform.FindChild("Label4").GetComponent<UILabel>().text = DDayLocalization.GetString("From home:");
		StoneInfo.transform.FindChild("Label5").GetComponent<UILabel>().text = stone_home.ToString();
		StoneInfo.transform.FindChild("Label6").GetComponent<UILabel>().text = string.Format(DDayLocalization.GetString("From {0} resource bases:"), count);
		StoneInfo.transform.FindChild("Label7").GetComponent<UILabel>().text = stone.ToString();
		StoneInfo.transform.FindChild("Label6").gameObject.SetActive(count > 0);
		StoneInfo.transform.FindChild("Label7").gameObject.SetActive(count > 0);
		StoneInfo.transform.FindChild("Label8").GetComponent<UILabel>().text = DDayLocalization.GetString("Storage capacity:");
		StoneInfo.transform.FindChild("Label9").GetComponent<UILabel>().text = cap.ToString();
		var l10 = StoneInfo.transform.FindChild("Label10").GetComponent<UILabel>();
		var l11 = StoneInfo.transform.FindChild("Label11").GetComponent<UILabel>();
		l10.text = l11.text = string.Empty;
		l10.gameObject.SetActive(false);
		l11.gameObject.SetActive(false);
		if(Islands.HaveVault){
			l10.text = DDayLocalization.GetString("Protected by vault:");
			l11.text = protect.ToString();
			l10.gameObject.SetActive(true);
			l11.gameObject.SetActive(true);
		}
		StoneInfo.SetActive(true);
		BtnClose.SetActive(true);
	}

	/// <summary>
	/// Same layout and steps as OnGoldButton, using iron rates, IronIslandsCount and iron capacity.
	/// </summary>
	public void OnIronButton(){
        if(GameObject.Find("AchieveCanvas") != null)
        {
            return;
        }
        AudioManager.Current.PlayButtonClickSound();
		OnClearClick();
		int iron_home = (int)(NetworkDataAcquisition.LogonUserJson.UserBase.IronPerHourFromBase * (1 + NetworkDataAcquisition.LogonUserJson.GetIdolTechnologyGain(5000004)));
		int iron = (int)(NetworkDataAcquisition.LogonUserJson.UserBase.IronPerHourFromResourceIslands * (1 + NetworkDataAcquisition.LogonUserJson.GetIdolTechnologyGain(5000004)));
		int cap = NetworkDataAcquisition.LogonUserJson.UserBase.IronCapacity;
		int protect = NetworkDataAcquisition.LogonUserJson.UserBase.IronProtected;
		int count = NetworkDataAcquisition.LogonUserJson.IronIslandsCount;
		
		IronInfo.transform.FindChild("Label1").GetComponent<UILabel>().text = DDayLocalization.GetString("Iron");
		IronInfo.transform.FindChild("Label2").GetComponent<UILabel>().text = DDayLocalization.GetString("Production per hour:");
		IronInfo.transform.FindChild("Label3").GetComponent<UILabel>().text = (iron_home + iron).ToString();
		IronInfo.transform.FindChild("Label4").GetComponent<UILabel>().text = DDayLocalization.GetString("From home:");
		IronInfo.transform.FindChild("Label5").GetComponent<UILabel>().text = iron_home.ToString();
		IronInfo.transform.FindChild("Label6").GetComponent<UILabel>().text = string.Format(DDayLocalization.GetString("From {0} resource bases:"), count);
		IronInfo.transform.FindChild("Label7").GetComponent<UILabel>().text = iron.ToString();
		IronInfo.transform.FindChild("Label6").gameObject.SetActive(count > 0);
		IronInfo.transform.FindChild("Label7").gameObject.SetActive(count > 0);
		IronInfo.transform.FindChild("Label8").GetComponent<UILabel>().text = DDayLocalization.GetString("Storage capacity:");
		IronInfo.transform.FindChild("Label9").GetComponent<UILabel>().text = cap.ToString();
		var l10 = IronInfo.transform.FindChild("Label10").GetComponent<UILabel>();
		var l11 = IronInfo.transform.FindChild("Label11").GetComponent<UILabel>();
		l10.text = l11.text = string.Empty;
		l10.gameObject.SetActive(false);
		l11.gameObject.SetActive(false);
		// Unlike the other three resources, the protected line also appears when the user has iron
		// islands, even without a vault.
		if(Islands.HaveVault || count > 0){
			l10.text = DDayLocalization.GetString("Protected by vault:");
			l11.text = protect.ToString();
			l10.gameObject.SetActive(true);
			l11.gameObject.SetActive(true);
		}
		IronInfo.SetActive(true);
		BtnClose.SetActive(true);
	}

	/// <summary>
	/// Acts as a toggle. When the tip is hidden, it clears other popups and opens the tip. When the
	/// tip is shown, it hides only the label, so BtnClose stays visible until ClearUI runs.
	/// </summary>
	public void OnShowTips(){
        if(GameObject.Find("AchieveCanvas") != null)
        {
            return;
        }
        if(!tipsLabel.gameObject.activeSelf)
        {
			tipsLabel.text = DDayLocalization.GetString("Time until you can be attacked, even if you're online!");
            OnClearClick();
            tipsLabel.gameObject.SetActive(true);
            // Forced on after OnClearClick, which hides it when there is no online-time text, so
            // the toggle stays reachable while the tip is open.
            BtnTips.SetActive(true);
            BtnClose.SetActive(true);
        }
        else
        {
            tipsLabel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the level and progress as "exp/required", using the same ExpLevels[Level - 1] lookup
    /// as Refresh. For example, Level 4 with 50 exp and a requirement of 300 shows "50/300".
    /// </summary>
    public void OnLevel()
    {
        if (GameObject.Find("AchieveCanvas") != null){return;}
        AudioManager.Current.PlayButtonClickSound();
        OnClearClick();
        int l = NetworkDataAcquisition.LogonUserJson.UserBase.Level;
		int e = NetworkDataAcquisition.LogonUserJson.UserBase.UserExp;
		int te = NetworkDataAcquisition.VariableConfigs.ExpLevels[l - 1].Exp;
		
		LevelInfo.transform.FindChild("Label1").GetComponent<UILabel>().text = string.Format(DDayLocalization.GetString("Experience Level {0}"), l);
		LevelInfo.transform.FindChild("Label2").GetComponent<UILabel>().text = string.Format("{0}\n {1}/{2}", DDayLocalization.GetString("Experience Points to next level"), e, te);
		LevelInfo.transform.FindChild("Label3").GetComponent<UILabel>().text = DDayLocalization.GetString("Earn Experience Points at the Armory or with building construction and upgrades");
		
		LevelInfo.SetActive(true);
		BtnClose.SetActive(true);
    }

    /// <summary>
    /// Fills the medal popup with fixed localized texts; no user data is read.
    /// </summary>
    public void OnBtnMedal()
    {
        if(GameObject.Find("AchieveCanvas") != null){return;}
        AudioManager.Current.PlayButtonClickSound();
		OnClearClick();

		MedalInfo.transform.FindChild("Label1").GetComponent<UILabel>().text = DDayLocalization.GetString("Victory Points");
		MedalInfo.transform.FindChild("Label2").GetComponent<UILabel>().text = DDayLocalization.GetString("Victory Points represent the success of your campaign. Destroy enemy bases and explore new territory to gain more Victory Points!");
		
		MedalInfo.SetActive(true);
		BtnClose.SetActive(true);
    }

    /// <summary>
    /// Ignored in Scout and Resource scenes. The shop panel is created under CommonRoot only when
    /// none exists. The next line relies on that creation having set WorldMapShopPanel.Instance.
    /// </summary>
    public void OnBuyFarmer()
    {
        if(GlobalContext.Current.LoadName == "Scout" || GlobalContext.Current.LoadName == "Resource") return;
        if (WorldMapShopPanel.Instance == null)
        {
            DynamicPanelController.Instance.CreatePanel("WorldMapShop", CommonRoot.Instance.transform);
        }
        WorldMapShopPanel.Instance.LoadBuyFarmer();
    }

    /// <summary>
    /// Same flow as OnBuyFarmer, but opens the shop on the diamond purchase page.
    /// </summary>
    public void OnBtnDiamonds()
    {
        if (GlobalContext.Current.LoadName == "Scout" || GlobalContext.Current.LoadName == "Resource") return;
        if (WorldMapShopPanel.Instance == null)
        {
            DynamicPanelController.Instance.CreatePanel("WorldMapShop", CommonRoot.Instance.transform);
        }
        WorldMapShopPanel.Instance.LoadBuyDiamonds();
    }
	/// <summary>
	/// Clears the world scene controller's UI first, if the main camera has one, and then this
	/// panel's own popups. Every popup handler calls it before showing its popup.
	/// </summary>
	public void OnClearClick()
	{
		if (Camera.main.GetComponent<WorldSceneController>())
		{
			//消除可能添加的长时间点击事件，防止开启新UI后长时间点击事件被误执行
			Camera.main.GetComponent<WorldSceneController>().ClearUI();
		}
		ClearUI();
	}
	/// <summary>
	/// Resets the panel to its closed state: all six popups, the close button and the tip label are
	/// hidden. BtnTips follows the online-time-text rule also used in Init.
	/// </summary>
	public void ClearUI()
	{
		LevelInfo.SetActive(false);
		MedalInfo.SetActive(false);
		GoldInfo.SetActive(false);
		WoodInfo.SetActive(false);
		StoneInfo.SetActive(false);
		IronInfo.SetActive(false);
		BtnClose.SetActive(false);
		BtnTips.SetActive(GlobalContext.FormatOnLineTimeText.Length > 0);
		tipsLabel.gameObject.SetActive(false);
		
	}

    /// <summary>
    /// 获得钻石
    /// </summary>
    /// <param name="count">钻石数量</param>
    public void DiamondFly(Vector3 position, int count, int medal, GameObject target)
    {
        //添加勋章
        if(medal > 0)
        {        
            // Applied to the shared user data only when positive. The new total, not the
            // increment, is passed to SetAchievement.
            NetworkDataAcquisition.LogonUserJson.UserBase.Medal += medal;
            //计数
            NetworkDataAcquisition.LogonUserJson.UserAchievement.SetAchievement(AchieveType.GetVictoryPoint,NetworkDataAcquisition.LogonUserJson.UserBase.Medal);
        }
        //添加钻石
		System.Action act = () =>
		{
			AudioManager.Current.PlaySound("Audio/HomeScene/ding_diamond");
		};
		// The diamonds are handed to Menu.AddRecource together with the position and the sound
		// callback. This method does not change the Diamonds count itself.
		Menu.AddRecource(AwardsType.Diamonds, count, position, true, act);
    }

	/// <summary>
	/// Plays the same diamond sound as DiamondFly's callback, then destroys the object passed in.
	/// </summary>
	private void AddDiamond(GameObject diamond)
	{
		AudioManager.Current.PlaySound("Audio/HomeScene/ding_diamond");
		Destroy(diamond);
	}

	/// <summary>
	/// Destroys the object passed in, with no sound and no change to the data.
	/// </summary>
	private void AddMedal(GameObject medal){
		Destroy(medal);
	}
}
