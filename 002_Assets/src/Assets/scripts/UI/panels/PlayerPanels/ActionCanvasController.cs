/*
 * Drives a world-anchored action menu for one selected island object.
 * SetStatus(interactController, type) hides every layer and fills the name, level and stat texts.
 * On the home or resource landing it also picks an action list from the type, group and building
 * type. ActiveLayer then shows the one-, two- or three-button layer matching the list's length,
 * and AddClickListener wires each button. Each LateUpdate, Follow projects the target's Top and
 * Bottom transforms to screen points, places the info and button layers there and scales them by
 * camera field of view. Update tints buttons from placement validity and a collect cooldown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ActionCanvasController : MonoBehaviour
{
	/// <summary>
	/// Root of the whole menu; SetStatus hides it and Follow shows it again on its first run after
	/// positioning every layer, so it first appears at the new target's screen point.
	/// </summary>
	public RectTransform Panel;
	public RectTransform TopInfoLayer;
	public RectTransform BottomInfoLayer;
	/// <summary>
	/// One-, two- and three-button layers; ActiveLayer enables exactly one of them per SetStatus
	/// call, chosen by the number of actions.
	/// </summary>
	public RectTransform ButtonLayer1;
	public RectTransform ButtonLayer2;
	public RectTransform ButtonLayer3;

	public Text Name;
	public Text Level;
	public Text Health;
	public Text Damage;
	public Text HealthBonus;
	public Text DamageBonus;
	public Text ArmoryDiamond;
	public Text DamageDesc;


	public Button Btn0_Layer1;

	public Button Btn0_Layer2;
	public Button Btn1_Layer2;

	public Button Btn0_Layer3;
	public Button Btn1_Layer3;
	public Button Btn2_Layer3;


	/// <summary>
	/// Button images; SetStatus maps every ActionType value to one of these, with Research and
	/// Magnifier sharing ButtonView.
	/// </summary>
	public Sprite ButtonGold;
	public Sprite ButtonWood;
	public Sprite ButtonStone;
	public Sprite ButtonIron;
	public Sprite ButtonLevelUp;
	public Sprite ButtonConfirm;
	public Sprite ButtonCancel;
	public Sprite ButtonEradicate;
	public Sprite ButtonView;
	public Sprite ButtonInfoPreview;
	public Sprite ButtonAddTroops;
	public Sprite ButtonStatue;
	public Sprite ButtonSpeed;

	/// <summary>
	/// Fraction shown as a bonus next to health and damage while detecting or visiting; with MaxHp
	/// 1234 the bonus text is "+123" after truncation to int.
	/// </summary>
	private readonly float _statueOfDefenceHpRatio = 0.1f;
	private readonly float _statueOfDefenceAtkRatio = 0.1f;

	/// <summary>
	/// Set by SetStatus, cleared by Follow after it reveals Panel once.
	/// </summary>
	private bool _firstFollow;
	/// <summary>
	/// Z rotation in degrees given to the active button layer and to each of its buttons: 180 for
	/// type 1, 0 for every other type.
	/// </summary>
	private float _rotation;
	/// <summary>
	/// Mode passed to SetStatus; 1 shows Ok and Cancel, 2 to 4 show Cancel and FinishNow with a
	/// diamond cost, 5 shows Cancel, Magnifier and FinishNow, and any other value picks actions
	/// from the object itself.
	/// </summary>
	private int _type;

	private InteractController _interactController;
	/// <summary>
	/// Screen-space points of the target's Top and Bottom transforms, refreshed each Follow; they
	/// keep their old values when either transform is missing.
	/// </summary>
	private Vector2 _top;
	private Vector2 _bottom;

	/// <summary>
	/// Layer enabled by the last ActiveLayer call; SetStatus does not clear it, so when no actions
	/// are chosen it still points at the previous layer.
	/// </summary>
	private RectTransform _currentButtonLayer;
	/// <summary>
	/// Built lazily on the first SetStatus call and reused afterwards.
	/// </summary>
	private Dictionary<ActionType, Sprite> _differentActionSprites;

	private void Start()
	{

	}

	/// <summary>
	/// Switches the attached Canvas to screen-space-camera mode rendered by Camera.main.
	/// </summary>
	public void Init()
	{
		Canvas theCanvas = gameObject.GetComponent<Canvas>();
		theCanvas.renderMode = RenderMode.ScreenSpaceCamera;
		theCanvas.worldCamera = Camera.main;
	}


	/// <summary>
	/// Converts the target's Top and Bottom anchors to screen coordinates; the depth component of
	/// WorldToScreenPoint is dropped when stored into the Vector2 fields.
	/// </summary>
	private void GetTopAndBottom()
	{
		Transform top = _interactController.Top;
		Transform bottom = _interactController.Bottom;

		if (top == null || bottom == null)
		{
			// Logs and returns without touching _top and _bottom, so the layers stay where the
			// previous frame put them.
			AEDebugger.Error(string.Format("{0} missing top and bottom point.", _interactController.Properties.Name));
			return;
		}

		_top = Camera.main.WorldToScreenPoint(top.position);
		_bottom = Camera.main.WorldToScreenPoint(bottom.position);
	}

    /// <summary>
    /// Seconds until the collect button may act again; set when a resource or Axe button is wired,
    /// set to 10 after a collect, and counted down in Update. Zero or negative means ready.
    /// </summary>
    public float RemainningCollectTime;

	/// <summary>
	/// The button wired to a collect action; AddClickListener clears it on every call, so it
	/// survives only when the collect action is wired last, as every shown list does.
	/// </summary>
	private Button _btnCollect;

	/// <summary>
	/// Handles tinting that must track changing state each frame instead of being fixed once in
	/// SetStatus.
	/// </summary>
	void Update()
	{
		// In mode 1 the first button of the two-button layer is Ok; it is disabled and greyed
		// while the target sits on an invalid position, and state is written only when it changes.
		if (_type == 1 && Btn0_Layer2 != null)
		{
			if (_interactController.ValidPostion)
			{
				if (!Btn0_Layer2.interactable)
				{
					Btn0_Layer2.interactable = true;
					Btn0_Layer2.GetComponent<Image>().color = Color.white;
				}
			}
			else
			{
				if (Btn0_Layer2.interactable)
				{
					Btn0_Layer2.interactable = false;
					Btn0_Layer2.transform.GetComponent<Image>().color = Color.gray;
				}
			}
		}

		// The collect button stays interactable while grey; OnButtonCollectClick itself ignores
		// clicks until the countdown reaches zero.
		if (RemainningCollectTime > 0)
		{
			RemainningCollectTime -= Time.deltaTime;

			if (_btnCollect != null)
            {
				_btnCollect.GetComponent<Image>().color = Color.gray;
			}
		}
		else 
		{
			if (_btnCollect != null)
            {
				// After the cooldown it stays grey when the headquarters level is below what the
				// object needs, as set for the Axe action.
				_btnCollect.GetComponent<Image>().color = btnGray ? Color.gray : Color.white;
			}
		}
	}

	/// <summary>
	/// Positioning runs in LateUpdate so it uses the camera and target transforms after this
	/// frame's Update calls have moved them.
	/// </summary>
	private void LateUpdate()
	{
		Follow();
	}

	/// <summary>
	/// Does nothing until SetStatus has supplied a target or while no main camera exists.
	/// </summary>
	private void Follow()
	{
		if (_interactController == null || Camera.main == null)
		{
			return;
		}

		#region scale
		// Scale is inversely proportional to field of view with a floor of 0.8: fov 6 gives 1, fov
		// 4 gives 1.5, fov 30 would give 0.2 and is raised to 0.8.
		float scale = 6f / Camera.main.fieldOfView;
		if (scale < 0.8f)
		{
			scale = 0.8f;
		}
		Panel.localScale = new Vector3(scale, scale, 1);
		#endregion

		GetTopAndBottom();

		#region Top

		// Top info sits at the Top anchor; bottom info and all three button layers start at the
		// Bottom anchor.
		TopInfoLayer.anchoredPosition3D = _top;
		BottomInfoLayer.anchoredPosition3D = _bottom;

		TopInfoLayer.localScale = new Vector3(scale, scale, 1);
		BottomInfoLayer.localScale = new Vector3(scale, scale, 1);

		#endregion

		#region Bottom

		ButtonLayer3.anchoredPosition3D = _bottom;
		ButtonLayer3.localScale = new Vector3(scale, scale, 1);

		ButtonLayer2.anchoredPosition3D = _bottom;
		ButtonLayer2.localScale = new Vector3(scale, scale, 1);

		ButtonLayer1.anchoredPosition3D = _bottom;
		ButtonLayer1.localScale = new Vector3(scale, scale, 1);
		#endregion

		// The active layer is then re-anchored, moving to the Top anchor in mode 1 and staying at
		// Bottom otherwise.
		if (_currentButtonLayer != null)
		{
			_currentButtonLayer.anchoredPosition3D = _type == 1 ? _top : _bottom;
		}

		if (_firstFollow)
		{
			Panel.gameObject.SetActive(true);
			_firstFollow = false;
		}
	}

	/// <summary>
	/// Rebuilds the menu for a new target: hide everything, store the target and mode, fill texts,
	/// then on home or resource landings choose and wire the action buttons.
	/// </summary>
	internal void SetStatus(InteractController interactController, int type)
	{
		_firstFollow = true;
		if (_differentActionSprites == null)
		{
			_differentActionSprites = new Dictionary<ActionType, Sprite>()
			{
				{ ActionType.Gold, ButtonGold },
				{ ActionType.Wood, ButtonWood },
				{ ActionType.Stone, ButtonStone },
				{ ActionType.Iron, ButtonIron },
				{ ActionType.Upgrade, ButtonLevelUp },
				{ ActionType.Ok, ButtonConfirm },
				{ ActionType.Cancel, ButtonCancel },
				{ ActionType.Axe, ButtonEradicate },
				{ ActionType.Research, ButtonView },
				{ ActionType.Info, ButtonInfoPreview },
				{ ActionType.Reinforce, ButtonAddTroops },
				{ ActionType.Magnifier, ButtonView },
				{ ActionType.Fane, ButtonStatue },
				{ ActionType.FinishNow, ButtonSpeed },
			};
		}

		// Every child except the one named "Background" is hidden, so the background stays enabled
		// for when the layer itself is shown again.
		foreach (Transform item in ButtonLayer1.transform)
		{
			if (item.name == "Background")
			{
				continue;
			}
			item.gameObject.SetActive(false);
		}
		ButtonLayer1.gameObject.SetActive(false);

		foreach (Transform item in ButtonLayer2.transform)
		{
			if (item.name == "Background")
			{
				continue;
			}
			item.gameObject.SetActive(false);
		}
		ButtonLayer2.gameObject.SetActive(false);

		foreach (Transform item in ButtonLayer3.transform)
		{
			if (item.name == "Background")
			{
				continue;
			}
			item.gameObject.SetActive(false);
		}
		ButtonLayer3.gameObject.SetActive(false);

		// Hides every child of the top info layer, including Name and Level, which are re-enabled
		// below only when they apply.
		foreach (Transform item in TopInfoLayer.transform)
		{
			item.gameObject.SetActive(false);
		}
		TopInfoLayer.gameObject.SetActive(false);

		foreach (Transform item in BottomInfoLayer.transform)
		{
			item.gameObject.SetActive(false);
		}

		// These stat texts are hidden by name as well, and the detect/visit branch below
		// re-enables them individually.
		Health.gameObject.SetActive(false);
		HealthBonus.gameObject.SetActive(false);
		Damage.gameObject.SetActive(false);
		DamageBonus.gameObject.SetActive(false);
		DamageDesc.gameObject.SetActive(false);
		BottomInfoLayer.gameObject.SetActive(false);

		Panel.gameObject.SetActive(false);

		_interactController = interactController;
		_type = type;

		Name.text = DDayLocalization.GetString(interactController.Properties.Name);
		Name.gameObject.SetActive(true);

		// Level is shown for every group except decorative buildings and natural products.
		if (_interactController.Properties.Group != TypeManager.ItemGroup.DecorativeBuilding &&
			_interactController.Properties.Group != TypeManager.ItemGroup.NaturalProducts)
		{
			// For these two types the level comes from the armory technology entry keyed by the
			// type, read from the shown user while detecting or visiting and from the logged-on
			// user otherwise. It is written back into Properties.Level, so the damage lookup below
			// uses it.
			if (this._interactController.Properties.Type == 12000000 || this._interactController.Properties.Type == 12000001)
			{
				if (Islands.CurrentLanding == LandingType.Detect || Islands.CurrentLanding == LandingType.VisitPlayer)
				{
					if (NetworkDataAcquisition.ShowUserJson.ArmoryTechnologies != null)
					{
						interactController.Properties.Level = NetworkDataAcquisition.ShowUserJson.ArmoryTechnologies[interactController.Properties.Type].Level;
					}
				}
				else
				{
					if (NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies != null)
					{
						interactController.Properties.Level = NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[interactController.Properties.Type].Level;
					}
				}
            }

			Level.text = string.Format(DDayLocalization.GetString("Level {0}"), interactController.Properties.Level);
			Level.gameObject.SetActive(true);
		}


		TopInfoLayer.gameObject.SetActive(true);

		// Health and damage stats appear only while detecting or visiting another island.
		if (Islands.CurrentLanding == LandingType.Detect || Islands.CurrentLanding == LandingType.VisitPlayer)
		{
			if (interactController.Properties.MaxHp > 0)
			{
				this.Health.text = interactController.Properties.MaxHp.ToString(System.Globalization.CultureInfo.InvariantCulture);
				this.Health.gameObject.SetActive(true);
				// Enables the container two levels above the health text so the whole row becomes
				// visible.
				this.Health.transform.parent.parent.gameObject.SetActive(true);
				if (this._statueOfDefenceHpRatio > 0)
				{
					this.HealthBonus.text = "+" + ((int)(this._interactController.Properties.MaxHp * this._statueOfDefenceHpRatio)).ToString(System.Globalization.CultureInfo.InvariantCulture);
					this.HealthBonus.gameObject.SetActive(true);
				}
			}

			// A damage row is shown when either per-second or per-shot damage is positive.
			if (interactController.Properties.DamagePerSecond > 0 || interactController.Properties.DamagePerShoot > 0)
			{
				if (this._interactController.Properties.Type == 12000000 || this._interactController.Properties.Type == 12000001)
				{
					this.DamageDesc.text = DDayLocalization.GetString("Damage:");
					// Configured levels are indexed from zero, so level 1 reads entry 0; these two
					// types get no damage bonus text.
					this.Damage.text = NetworkDataAcquisition.DefensiveBuildingsConfigs[this._interactController.Properties.Type].Levels[this._interactController.Properties.Level - 1].DamagePerShoot.ToString(System.Globalization.CultureInfo.InvariantCulture);
				}
                else
                {
					// Per-second damage is preferred; per-shot damage is the fallback when it is
					// zero.
					this.DamageDesc.text = DDayLocalization.GetString("Damage per second:");
					if (interactController.Properties.DamagePerSecond > 0)
					{
						this.Damage.text = interactController.Properties.DamagePerSecond.ToString(System.Globalization.CultureInfo.InvariantCulture);
					}
					else
					{
						if (this._interactController.Properties.Type == 1000030)
						{
							// Type 1000030 shows per-shot damage divided by 6, so 60 becomes "10".
							this.Damage.text = (interactController.Properties.DamagePerShoot / 6.0f).ToString(System.Globalization.CultureInfo.InvariantCulture);
						}
						else
						{
							this.Damage.text = interactController.Properties.DamagePerShoot.ToString(System.Globalization.CultureInfo.InvariantCulture);
						}
						
					}

					if (this._statueOfDefenceAtkRatio > 0)
					{
						// The bonus is computed from DamagePerSecond alone, so with
						// DamagePerSecond 0 and DamagePerShoot 60 it reads "+0".
						this.DamageBonus.text = "+" + ((int)(this._interactController.Properties.DamagePerSecond * this._statueOfDefenceAtkRatio)).ToString(System.Globalization.CultureInfo.InvariantCulture);
						this.DamageBonus.gameObject.SetActive(true);
					}
				}
				
				this.DamageDesc.gameObject.SetActive(true);
				this.Damage.gameObject.SetActive(true);
				this.Damage.transform.parent.parent.gameObject.SetActive(true);
			}

			BottomInfoLayer.gameObject.SetActive(true);
		}

		// Action buttons exist only on the home and resource landings; everywhere else the menu
		// shows information only.
		if (Islands.CurrentLanding != LandingType.Home && Islands.CurrentLanding != LandingType.Resource)
		{
			return;
		}

		// Diamond cost indicators start hidden and are enabled only by the modes that need them.
		this.DiamondImage.gameObject.SetActive(false);
		this.DiamondNeedCount.gameObject.SetActive(false);
		this.ArmoryDiamond.gameObject.SetActive(false);

		switch (type)
		{
			// Placement confirmation: the top info is hidden and Follow moves the two-button layer
			// to the Top anchor.
			case 1:
				_rotation = 180;

				TopInfoLayer.gameObject.SetActive(false);
				ActiveLayer(new List<ActionType>() { ActionType.Ok, ActionType.Cancel });
				break;
			case 2:
			case 3:
			case 4:
				_rotation = 0;

				ActiveLayer(new List<ActionType>() { ActionType.Cancel, ActionType.FinishNow });
				this.DiamondImage.gameObject.SetActive(true);
				this.DiamondNeedCount.gameObject.SetActive(true);
				break;
			case 5:
				_rotation = 0;

				ActiveLayer(new List<ActionType>() { ActionType.Cancel, ActionType.Magnifier, ActionType.FinishNow });
				this.ArmoryDiamond.gameObject.SetActive(true);

				break;
			// Any other mode chooses actions from the landing, the object's group and its building
			// type. Upgrade is left out whenever Level equals MaxLevel.
			default:
				_rotation = 0;

				// On a resource landing, natural products can only be cleared and everything else
				// can only be inspected.
				if (Islands.CurrentLanding == LandingType.Resource)
				{
					switch (interactController.Properties.Group)
					{
						case TypeManager.ItemGroup.NaturalProducts:
							ActiveLayer(new List<ActionType>() { ActionType.Axe });
							break;

						default:
							ActiveLayer(new List<ActionType>() { ActionType.Info });
							break;
					}
				}
				else
				{
					switch (interactController.Properties.Group)
					{
						case TypeManager.ItemGroup.DefensiveBuilding:
							// These two defensive types only offer Info, whatever their level.
							if (this._interactController.Properties.Type == 12000000 || this._interactController.Properties.Type == 12000001)
							{
								ActiveLayer(new List<ActionType>() { ActionType.Info });
                            }
							else
							{
								if (this._interactController.Properties.Level == this._interactController.Properties.MaxLevel)
								{
									ActiveLayer(new List<ActionType>() { ActionType.Info });
								}
								else
								{
									ActiveLayer(new List<ActionType>() { ActionType.Info, ActionType.Upgrade });
								}

							}
							break;

						case TypeManager.ItemGroup.SupportBuilding:
							switch (interactController.Properties.Type)
							{
								case 1000017:
									if (this._interactController.Properties.Level == this._interactController.Properties.MaxLevel)
									{
										ActiveLayer(new List<ActionType>() { ActionType.Info, ActionType.Reinforce });
									}
									else
									{

										ActiveLayer(new List<ActionType>() { ActionType.Info, ActionType.Upgrade, ActionType.Reinforce });
									}
									break;
								case 1000010:
								case 1000015:
								case 1000019:
								case 1000000: // home
								case 1000025:
									if (this._interactController.Properties.Level == this._interactController.Properties.MaxLevel)
									{
										ActiveLayer(new List<ActionType>() { ActionType.Info });
									}
									else
									{

										ActiveLayer(new List<ActionType>() { ActionType.Info, ActionType.Upgrade });
									}
									break;
								// While researching, the armory shows the same three actions as
								// mode 5 instead of Info and Upgrade.
								case 1000018: // armory
									if (this._interactController._isResearching)
									{
										ActiveLayer(new List<ActionType>() { ActionType.Cancel, ActionType.Magnifier, ActionType.FinishNow });
									}
									else
									{
										if (this._interactController.Properties.Level == this._interactController.Properties.MaxLevel)
										{
											ActiveLayer(new List<ActionType>() { ActionType.Info, ActionType.Magnifier });
										}
										else
										{
											ActiveLayer(new List<ActionType>() { ActionType.Info, ActionType.Upgrade, ActionType.Magnifier });
										}
									}
									break;
								case 1000011:
									if (this._interactController.Properties.Level == this._interactController.Properties.MaxLevel)
									{
										ActiveLayer(new List<ActionType>() { ActionType.Info, ActionType.Fane });
									}
									else
									{
										ActiveLayer(new List<ActionType>() { ActionType.Info, ActionType.Upgrade, ActionType.Fane });
									}
									break;
								// Other support building types call ActiveLayer with nothing, so
								// no button layer is shown for them.
								default:
									break;
							}
							break;

						case TypeManager.ItemGroup.EconomyBuilding:
							switch (interactController.Properties.Type)
							{
								case 1000001:
									if (this._interactController.Properties.Level == this._interactController.Properties.MaxLevel)
									{

										ActiveLayer(new List<ActionType>() { ActionType.Info, ActionType.Gold });
									}
									else
									{

										ActiveLayer(new List<ActionType>() { ActionType.Info, ActionType.Upgrade, ActionType.Gold });
									}
									break;
								case 1000002:
									if (this._interactController.Properties.Level == this._interactController.Properties.MaxLevel)
									{

										ActiveLayer(new List<ActionType>() { ActionType.Info, ActionType.Wood });
									}
									else
									{

										ActiveLayer(new List<ActionType>() { ActionType.Info, ActionType.Upgrade, ActionType.Wood });
									}
									break;
								case 1000003:
									if (this._interactController.Properties.Level == this._interactController.Properties.MaxLevel)
									{
										ActiveLayer(new List<ActionType>() { ActionType.Info, ActionType.Stone });

									}
									else
									{

										ActiveLayer(new List<ActionType>() { ActionType.Info, ActionType.Upgrade, ActionType.Stone });
									}
									break;
								case 1000004:
									if (this._interactController.Properties.Level == this._interactController.Properties.MaxLevel)
									{
										ActiveLayer(new List<ActionType>() { ActionType.Info, ActionType.Iron });
									}
									else
									{
										ActiveLayer(new List<ActionType>() { ActionType.Info, ActionType.Upgrade, ActionType.Iron });
									}
									break;
								// Economy buildings without a resource of their own get only Info
								// and, below max level, Upgrade.
								default:

									if (this._interactController.Properties.Level == this._interactController.Properties.MaxLevel)
									{
										ActiveLayer(new List<ActionType>() { ActionType.Info });
									}
									else
									{ 
										ActiveLayer(new List<ActionType>() { ActionType.Info, ActionType.Upgrade });
									}
									break;
							}
							break;
						case TypeManager.ItemGroup.NaturalProducts:
							ActiveLayer(new List<ActionType>() { ActionType.Axe });
							break;
						case TypeManager.ItemGroup.DecorativeBuilding:
							ActiveLayer(new List<ActionType>() { ActionType.Info });
							break;
						default:
							break;
					}
				}
				break;
		}
	}

	/// <summary>
	/// Expects one to three actions; a count of 0 reaches the default branch and indexing
	/// actions[0] throws, and entries past the third are ignored.
	/// </summary>
	private void ActiveLayer(List<ActionType> actions)
	{
		switch (actions.Count)
		{
			case 1:
				_currentButtonLayer = ButtonLayer1;

				ButtonLayer1.gameObject.SetActive(true);
				ButtonLayer1.transform.localRotation = Quaternion.Euler(0, 0, _rotation);
				Btn0_Layer1.GetComponent<Image>().sprite = _differentActionSprites[actions[0]];
				// SetNativeSize resizes the image to its new sprite, since the button sprites
				// differ in size.
				Btn0_Layer1.GetComponent<Image>().SetNativeSize();
				Btn0_Layer1.transform.localRotation = Quaternion.Euler(0, 0, _rotation);

				AddClickListener(Btn0_Layer1.GetComponent<Button>(), actions[0]);
				Btn0_Layer1.gameObject.SetActive(true);
				break;
			case 2:
				_currentButtonLayer = ButtonLayer2;

				ButtonLayer2.gameObject.SetActive(true);
				ButtonLayer2.transform.localRotation = Quaternion.Euler(0, 0, _rotation);
				Btn0_Layer2.GetComponent<Image>().sprite = _differentActionSprites[actions[0]];
				Btn0_Layer2.GetComponent<Image>().SetNativeSize();
				Btn0_Layer2.transform.localRotation = Quaternion.Euler(0, 0, _rotation);

				AddClickListener(Btn0_Layer2.GetComponent<Button>(), actions[0]);
				Btn0_Layer2.gameObject.SetActive(true);

				Btn1_Layer2.GetComponent<Image>().sprite = _differentActionSprites[actions[1]];
				Btn1_Layer2.GetComponent<Image>().SetNativeSize();
				Btn1_Layer2.transform.localRotation = Quaternion.Euler(0, 0, _rotation);

				AddClickListener(Btn1_Layer2.GetComponent<Button>(), actions[1]);
				Btn1_Layer2.gameObject.SetActive(true);
				// Advances the guide when the two-button layer opens while the guide is at step 1
				// of BuildArmy or LoadArmy and the matching troop slot, 0 or 1, is reinforcing.
				if (GlobalContext.Current.ShowLeaderType == LeaderType.BuildArmy && GlobalContext.Current.GetLeaderStep() == 1
					&& NetworkDataAcquisition.LogonUserJson.Troops.IsReinforcing(0))
				{
					GlobalContext.Current.GoonLeader();
				}
				if (GlobalContext.Current.ShowLeaderType == LeaderType.LoadArmy && GlobalContext.Current.GetLeaderStep() == 1
						&& NetworkDataAcquisition.LogonUserJson.Troops.IsReinforcing(1))
				{
					GlobalContext.Current.GoonLeader();
				}
				break;
			default:
				_currentButtonLayer = ButtonLayer3;

				ButtonLayer3.gameObject.SetActive(true);
				ButtonLayer3.transform.localRotation = Quaternion.Euler(0, 0, _rotation);
				Btn0_Layer3.GetComponent<Image>().sprite = _differentActionSprites[actions[0]];
				Btn0_Layer3.GetComponent<Image>().SetNativeSize();
				Btn0_Layer3.transform.localRotation = Quaternion.Euler(0, 0, _rotation);

				AddClickListener(Btn0_Layer3.GetComponent<Button>(), actions[0]);
				Btn0_Layer3.gameObject.SetActive(true);

				Btn1_Layer3.GetComponent<Image>().sprite = _differentActionSprites[actions[1]];
				Btn1_Layer3.GetComponent<Image>().SetNativeSize();
				Btn1_Layer3.transform.localRotation = Quaternion.Euler(0, 0, _rotation);

				AddClickListener(Btn1_Layer3.GetComponent<Button>(), actions[1]);
				Btn1_Layer3.gameObject.SetActive(true);

				Btn2_Layer3.GetComponent<Image>().sprite = _differentActionSprites[actions[2]];
				Btn2_Layer3.GetComponent<Image>().SetNativeSize();
                // The third button's first child is shown only for type 1000018 while it is
                // researching or when the mode is 5, and hidden in every other case.
                if (this._interactController.Properties.Type == 1000018)
                {
					if (this._interactController._isResearching || this._type == 5)
					{
						Btn2_Layer3.transform.GetChild(0).gameObject.SetActive(true);
					}
					else
					{
						Btn2_Layer3.transform.GetChild(0).gameObject.SetActive(false);
					}
				}
				else
				{
					Btn2_Layer3.transform.GetChild(0).gameObject.SetActive(false);
				}
				Btn2_Layer3.transform.localRotation = Quaternion.Euler(0, 0, _rotation);

				AddClickListener(Btn2_Layer3.GetComponent<Button>(), actions[2]);
				Btn2_Layer3.gameObject.SetActive(true);


				// Opening the three-button layer advances the guide during BuildArmy or LoadArmy
				// at any step.
				if (GlobalContext.Current.ShowLeaderType == LeaderType.BuildArmy 
					|| GlobalContext.Current.ShowLeaderType == LeaderType.LoadArmy)
				{
					GlobalContext.Current.GoonLeader();
				}

				break;
		}
	}


	/// <summary>
	/// Diamond cost indicators, enabled only for modes 2 to 4.
	/// </summary>
	public Image DiamondImage;
	public Text DiamondNeedCount;

    /// <summary>
    /// True when the Axe target needs a higher headquarters level than the player has; Update then
    /// keeps the collect button grey.
    /// </summary>
    private bool btnGray;

    /// <summary>
    /// Clears earlier listeners so reused buttons never stack handlers, adds the click sound first
    /// so it plays before the action, and resets the tint and interactable state that Update may
    /// have changed.
    /// </summary>
    void AddClickListener(Button button, ActionType action)
	{
		button.onClick.RemoveAllListeners();
        button.onClick.AddListener(delegate
        {
            AudioManager.Current.PlayButtonClickSound();
        });
		button.interactable = true;
		button.GetComponent<Image>().color = Color.white;
		this._btnCollect = null;
		this.btnGray = false;
		switch (action)
		{
			case ActionType.Axe:
				button.onClick.AddListener(OnButtonCollectClick);
				this._btnCollect = button;
				RemainningCollectTime = 0;
				// Compares the headquarters level required by the object's level-0 building config
				// with the level of the player's facility of type 1000000.
				int headquartersLevel = NetworkDataAcquisition.BuildingsConfigs[_interactController.Properties.Type].Levels[0].Headquarters;
				FacilityJson hq = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.FirstOrDefault(f => f.Type == 1000000);
				this.btnGray = headquartersLevel > hq.Level;
				break;
			case ActionType.Gold:
				button.onClick.AddListener(OnButtonCollectClick);
				this._btnCollect = button;
				// Cooldown is one unit's production time minus the seconds since the last collect:
				// at 360 per hour one unit takes 10 s, and 4 s after collecting 6 s remain. A
				// negative result means ready now.
				RemainningCollectTime = 3600 / _interactController.Properties.GoldPerHour - (GlobalContext.ServerTime.UtcTimestamp - _interactController.Properties.CoreJson.LastCollectTime);
				break;
			case ActionType.Wood:
				button.onClick.AddListener(OnButtonCollectClick);
				this._btnCollect = button;
				RemainningCollectTime = 3600 / _interactController.Properties.WoodPerHour - (GlobalContext.ServerTime.UtcTimestamp - _interactController.Properties.CoreJson.LastCollectTime);
				break;
			case ActionType.Stone:
				button.onClick.AddListener(OnButtonCollectClick);
				this._btnCollect = button;
				RemainningCollectTime = 3600 / _interactController.Properties.StonePerHour - (GlobalContext.ServerTime.UtcTimestamp - _interactController.Properties.CoreJson.LastCollectTime);
				break;
			case ActionType.Iron:
				button.onClick.AddListener(OnButtonCollectClick);
				this._btnCollect = button;
				RemainningCollectTime = 3600 / _interactController.Properties.IronPerHour - (GlobalContext.ServerTime.UtcTimestamp - _interactController.Properties.CoreJson.LastCollectTime);
				break;
			case ActionType.Info:
				button.onClick.AddListener(OnButtonInfoClick);
				break;
			case ActionType.Upgrade:
				button.onClick.AddListener(OnButtonUpgradeClick);
				break;
			case ActionType.Ok:
				button.onClick.AddListener(OnButtonBuildOkClick);
				break;
			case ActionType.Cancel:
				button.onClick.AddListener(OnButtonBuildCancelClick);
				break;
			case ActionType.Magnifier:
				button.onClick.AddListener(OnButtonMagnifierClick);
				break;
			case ActionType.Fane:
				button.onClick.AddListener(OnButtonFaneClick);
				break;
			case ActionType.FinishNow:
				button.onClick.AddListener(OnButtonFinishNowClick);
				break;
			case ActionType.Reinforce:
				button.onClick.AddListener(OnButtonReinforceClick);
				break;
			// Research has a sprite but gets no handler here, so its button would only play the
			// click sound.
			default:
				break;
		}
	}

	/// <summary>
	/// Ignored while another panel is open or the cooldown runs. Natural products start no new
	/// cooldown; other objects wait 10 seconds unless the collect left capacity overflowing.
	/// </summary>
	public void OnButtonCollectClick()
	{
		if (CheckMask())
		{
			return;
		}

		if (RemainningCollectTime > 0)
		{
			return;
		}

		if (_interactController != null)
		{
			_interactController.Collect();

			if (_interactController.Properties.Group == TypeManager.ItemGroup.NaturalProducts)
			{
				return;
			}

			if (!_interactController.capacityoverflow)
			{
				RemainningCollectTime = 10;
			}
		}
	}

	public void OnButtonUpgradeClick()
	{
		if (CheckMask())
		{
			return;
		}

		if (_interactController != null)
		{
			_interactController.Upgrade();
		}
	}

	public void OnButtonInfoClick()
	{
		if (CheckMask())
		{
			return;
		}

		if (_interactController != null)
		{
			_interactController.Info();
		}
	}

	public void OnButtonBuildOkClick()
	{
		if (CheckMask())
		{
			return;
		}

		if (_interactController != null)
		{
			ApplyBuildContinue();
		}
	}

	/// <summary>
	/// Repeats the panel check before applying the build, then advances the guide when it is at
	/// BuildTower or BuildShip.
	/// </summary>
	private void ApplyBuildContinue()
	{
		if (CheckMask())
		{
			return;
		}
		_interactController.ApplyBuild();

		if (GlobalContext.Current.ShowLeaderType == LeaderType.BuildTower
					|| GlobalContext.Current.ShowLeaderType == LeaderType.BuildShip)
		{
			GlobalContext.Current.GoonLeader();
		}
	}

	public void OnButtonBuildCancelClick()
	{
		if (CheckMask())
		{
			return;
		}

		if (_interactController != null)
		{
			// Cancel on type 1000018 while it researches cancels the research; in every other case
			// it cancels the build.
			if (this._interactController.Properties.Type == 1000018 && this._interactController._isResearching)
			{
				_interactController.CancleTechology();
			}
			else
			{
				_interactController.CancelBuild(false);
			}
		}
	}

	public void OnButtonFinishNowClick()
	{
		if (CheckMask())
		{
			return;
		}

		if (_interactController != null)
		{
			_interactController.FinishBuildNow();
		}
	}

	public void OnButtonMagnifierClick()
	{
		if (CheckMask())
		{
			return;
		}

		if (_interactController != null)
		{
			_interactController.Magnifier();
		}
	}

	/// <summary>
	/// Unlike the other handlers, this one runs without the CheckMask guard.
	/// </summary>
	public void OnButtonFaneClick()
	{
		if (_interactController != null)
		{
			_interactController.Fane();
		}
	}

	public void OnButtonReinforceClick()
	{
		if (CheckMask())
		{
			return;
		}

		if (_interactController != null)
		{
			_interactController.Reinforce();
		}
	}

	/// <summary>
	/// Returns true when any PanelCommon found under CommonRoot has an active GameObject and is not
	/// exactly UserInfoPanel, MainUIPanel or ResourceIslandUIPanel. The exact type test means
	/// subclasses of those three still block clicks.
	/// </summary>
	private bool CheckMask()
	{
		PanelCommon[] components = CommonRoot.Instance.gameObject.GetComponentsInChildren<PanelCommon>();

		bool result = false;

		for (int i = 0; i < components.Length; i++)
		{
			if (components[i].GetType() == typeof(UserInfoPanel) ||
				components[i].GetType() == typeof(MainUIPanel) ||
				components[i].GetType() == typeof(ResourceIslandUIPanel))
			{
				continue;
			}
			else
			{
				if (components[i].gameObject.activeSelf)
				{
					result = true;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Each value has an entry in the sprite map; AddClickListener gives each a handler except
	/// Research.
	/// </summary>
	private enum ActionType
	{
		Gold,
		Wood,
		Stone,
		Iron,
		Upgrade,
		Ok,
		Cancel,
		Axe,
		Research,
		Info,
		Reinforce,
		Magnifier,
		Fane,
		FinishNow
	}
}
