/*
 * Shows the cost, time and stat gains of the next level of one armory research, and starts that
 * research or finishes it at once. Load must run first: it stores the research state, its config
 * and the interact controller, fills the labels and creates one info card per stat at the anchor
 * points. The button handlers then read those fields, change the local user model (gold, levels,
 * research flags) and report the change through OnlineActionHelper. Both server replies go through
 * the same callback, which parses the JSON on the main thread. OnClose destroys the created cards
 * so the next Load starts from an empty card area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelveNo.DDay.DataModels;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class ResearchUpgradePanel : PanelCommon
{
	/// <summary>
	/// Set in Awake and cleared in Delete, so it is null once the panel has been deleted.
	/// </summary>
	public static ResearchUpgradePanel Instance;

	public UILabel Title;

	public UI2DSprite Icon;

	public GameObject UpgradeCost;

	public UILabel QuickDiamondCost;

	public UILabel QuickDiamondLabel;

	public UILabel GoldCost;

	public UILabel UpgradeTime;

	public UILabel UpgradeTimeLabel;

	public UILabel UpgradeLevelLabel;

	public UILabel UpgradeNextLevelLabel;

	public UILabel TimeCostLabel;

	/// <summary>
	/// Load searches this list by sprite name. A name of "&lt;Type&gt;_3" marks a troop research,
	/// and a name equal to the bare type id marks any other research.
	/// </summary>
	public List<Sprite> ResearchSprites;

	public GameObject UpgradeInfo;

	/// <summary>
	/// Anchor positions for the cards. Four cards use indices 0 to 3, and two cards use indices 2
	/// and 3.
	/// </summary>
	public List<GameObject> pointList;

	public GameObject InfoPrefab;

	/// <summary>
	/// Levels[i] describes level i + 1. Current stats come from Levels[level - 1], and the next
	/// level's cost and gains come from Levels[level].
	/// </summary>
	private ArmoryTechnologyConfig baseData;

	private ArmoryTechnology data;

	/// <summary>
	/// Copied from data.Level in Load. OnBtnUpgrade indexes the cost with it without clamping.
	/// </summary>
	private int level;

	/// <summary>
	/// Equals level, clamped to the last index of the level tables. Example: with 10 config levels,
	/// level 10 gives 9 and level 4 gives 4.
	/// </summary>
	private int nextLevel;

	private bool isTroopType;

	private InteractController interactController;

	private Dictionary<InfoType, string> iconTable;

	private Dictionary<InfoType, string> desTable;

	/// <summary>
	/// Maps the indices 0 to 13 to research type ids.
	/// </summary>
	private Dictionary<int, int> researchTypeTable;

	/// <summary>
	/// Builds the lookup tables. DamagePerSecond reuses the damage icon but has its own description
	/// key.
	/// </summary>
	public ResearchUpgradePanel()
	{
		Dictionary<InfoType, string> dictionary = new Dictionary<InfoType, string>();
		dictionary.Add(InfoType.Hp, "Icon_Hp");
		dictionary.Add(InfoType.Cure, "Icon_Cure");
		dictionary.Add(InfoType.Damage, "Icon_Damage");
		dictionary.Add(InfoType.Exp, "Icon_Experience");
		dictionary.Add(InfoType.Time, "Icon_Trainning_Time");
		dictionary.Add(InfoType.TrainningCost, "Icon_Gold_1");
		dictionary.Add(InfoType.DamagePerSecond, "Icon_Damage");
		iconTable = dictionary;
		dictionary = new Dictionary<InfoType, string>();
		dictionary.Add(InfoType.Hp, "Button_HP");
		dictionary.Add(InfoType.Cure, "Button_Cure");
		dictionary.Add(InfoType.Damage, "Button_Damage");
		dictionary.Add(InfoType.Exp, "Button_Exp");
		dictionary.Add(InfoType.Time, "Button_ValidTime");
		dictionary.Add(InfoType.TrainningCost, "Button_TrainningCost");
		dictionary.Add(InfoType.DamagePerSecond, "Button_DamagePerSecond");
		desTable = dictionary;
		Dictionary<int, int> dictionary2 = new Dictionary<int, int>();
		dictionary2.Add(0, 2000001);
		dictionary2.Add(1, 2000002);
		dictionary2.Add(2, 2000003);
		dictionary2.Add(3, 2000004);
		dictionary2.Add(4, 2000005);
		dictionary2.Add(5, 2000006);
		dictionary2.Add(6, 3000001);
		dictionary2.Add(7, 3000002);
		dictionary2.Add(8, 3000003);
		dictionary2.Add(9, 3000004);
		dictionary2.Add(10, 3000005);
		dictionary2.Add(11, 3000006);
		dictionary2.Add(12, 12000000);
		dictionary2.Add(13, 12000001);
		researchTypeTable = dictionary2;
	}

	private void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Clears the static reference after the base delete, so callers never reach a destroyed panel.
	/// </summary>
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
	/// Keeps children whose name contains "Point", which are the anchors, and destroys the rest,
	/// which are the cards Load created. Without this step each Load would stack new cards on top
	/// of the old ones.
	/// </summary>
	public override void OnClose()
	{
		for (int num = UpgradeInfo.transform.childCount - 1; num >= 0; num--)
		{
			if (!UpgradeInfo.transform.GetChild(num).name.Contains("Point"))
			{
				UnityEngine.Object.Destroy(UpgradeInfo.transform.GetChild(num).gameObject);
			}
		}
		// Lets the islands handle gestures again while the panel is hidden.
		Islands.IslandsGestureDisabled = false;
		Hide();
	}

	/// <summary>
	/// A tap on the background closes the description tag of every card.
	/// </summary>
	public void OnBtnBackGround()
	{
		for (int i = 0; i < UpgradeInfo.transform.childCount; i++)
		{
			BuildingInfoCard component = UpgradeInfo.transform.GetChild(i).GetComponent<BuildingInfoCard>();
			if (component != null)
			{
				component.SetDescriptionTag(false);
			}
		}
	}

	#region Btn function

	public void OnBtnComeBack()
	{
		OnClose();
		ResearchPanel.Instance.Show();
	}

	public void OnBtnQuickFinish()
	{
		// This local shadows the field and reads the live level from data, so the cost matches the
		// level that is about to be finished.
		int level = data.Level;
		// The instant price is the diamond value of the gold cost plus the diamond value of the
		// research time, both taken from the same level entry.
		int diamondCost = Expression.GoldExchangeDiamonds(baseData.Levels[level].ResearchCost) + Expression.TimeExchangeDiamonds(baseData.Levels[level].ResearchTime);
		string tip = GetString("Instant Upgrade!");
		string des = string.Format(DDayLocalization.GetString("Do you want to instant upgrade {1} for {0} Diamonds?"), diamondCost, DDayLocalization.GetString(NetworkDataAcquisition.ArmoryTechnologyConfigs[data.Type].Name));
		ResourceExpress oldResourceExpress = ResourceExpress.CurrentResourceExpress;
		// No gold is missing here, so 0 is passed. Only the answer "1" applies the upgrade.
		ConfirmCanvasController.Confirm(ConfirmAction.GoldLack, tip, des, 0, diamondCost, delegate(string result)
		{
			if (result == "1")
			{
				if (baseData != null)
				{
					// Experience flies from the facility of type 1000018 when the user has one.
					// Without it, the animation starts at Vector3.zero with the flag off.
					FacilityJson facilityJson = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.FirstOrDefault((FacilityJson x) => x.Type == 1000018);
					if (facilityJson == null)
					{
						Menu.AddRecource(AwardsType.Exp, baseData.Levels[data.Level].XpGain, Vector3.zero, false, null);
					}
					else
					{
						Vector3 startPosition = Camera.main.WorldToScreenPoint(Helper.ConvertPointToPosition(facilityJson.Position, NetworkDataAcquisition.BuildingsConfigs[1000018].Size));
						Menu.AddRecource(AwardsType.Exp, baseData.Levels[data.Level].XpGain, startPosition, true, null);
					}
					AudioManager.Current.PlaySound("Audio/HomeScene/building_finished_01", false, false);
					// The flag is cleared and the level raised locally before the report. The
					// reported cost is the resource drop measured since before the dialog, with
					// quickComplete set.
					data.IsResearching = false;
					data.Level++;
					ApplyUpgradeAction(TypeManager.ResearchName[data.Type], oldResourceExpress - ResourceExpress.CurrentResourceExpress, true);
				}
				UserInfoPanel.Instance.Refresh();
			}
		});
		// These two calls run right after the dialog opens, without waiting for its answer.
		OnClose();
		ShowActionCanvas();
	}

	public void OnBtnUpgrade()
	{
		// FirstOrDefault on a KeyValuePair returns a pair with a null Value when nothing is
		// researching. num then stays 0, and 0 stands for "armory free".
		KeyValuePair<int, ArmoryTechnology> keyValuePair = NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies.FirstOrDefault((KeyValuePair<int, ArmoryTechnology> tech) => tech.Value.IsResearching);
		int num = 0;
		ArmoryTechnologyConfig isResearchingBaseData = null;
		ArmoryTechnology isResearchingData = null;
		if (keyValuePair.Value != null)
		{
			num = keyValuePair.Key;
			isResearchingData = keyValuePair.Value;
			isResearchingBaseData = NetworkDataAcquisition.ArmoryTechnologyConfigs[isResearchingData.Type];
		}
		else
		{
			isResearchingBaseData = null;
			isResearchingData = null;
			num = 0;
		}
		string tip = string.Empty;
		string oval = string.Empty;
		int goldCost = 0;
		int num2 = 0;
		goldCost = baseData.Levels[level].ResearchCost;
		// When another research is running, its full time at its current level is used. That time
		// is then reduced by the time already spent on it.
		if (isResearchingBaseData != null)
		{
			num2 = isResearchingBaseData.Levels[isResearchingData.Level].ResearchTime;
		}
		else
		{
			num2 = baseData.Levels[level].ResearchTime;
		}
		int diamondCost = 0;
		ResourceExpress oldResourceExpress = ResourceExpress.CurrentResourceExpress;
		// There are four paths. Busy with enough gold, busy without enough gold, free without
		// enough gold, and free with enough gold, which starts at once with no dialog.
		if (num != 0)
		{
			if (goldCost <= NetworkDataAcquisition.LogonUserJson.UserBase.Gold)
			{
				tip = GetString("Armory is busy!");
				oval = GetString("You can only research one thing at a time. Complete the current research to start a new one?");
				if (keyValuePair.Value != null)
				{
					// Remaining time is the total minus the time since it began. Example: 3600
					// total, begun 1000 s ago, gives 2600 s to convert into diamonds.
					int resTime = num2 - (GlobalContext.ServerTime.UtcTimestamp - keyValuePair.Value.BeginReseachTime);
					diamondCost = Expression.TimeExchangeDiamonds(resTime);
				}
				else
				{
					diamondCost = Expression.TimeExchangeDiamonds(num2);
				}
				ConfirmCanvasController.Confirm(ConfirmAction.GoldLack, tip, oval, 0, diamondCost, delegate(string result)
				{
					if (result == "1")
					{
						// In this path the gold is deducted locally, the running research is
						// finished and levelled, and its diamonds are reported through
						// CompleteImmediatelyAction. Only then is this research started.
						NetworkDataAcquisition.LogonUserJson.UserBase.Gold -= goldCost;
						FacilityJson facilityJson = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.FirstOrDefault((FacilityJson x) => x.Type == 1000018);
						if (facilityJson == null)
						{
							Menu.AddRecource(AwardsType.Exp, isResearchingBaseData.Levels[isResearchingData.Level].XpGain, Vector3.zero, false, null);
						}
						else
						{
							Vector3 startPosition = Camera.main.WorldToScreenPoint(Helper.ConvertPointToPosition(facilityJson.Position, NetworkDataAcquisition.BuildingsConfigs[1000018].Size));
							Menu.AddRecource(AwardsType.Exp, isResearchingBaseData.Levels[isResearchingData.Level].XpGain, startPosition, true, null);
						}
						AudioManager.Current.PlaySound("Audio/HomeScene/building_finished_01", false, false);
						isResearchingData.IsResearching = false;
						isResearchingData.Level++;
						ResourceExpress resourceExpress = new ResourceExpress();
						resourceExpress.Diamond = diamondCost;
						ResourceExpress cost = resourceExpress;
						CompleteImmediatelyAction(TypeManager.ResearchName[isResearchingData.Type], cost);
						data.BeginReseachTime = GlobalContext.ServerTime.UtcTimestamp;
						data.IsResearching = true;
						// The diamonds for finishing the old research are subtracted, so they are
						// not counted a second time in the new upgrade's cost.
						ApplyUpgradeAction(TypeManager.ResearchName[data.Type], oldResourceExpress - ResourceExpress.CurrentResourceExpress - cost, false);
						interactController.ApplyResearch(data.Type);
						UserInfoPanel.Instance.Refresh();
					}
				});
			}
			else
			{
				tip = GetString("Spend Diamonds");
				oval = GetString("Complete the current research and buy the missing resources:");
				if (keyValuePair.Value != null)
				{
					int resTime2 = num2 - (GlobalContext.ServerTime.UtcTimestamp - keyValuePair.Value.BeginReseachTime);
					diamondCost = Expression.TimeExchangeDiamonds(resTime2);
				}
				else
				{
					diamondCost = Expression.TimeExchangeDiamonds(num2);
				}
				// Keeps the part for the remaining time alone. Only that part is reported when the
				// running research is finished.
				int oldresearchcost = diamondCost;
				// Adds the missing gold as diamonds. Example: 800 gold against a cost of 1000 adds
				// the diamond value of 200 gold.
				diamondCost += Expression.GoldExchangeDiamonds(goldCost - NetworkDataAcquisition.LogonUserJson.UserBase.Gold);
				ConfirmCanvasController.Confirm(ConfirmAction.GoldLack, tip, oval, goldCost - NetworkDataAcquisition.LogonUserJson.UserBase.Gold, diamondCost, delegate(string result)
				{
					if (result == "1")
					{
						FacilityJson facilityJson2 = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.FirstOrDefault((FacilityJson x) => x.Type == 1000018);
						if (facilityJson2 == null)
						{
							Menu.AddRecource(AwardsType.Exp, isResearchingBaseData.Levels[isResearchingData.Level].XpGain, Vector3.zero, false, null);
						}
						else
						{
							Vector3 startPosition2 = Camera.main.WorldToScreenPoint(Helper.ConvertPointToPosition(facilityJson2.Position, NetworkDataAcquisition.BuildingsConfigs[1000018].Size));
							Menu.AddRecource(AwardsType.Exp, isResearchingBaseData.Levels[isResearchingData.Level].XpGain, startPosition2, true, null);
						}
						AudioManager.Current.PlaySound("Audio/HomeScene/building_finished_01", false, false);
						isResearchingData.IsResearching = false;
						isResearchingData.Level++;
						ResourceExpress resourceExpress2 = new ResourceExpress();
						resourceExpress2.Diamond = oldresearchcost;
						ResourceExpress cost2 = resourceExpress2;
						CompleteImmediatelyAction(TypeManager.ResearchName[isResearchingData.Type], cost2);
						data.BeginReseachTime = GlobalContext.ServerTime.UtcTimestamp;
						data.IsResearching = true;
						interactController.ApplyResearch(data.Type);
						// The upgrade is reported with the total resource drop minus the finishing
						// diamonds. The gold is not subtracted locally in this path.
						cost2 = oldResourceExpress - ResourceExpress.CurrentResourceExpress - cost2;
						ApplyUpgradeAction(TypeManager.ResearchName[data.Type], cost2, false);
						UserInfoPanel.Instance.Refresh();
					}
				});
			}
		}
		else if (NetworkDataAcquisition.LogonUserJson.UserBase.Gold < goldCost)
		{
			tip = GetString("Spend Diamonds");
			oval = GetString("Buy the missing resources:");
			diamondCost = Expression.GoldExchangeDiamonds(goldCost - NetworkDataAcquisition.LogonUserJson.UserBase.Gold);
			// The gold shortfall and its diamond price are passed to the dialog. The research
			// starts only on the answer "1".
			ConfirmCanvasController.Confirm(ConfirmAction.GoldLack, tip, oval, goldCost - NetworkDataAcquisition.LogonUserJson.UserBase.Gold, diamondCost, delegate(string result)
			{
				if (result == "1")
				{
					data.BeginReseachTime = GlobalContext.ServerTime.UtcTimestamp;
					data.IsResearching = true;
					interactController.ApplyResearch(data.Type);
					ApplyUpgradeAction(TypeManager.ResearchName[data.Type], oldResourceExpress - ResourceExpress.CurrentResourceExpress, false);
					UserInfoPanel.Instance.Refresh();
				}
			});
		}
		else
		{
			// Enough gold and no running research, so the gold is deducted and the research starts
			// without a dialog.
			NetworkDataAcquisition.LogonUserJson.UserBase.Gold -= goldCost;
			data.BeginReseachTime = GlobalContext.ServerTime.UtcTimestamp;
			data.IsResearching = true;
			interactController.ApplyResearch(data.Type);
			ApplyUpgradeAction(TypeManager.ResearchName[data.Type], oldResourceExpress - ResourceExpress.CurrentResourceExpress, false);
			UserInfoPanel.Instance.Refresh();
		}
		// These run on every path straight away, before any dialog is answered.
		OnClose();
		ShowActionCanvas();
	}

	#endregion

	#region  Public function

	public void Load(ArmoryTechnology _data, ArmoryTechnologyConfig _baseData, InteractController _interactController)
	{
		data = _data;
		baseData = _baseData;
		interactController = _interactController;
		level = data.Level;
		// Clamps so the level tables are not read past their end when the research is at max
		// level. The labels still show level and level + 1.
		nextLevel = ((level >= baseData.Levels.Length) ? (baseData.Levels.Length - 1) : level);
		UpgradeLevelLabel.text = "Lv." + level;
		UpgradeNextLevelLabel.text = "Lv." + (level + 1);
		int num = 0;
		isTroopType = true;
		// Stops at the first sprite that matches either name pattern. If none matches, sprite 0 is
		// used and isTroopType stays true.
		for (int i = 0; i < ResearchSprites.Count; i++)
		{
			if (ResearchSprites[i].name == baseData.Type + "_3")
			{
				num = i;
				isTroopType = true;
				break;
			}
			if (ResearchSprites[i].name == baseData.Type.ToString())
			{
				num = i;
				isTroopType = false;
				break;
			}
		}
		Icon.sprite2D = ResearchSprites[num];
		Icon.MakePixelPerfect();
		if (isTroopType)
		{
			Icon.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
		}
		// This is the displayed instant price. It uses the clamped nextLevel, while
		// OnBtnQuickFinish uses data.Level.
		int num2 = Expression.GoldExchangeDiamonds(baseData.Levels[nextLevel].ResearchCost) + Expression.TimeExchangeDiamonds(baseData.Levels[nextLevel].ResearchTime);
		QuickDiamondCost.text = num2.ToString();
		GoldCost.text = baseData.Levels[nextLevel].ResearchCost.ToString();
		if (NetworkDataAcquisition.LogonUserJson.UserBase.Gold < baseData.Levels[nextLevel].ResearchCost)
		{
			GoldCost.color = Color.red;
		}
		else
		{
			GoldCost.color = new Color(0.1f, 0.13f, 0f, 1f);
		}
		QuickDiamondLabel.text = DDayLocalization.GetString("Instant");
		UpgradeTime.text = Formatter.TimeToString(baseData.Levels[nextLevel].ResearchTime);
		UpgradeTimeLabel.text = DDayLocalization.GetString("Upgrade");
		Title.text = string.Format(GetString("Upgrade {0} to Level {1}"), GetString(baseData.Name), level + 1);
		TimeCostLabel.text = DDayLocalization.GetString("Need Time:");
		// These are parallel lists: titles, icon names, current values, increase texts and
		// description keys. The same index feeds one card, so every branch must add the same
		// number of items to each list.
		List<string> list = new List<string>();
		List<string> list2 = new List<string>();
		List<string> list3 = new List<string>();
		List<string> list4 = new List<string>();
		List<string> list5 = new List<string>();
		if (!isTroopType)
		{
			// These two types take their damage from the defensive building config, so they are
			// clamped again against that config's level count.
			if (baseData.Type == 12000000 || baseData.Type == 12000001)
			{
				DefensiveBuildingsConfig defensiveBuildingsConfig = NetworkDataAcquisition.DefensiveBuildingsConfigs[baseData.Type];
				if (nextLevel == defensiveBuildingsConfig.Levels.Length)
				{
					nextLevel = defensiveBuildingsConfig.Levels.Length - 1;
				}
				list = new List<string>
				{
					GetString("Damage"),
					GetString("Experience Points")
				};
				list2 = new List<string>
				{
					iconTable[InfoType.Damage],
					iconTable[InfoType.Exp]
				};
				// Current values read Levels[level - 1], which needs level to be at least 1.
				list3 = new List<string>
				{
					Mathf.FloorToInt(defensiveBuildingsConfig.Levels[level - 1].DamagePerShoot).ToString(),
					"+" + baseData.Levels[nextLevel].XpGain
				};
				list4 = new List<string>
				{
					"+" + Mathf.FloorToInt(defensiveBuildingsConfig.Levels[nextLevel].DamagePerShoot - defensiveBuildingsConfig.Levels[level - 1].DamagePerShoot),
					string.Empty
				};
				list5 = new List<string>
				{
					desTable[InfoType.Damage],
					desTable[InfoType.Exp]
				};
			}
			else
			{
				AttackToolsConfig attackToolsConfig = null;
				if (NetworkDataAcquisition.AttackToolsConfigs.ContainsKey(baseData.Type))
				{
					attackToolsConfig = NetworkDataAcquisition.AttackToolsConfigs[baseData.Type];
					if (nextLevel == attackToolsConfig.Levels.Length)
					{
						nextLevel = attackToolsConfig.Levels.Length - 1;
					}
				}
				// These three types show a duration row. The value is floored to whole seconds.
				if (baseData.Type == 3000004 || baseData.Type == 3000002 || baseData.Type == 3000006)
				{
					list.Add(GetString("Duration Time"));
					list2.Add(iconTable[InfoType.Time]);
					list3.Add(Mathf.FloorToInt(attackToolsConfig.Levels[level - 1].Duration).ToString() + GetString("s"));
					list4.Add("+" + Mathf.FloorToInt(attackToolsConfig.Levels[nextLevel].Duration - attackToolsConfig.Levels[level - 1].Duration));
					list5.Add(desTable[InfoType.Time]);
				}
				else if (baseData.Type == 3000003 || baseData.Type == 2000006)
				{
					list.Add(GetString("Heal"));
					list2.Add(iconTable[InfoType.Cure]);
					// Heal is DamagePerShoot times Shoots, where Shoots 0 counts as 1. Example:
					// 12.5 per shot and 4 shots give 50.
					list3.Add(Mathf.FloorToInt(baseData.Levels[level - 1].DamagePerShoot * ((baseData.Shoots == 0) ? 1 : baseData.Shoots)).ToString());
					list4.Add("+" + Mathf.FloorToInt((baseData.Levels[nextLevel].DamagePerShoot - baseData.Levels[level - 1].DamagePerShoot) * ((baseData.Shoots == 0) ? 1 : baseData.Shoots)));
					list5.Add(desTable[InfoType.Cure]);
				}
				else
				{
					list.Add(GetString("Damage"));
					list2.Add(iconTable[InfoType.Damage]);
					list3.Add(Mathf.FloorToInt(attackToolsConfig.Levels[level - 1].Damage * ((baseData.Shoots == 0) ? 1 : baseData.Shoots)).ToString());
					list4.Add("+" + Mathf.FloorToInt((attackToolsConfig.Levels[nextLevel].Damage - attackToolsConfig.Levels[level - 1].Damage) * ((baseData.Shoots == 0) ? 1 : baseData.Shoots)));
					list5.Add(desTable[InfoType.Damage]);
				}
				// Every non-troop research ends with an experience row, which makes two cards.
				list.Add(GetString("Experience Points"));
				list2.Add(iconTable[InfoType.Exp]);
				list3.Add("+" + baseData.Levels[nextLevel].XpGain);
				list4.Add(string.Empty);
				list5.Add(desTable[InfoType.Exp]);
			}
		}
		else
		{
			// Troop research has four rows: health, training cost, damage per second or heal, and
			// experience.
			list.Add(GetString("Health"));
			list.Add(GetString("Training Cost"));
			list2.Add(iconTable[InfoType.Hp]);
			list2.Add(iconTable[InfoType.TrainningCost]);
			list5.Add(desTable[InfoType.Hp]);
			list5.Add(desTable[InfoType.TrainningCost]);
			// Type 2000006 changes only the title, icon and description of the third row. Its
			// value is still DamagePerSecond.
			if (baseData.Type == 2000006)
			{
				list2.Add(iconTable[InfoType.Cure]);
				list.Add(GetString("Heal"));
				list5.Add(desTable[InfoType.Cure]);
			}
			else
			{
				list.Add(GetString("Damage per second"));
				list2.Add(iconTable[InfoType.Damage]);
				list5.Add(desTable[InfoType.DamagePerSecond]);
			}
			list2.Add(iconTable[InfoType.Exp]);
			list.Add(GetString("Experience Points"));
			list5.Add(desTable[InfoType.Exp]);
			list3.Add(Mathf.FloorToInt(baseData.Levels[level - 1].HitPoints).ToString());
			list3.Add(baseData.Levels[level - 1].TrainingCost.ToString());
			list3.Add(Mathf.FloorToInt(baseData.Levels[level - 1].DamagePerSecond).ToString());
			list3.Add("+" + baseData.Levels[nextLevel].XpGain);
			list4.Add("+" + (baseData.Levels[nextLevel].HitPoints - baseData.Levels[level - 1].HitPoints));
			list4.Add("+" + (baseData.Levels[nextLevel].TrainingCost - baseData.Levels[level - 1].TrainingCost));
			list4.Add("+" + (baseData.Levels[nextLevel].DamagePerSecond - baseData.Levels[level - 1].DamagePerSecond));
			list4.Add(string.Empty);
		}
		// Picks the first anchor. Four cards start at point 0, and two cards start at point 2, so
		// they use points 2 and 3.
		int num3 = 0;
		if (list.Count == 4)
		{
			num3 = 0;
		}
		else if (list.Count == 2)
		{
			num3 = 2;
		}
		for (int j = 0; j < list.Count; j++)
		{
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(InfoPrefab);
			gameObject.transform.name = baseData.Name;
			gameObject.transform.parent = UpgradeInfo.transform;
			gameObject.transform.localPosition = pointList[num3 + j].transform.localPosition;
			gameObject.transform.localScale = new Vector3(0.85f, 0.85f, 1f);
			// Each card gets this callback so it can close the description tags on all cards.
			Action switchDescriptor = delegate
			{
				for (int num4 = 0; num4 < UpgradeInfo.transform.childCount; num4++)
				{
					BuildingInfoCard component = UpgradeInfo.transform.GetChild(num4).GetComponent<BuildingInfoCard>();
					if (component != null)
					{
						component.SetDescriptionTag(false);
					}
				}
			};
			gameObject.GetComponent<BuildingInfoCard>().LoadUpgrade(list[j], list2[j], list3[j], list4[j], list5[j], data, switchDescriptor);
		}
		Show();
	}

	private string GetString(string str)
	{
		return DDayLocalization.GetString(str);
	}

	/// <summary>
	/// Reopens the action canvas of the selected building. It does nothing when the main camera has
	/// no Islands component or nothing is selected.
	/// </summary>
	private void ShowActionCanvas()
	{
		Islands component = Camera.main.GetComponent<Islands>();
		if (component != null && component.OnSelectedBuilding != null)
		{
			component.OnSelectedBuilding.ToggleActionCanvas(true);
		}
	}

	#endregion

	private void CompleteImmediatelyAction(string buildId, ResourceExpress cost)
	{
		OnlineActionHelper.CompleteBuildImmediately(buildId, cost, new Action<string>(UpgradeImmediatelyActionCallback));
	}

	/// <summary>
	/// The reply is handled on the main thread through Loom. If ErrorCode is missing it casts to
	/// null, which is not "0", so DelayTimeOut is called just as it is for an error code.
	/// </summary>
	private void UpgradeImmediatelyActionCallback(string content)
	{
		Loom.QueueOnMainThread(delegate
		{
			JObject jObject = JObject.Parse(content);
			if ((string)jObject["ErrorCode"] != "0")
			{
				GlobalContext.Current.DelayTimeOut();
			}
		});
	}

	#region 新技术升级开始

	/// <summary>
	/// quickComplete is forwarded as given, and the other cost arguments are fixed at 0 and
	/// ResourceExpress.Zero.
	/// </summary>
	private void ApplyUpgradeAction(string buildId, ResourceExpress cost, bool quickComplete)
	{
		OnlineActionHelper.ApplyUpgrade(buildId, cost, 0, 0, quickComplete, ResourceExpress.Zero, new Action<string>(ApplyUpgradeActionCallback));
	}

	/// <summary>
	/// Upgrade replies use the same error check as instant-completion replies.
	/// </summary>
	private void ApplyUpgradeActionCallback(string content)
	{
		UpgradeImmediatelyActionCallback(content);
	}

	#endregion
}
