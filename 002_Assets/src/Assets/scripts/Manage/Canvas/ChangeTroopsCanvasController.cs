/*
 * Shows a pop-up for a landing craft that already holds troops. It displays the loaded troop type
 * and count and, if the craft has room, the number still needed with its gold and time cost. Setup
 * builds the canvas from a prefab on the first call, rebuilds the sprite lookup and then fills the
 * view through SetInfo. Each of the three buttons hides the pop-up, turns island gestures back on
 * and passes one code to the caller's callback.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using Action = System.Action;

public class ChangeTroopsCanvasController : MonoBehaviour
{
	#region static field
	
	/// <summary>
	/// The canvas and its controller are static, so every Setup call reuses one instance.
	/// </summary>
	private static GameObject _instance;
	private static ChangeTroopsCanvasController _controller;
	private static readonly Color NotEnoughColor = new Color(0.8f, 0.45f, 0f, 1f);
	/// <summary>
	/// Sprite lookup by name, cleared and refilled from AllNeedSpriteList on every Setup.
	/// </summary>
	private static Dictionary<string, Sprite> allNeedSpriteDic = new Dictionary<string, Sprite>();
	
	#endregion

	private System.Action<int> _callback;
	private UserAllInfo _logonUser;
	private SupportBuildingsConfig _landingCraftConfig;
	private Dictionary<int, TroopsConfig> _troopsConfigs;
	private int _landingCraftIndex;
	private int _landingCraftLevel;
	private int _currentLandingTroop;
	
	public Image Portrait;
	public Image CurrentTroopsAvatar;
	public Image AvailableTroopsAvatar;
	public Text CurrentTroopsAmount;
	public Text AvailableTroopsAmount;
	public Text AvailableTroopsGoldCost;
	public Text AvailableTroopsTimeCost;
	public Text ChangeTroopText;
	public GameObject AvailableLayer;
	
	//在 Update 时进行界面上时间和金钱的刷新
	private bool _canRefresh;
	//界面上代表的时间和金钱 
	private string _goldCost;
	private string _timeCost;

	public List<Sprite> AllNeedSpriteList = new List<Sprite>();

	void Start()
	{
		this.ChangeTroopText.text = DDayLocalization.GetString("Change&Troops").Replace("&", "\r\n");
	}
	
	/// <summary>
	/// User data and configs are read only when the canvas is first created. Later calls only
	/// refresh the sprites and the view.
	/// </summary>
	public static void Setup(int landingCraftIndex, int landingCraftLevel, System.Action<int> callback)
	{
		if (_instance == null)
		{
			_instance =
				(GameObject)
				Instantiate(Resources.Load<GameObject>("Prefabs/New/ChangeTroopsCanvas"), Vector3.zero, Quaternion.identity);
			_instance.SetActive(false);
			
			_controller = _instance.GetComponent<ChangeTroopsCanvasController>();
			_controller._logonUser = NetworkDataAcquisition.LogonUserJson;
			_controller._landingCraftConfig = NetworkDataAcquisition.SupportBuildingsConfigs[1000017];
			_controller._troopsConfigs = NetworkDataAcquisition.TroopsConfigs;
		}
		// Clearing first lets a repeated Setup add the same names again without a duplicate-key
		// error.
		allNeedSpriteDic.Clear();
		foreach (Sprite allNeedSprite in _controller.AllNeedSpriteList)
		{
			allNeedSpriteDic.Add(allNeedSprite.name, allNeedSprite);
		}
		_controller.SetInfo(landingCraftIndex, landingCraftLevel, callback);
	}
	
	/// <summary>
	/// Writes the cost texts once more on the frame after SetInfo set _canRefresh, then clears the
	/// flag.
	/// </summary>
	void Update()
	{
		if (!_canRefresh) return;
		AvailableTroopsTimeCost.text = _timeCost;
		AvailableTroopsGoldCost.text = _goldCost;
		_canRefresh = false;
	}

	private void SetInfo(int landingCraftIndex, int landingCraftLevel, System.Action<int> callback)
	{
		// If the craft index has no troop entry, nothing is shown and the previous callback stays
		// stored.
		if (!_logonUser.Troops.AvailableTroops.ContainsKey(landingCraftIndex))
		{
			return;
		}
		
		_landingCraftIndex = landingCraftIndex;
		_landingCraftLevel = landingCraftLevel;
		
		_callback = callback;

		// 登陆艇中当前的兵种类型
		_currentLandingTroop = _logonUser.Troops.AvailableTroops[_landingCraftIndex].Type;

		// 登陆艇中当前兵的数量
		var currentTroopAmount = _logonUser.Troops.AvailableTroops[_landingCraftIndex].Amount;
		// 登陆艇中可载兵的数量 
		var currentMaxTroopAmount = _logonUser.Troops.GetCurrentMax(_landingCraftLevel, _currentLandingTroop);
		// 剩余空余数量
		var needAmount = currentMaxTroopAmount - currentTroopAmount;

		// Sprite keys come from the troop type id: type 2000001 uses "2000001_3" for the portrait
		// and "2000001" for the avatars.
		Portrait.sprite = allNeedSpriteDic[_currentLandingTroop + "_3"];
		Portrait.SetNativeSize();

		var troopSprite = allNeedSpriteDic[_currentLandingTroop.ToString()];

		CurrentTroopsAvatar.sprite = troopSprite;
		CurrentTroopsAmount.text = currentTroopAmount.ToString();

		// needAmount is at most 0 when the craft is full, and then the refill layer is hidden.
		if (needAmount > 0)
		{
			AvailableTroopsAvatar.sprite = troopSprite;
			AvailableTroopsAmount.text = needAmount.ToString();

			// Gold is the training cost at the user's armory level for this type times the missing
			// count. Levels is zero-based, so level 3 reads Levels[2]. A cost of 25 for 4 missing
			// gives "100".
			_goldCost = (_troopsConfigs[_currentLandingTroop].Levels[_logonUser.ArmoryTechnologies[_currentLandingTroop].Level - 1].TrainingCost * needAmount).ToString(CultureInfo.InvariantCulture);
			_timeCost = Formatter.TimeToString(_troopsConfigs[_currentLandingTroop].TrainingTime * needAmount);
		
			AvailableTroopsTimeCost.text = _timeCost;
			AvailableTroopsGoldCost.text = _goldCost;
			AvailableLayer.SetActive(true);
			_canRefresh = true;
		}
		else
		{
			AvailableLayer.SetActive(false);
		}
		
		gameObject.SetActive(true);
		Islands.IslandsGestureDisabled = true;
	}

	/// <summary>
	/// The close button reports 0.
	/// </summary>
	public void OnButtonCloseClick()
	{
		gameObject.SetActive(false);
		Islands.IslandsGestureDisabled = false;
		if (_callback != null)
		{
			_callback(0);
		}
	}

	/// <summary>
	/// The change button reports -1.
	/// </summary>
	public void OnChangeClick()
	{
		gameObject.SetActive(false);
		Islands.IslandsGestureDisabled = false;
		if (_callback != null)
		{
			// The caller uses -1 to open the choice pop-up again.
			_callback(-1);
		}
	}

	/// <summary>
	/// The reinforce button reports the type id of the loaded troop, which is always positive.
	/// </summary>
	public void OnReinforceClick()
	{
		gameObject.SetActive(false);
		Islands.IslandsGestureDisabled = false;
		if (_callback != null)
		{
			_callback(_currentLandingTroop);
		}
	}
}
