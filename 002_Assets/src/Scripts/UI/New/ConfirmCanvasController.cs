/*
 * Shows one reusable confirmation dialog for spending resources or diamonds on buildings, troop
 * loading, technology research and removals, plus a few account prompts, and reports the player's
 * choice through a string callback. Each static Confirm overload creates the dialog from a prefab
 * on first use and caches the component in _controller. It then stores the request in instance
 * fields and, except for the gold-and-diamond overload, calls SetInfo. SetInfo resets every panel
 * layer and computes costs and shortfalls from the cached configs and the logged-in user. It then
 * either shows the dialog or, when nothing must be bought with diamonds, deducts the resources and
 * answers "1" at once. The button handlers read the same fields, change the user's stored
 * resources, send "0", "1" or a "1_..." string with refund or gain amounts, and hide the dialog
 * together with the shared disable panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
public class ConfirmCanvasController : MonoBehaviour
{
    /// <summary>
    /// The dialog GameObject, instantiated from Resources on the first Confirm call; it is static,
    /// so every caller reuses this one dialog and a new request overwrites the previous request's
    /// fields.
    /// </summary>
    private static GameObject Instance;

    /// <summary>
    /// The component on Instance; the static Confirm methods write all request state through it,
    /// and the Reinforce case also reads _controller._diamondsCost.
    /// </summary>
    public static ConfirmCanvasController _controller;

    /// <summary>
    /// Selects the branch taken by SetInfo and by the button handlers; every Confirm overload sets
    /// it before SetInfo runs.
    /// </summary>
    private ConfirmAction _action;

	/// <summary>
	/// Fetched from the main camera's Islands component the first time SetInfo runs, then kept for
	/// later requests.
	/// </summary>
	private Islands _islands;

	/// <summary>
	/// Building record of the running job: passed in through Confirm, then replaced by the islands'
	/// selected building in the Build and Upgrade cases.
	/// </summary>
	private FacilityJson _onBuilding;

    /// <summary>
    /// Key into _buildingsConfigs for the building actions and for the removal of natural objects.
    /// </summary>
    private int _buildingType;

    /// <summary>
    /// One-based level: every lookup reads Levels[_buildingNextLevel - 1], so level 1 reads element
    /// 0 and a level of 0 is out of range.
    /// </summary>
    private int _buildingNextLevel;

	#region 重新融入

	/// <summary>
	/// Key of the landing craft in the user's AvailableTroops and TrainingTroops dictionaries, and
	/// also an index into _islands.LandingCraftList when a load is cancelled.
	/// </summary>
	private int _landingCraftIndex;

	/// <summary>
	/// One-based level of that craft, read as Levels[_landingCraftLevel - 1] of the config entry
	/// 1000017.
	/// </summary>
	private int _landingCraftLevel;

	/// <summary>
	/// Troop type key for _troopsConfigs, ArmoryTechnologyConfigs and the user's
	/// ArmoryTechnologies.
	/// </summary>
	private int _troopType;

	/// <summary>
	/// SetInfo applies this tint to every material amount text when it resets MaterialLayer; the
	/// removal case also applies it to the gold price when the user's gold is below that price.
	/// </summary>
	private Color _notEnoughColor = new Color(0xE7 / 255f, 0x67 / 255f, 0x00 / 255f);

	/// <summary>
	/// Lookup of sprites by sprite name, rebuilt from AllNeedSpriteList at the start of each
	/// SetInfo. The AllReinforce case looks icons up by troop type id as a string, so each needed
	/// sprite must be named after its type id. Two sprites with the same name make Add throw.
	/// </summary>
	private static Dictionary<string, Sprite> allNeedSpriteDic = new Dictionary<string, Sprite>();

	public List<Sprite> AllNeedSpriteList = new List<Sprite>();

    /// <summary>
    /// Receives "0" on close, "1" on confirmation, or "1_" followed by underscore-separated amounts
    /// for removals and cancellations.
    /// </summary>
    private Action<string> _callback;

    /// <summary>
    /// Full price of the request in each resource; a confirmation without diamonds subtracts these
    /// from the user's stock.
    /// </summary>
    private int _goldCost;

    private int _woodCost;

    private int _stoneCost;

    private int _ironCost;

    private int _timeCost;

    private int _diamondsCost;

    /// <summary>
    /// Shortfall in each resource, cost minus stock floored at 0, which is then converted to
    /// diamonds; for example, a wood cost of 500 with 320 in stock gives 180.
    /// </summary>
    private int _goldExchanged;

    private int _woodExchanged;

    private int _stoneExchanged;

    private int _ironExchanged;
    
    /// <summary>
    /// Remaining time of the running job: the timer length minus the time elapsed since its start
    /// timestamp.
    /// </summary>
    private int _timeExchanged;

    /// <summary>
    /// Gold that is returned when a troop load or a research is cancelled.
    /// </summary>
    private int _refoundGold;

    /// <summary>
    /// Wood and stone granted for removing a natural object. The GoldLack overload does not reset
    /// them, so the delayed removal callback can still report them after the dialog has been
    /// reused.
    /// </summary>
    private int _gainedWood;

    private int _gainedStone;

    /// <summary>
    /// Diamond price of the time part alone; _diamondsCost may also include bought resources.
    /// </summary>
    public int CompleteCostDiamond;

    /// <summary>
    /// Filled from NetworkDataAcquisition on the first Confirm call and only refilled while it is
    /// null.
    /// </summary>
    private Dictionary<int, BuildingsConfig> _buildingsConfigs;

    private Dictionary<int, TroopsConfig> _troopsConfigs;

    /// <summary>
    /// The logged-in user's data; this class changes the resource fields on its UserBase directly
    /// as purchases are confirmed.
    /// </summary>
    private UserAllInfo _logonUser;
	
	public Text Caption;
	public Text Description;
	/// <summary>
	/// Four children, in order gold, wood, stone and iron; the second child of each is its amount
	/// Text.
	/// </summary>
	public Transform MaterialLayer;
	/// <summary>
	/// Child 0 is the diamond button, whose child 1 shows the price. Child 1 is shown when diamonds
	/// run short, child 2 is the gold price button, and child 3 appears together with the
	/// buy-engineer line.
	/// </summary>
	public Transform ButtonLayer1;
	public Transform ButtonLayer2;
	/// <summary>
	/// Used by the reinforce-all flow: child 0 holds one icon per troop type, child 1 shows the
	/// gold total, and children 2 and 3 show the diamond price and the missing gold.
	/// </summary>
	public Transform ButtonLayer3;
	/// <summary>
	/// The first armory technology found researching in SetInfo, or null when nothing is
	/// researching.
	/// </summary>
	private ArmoryTechnologyConfig _armoryInstance;
	public Transform ButtonLayer4;
	/// <summary>
	/// Shown only for the LongTimeNoOperation prompt.
	/// </summary>
	public Transform ButtonLayer5;

	/// <summary>
	/// Diamond price of an engineer; ConfirmBuyWorker stores it just before SetInfo reads it in the
	/// BuyWorker case.
	/// </summary>
	static int costDimBuyWork = 0;
	/// <summary>
	/// Gold still missing after the reinforce-all total is computed; it is zero or negative when
	/// the user has enough.
	/// </summary>
	int differGoldCount=0;
	#endregion


    /// <summary>
    /// Resets the dialog and fills it for the current _action, using the fields the Confirm
    /// overload set just before the call. Costs and shortfalls are zeroed first, every material and
    /// button child is hidden, and each switch case turns on only what it uses. Build, Upgrade and
    /// Reinforce finish the request without showing anything when no diamonds are needed: they pay
    /// directly and answer "1".
    /// </summary>
    private void SetInfo(FacilityJson onBuilding = null)
	{
		// Rebuilt on every call because the dictionary is static and shared.
		allNeedSpriteDic.Clear();
		foreach (Sprite nextSprite in AllNeedSpriteList)
		{
			allNeedSpriteDic.Add(nextSprite.name, nextSprite);
		}
		// Cached after the first lookup; Camera.main must carry an Islands component.
		if(_islands == null)
		{
			_islands = Camera.main.GetComponent<Islands>();
		}
		_armoryInstance = null;
		// FirstOrDefault on a dictionary returns a default pair when no technology is researching;
		// the null Value check below detects that case, and techID then stays 0.
		var item1 = NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies.FirstOrDefault(tech => tech.Value.IsResearching);
		int techID = 0;
		if (item1.Value!=null)
		{
			techID = item1.Key;
			_armoryInstance = NetworkDataAcquisition.ArmoryTechnologyConfigs[techID];
		}
        _onBuilding = onBuilding;
        // Every per-request amount restarts from zero; the AllReinforce case relies on this
        // because it adds into _goldCost.
        _goldCost = 0;
        _woodCost = 0;
        _stoneCost = 0;
        _ironCost = 0;
		_timeCost = 0;
        
        _goldExchanged = 0;
        _woodExchanged = 0;
        _stoneExchanged = 0;
        _ironExchanged = 0;
		_timeExchanged = 0;
        
        _diamondsCost = 0; 
		CompleteCostDiamond = 0;

		// Each amount text is reset to the shortage tint and hidden, so a case shows only the rows
		// it fills.
		MaterialLayer.gameObject.SetActive(false);
		foreach (Transform material in MaterialLayer)
		{
			material.GetChild(1).GetComponent<Text>().color = _notEnoughColor;
			material.gameObject.SetActive(false);
		}
		ButtonLayer1.gameObject.SetActive(false);
		foreach (Transform layer1 in ButtonLayer1)
		{
			layer1.gameObject.SetActive(false);
		}
		ButtonLayer2.gameObject.SetActive(false);
		foreach (Transform layer2 in ButtonLayer2)
		{
			layer2.gameObject.SetActive(false);
		}
		ButtonLayer3.gameObject.SetActive(false);
		foreach (Transform layer3 in ButtonLayer3)
		{
			layer3.gameObject.SetActive(false);
		}

		ButtonLayer4.gameObject.SetActive(false);
		ButtonLayer5.gameObject.SetActive(false);
        switch (_action)
        {
		case ConfirmAction.Build:
		{
			// When a building is selected on the islands, its running job is priced. A building
			// under construction reads its timer at index Level - 1, otherwise the next level at
			// index Level; for example, Level 2 and not IsBuilding reads Levels[2].UpgradeTime.
			if(_islands.OnBuilding!=null)
			{
				_onBuilding = _islands.OnBuilding.Properties.CoreJson;
				_timeCost = _onBuilding.IsBuilding ? _buildingsConfigs[_onBuilding.Type].Levels[_onBuilding.Level - 1].UpgradeTime : _buildingsConfigs[_onBuilding.Type].Levels[_onBuilding.Level].UpgradeTime;
				// Remaining time floored at 0; for example, a 600-unit timer begun 250 units ago
				// leaves 350.
				_timeExchanged = Math.Max(0, _timeCost - (GlobalContext.ServerTime.UtcTimestamp - _onBuilding.BeginUpgradeTime));
			}
			// These two type ids take their wood price from BuildCost at the user's
			// ArmoryTechnologies level for the same id; every other type uses UpgradeCostWood of
			// the first level.
			if(_buildingType==12000000 || _buildingType == 12000001)
			{
				_woodCost = _buildingsConfigs[_buildingType].Levels[_logonUser.ArmoryTechnologies[_buildingType].Level - 1].BuildCost;
			}else{
            	_woodCost = _buildingsConfigs[_buildingType].Levels[0].UpgradeCostWood;
			}
            // Stone and iron always come from the first level, because this case places a new
            // building.
            _woodExchanged = Math.Max(0, _woodCost - _logonUser.UserBase.Wood);
            _stoneCost = _buildingsConfigs[_buildingType].Levels[0].UpgradeCostStone;
            _stoneExchanged = Math.Max(0, _stoneCost - _logonUser.UserBase.Stone);
            _ironCost = _buildingsConfigs[_buildingType].Levels[0].UpgradeCostIron;
            _ironExchanged = Math.Max(0, _ironCost - _logonUser.UserBase.Iron);
			// CompleteCostDiamond keeps the time price on its own, so callers can read it apart
			// from the resource prices.
			if(_timeExchanged>0 && !_logonUser.UserBase.CanBuildOrUpgrade)
			{
				CompleteCostDiamond = Expression.TimeExchangeDiamonds(_timeExchanged);
				int temp = CompleteCostDiamond;
				CompleteCostDiamond = temp;
				_diamondsCost += temp;
			}// 虽然有时间交换钻石花费，但如果工人充足，则钻石花费为0
            // Each resource with a shortfall adds its diamond price and shows its amount row;
            // gold, wood, stone and iron map to MaterialLayer children 0 to 3.
            if (_goldExchanged > 0)
            {
                _diamondsCost += Expression.GoldExchangeDiamonds(_goldExchanged);
                MaterialLayer.GetChild(0).GetChild(1).GetComponent<Text>().text = _goldExchanged.ToString();
                MaterialLayer.GetChild(0).gameObject.SetActive(true);
            }
            if (_woodExchanged > 0)
            {
                _diamondsCost += Expression.WoodExchangeDiamonds(_woodExchanged);
                MaterialLayer.GetChild(1).GetChild(1).GetComponent<Text>().text = _woodExchanged.ToString();
                MaterialLayer.GetChild(1).gameObject.SetActive(true);
            }
            if (_stoneExchanged > 0)
            {
                _diamondsCost += Expression.StoneExchangeDiamonds(_stoneExchanged);
                MaterialLayer.GetChild(2).GetChild(1).GetComponent<Text>().text = _stoneExchanged.ToString();
                MaterialLayer.GetChild(2).gameObject.SetActive(true);
            }
            if (_ironExchanged > 0)
            {
                _diamondsCost += Expression.IronExchangeDiamonds(_ironExchanged);
                MaterialLayer.GetChild(3).GetChild(1).GetComponent<Text>().text = _ironExchanged.ToString();
                MaterialLayer.GetChild(3).gameObject.SetActive(true);
            }
            MaterialLayer.gameObject.SetActive(true);

            // The diamond button shows the sum of the time and resource prices.
            ButtonLayer1.GetChild(0).GetChild(1).GetComponent<Text>().text = _diamondsCost.ToString();
            ButtonLayer1.GetChild(0).gameObject.SetActive(true);
            ButtonLayer1.gameObject.SetActive(true);
            // Anything left to buy opens the dialog; otherwise the full costs are paid at once and
            // the dialog is never made visible.
            if (_diamondsCost > 0)
            {
                // The description depends on whether a building is selected and whether the user
                // can build or upgrade right now.
                Caption.text = DDayLocalization.GetString("Spend Diamonds");
				//工人不足的时候提示即可
				if(_islands.OnBuilding!=null)
				{
					if(_logonUser.UserBase.CanBuildOrUpgrade)
					{
						Description.text = DDayLocalization.GetString("Buy the missing resources:");
					}else
					{
						Description.text = DDayLocalization.GetString("All engineers are busy! Complete the current building to start a new construction?");
						// The buy-engineer line and button appear only while MaxVillagers is below
						// 3.
						if(NetworkDataAcquisition.LogonUserJson.UserBase.MaxVillagers<3)
						{
							Description.text+="\n"+DDayLocalization.GetString("You can also buy a new engineer!");
							ButtonLayer1.GetChild(3).gameObject.SetActive(true);
						}else{
							ButtonLayer1.GetChild(3).gameObject.SetActive(false);
						}
					}
				}else{
                	Description.text = DDayLocalization.GetString("Buy the missing resources:");
				}
				gameObject.SetActive(true);
                // Blocks island gestures while the dialog is open; the close and confirm handlers
                // clear the flag again.
                Islands.IslandsGestureDisabled = true;
            }
            else
            {
				// Resources are deducted only when a callback is present; "1" then tells the
				// caller the build may start.
				if(_callback!=null)
				{
					_logonUser.UserBase.Gold -= _goldCost;
					_logonUser.UserBase.Wood -= _woodCost;
					_logonUser.UserBase.Stone -= _stoneCost;
					_logonUser.UserBase.Iron -= _ironCost;
					_callback("1");
				}
                SetDisablePanel(false);
			}
            break;
		}
		case ConfirmAction.CancelBuild:
		{
			Caption.text = DDayLocalization.GetString("Stop construction?");
			// The shown percentage is (int)(100*0.5f) = 50, which matches the 0.5 factor
			// OnButtonStopClick applies to the refund.
			Description.text = string.Format(DDayLocalization.GetString("Do you really want to stop constructing {0}? Only {1}% of the cost will be refunded."), DDayLocalization.GetString(_buildingsConfigs[_buildingType].Name),(int)(100*0.5f));
			ButtonLayer2.GetChild(0).gameObject.SetActive(true);
			ButtonLayer2.GetChild(1).gameObject.SetActive(true);
			ButtonLayer2.gameObject.SetActive(true);
			gameObject.SetActive(true);
			Islands.IslandsGestureDisabled = true;
            break;
		}
        case ConfirmAction.FinishBuildNow:
            // Full timer of the target level; the remaining time is this timer minus the time
            // since BeginUpgradeTime, and nothing is shown when no building record was passed.
            _timeCost = _buildingsConfigs[_buildingType].Levels[_buildingNextLevel - 1].UpgradeTime;
            if (_onBuilding != null)
            {
                _timeExchanged = _timeCost - (GlobalContext.ServerTime.UtcTimestamp - _onBuilding.BeginUpgradeTime);
                _diamondsCost = Expression.TimeExchangeDiamonds(_timeExchanged);
                CompleteCostDiamond = _diamondsCost;
				Caption.text = DDayLocalization.GetString("Finish now!");
                Description.text = string.Format(DDayLocalization.GetString("Do you want to finish the construction of {0} for {1} Diamonds?"), DDayLocalization.GetString(_buildingsConfigs[_buildingType].Name), _diamondsCost);
                ButtonLayer1.GetChild(0).GetChild(1).GetComponent<Text>().text = _diamondsCost.ToString();
                ButtonLayer1.GetChild(0).gameObject.SetActive(true);
                ButtonLayer1.gameObject.SetActive(true);
                gameObject.SetActive(true);
                Islands.IslandsGestureDisabled = true;
				// Same engineer offer as in the Build case, shown while MaxVillagers is below 3.
				if(NetworkDataAcquisition.LogonUserJson.UserBase.MaxVillagers<3)
				{
					Description.text+="\n"+DDayLocalization.GetString("You can also buy a new engineer to carry out the new project!");
					ButtonLayer1.GetChild(3).gameObject.SetActive(true);
				}else{
					ButtonLayer1.GetChild(3).gameObject.SetActive(false);
				}
            }
            break;
        case ConfirmAction.Upgrade:
            // Same time and engineer logic as Build, but the resource prices come from the target
            // level Levels[_buildingNextLevel - 1] instead of the first level.
            if (_islands.OnBuilding != null)
            {
                _onBuilding = _islands.OnBuilding.Properties.CoreJson;
                _timeCost = _onBuilding.IsBuilding?_buildingsConfigs[_onBuilding.Type].Levels[_onBuilding.Level - 1].UpgradeTime:_buildingsConfigs[_onBuilding.Type].Levels[_onBuilding.Level].UpgradeTime;
				_timeExchanged = Math.Max(0, _timeCost - (GlobalContext.ServerTime.UtcTimestamp - _onBuilding.BeginUpgradeTime));
			}
            _woodCost = _buildingsConfigs[_buildingType].Levels[_buildingNextLevel - 1].UpgradeCostWood;
            _woodExchanged = Math.Max(0, _woodCost - _logonUser.UserBase.Wood);
            _stoneCost = _buildingsConfigs[_buildingType].Levels[_buildingNextLevel - 1].UpgradeCostStone;
            _stoneExchanged = Math.Max(0, _stoneCost - _logonUser.UserBase.Stone);
            _ironCost = _buildingsConfigs[_buildingType].Levels[_buildingNextLevel - 1].UpgradeCostIron;
            _ironExchanged = Math.Max(0, _ironCost - _logonUser.UserBase.Iron);
			if(_timeExchanged>0 && !_logonUser.UserBase.CanBuildOrUpgrade)
			{
				var temp = Expression.TimeExchangeDiamonds(_timeExchanged);
				CompleteCostDiamond = temp;
				_diamondsCost += temp;
			}// 虽然有时间交换钻石花费，但如果工人充足，则钻石花费为0
            
            if (_goldExchanged > 0)
            {
                _diamondsCost += Expression.GoldExchangeDiamonds(_goldExchanged);
                MaterialLayer.GetChild(0).GetChild(1).GetComponent<Text>().text = _goldExchanged.ToString();
                MaterialLayer.GetChild(0).gameObject.SetActive(true);
            }
            if (_woodExchanged > 0)
            {
                _diamondsCost += Expression.WoodExchangeDiamonds(_woodExchanged);
                MaterialLayer.GetChild(1).GetChild(1).GetComponent<Text>().text = _woodExchanged.ToString();
                MaterialLayer.GetChild(1).gameObject.SetActive(true);
            }
            if (_stoneExchanged > 0)
            {
                _diamondsCost += Expression.StoneExchangeDiamonds(_stoneExchanged);
                MaterialLayer.GetChild(2).GetChild(1).GetComponent<Text>().text = _stoneExchanged.ToString();
                MaterialLayer.GetChild(2).gameObject.SetActive(true);
            }
            if (_ironExchanged > 0)
            {
                _diamondsCost += Expression.IronExchangeDiamonds(_ironExchanged);
                MaterialLayer.GetChild(3).GetChild(1).GetComponent<Text>().text = _ironExchanged.ToString();
                MaterialLayer.GetChild(3).gameObject.SetActive(true);
            }
            MaterialLayer.gameObject.SetActive(true);

            ButtonLayer1.GetChild(0).GetChild(1).GetComponent<Text>().text = _diamondsCost.ToString();
            ButtonLayer1.GetChild(0).gameObject.SetActive(true);
            ButtonLayer1.gameObject.SetActive(true);
            // As in Build, a zero diamond total pays the resources at once and answers "1" without
            // showing the dialog.
            if (_diamondsCost > 0)
            {
                Caption.text = DDayLocalization.GetString("Spend Diamonds");
				//工人不足的时候提示即可
				if(_islands.OnBuilding!=null)
				{
					if(_logonUser.UserBase.CanBuildOrUpgrade)
					{
						Description.text = DDayLocalization.GetString("Buy the missing resources:");
					}else
					{
						Description.text = DDayLocalization.GetString("All engineers are busy! Complete the current building to start a new construction?");
						if(NetworkDataAcquisition.LogonUserJson.UserBase.MaxVillagers<3)
						{
							Description.text+="\n"+DDayLocalization.GetString("You can also buy a new engineer!");
							ButtonLayer1.GetChild(3).gameObject.SetActive(true);
						}else{
							ButtonLayer1.GetChild(3).gameObject.SetActive(false);
						}
					}
				}else{
                	Description.text = DDayLocalization.GetString("Buy the missing resources:");
				}
				gameObject.SetActive(true);
                Islands.IslandsGestureDisabled = true;
            }
            else
            {
				if(_callback!=null)
				{
					_logonUser.UserBase.Gold -= _goldCost;
					_logonUser.UserBase.Wood -= _woodCost;
					_logonUser.UserBase.Stone -= _stoneCost;
					_logonUser.UserBase.Iron -= _ironCost;
					_callback("1");
				}
                SetDisablePanel(false);
			}
            break;
		case ConfirmAction.CancelUpgrade:
		{
			Caption.text = DDayLocalization.GetString("Stop upgrade?");
			Description.text = string.Format(DDayLocalization.GetString("Do you really want to stop upgrading {0}? Only {1}% of the cost will be refunded."), DDayLocalization.GetString(_buildingsConfigs[_buildingType].Name),(int)(100*0.5f));
			ButtonLayer2.GetChild(0).gameObject.SetActive(true);
			ButtonLayer2.GetChild(1).gameObject.SetActive(true);
			ButtonLayer2.gameObject.SetActive(true);
			gameObject.SetActive(true);
			Islands.IslandsGestureDisabled = true;
            break;
		}
		case ConfirmAction.FinishUpgradeNow:
		{
            _timeCost = _buildingsConfigs[_buildingType].Levels[_buildingNextLevel - 1].UpgradeTime;
            // Needs the onBuilding argument of Confirm, because _onBuilding is read here without a
            // null check.
            _timeExchanged = _timeCost - (GlobalContext.ServerTime.UtcTimestamp - _onBuilding.BeginUpgradeTime);
            _diamondsCost = Expression.TimeExchangeDiamonds(_timeExchanged);
            CompleteCostDiamond = _diamondsCost;
			Caption.text = DDayLocalization.GetString("Finish now!");
            Description.text = string.Format(DDayLocalization.GetString("Do you want to finish the upgrade of {0} for {1} Diamonds?"), DDayLocalization.GetString(_buildingsConfigs[_buildingType].Name), _diamondsCost);
            ButtonLayer1.GetChild(0).GetChild(1).GetComponent<Text>().text = _diamondsCost.ToString();
            ButtonLayer1.GetChild(0).gameObject.SetActive(true);
            ButtonLayer1.gameObject.SetActive(true);
            gameObject.SetActive(true);
            Islands.IslandsGestureDisabled = true;
			if(NetworkDataAcquisition.LogonUserJson.UserBase.MaxVillagers<3)
			{
				Description.text+="\n"+DDayLocalization.GetString("You can also buy a new engineer to carry out the new project!");
				ButtonLayer1.GetChild(3).gameObject.SetActive(true);
			}else{
				ButtonLayer1.GetChild(3).gameObject.SetActive(false);
			}
            break;
		}
		case ConfirmAction.InstantUpgrade:
		{
            // Instant upgrade prices the whole target level in diamonds: the full timer and the
            // full wood, stone and iron prices, not only the shortfall against the user's stock.
            _timeExchanged = _buildingsConfigs[_buildingType].Levels[_buildingNextLevel - 1].UpgradeTime;
            _woodExchanged = _buildingsConfigs[_buildingType].Levels[_buildingNextLevel - 1].UpgradeCostWood;
            _stoneExchanged = _buildingsConfigs[_buildingType].Levels[_buildingNextLevel - 1].UpgradeCostStone;
            _ironExchanged = _buildingsConfigs[_buildingType].Levels[_buildingNextLevel - 1].UpgradeCostIron;
            if (_timeExchanged > 0)
            {
                _diamondsCost += Expression.TimeExchangeDiamonds(_timeExchanged);
            }
            if (_goldExchanged > 0)
            {
                _diamondsCost += Expression.GoldExchangeDiamonds(_goldExchanged);
            }
            if (_woodExchanged > 0)
            {
                _diamondsCost += Expression.WoodExchangeDiamonds(_woodExchanged);
            }
            if (_stoneExchanged > 0)
            {
                _diamondsCost += Expression.StoneExchangeDiamonds(_stoneExchanged);
            }
            if (_ironExchanged > 0)
            {
                _diamondsCost += Expression.IronExchangeDiamonds(_ironExchanged);
            }
			Caption.text = DDayLocalization.GetString("Instant Upgrade!");
			// In this format key {0} is the diamond price and {1} is the building name, so the
			// arguments are passed in that order.
			Description.text = string.Format(DDayLocalization.GetString("Do you want to instant upgrade {1} for {0} Diamonds?"), _diamondsCost, DDayLocalization.GetString(_buildingsConfigs[_buildingType].Name));

            ButtonLayer1.GetChild(0).GetChild(1).GetComponent<Text>().text = _diamondsCost.ToString();
            ButtonLayer1.GetChild(0).gameObject.SetActive(true);
            ButtonLayer1.gameObject.SetActive(true);
            gameObject.SetActive(true);
            Islands.IslandsGestureDisabled = true;
            break;
		}
		case ConfirmAction.RemoveNaturalProducts:
		{
            // Shows what the object yields and its gold price; nothing is paid until
            // OnButtonRemoveClick runs.
            BuildingsConfig buildingsConfig = _buildingsConfigs[_buildingType];
            Caption.text = string.Format(DDayLocalization.GetString("Remove {0}?"), DDayLocalization.GetString(buildingsConfig.Name));
            Description.text = string.Format(DDayLocalization.GetString("Remove {0} and gain:"), DDayLocalization.GetString(buildingsConfig.Name));
            _gainedWood = buildingsConfig.Levels[0].GainedWood;
            _gainedStone = buildingsConfig.Levels[0].GainedStone;
            _goldCost = buildingsConfig.Levels[0].GoldCost;
            // These type ids show the wood row and 8000004 and 8000005 show the stone row; any
            // other id shows no material row.
            switch (_buildingType)
            {
            case 8000000: case 8000001: case 8000002: case 8000003: case 8000006: case 8000007: case 8000008:
                MaterialLayer.GetChild(1).GetChild(1).GetComponent<Text>().text = _gainedWood.ToString();
                MaterialLayer.GetChild(1).gameObject.SetActive(true);
                break;
            case 8000004: case 8000005:
                MaterialLayer.GetChild(2).GetChild(1).GetComponent<Text>().text = _gainedStone.ToString();
                MaterialLayer.GetChild(2).gameObject.SetActive(true);
                break;
            }
            MaterialLayer.gameObject.SetActive(true);
            ButtonLayer1.GetChild(2).GetChild(1).GetComponent<Text>().text = _goldCost.ToString();
            // Too little gold only tints the price; the shortfall is handled when the remove
            // button is pressed.
            if (_logonUser.UserBase.Gold < _goldCost)
            {
                ButtonLayer1.GetChild(2).GetChild(1).GetComponent<Text>().color = _notEnoughColor;
            }
            ButtonLayer1.GetChild(2).gameObject.SetActive(true);
            ButtonLayer1.gameObject.SetActive(true);
            gameObject.SetActive(true);
            Islands.IslandsGestureDisabled = true;
            break;
		}
		case ConfirmAction.Reinforce:
	 	{
            // Capacity of the craft at its level, taken from the config entry 1000017.
            int capacity = _buildingsConfigs[1000017].Levels[_landingCraftLevel - 1].TroopsCapacity;
            int troopsAmount = _logonUser.Troops.AvailableTroops.ContainsKey(_landingCraftIndex) ? _logonUser.Troops.AvailableTroops[_landingCraftIndex].Amount : 0;
            int troopsType = troopsAmount > 0 ? _logonUser.Troops.AvailableTroops[_landingCraftIndex].Type : -1;
            // Number of units of the chosen type that fill the craft, using integer division; for
            // example, capacity 20 and UnitSize 2 give 10.
            int amount = Math.Max(0, capacity / _troopsConfigs[_troopType].UnitSize);
            int stepGoldCost = 0;
            // Topping up the same type buys only the gap, for example 10 minus 4 aboard leaves 6.
            // Loading a different type subtracts the value of the units already aboard, priced at
            // that type's training cost.
            if (troopsType == _troopType)
            {
                amount -= troopsAmount;
            }
            else
            {
                if (troopsAmount > 0)
                {
                    stepGoldCost = troopsAmount * _troopsConfigs[troopsType].Levels[_logonUser.ArmoryTechnologies[troopsType].Level - 1].TrainingCost;
                }
            }
            // For example, 6 units at a TrainingCost of 30 cost 180 gold.
            _goldCost = amount * _troopsConfigs[_troopType].Levels[_logonUser.ArmoryTechnologies[_troopType].Level - 1].TrainingCost - stepGoldCost;
            _goldExchanged = Math.Max(0, _goldCost - _logonUser.UserBase.Gold);
            if (_goldExchanged > 0)
            {
                // Only gold can fall short in this case, so its diamond price becomes the whole
                // _diamondsCost.
                _diamondsCost = Expression.GoldExchangeDiamonds(_goldExchanged);
                MaterialLayer.GetChild(0).GetChild(1).GetComponent<Text>().text = _goldExchanged.ToString();
                MaterialLayer.GetChild(0).gameObject.SetActive(true);
            }
            if (_diamondsCost > 0)
            {
                Caption.text = DDayLocalization.GetString("Spend Diamonds");
                Description.text = DDayLocalization.GetString("Buy the missing resources:");
                MaterialLayer.gameObject.SetActive(true);
                ButtonLayer1.GetChild(0).gameObject.SetActive(true);
                // Reads through _controller, which is this same component when SetInfo was reached
                // from a Confirm overload.
                ButtonLayer1.GetChild(0).GetChild(1).GetComponent<Text>().text = _controller._diamondsCost.ToString();
                ButtonLayer1.gameObject.SetActive(true);
                gameObject.SetActive(true);
            }
            else
            {
                // With enough gold the load is paid and confirmed with "1" without showing the
                // dialog.
                gameObject.SetActive(false);
                _logonUser.UserBase.Gold -= _goldCost;
                if (_callback != null)
                {
                    _callback("1");
                }
                SetDisablePanel(false);
            }
            break;
		}
		case ConfirmAction.FinishReinforceNow:
		{
            // Remaining load time: TotalTime minus the time since BeginTime of the craft's
            // training entry.
            _timeCost = _logonUser.Troops.TrainingTroops[_landingCraftIndex].TotalTime;
            _timeExchanged = _timeCost - (GlobalContext.ServerTime.UtcTimestamp - _logonUser.Troops.TrainingTroops[_landingCraftIndex].BeginTime);
            _diamondsCost = Expression.TimeExchangeDiamonds(_timeExchanged);
            CompleteCostDiamond = _diamondsCost;
			Caption.text = DDayLocalization.GetString("Finish loading!");
			Description.text = string.Format(DDayLocalization.GetString("Do you want to finish the loading of {0} for {1} Diamonds?"), DDayLocalization.GetString(NetworkDataAcquisition.ArmoryTechnologyConfigs[_troopType].Name), _diamondsCost);
            ButtonLayer1.GetChild(0).GetChild(1).GetComponent<Text>().text = _diamondsCost.ToString();
            ButtonLayer1.GetChild(0).gameObject.SetActive(true);
            ButtonLayer1.gameObject.SetActive(true);
            gameObject.SetActive(true);
            Islands.IslandsGestureDisabled = true;
			break;
		}
		case ConfirmAction.CancelReinforce:
		{
			Caption.text = DDayLocalization.GetString("Stop loading troops?");
			// Unlike the building cancellations, this text promises a full refund;
			// OnButtonStopClick returns the training cost times the amount in training.
			Description.text = string.Format(DDayLocalization.GetString("Do you really want to stop loading {0}? Full cost will be refunded."), DDayLocalization.GetString(NetworkDataAcquisition.ArmoryTechnologyConfigs[_troopType].Name));
			ButtonLayer2.GetChild(0).gameObject.SetActive(true);
			ButtonLayer2.GetChild(1).gameObject.SetActive(true);
			ButtonLayer2.gameObject.SetActive(true);
			gameObject.SetActive(true);
			Islands.IslandsGestureDisabled = true;
			break;
		}
		case ConfirmAction.FindNewOtherPlayer:
		{
			// Only the Return and Find buttons of ButtonLayer2 are shown; the caption and
			// description come from the Confirm overload that takes texts.
			MaterialLayer.gameObject.SetActive(false);
			ButtonLayer1.gameObject.SetActive(false);
			ButtonLayer2.gameObject.SetActive(true);
			// These LocalizationText keys replace the labels of the two buttons.
			ButtonLayer2.GetChild(0).GetChild(0).GetComponent<LocalizationText>().Text = "Return";
			ButtonLayer2.GetChild(1).GetChild(0).GetComponent<LocalizationText>().Text = "Find";
			ButtonLayer2.GetChild(0).gameObject.SetActive(true);
			ButtonLayer2.GetChild(1).gameObject.SetActive(true);
			ButtonLayer2.gameObject.SetActive(true);
			gameObject.SetActive(true);
			break;
		}
		case ConfirmAction.FinishTechnologyNow:
        {
			var temp = _logonUser.ArmoryTechnologies;
            Caption.text = DDayLocalization.GetString("Finish now!");
			// techID is the researching technology found at the top of SetInfo; without one, only
			// the caption is set and the dialog stays hidden.
			if(_armoryInstance!=null)
			{
				// Remaining research time; for example, a TotalResearchTime of 3600 begun 1000 ago
				// leaves 2600 to price.
				int timeLeft = temp[techID].TotalResearchTime-(GlobalContext.ServerTime.UtcTimestamp-temp[techID].BeginReseachTime);
                _diamondsCost = Expression.TimeExchangeDiamonds(timeLeft);
				CompleteCostDiamond = _diamondsCost;
                Description.text = string.Format(DDayLocalization.GetString("Do you want to finish the upgrade of {0} for {1} Diamonds?"), DDayLocalization.GetString(_armoryInstance.Name), _diamondsCost);
                ButtonLayer1.GetChild(0).GetChild(1).GetComponent<Text>().text = _diamondsCost.ToString();
                ButtonLayer1.GetChild(0).gameObject.SetActive(true);
                ButtonLayer1.gameObject.SetActive(true);
                gameObject.SetActive(true);
                Islands.IslandsGestureDisabled = true;
			}
			break;
        }
		case ConfirmAction.CancleTechnology:
		{
			Caption.text = DDayLocalization.GetString("Stop upgrade?");
			if(_armoryInstance!=null)
			{
				Description.text = string.Format(DDayLocalization.GetString("Do you really want to stop upgrading {0}? Only {1}% of the cost will be refunded."), DDayLocalization.GetString(_armoryInstance.Name),(int)(100*0.5f));
			}
			ButtonLayer2.GetChild(0).gameObject.SetActive(true);
			ButtonLayer2.GetChild(1).gameObject.SetActive(true);
			ButtonLayer2.gameObject.SetActive(true);
			gameObject.SetActive(true);
			Islands.IslandsGestureDisabled = true;
            break;
		}
		case ConfirmAction.AllReinforce:
		{
			Caption.text = DDayLocalization.GetString("Reinforce all dropships");
			Description.text = DDayLocalization.GetString("Would you like to reinforce your crafts with:");
			ButtonLayer3.gameObject.SetActive(true);
			Islands.IslandsGestureDisabled = true;
			gameObject.SetActive(true);

			// Destroy takes effect at the end of the frame, so childCount stays fixed during this
			// loop and indexing by i visits every old icon.
			for(int i=0;i<ButtonLayer3.GetChild(0).transform.childCount;i++)
			{
				Destroy(ButtonLayer3.GetChild(0).GetChild(i).gameObject);
			}

			differGoldCount=0;

			ButtonLayer3.GetChild(0).gameObject.SetActive(true);
			// Removes destroyed crafts before the list is walked.
			_islands.RemoveNullLanding ();
			Dictionary<int, int> allNeedTroopDic = new Dictionary<int, int>();
			foreach(var tempLandingCraft in _islands.LandingCraftList)
			{
				int tempInt = tempLandingCraft.Properties.LandingCraftIndex;
				// Crafts being built or upgraded, and crafts with no troops entry, are skipped.
				if(tempLandingCraft.Properties.CoreJson.IsUpgrading || tempLandingCraft.Properties.CoreJson.IsBuilding)
				{
					continue;
				}
				if(!_logonUser.Troops.AvailableTroops.ContainsKey(tempInt))
				{
					continue;
				}
				int currentTroopType = _logonUser.Troops.AvailableTroops[tempInt].Type;
				// Troops aboard and troops in training both count toward the maximum for the
				// craft's level and type; for example, a maximum of 10 with 4 aboard and 2
				// training needs 4 more.
				int currentLevelMaxTroopNums = _logonUser.Troops.GetCurrentMax(tempLandingCraft.Properties.Level,currentTroopType);
				int ownTroopNums = _logonUser.Troops.AvailableTroops[tempInt].Amount + (_logonUser.Troops.TrainingTroops.ContainsKey(tempInt)?_logonUser.Troops.TrainingTroops[tempInt].Amount:0);
				if(ownTroopNums>=currentLevelMaxTroopNums)
				{
					continue;
				}
				int differTroopNums = currentLevelMaxTroopNums-ownTroopNums;
				// Each missing unit costs the training price at the user's technology level for
				// that type, added to the total that started at zero.
				_goldCost += differTroopNums*NetworkDataAcquisition.ArmoryTechnologyConfigs[currentTroopType].Levels[_logonUser.ArmoryTechnologies[currentTroopType].Level-1].TrainingCost;
				// Needs are summed per troop type, so one icon is created for each type.
				if(allNeedTroopDic.ContainsKey(currentTroopType))
				{
					allNeedTroopDic[currentTroopType] += differTroopNums;
				}else{
					allNeedTroopDic[currentTroopType] = differTroopNums;
				}
			}
			foreach(var nextKey in allNeedTroopDic.Keys)
			{
				int currentType = nextKey;
				// Each icon is a new prefab from Resources; its sprite is looked up in
				// allNeedSpriteDic by type id and its label shows the total count.
				GameObject newOne = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/New/AllReinforce"));
				newOne.transform.GetComponent<Image>().sprite = allNeedSpriteDic[currentType.ToString()];
				var tempText = newOne.transform.GetComponentInChildren<Text>();
				tempText.text = allNeedTroopDic[nextKey].ToString();
				newOne.transform.parent = ButtonLayer3.GetChild(0);
				// The scale is reset after reparenting, because setting parent keeps the world
				// scale.
				newOne.transform.localScale = Vector3.one;
			}
			
			// Positive when gold falls short. The gold total then turns red, and
			// OnButtonAllReinforce prices this amount in diamonds.
			differGoldCount = _goldCost - _logonUser.UserBase.Gold;
			ButtonLayer3.GetChild(1).gameObject.SetActive(true);
			ButtonLayer3.GetChild(1).transform.GetComponentInChildren<Text>().text = _goldCost.ToString();
			if(differGoldCount>0)
			{
				ButtonLayer3.GetChild(1).transform.GetComponentInChildren<Text>().color = Color.red;
			}
			break;
		}
		case ConfirmAction.AllReinforceComplete:
		{
			_islands.RemoveNullLanding();
			// The whole diamond price comes from HomeIslands.OneKeyNeedDiamond, after null crafts
			// are removed.
			_diamondsCost = HomeIslands.OneKeyNeedDiamond(_islands);
			CompleteCostDiamond = _diamondsCost;
			Caption.text = DDayLocalization.GetString("Finish loading!");
			Description.text = string.Format(DDayLocalization.GetString("Would you like to reinforce the training queue with {0} diamonds"),_diamondsCost.ToString());
			ButtonLayer1.GetChild(0).GetChild(1).GetComponent<Text>().text = _diamondsCost.ToString();
			ButtonLayer1.GetChild(0).gameObject.SetActive(true);
			ButtonLayer1.gameObject.SetActive(true);
			gameObject.SetActive(true);
			Islands.IslandsGestureDisabled = true;
			break;
		}
		case ConfirmAction.LongTimeNoOperation:
		{
			Caption.text = DDayLocalization.GetString("还有人在吗?");
			Description.text = DDayLocalization.GetString("点击下方按钮,重新载入游戏！");
			// Only ButtonLayer5 is shown for this prompt.
			ButtonLayer5.gameObject.SetActive(true);
			gameObject.SetActive(true);
			Islands.IslandsGestureDisabled = true;
			break;
		}
		case ConfirmAction.BuyWorker:
		{
			Caption.text = DDayLocalization.GetString("Buy Engineer!");
			Description.text = string.Format(DDayLocalization.GetString("Do you want to buy engineers for {0} diamonds?"), costDimBuyWork);
			ButtonLayer1.GetChild(0).GetChild(1).GetComponent<Text>().text = costDimBuyWork.ToString();
            ButtonLayer1.GetChild(0).gameObject.SetActive(true);
            ButtonLayer1.gameObject.SetActive(true);
			// Stored so that OnButtonDiamondsClick can check and deduct the price.
			_diamondsCost = costDimBuyWork;
            gameObject.SetActive(true);
            Islands.IslandsGestureDisabled = true;
            break;
		}
        }
    }

    /// <summary>
    /// Shows or hides the full-screen disable panel shared through DisablePanel.Instance. Showing
    /// creates the panel under CommonRoot through DynamicPanelController if it does not exist yet;
    /// hiding does nothing when it was never created.
    /// </summary>
    private static void SetDisablePanel(bool isActive)
    {
        if (isActive)
        {
            if (DisablePanel.Instance == null)
            {
                DynamicPanelController.Instance.CreatePanel("DisablePanel", CommonRoot.Instance.transform);
            }
            DisablePanel.Instance.Show();
        }
        else
        {
            if (DisablePanel.Instance != null)
            {
                DisablePanel.Instance.Hide();
            }
        }
    }

    /// <summary>
    /// Declines the request: the caller gets "0", the dialog and the disable panel are hidden, and
    /// island gestures are enabled again.
    /// </summary>
    public void OnButtonCloseClick()
    {
        if (_callback != null)
        {
            _callback("0");
        }
        SetDisablePanel(false);
        gameObject.SetActive(false);
		Islands.IslandsGestureDisabled = false;
    }

    /// <summary>
    /// Confirms a diamond purchase when the user holds at least _diamondsCost diamonds. It first
    /// reports the spend to TrackingHelper with a code for which resources were short. It then
    /// changes the user's stock according to the action and answers "1". Without enough diamonds it
    /// switches the dialog to the "get more" state instead.
    /// </summary>
    public void OnButtonDiamondsClick()
    {
        if (_diamondsCost <= _logonUser.UserBase.Diamonds)
        {
            // Codes 1 to 15 cover each non-empty combination of short gold, wood, stone and iron;
            // for example, short wood and iron alone give "9". Codes 16 and 17 apply only when
            // nothing was short, and "0" remains otherwise.
            string confirmType = "0";
            if (_goldExchanged > 0 && _woodExchanged == 0 && _stoneExchanged == 0 && _ironExchanged == 0)
            {
                confirmType = "1";
            }
            else if (_goldExchanged == 0 && _woodExchanged > 0 && _stoneExchanged == 0 && _ironExchanged == 0)
            {
                confirmType = "2";
            }
            else if (_goldExchanged == 0 && _woodExchanged == 0 && _stoneExchanged > 0 && _ironExchanged == 0)
            {
                confirmType = "3";
            }
            else if (_goldExchanged == 0 && _woodExchanged == 0 && _stoneExchanged == 0 && _ironExchanged > 0)
            {
                confirmType = "4";
            }
            else if (_goldExchanged > 0 && _woodExchanged > 0 && _stoneExchanged == 0 && _ironExchanged == 0)
            {
                confirmType = "5";
            }
            else if (_goldExchanged > 0 && _woodExchanged == 0 && _stoneExchanged > 0 && _ironExchanged == 0)
            {
                confirmType = "6";
            }
            else if (_goldExchanged > 0 && _woodExchanged == 0 && _stoneExchanged == 0 && _ironExchanged > 0)
            {
                confirmType = "7";
            }
            else if (_goldExchanged == 0 && _woodExchanged > 0 && _stoneExchanged > 0 && _ironExchanged == 0)
            {
                confirmType = "8";
            }
            else if (_goldExchanged == 0 && _woodExchanged > 0 && _stoneExchanged == 0 && _ironExchanged > 0)
            {
                confirmType = "9";
            }
            else if (_goldExchanged == 0 && _woodExchanged == 0 && _stoneExchanged > 0 && _ironExchanged > 0)
            {
                confirmType = "10";
            }
            else if (_goldExchanged > 0 && _woodExchanged > 0 && _stoneExchanged > 0 && _ironExchanged == 0)
            {
                confirmType = "11";
            }
            else if (_goldExchanged > 0 && _woodExchanged > 0 && _stoneExchanged == 0 && _ironExchanged > 0)
            {
                confirmType = "12";
            }
            else if (_goldExchanged > 0 && _woodExchanged == 0 && _stoneExchanged > 0 && _ironExchanged > 0)
            {
                confirmType = "13";
            }
            else if (_goldExchanged == 0 && _woodExchanged > 0 && _stoneExchanged > 0 && _ironExchanged > 0)
            {
                confirmType = "14";
            }
            else if (_goldExchanged > 0 && _woodExchanged > 0 && _stoneExchanged > 0 && _ironExchanged > 0)
            {
                confirmType = "15";
            }
            else if (_action == ConfirmAction.BuyWorker)
            {
                confirmType = "16";
            }
			else if (_action == ConfirmAction.FindOtherPlayerByDiamond)
			{
				confirmType = "17";
			}
            TrackingHelper.DiamondCost(confirmType, _diamondsCost);
            switch (_action)
            {
			// These actions pay only diamonds and leave the user's resources as they are.
			case ConfirmAction.AllReinforceComplete:
            case ConfirmAction.InstantUpgrade:
                _logonUser.UserBase.Diamonds -= _diamondsCost;
                break;
			// The missing gold was bought, so the whole stock is spent and gold drops to 0.
			case ConfirmAction.AllReinforce:
				_logonUser.UserBase.Gold = 0;
				_logonUser.UserBase.Diamonds -= _diamondsCost;
				break;
			// Returns early: no diamonds are deducted here, this method leaves the dialog open,
			// and the caller gets "1".
			case ConfirmAction.FindNewOtherPlayer:
				if (_callback != null)
				{
					_callback("1");
				}
				SetDisablePanel(false);
				return;
            // Pays diamonds and empties gold, then closes the dialog and answers "1" itself,
            // without Menu.Refresh.
            case ConfirmAction.UnlockZone:
				_logonUser.UserBase.Diamonds -= _diamondsCost;
                _logonUser.UserBase.Gold = 0;
                if (_callback != null)
                {
                    _callback("1");
                }
                SetDisablePanel(false);
                gameObject.SetActive(false);
                return;
            default:
                // For each resource, a shortfall means the whole stock went into the price and the
                // rest was bought, so the stock becomes 0; otherwise the full cost is subtracted.
                // For example, a wood cost of 500 with 320 in stock leaves 0 wood, while a cost of
                // 200 leaves 120.
                if (_goldExchanged > 0)
                {
                    _logonUser.UserBase.Gold = 0;
                }
                else
                {
                    _logonUser.UserBase.Gold -= _goldCost;
                }
                if (_woodExchanged > 0)
                {
                    _logonUser.UserBase.Wood = 0;
                }
                else
                {
                    _logonUser.UserBase.Wood -= _woodCost;
                }
                if (_stoneExchanged > 0)
                {
                    _logonUser.UserBase.Stone = 0;
                }
                else
                {
                    _logonUser.UserBase.Stone -= _stoneCost;
                }
                if (_ironExchanged > 0)
                {
                    _logonUser.UserBase.Iron = 0;
                }
                else
                {
                    _logonUser.UserBase.Iron -= _ironCost;
                }
                _logonUser.UserBase.Diamonds -= _diamondsCost;
                break;
            }
            gameObject.SetActive(false);
			Islands.IslandsGestureDisabled = false;
            // Refreshes the menu after the stock changes and before the caller is told.
            Menu.Refresh();
            if (_callback != null)
            {
                _callback("1");
            }
            SetDisablePanel(false);
        }
        else
        {
			Caption.text = DDayLocalization.GetString("Not enough Diamonds");
			Description.text = DDayLocalization.GetString("Do you want to get more?");
			// The reinforce-all layer is hidden so that the shop button, child 1 of ButtonLayer1,
			// shows in its place.
			if(_action==ConfirmAction.AllReinforce)
			{
				ButtonLayer3.gameObject.SetActive(false);
			}
			MaterialLayer.gameObject.SetActive(false);
			ButtonLayer1.gameObject.SetActive(true);
			ButtonLayer1.GetChild(0).gameObject.SetActive(false);
			ButtonLayer1.GetChild(1).gameObject.SetActive(true);
        }
    }

	/// <summary>
	/// Opens the world-map shop on its engineer page, creating the panel under CommonRoot when
	/// needed, and closes this dialog without sending a callback result.
	/// </summary>
	public void OnBuyEngineerClick()
	{
		if (WorldMapShopPanel.Instance == null)
		{
			DynamicPanelController.Instance.CreatePanel("WorldMapShop", CommonRoot.Instance.transform);
		}
		WorldMapShopPanel.Instance.LoadBuyFarmer();
		gameObject.SetActive(false);
		Islands.IslandsGestureDisabled = false;
		SetDisablePanel(false);
	}

    /// <summary>
    /// Pays for a removal. With enough gold it subtracts the price, answers "1_0_" followed by the
    /// gained wood and stone, and counts a RemoveStuff achievement. With too little gold it reopens
    /// this same dialog as a GoldLack purchase of the missing gold. Confirming that purchase
    /// completes the removal through the saved callback.
    /// </summary>
    public void OnButtonRemoveClick()
    {
        if (_goldCost <= _logonUser.UserBase.Gold)
        {
            // Gold, the achievement and the answer are handled only when a callback is present.
            if (_callback != null)
            {
                _logonUser.UserBase.Gold -= _goldCost;
                _callback(string.Format("1_0_{0}_{1}", _gainedWood, _gainedStone));
                NetworkDataAcquisition.LogonUserJson.UserAchievement.AddAchievement(AchieveType.RemoveStuff, 1);
            }
            SetDisablePanel(false);
            gameObject.SetActive(false);
			Islands.IslandsGestureDisabled = false;
		}else
		{
			string caption = DDayLocalization.GetString("Spend Diamonds");
			string content = DDayLocalization.GetString("Buy the missing resources:");
			// For example, a price of 300 with 120 gold gives 180 gold to buy, together with its
			// diamond price.
			int goldCount = _goldCost - NetworkDataAcquisition.LogonUserJson.UserBase.Gold;
			int diamondCount = Expression.GoldExchangeDiamonds(goldCount);
			// The Confirm call below replaces _callback, so the original callback is kept here for
			// the nested answer.
			_precallback = _callback;
			// GoldLack has no named case in OnButtonDiamondsClick, so its default case deducts the
			// diamonds and sets gold to 0, since the whole amount is a shortfall. It then calls
			// this delegate with "1", and the delegate forwards the removal result.
			Confirm(ConfirmAction.GoldLack, caption, content,goldCount , diamondCount, delegate(string result)
			{
				if (result=="1")
				{
						if (_precallback != null)
		            {
		                _logonUser.UserBase.Gold = 0;
		                _precallback(string.Format("1_0_{0}_{1}", _gainedWood, _gainedStone));
		                NetworkDataAcquisition.LogonUserJson.UserAchievement.AddAchievement(AchieveType.RemoveStuff, 1);
		            }
		            SetDisablePanel(false);
		            gameObject.SetActive(false);
					Islands.IslandsGestureDisabled = false;
				}
			}
			);
		}
    }

	/// <summary>
	/// Holds the removal callback while the dialog is reused for the gold purchase.
	/// </summary>
	private Action<string> _precallback;

    /// <summary>
    /// Accepts a cancellation and sends the refund to the caller; actions without a case answer a
    /// plain "1".
    /// </summary>
    public void OnButtonStopClick()
    {
        string resultString = "1";
        switch (_action)
		{
		case ConfirmAction.CancelBuild:
		case ConfirmAction.CancelUpgrade:
		{
            // Building refunds use the target level's prices, halved and rounded down, and answer
            // "1_0_wood_stone_iron"; for example, a wood price of 301 refunds 150.
            _woodCost = _buildingsConfigs[_buildingType].Levels[_buildingNextLevel - 1].UpgradeCostWood;
            _stoneCost = _buildingsConfigs[_buildingType].Levels[_buildingNextLevel - 1].UpgradeCostStone;
            _ironCost = _buildingsConfigs[_buildingType].Levels[_buildingNextLevel - 1].UpgradeCostIron;
			//金币不再返回
			resultString = string.Format("1_{0}_{1}_{2}_{3}", 0, Mathf.FloorToInt(_woodCost * 0.5f), Mathf.FloorToInt(_stoneCost * 0.5f), Mathf.FloorToInt(_ironCost * 0.5f));
            break;
		}
		case ConfirmAction.CancelReinforce:
		{
			// The gold refund is the current training cost of the type times the units in
			// training, and a gold gain is shown at the craft's screen position. LandingCraftList
			// is indexed by _landingCraftIndex, so the list position must match the craft index;
			// the answer stays "1".
			_islands.RemoveNullLanding();
			_refoundGold = NetworkDataAcquisition.TroopsConfigs[_troopType].Levels[_logonUser.ArmoryTechnologies[_troopType].Level - 1].TrainingCost * _logonUser.Troops.TrainingTroops[_landingCraftIndex].Amount;
			Vector3 temp = Camera.main.WorldToScreenPoint(_islands.LandingCraftList[_landingCraftIndex].transform.localPosition);
			Menu.AddRecource(AwardsType.Gold, _refoundGold, temp, true);
			break;
		}
		case ConfirmAction.CancleTechnology:
		{
			// The researching technology is looked up again here instead of reusing
			// _armoryInstance.
			var techTemp = NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies.FirstOrDefault(tech => tech.Value.IsResearching);
            int techID = 0;
            if (techTemp.Value != null)
            {
                techID = techTemp.Key;
                int currentLevel = NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[techID].Level;
				int maxLevel = NetworkDataAcquisition.ArmoryTechnologyConfigs[techID].Levels.Length-1;
                // Uses the research price at the current level index, clamped to the last entry;
                // for example, 5 levels with current level 7 reads index 4. Half of it, rounded
                // down, is appended as "1_refund".
                _refoundGold = NetworkDataAcquisition.ArmoryTechnologyConfigs[techID].Levels[currentLevel>maxLevel?maxLevel:currentLevel].ResearchCost;
				resultString = resultString + "_" + Mathf.FloorToInt(_refoundGold * 0.5f);
            }
            break;
		}
        }
        if (_callback != null)
        {
            _callback(resultString);
        }
        SetDisablePanel(false);
        gameObject.SetActive(false);
		Islands.IslandsGestureDisabled = false;
    }

    /// <summary>
    /// Declines the request, sending "0", then opens the diamond purchase through UserInfoPanel.
    /// </summary>
    public void OnButtonShopClick()
    {
        OnButtonCloseClick();
        if (Islands.CurrentLanding == LandingType.WorldMap)
        {
			UserInfoPanel.Instance.OnBtnDiamonds();
        }else{
			UserInfoPanel.Instance.OnBtnDiamonds();
		}
    }

	/// <summary>
	/// Pays for reinforce-all in gold when the user has enough and answers "1". Otherwise it
	/// switches ButtonLayer3 to its diamond view, pricing differGoldCount in diamonds and showing
	/// the missing gold.
	/// </summary>
	public void OnButtonAllReinforce()
	{
		if(_logonUser.UserBase.Gold >= _goldCost)
		{
			gameObject.SetActive(false);
			Islands.IslandsGestureDisabled = false;
			if (_callback != null)
            {
                _logonUser.UserBase.Gold -= _goldCost;
                _callback("1");
            }
            SetDisablePanel(false);
		}else{
			Caption.text = DDayLocalization.GetString("Spend Diamonds");
			Description.text = DDayLocalization.GetString("Buy the missing resources:");
			ButtonLayer3.GetChild(0).gameObject.SetActive(false);
			ButtonLayer3.GetChild(1).gameObject.SetActive(false);
			ButtonLayer3.GetChild(2).gameObject.SetActive(true);
			ButtonLayer3.GetChild(3).gameObject.SetActive(true);
			_diamondsCost = Expression.GoldExchangeDiamonds(differGoldCount);
			ButtonLayer3.GetChild(2).transform.GetComponentInChildren<Text>().text = _diamondsCost.ToString();
			ButtonLayer3.GetChild(3).transform.GetComponentInChildren<Text>().text = differGoldCount.ToString();
		}
	}

    /// <summary>
    /// Requests a building action: fills the shared dialog state, shows the disable panel and calls
    /// SetInfo with the optional building record. The level argument is stored as
    /// _buildingNextLevel and read as one-based.
    /// </summary>
    public static void Confirm(ConfirmAction action, int buildingType, int level, Action<string> callback, FacilityJson onBuilding = null)
    {
        // The dialog is created inactive, so SetInfo decides whether it becomes visible.
        if (Instance == null)
        {
            Instance = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/New/ConfirmCanvas"), Vector3.zero, Quaternion.identity);
            Instance.SetActive(false);
        }
        if (_controller == null)
        {
            _controller = Instance.GetComponent<ConfirmCanvasController>();
        }
        // Configs and the user are taken from NetworkDataAcquisition only while the cached fields
        // are null, then kept on the component.
        if (_controller._buildingsConfigs == null)
        {
            _controller._buildingsConfigs = NetworkDataAcquisition.BuildingsConfigs;
        }
        if (_controller._troopsConfigs == null)
        {
            _controller._troopsConfigs = NetworkDataAcquisition.TroopsConfigs;
        }
        if (_controller._logonUser == null)
        {
            _controller._logonUser = NetworkDataAcquisition.LogonUserJson;
        }
        // These fields must be set before SetInfo, which reads them immediately.
        _controller._action = action;
        _controller._buildingType = buildingType;
        _controller._buildingNextLevel = level;
        _controller._callback = callback;
        SetDisablePanel(true);
        _controller.SetInfo(onBuilding);
    }

	/// <summary>
	/// Requests the engineer purchase; the price goes into the static costDimBuyWork before SetInfo
	/// reads it in the BuyWorker case.
	/// </summary>
	public static void ConfirmBuyWorker(ConfirmAction action, int costDim, Action<string> callback)
	{
		if (Instance == null)
        {
            Instance = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/New/ConfirmCanvas"), Vector3.zero, Quaternion.identity);
            Instance.SetActive(false);
        }
        if (_controller == null)
        {
            _controller = Instance.GetComponent<ConfirmCanvasController>();
        }
        if (_controller._buildingsConfigs == null)
        {
            _controller._buildingsConfigs = NetworkDataAcquisition.BuildingsConfigs;
        }
        if (_controller._troopsConfigs == null)
        {
            _controller._troopsConfigs = NetworkDataAcquisition.TroopsConfigs;
        }
        if (_controller._logonUser == null)
        {
            _controller._logonUser = NetworkDataAcquisition.LogonUserJson;
        }
		costDimBuyWork = costDim;
        _controller._action = action;
        _controller._callback = callback;
        SetDisablePanel(true);
        _controller.SetInfo();
	}

	/// <summary>
	/// Requests a prompt with caller-supplied texts. They are set before SetInfo, so they remain
	/// only when the action's case leaves Caption and Description alone, as FindNewOtherPlayer
	/// does. An action with no case keeps them and shows no buttons.
	/// </summary>
	public static void Confirm(ConfirmAction action, string caption, string content, Action<string> callback)
	{
		if (Instance == null)
        {
            Instance = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/New/ConfirmCanvas"), Vector3.zero, Quaternion.identity);
            Instance.SetActive(false);
        }
        if (_controller == null)
        {
            _controller = Instance.GetComponent<ConfirmCanvasController>();
        }
        if (_controller._buildingsConfigs == null)
        {
            _controller._buildingsConfigs = NetworkDataAcquisition.BuildingsConfigs;
        }
        if (_controller._troopsConfigs == null)
        {
            _controller._troopsConfigs = NetworkDataAcquisition.TroopsConfigs;
        }
        if (_controller._logonUser == null)
        {
            _controller._logonUser = NetworkDataAcquisition.LogonUserJson;
        }
        _controller._action = action;
        _controller._callback = callback;
        _controller.Caption.text = caption;
        _controller.Description.text = content;
        _controller.gameObject.SetActive(true);
        SetDisablePanel(true);
        _controller.SetInfo();
	}

	/// <summary>
	/// Requests a direct purchase of a given gold amount for a given diamond price. It never calls
	/// SetInfo, so it resets the exchange fields and sets up the material row and buttons itself.
	/// The gold amount counts as entirely missing, so confirming takes the shortfall path of
	/// OnButtonDiamondsClick. The dialog is shown immediately.
	/// </summary>
	public static void Confirm(ConfirmAction action, string caption, string content, int goldCost, int diamondCost, Action<string> callback)
    {
        if (Instance == null)
        {
            Instance = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/New/ConfirmCanvas"), Vector3.zero, Quaternion.identity);
        }
		SetDisablePanel(true);
        if (_controller == null)
        {
            _controller = Instance.GetComponent<ConfirmCanvasController>();
        }
        if (_controller._buildingsConfigs == null)
        {
            _controller._buildingsConfigs = NetworkDataAcquisition.BuildingsConfigs;
        }
        if (_controller._troopsConfigs == null)
        {
            _controller._troopsConfigs = NetworkDataAcquisition.TroopsConfigs;
        }
        if (_controller._logonUser == null)
        {
            _controller._logonUser = NetworkDataAcquisition.LogonUserJson;
        }
        _controller._action = action;
		_controller._goldCost = goldCost;
        _controller._woodCost = 0;
        _controller._stoneCost = 0;
        _controller._ironCost = 0;
        _controller._diamondsCost = diamondCost;
        _controller._callback = callback;
        _controller.Caption.text = caption;
        _controller.Description.text = content;
		_controller._goldExchanged = 0;
		_controller._woodExchanged = 0;
		_controller._stoneExchanged = 0;
		_controller._ironExchanged = 0;
        _controller.gameObject.SetActive(true);
		// Shows only the gold row when there is gold to buy; otherwise the material layer is
		// hidden.
		if(_controller._goldCost>0)
		{
			_controller._goldExchanged = _controller._goldCost;
			_controller.MaterialLayer.GetChild(0).GetChild(1).GetComponent<Text>().text = _controller._goldExchanged.ToString();
            _controller.MaterialLayer.GetChild(0).gameObject.SetActive(true);
			_controller._woodExchanged = _controller._stoneExchanged = _controller._ironExchanged = 0;
			_controller.MaterialLayer.gameObject.SetActive(true);
			_controller.MaterialLayer.GetChild(1).gameObject.SetActive(false);
			_controller.MaterialLayer.GetChild(2).gameObject.SetActive(false);
			_controller.MaterialLayer.GetChild(3).gameObject.SetActive(false);
		}else{
			_controller.MaterialLayer.gameObject.SetActive(false);
		}
		_controller.ButtonLayer1.gameObject.SetActive(true);
		_controller.ButtonLayer1.GetChild(0).gameObject.SetActive(true);
		// InvariantCulture keeps the number format independent of the device locale.
		_controller.ButtonLayer1.GetChild(0).GetChild(1).GetComponent<Text>().text = _controller._diamondsCost.ToString(System.Globalization.CultureInfo.InvariantCulture);
		_controller.ButtonLayer1.GetChild(1).gameObject.SetActive(false);
		_controller.ButtonLayer1.GetChild(2).gameObject.SetActive(false);
		_controller.ButtonLayer2.gameObject.SetActive(false);
		_controller.ButtonLayer3.gameObject.SetActive(false);
    }

    /// <summary>
    /// Requests a troop action for one landing craft; the level and type feed the Reinforce,
    /// FinishReinforceNow and CancelReinforce cases. Unlike the building overload, it does not show
    /// the disable panel before SetInfo.
    /// </summary>
    public static void Confirm(ConfirmAction action, int landingCraftIndex, int landingCraftLevel, int troopType, Action<string> callback)
    {
        if (Instance == null)
        {
            Instance = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/New/ConfirmCanvas"), Vector3.zero, Quaternion.identity);
            Instance.SetActive(false);
        }
        if (_controller == null)
        {
            _controller = Instance.GetComponent<ConfirmCanvasController>();
        }
        if (_controller._buildingsConfigs == null)
        {
            _controller._buildingsConfigs = NetworkDataAcquisition.BuildingsConfigs;
        }
        if (_controller._troopsConfigs == null)
        {
            _controller._troopsConfigs = NetworkDataAcquisition.TroopsConfigs;
        }
        if (_controller._logonUser == null)
        {
            _controller._logonUser = NetworkDataAcquisition.LogonUserJson;
        }
        _controller._action = action;
        _controller._landingCraftIndex = landingCraftIndex;
        _controller._landingCraftLevel = landingCraftLevel;
        _controller._troopType = troopType;
        _controller._callback = callback;
        _controller.SetInfo();
    }

    /// <summary>
    /// Suits actions whose cases read no request fields, such as AllReinforce,
    /// AllReinforceComplete, LongTimeNoOperation or the technology actions; like the troop
    /// overload, it leaves the disable panel alone.
    /// </summary>
    public static void Confirm(ConfirmAction action, Action<string> callback)
    {
        if (Instance == null)
        {
            Instance = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/New/ConfirmCanvas"), Vector3.zero, Quaternion.identity);
            Instance.SetActive(false);
        }
        if (_controller == null)
        {
            _controller = Instance.GetComponent<ConfirmCanvasController>();
        }
        if (_controller._buildingsConfigs == null)
        {
            _controller._buildingsConfigs = NetworkDataAcquisition.BuildingsConfigs;
        }
        if (_controller._troopsConfigs == null)
        {
            _controller._troopsConfigs = NetworkDataAcquisition.TroopsConfigs;
        }
        if (_controller._logonUser == null)
        {
            _controller._logonUser = NetworkDataAcquisition.LogonUserJson;
        }
        _controller._action = action;
        _controller._callback = callback;
        _controller.SetInfo();
    }
}
