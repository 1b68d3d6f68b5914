/*
 * Shows the troop choice pop-up for one landing craft. For each known troop type a tile is marked
 * pickable or locked: a pickable tile shows how many fit with their training time and gold, and a
 * locked tile shows why it can't be picked. Setup builds the canvas once and SetInfo refreshes
 * every tile. Picking a pickable tile passes its type id to the callback, and the back button
 * opens the change-troops pop-up, which can lead to a reinforce confirmation handled by the stored
 * applyReinforce action. During the BuildArmy and LoadArmy guide steps the buttons are locked
 * while the guide advances.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System;

public class ChooseTroopsCanvasContoller : MonoBehaviour
{
	#region static field
	
	private static GameObject _instance;
	private static ChooseTroopsCanvasContoller _controller;
	/// <summary>
	/// Orange tint for a gold cost higher than the user's gold.
	/// </summary>
	private static readonly Color NotEnoughColor = new Color(0.8f, 0.45f, 0f, 1f);
	
	#endregion

	private Action<int> _callback;
	private UserAllInfo _logonUser;
	private Dictionary<int, TroopsConfig> _troopsConfigs;
	private WarningMessage _warningMessage;

	public Transform Infantry;
	public Transform Shield;
	public Transform Miss1;
	public Transform Hammer;
	public Transform Sherman;
	public Transform Medic;

	private int _landingCraftIndex;
	private int _landingCraftLevel;
	public GameObject btnBack;
	public Button btnClose;
	public Button btnMask;
	/// <summary>
	/// Troop type id mapped to whether its tile can be picked. SetInfo rebuilds it and
	/// OnReinforceClick reads it.
	/// </summary>
	readonly Dictionary<int, bool> _dicCanClick = new Dictionary<int, bool>();

	/// <summary>
	/// Static and replaced on every Setup, so the most recent caller's action is the one used.
	/// </summary>
	static Action<int> _applyReinforce = null;
	
	/// <summary>
	/// The controller is looked up on every call, and user data or configs are filled in only when
	/// they are still null.
	/// </summary>
	public static void Setup(int landingCraftIndex, int landingCraftLevel,  Action<int> callback, Action<int> applyReinforce)
	{
		_applyReinforce = applyReinforce;
		if (_instance == null)
		{
			_instance = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/New/ChooseTroopsCanvas"), Vector3.zero, Quaternion.identity);
			_instance.transform.localScale = new Vector3(1, 1, 1);
			_instance.SetActive(false);
		}
		_controller = _instance.GetComponent<ChooseTroopsCanvasContoller>();
		if (_controller._logonUser == null)
		{
			_controller._logonUser = NetworkDataAcquisition.LogonUserJson;
		}
		if (_controller._troopsConfigs == null)
		{
			_controller._troopsConfigs = NetworkDataAcquisition.TroopsConfigs;
		}
		_controller.SetInfo(landingCraftIndex, landingCraftLevel, callback);

        // In these guide steps the buttons are locked and the guide moves on. OnReinforceClick
        // unlocks them again.
        if (GlobalContext.Current.ShowLeaderType == LeaderType.BuildArmy || GlobalContext.Current.ShowLeaderType == LeaderType.LoadArmy)
        {
            _controller.SetButtonInteractable(false);
            GlobalContext.Current.GoonLeader();
        }
	}

	private void SetInfo(int landingCraftIndex, int landingCraftLevel, Action<int> callback)
	{
		_landingCraftIndex = landingCraftIndex;
		_landingCraftLevel = landingCraftLevel;
		this._dicCanClick.Clear();
		// Type 1000000 is the headquarters whose level gates troop types. Without it the method
		// returns before storing the callback or showing the canvas.
		var hqJson = _logonUser.Buildings.Facilitys.FirstOrDefault(f => f.Type == 1000000);
		if (hqJson == null)
		{
			return;
		}

        // The back button is shown only when this craft already holds at least one troop.
        btnBack.SetActive(false);
        if (NetworkDataAcquisition.LogonUserJson.Troops.AvailableTroops.ContainsKey(landingCraftIndex)
            && NetworkDataAcquisition.LogonUserJson.Troops.AvailableTroops.Count > 0
            && NetworkDataAcquisition.LogonUserJson.Troops.AvailableTroops[landingCraftIndex].Amount > 0)
        {
            btnBack.SetActive(true);
        }
		_callback = callback;
		this._warningMessage = GlobalContext.WaringMessager;

		// Reset pass over every tile under Infantry's parent. Each tile is hidden, and in each
		// child except "Info" only "Avatar" stays visible, so labels set by an earlier call are
		// hidden before the loop below shows the right ones.
		foreach (Transform transform in Infantry.parent)
		{
			transform.gameObject.SetActive(false);
            foreach (Transform ftf in transform)
            {
               
                ftf.gameObject.SetActive(true);
                if (ftf.name == "Info")
                {
                    continue;
                }
                foreach (Transform transform2 in ftf)
                {
                    
                    if (transform2.name == "Avatar")
                    {
                        transform2.gameObject.SetActive(true);
                    }
                    else
                    {
                        transform2.gameObject.SetActive(false);
                    }
                }
            }
		}

		// Maps known type ids to their tiles; any other config key is skipped.
		foreach (var troopsConfig in _troopsConfigs)
		{
            Transform tranItem;
			switch (troopsConfig.Key)
			{
				case 2000001:
                    tranItem = this.Infantry;
					break;
				case 2000002:
                    tranItem = this.Shield;
					break;
				case 2000003:
                    tranItem = this.Miss1;
					break;
				case 2000004:
                    tranItem = this.Hammer;
					break;
				case 2000005:
                    tranItem = this.Sherman;
					break;
                case 2000006:
                    tranItem = this.Medic;
                    break;
				default:
					continue;
			}

			var total = _logonUser.Troops.GetCurrentMax(landingCraftLevel, troopsConfig.Key);
			// -1 means the craft is empty, and then no loaded-troop gold is subtracted.
			int landingTroop = -1;
			int currentTroopAmount = 0;
			int landingTroopGoldCost = 0;

			if (_logonUser.Troops.AvailableTroops.ContainsKey(landingCraftIndex))
			{
				landingTroop = _logonUser.Troops.AvailableTroops[landingCraftIndex].Type;
				currentTroopAmount = _logonUser.Troops.AvailableTroops[landingCraftIndex].Amount;
			}

			// For the loaded type only the free room is offered, clamped at 0: a maximum of 10
			// with 6 loaded gives 4. For another type the gold value of the loaded troops is
			// credited against the new cost.
			if (troopsConfig.Key == landingTroop)
			{
				total = Math.Max(0, total - currentTroopAmount);
			}
			else if (currentTroopAmount > 0)
			{
				landingTroopGoldCost = currentTroopAmount*_troopsConfigs[landingTroop].Levels[_logonUser.ArmoryTechnologies[landingTroop].Level - 1].TrainingCost;
			}
			
			// A tile is pickable only if the headquarters level meets the type's requirement and
			// at least one troop fits.
			var enabled = _troopsConfigs[troopsConfig.Key].Headquarters <= hqJson.Level && total > 0;
			if (enabled)
			{
				this._dicCanClick.Add(troopsConfig.Key, true);
                
				var amount = tranItem.FindChild("Background").FindChild("Amount").GetComponent<Text>();
				amount.text = String.Format("{0}x", total);
				amount.gameObject.SetActive(true);

				var needTime = tranItem.FindChild("Background").FindChild("Time").FindChild("Amount").GetComponent<Text>();
				needTime.text = Formatter.TimeToString(_troopsConfigs[troopsConfig.Key].TrainingTime * total);
				needTime.gameObject.SetActive(true);
                needTime.transform.parent.gameObject.SetActive(true);

				var goldCost = tranItem.FindChild("Background").FindChild("Gold").FindChild("Amount").GetComponent<Text>();
				// Full cost minus the loaded troops' value, clamped at 0. For example, 10 × 30 − 6
				// × 25 = 150.
				var goldCostValue = Math.Max(0, _troopsConfigs[troopsConfig.Key].Levels[_logonUser.ArmoryTechnologies[troopsConfig.Key].Level - 1].TrainingCost * total - landingTroopGoldCost);
                goldCost.text = goldCostValue.ToString();
				goldCost.color = goldCostValue > _logonUser.UserBase.Gold ? NotEnoughColor : Color.white;
				goldCost.gameObject.SetActive(true);
                goldCost.transform.parent.gameObject.SetActive(true);
			    tranItem.FindChild("Background").GetComponent<Image>().color = Color.white;
                tranItem.FindChild("Background").FindChild("Avatar").GetComponent<Image>().color = Color.white;
			}
			else
			{
				var required = tranItem.FindChild("Background").FindChild("Required").GetComponent<Text>();
                this._dicCanClick.Add(troopsConfig.Key, false);
				// The headquarters reason comes first. Otherwise the tile is locked for lack of
				// room, which is worded as already loaded when this type is the one aboard.
				if (_troopsConfigs[troopsConfig.Key].Headquarters > hqJson.Level)
				{
					required.text =String.Format(DDayLocalization.GetString("Level {0} Headquarters Required"), _troopsConfigs[troopsConfig.Key].Headquarters);
				}
				else
				{
					required.text = DDayLocalization.GetString(troopsConfig.Key == landingTroop ? "Dropship already loaded with this troop!" : "Not enough room!");
				}
				
				required.gameObject.SetActive(true);
			    tranItem.FindChild("Background").GetComponent<Image>().color = Color.black;
                tranItem.FindChild("Background").FindChild("Avatar").GetComponent<Image>().color = Color.black;
			}
            
		    tranItem.gameObject.SetActive(true);
		}
		
		gameObject.SetActive(true);
		Islands.IslandsGestureDisabled = true;
	}

	/// <summary>
	/// Hides this pop-up and opens the change pop-up. A result of -1 shows this one again, a
	/// positive type id asks for reinforce confirmation, and 0 leaves both hidden.
	/// </summary>
	public void OnButtonBackClick()
	{
		gameObject.SetActive(false);
		ChangeTroopsCanvasController.Setup(_landingCraftIndex, _landingCraftLevel, type =>
		{
			if (type == -1)
			{
				gameObject.SetActive(true);
			}
            else if (type > 0)
            {
                ConfirmCanvasController.Confirm(ConfirmAction.Reinforce, _landingCraftIndex, _landingCraftLevel, type, result =>
                {
                    // applyReinforce runs only when the confirmation answers "1".
                    if (result == "1")
                    {
                        if (_applyReinforce != null)
                        {
                            _applyReinforce(type);
                        }
                    }
                });
            }
		});
	}

	public void OnButtonCloseClick()
	{
		if (_callback != null)
		{
			_callback(0);
		}
		gameObject.SetActive(false);
		Islands.IslandsGestureDisabled = false;
	}

	/// <summary>
	/// Hides this pop-up while the armory details show, and shows it again only if the details
	/// report true.
	/// </summary>
	public void OnInfoClick(int type)
	{
		gameObject.SetActive(false);
		ArmoryDetailsCanvasContoller.Setup(type, result =>
		{
			if (result)
			{
				gameObject.SetActive(true);
			}
		});
	}

	public void OnReinforceClick(int type)
	{
		// Island gestures are turned back on even when a locked tile keeps this pop-up open.
		Islands.IslandsGestureDisabled = false;
        if (GlobalContext.Current.ShowLeaderType == LeaderType.BuildArmy || GlobalContext.Current.ShowLeaderType == LeaderType.LoadArmy)
        {
            SetButtonInteractable(true);
            GlobalContext.Current.GoonLeader();
        }
		if (this._dicCanClick[type])
		{
			gameObject.SetActive(false);
			if (_callback != null)
			{
				_callback(type);
			}
		}
		else
		{
			// For a locked tile, the reason text is read from the fifth child of the clicked
			// object and shown as a warning, which relies on the tile prefab's child order.
			GameObject currentGameObject = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
			if (currentGameObject.transform.childCount > 4)
			{
				Text required = currentGameObject.transform.GetChild(4).GetComponent<Text>();
				_warningMessage.NewMessage(required.text, false);
			}
		}
	}

    /// <summary>
    /// For Infantry only its Info button is toggled, while for every other tile all child buttons
    /// are, along with the close and mask buttons.
    /// </summary>
    public void SetButtonInteractable(bool tag)
    {
        this.btnClose.interactable = tag;
        this.btnMask.interactable = tag;
        var button = Infantry.FindChild("Info").GetComponent<Button>();
        button.interactable = tag;

        var shield = Shield.gameObject.GetComponentsInChildren<Button>().ToList();
        foreach (Button button2 in shield)
        {
            button2.interactable = tag;
        }

        var miss1Buttons = Miss1.gameObject.GetComponentsInChildren<Button>().ToList();
        foreach (Button button2 in miss1Buttons)
        {
            button2.interactable = tag;
        }

        var hammerButtons = Hammer.gameObject.GetComponentsInChildren<Button>().ToList();
        foreach (Button button2 in hammerButtons)
        {
            button2.interactable = tag;
        }

        var shermanButtons = Sherman.gameObject.GetComponentsInChildren<Button>().ToList();
        foreach (Button button2 in shermanButtons)
        {
            button2.interactable = tag;
        }

        var medicButtons = Medic.gameObject.GetComponentsInChildren<Button>().ToList();
        foreach (Button button2 in medicButtons)
        {
            button2.interactable = tag;
        }
    }
}
