/*
 * Fills one stat row of an info panel: name, icon, current value, an optional upgrade value, and a
 * hidden description that OnBtnDes reveals. The Load and LoadUpgrade overloads record which source
 * the row describes, either a placed building (InteractController) or an armory technology. They
 * all end in the core Load, which resets the labels and calls GetDes. GetDes picks localized text
 * by description key and, for damage rows, builds detailed text from troop, technology or building
 * stats plus idol technology bonuses. GetDes reads UpgradeValue.text to tell an upgrade view from
 * a plain one, so the upgrade overloads set that text before Load runs.
 */
using UnityEngine;
using System;
using System.Globalization;

public class BuildingInfoCard : MonoBehaviour
{
	public UILabel NameLabel;
	public UISprite Icon;
	public UILabel Value;
	public UILabel UpgradeValue;
	public UILabel Description;

	/// <summary>
	/// Invoked by OnBtnDes before the description is shown.
	/// </summary>
	Action callback;

	/// <summary>
	/// Source objects persist across loads: each overload sets one and leaves the others as they
	/// were, and Button_Damage checks buildingData first.
	/// </summary>
	InteractController buildingData;
	ArmoryTechnology data;
	/// <summary>
	/// baseData and levelData are assigned only by the ArmoryTechnology LoadUpgrade.
	/// </summary>
	ArmoryTechnologyConfig baseData;
	ArmoryTechnologyLevel levelData;

	Color oldValueColor;
	/// <summary>
	/// Captures the label's designed tint before any Load changes it, so plain values can get it
	/// back.
	/// </summary>
	private void Awake()
	{
		oldValueColor = Value.color;
	}

	public void Load(string name, string icon, string value, string des, InteractController _data, Action _callback)
	{
		// These overloads pass upgrade false, which blanks UpgradeValue so GetDes describes the
		// current level only.
		buildingData = _data;
		Load(name, icon, value, des, _callback, false);
	}

	public void Load(string name, string icon, string value, string des, ArmoryTechnology _data, Action _callback)
	{
		data = _data;
		Load(name, icon, value, des, _callback, false);
	}

	public void Load(string name, string icon, string value, string des, Action _callback, bool upgrade = true)
	{
		callback = _callback;
		NameLabel.text = name;
		Icon.spriteName = icon;

		// Values carrying NGUI color markup get a white tint so their inline colors show
		// unaltered; others get the original tint back.
		if (value.Contains("[-]"))
		{
			Value.color = Color.white;
		}
		else
		{
			Value.color = oldValueColor;
		}
		Value.text = value;
		// The upgrade overloads use the default true, which keeps the UpgradeValue text they set
		// beforehand.
		if (!upgrade)
		{
			UpgradeValue.text = string.Empty;
		}
		// Both start hidden; the upgrade overloads re-show UpgradeValue after this returns, and
		// the description waits for OnBtnDes.
		Description.gameObject.SetActive(false);
		UpgradeValue.gameObject.SetActive(false);
		GetDes(des);
	}

	public void LoadUpgrade(string name, string icon, string value, string upgradeValue, string des, InteractController _data, Action _callback)
	{
		buildingData = _data;
		// Set before the inner call because GetDes, reached through Load, reads it.
		UpgradeValue.text = upgradeValue;
		LoadUpgrade(name, icon, value, upgradeValue, des, _callback);
		UpgradeValue.gameObject.SetActive(true);
	}

	public void LoadUpgrade(string name, string icon, string value, string upgradeValue, string des, ArmoryTechnology _data, Action _callback)
	{
		data = _data;
		baseData = NetworkDataAcquisition.ArmoryTechnologyConfigs[data.Type];
		// Level is 1-based, so level 1 maps to index 0 of the config's Levels.
		levelData = baseData.Levels[data.Level - 1];
		UpgradeValue.text = upgradeValue;
		LoadUpgrade(name, icon, value, upgradeValue, des, _callback);
		UpgradeValue.gameObject.SetActive(true);
	}

	public void LoadUpgrade(string name, string icon, string value, string upgradeValue, string des, Action _callback)
	{
		// Set before Load so that GetDes sees an upgrade view.
		UpgradeValue.text = upgradeValue;
		Load(name, icon, value, des, _callback);
		UpgradeValue.gameObject.SetActive(true);
	}

	public void LoadArmory(ArmoryTechnology _data)
	{
		data = _data;
	}

	/// <summary>
	/// Notifies the owner first, then reveals this row's description.
	/// </summary>
	public void OnBtnDes()
	{
		if (callback != null)
		{
			callback();
		}
		Description.gameObject.SetActive(true);
	}

	/// <summary>
	/// Shows or hides the description directly, without the callback.
	/// </summary>
	public void SetDescriptionTag(bool tag){
		Description.gameObject.SetActive(tag);
	}

	/// <summary>
	/// Each key maps to a fixed localized sentence, except keys whose wording depends on data.Type
	/// or that show computed stats; an unknown key leaves the previous description text in place.
	/// </summary>
	void GetDes(string type)
	{
		string desc = "<color=" + "green" + "> +" + "{0}" + "</color>";
		switch (type)
		{
			case "Button_HP":
				Description.text = DDayLocalization.GetString("Health is the amount of damage this building can absorb before it is destroyed");
				break;
			case "Button_GoldCapacity":
				Description.text = DDayLocalization.GetString("The amount of gold that this building can store");
				break;
			case "Button_WoodCapacity":
				Description.text = DDayLocalization.GetString("The amount of wood that this building can store");
				break;
			case "Button_StoneCapacity":
				Description.text = DDayLocalization.GetString("The amount of stone that this building can store");
				break;
			case "Button_IronCapacity":
				Description.text = DDayLocalization.GetString("The amount of iron that this building can store");
				break;
			case "Button_ProductionPerHour":
				Description.text = DDayLocalization.GetString("Production rate of this building");
				break;
			case "Button_ProtectedGoldCapacity":
				Description.text = DDayLocalization.GetString("The amount of gold that cannot be stolen by the enemy");
				break;
			case "Button_ProtectedWoodCapacity":
				Description.text = DDayLocalization.GetString("The amount of wood that cannot be stolen by the enemy");
				break;
			case "Button_ProtectedStoneCapacity":
				Description.text = DDayLocalization.GetString("The amount of stone that cannot be stolen by the enemy");
				break;
			case "Button_ProtectedIronCapacity":
				Description.text = DDayLocalization.GetString("The amount of stone that cannot be stolen by the enemy");
				break;
			case "Button_Protected":
				Description.text = DDayLocalization.GetString("This percentage of your resources outside the vault is safe from enemy raids");
				break;
			case "Button_Space":
				Description.text = DDayLocalization.GetString("Total space on dropship. Check troop info to see how much space each troop type takes up");
				break;
			case "Button_Energy":
				Description.text = DDayLocalization.GetString("Airship energy at the beginning of each battle. Artillery and other Airship abilities use energy, destroying enemy targets gives back energy");
				break;
			case "Button_Radar":
				Description.text = DDayLocalization.GetString("Upgrading the Radar allows you to explore more of the resource base.");
				break;
			case "Button_Radar_Info":
				Description.text = DDayLocalization.GetString("Number of resources base currently unlocked");
				break;

			case "Button_Speed":
				Description.text = DDayLocalization.GetString("Movement speed when deployed: slow, moderate or fast");
				break;
			case "Button_Range":
				Description.text = DDayLocalization.GetString("Weapon range: melee, short, medium or long");
				break;
			case "Button_Exp":
				Description.text = DDayLocalization.GetString("Experience Points you earn from finishing this upgrade");
				break;
			case "Button_TrainningCost":
				Description.text = DDayLocalization.GetString("Cost of a single unit");
				break;
			case "Button_TrainningTime":
				Description.text = DDayLocalization.GetString("Time to load a single unit on a dropship");
				break;
			// This key and the type-dependent keys below read data, so an ArmoryTechnology must
			// have been loaded on this card.
			case "Button_Cure":
				if (data.Type == 2000006)
				{
					Description.text = DDayLocalization.GetString("Troops that stay inside the healing area can recover this much health over time");
				}
				else
				{
					Description.text = DDayLocalization.GetString("Troops inside the healing area regain this much health in total");
				}

				break;
			case "Button_ValidTime":
				if (data.Type == 3000002)
				{
					Description.text = DDayLocalization.GetString("The flare burns for this duration.when it stops burning,troops no longer move towards it");
				}
				else if (data.Type == 3000004)
				{
					Description.text = DDayLocalization.GetString("The shock bomb's disabling effect runs out after this time");
				}
				else if (data.Type == 3000006)
				{
					Description.text = DDayLocalization.GetString("The smoke screen dissipates after this time");
				}
				else if (data.Type == 3000003)
				{
					Description.text = DDayLocalization.GetString("The medkit's healing area dissipates after this time");
				}
				break;
			// In the upgrade view (UpgradeValue not empty) the current damage is followed by the
			// upgrade text; in the plain view the damage and any idol bonus are wrapped in color
			// markup under a white tint.
			case "Button_DamagePerSecond":
				if (data.Type == 2000004)
				{
					if (UpgradeValue.text != string.Empty)
					{
						// Index of the next level in the troop's 0-based Levels: Level 3 of 5
						// gives index 3, which is level 4, and the heal line shows level 4's heal
						// minus level 3's; a Level above the technology's level count uses its
						// last index.
						int nextLevel = data.Level > baseData.Levels.Length ? baseData.Levels.Length - 1 : data.Level;

						// InvariantCulture prints decimals with a dot whatever the device locale.
						Description.text = DDayLocalization.GetString("Damage per hit:") + " " + NetworkDataAcquisition.TroopsConfigs[data.Type].Levels[data.Level - 1].DamagePerShoot.ToString(CultureInfo.InvariantCulture) + " "
							+ UpgradeValue.text + "\n"
							+ DDayLocalization.GetString("Self-heal per hit:") + " " + Mathf.FloorToInt(NetworkDataAcquisition.TroopsConfigs[data.Type].Levels[nextLevel].HpHealedPerAttack - NetworkDataAcquisition.TroopsConfigs[data.Type].Levels[data.Level - 1].HpHealedPerAttack).ToString() + "\n"
							+ DDayLocalization.GetString("Time between hits:") + " " + DDayLocalization.GetString(NetworkDataAcquisition.TroopsConfigs[data.Type].AttackSpeed + DDayLocalization.GetString("s"));
					}
					else
					{
						// The idol bonus is base damage × GetIdolTechnologyGain(5000008), shown in
						// blue with two decimals only when positive.
						float idol = NetworkDataAcquisition.TroopsConfigs[data.Type].Levels[data.Level - 1].DamagePerShoot * NetworkDataAcquisition.LogonUserJson.GetIdolTechnologyGain(5000008);

						Description.color = Color.white;
						Description.text = "[2D1D00]" + DDayLocalization.GetString("Damage per hit:") + " " + NetworkDataAcquisition.TroopsConfigs[data.Type].Levels[data.Level - 1].DamagePerShoot.ToString(CultureInfo.InvariantCulture);
						if (idol > 0)
						{
							// Closes the brown color, shows the bonus in blue, then reopens brown,
							// so the final [-] still closes the outer tag.
							Description.text += "[-] [0000ff]+" + idol.ToString("F2", CultureInfo.InvariantCulture) + "[-][2D1D00]";
						}
						Description.text += "\n"
						+ DDayLocalization.GetString("Self-heal per hit:") + " " + Mathf.FloorToInt(NetworkDataAcquisition.TroopsConfigs[data.Type].Levels[data.Level - 1].HpHealedPerAttack).ToString() + "\n"
						+ DDayLocalization.GetString("Time between hits:") + " " + DDayLocalization.GetString(NetworkDataAcquisition.TroopsConfigs[data.Type].AttackSpeed + DDayLocalization.GetString("s")) + "[-]";
					}
				}
				else
				{
					if (UpgradeValue.text != string.Empty)
					{
						Description.text = DDayLocalization.GetString("Damage per shot:") + " " + NetworkDataAcquisition.TroopsConfigs[data.Type].Levels[data.Level - 1].DamagePerShoot.ToString(CultureInfo.InvariantCulture) + " "
							+ UpgradeValue.text + "\n"
							+ DDayLocalization.GetString("Time between shots:") + " " + DDayLocalization.GetString(NetworkDataAcquisition.TroopsConfigs[data.Type].AttackSpeed + DDayLocalization.GetString("s"));
					}
					else
					{
						float idol = NetworkDataAcquisition.TroopsConfigs[data.Type].Levels[data.Level - 1].DamagePerShoot * NetworkDataAcquisition.LogonUserJson.GetIdolTechnologyGain(5000008);

						Description.color = Color.white;
						Description.text = "[2D1D00]" + DDayLocalization.GetString("Damage per shot:") + " " + NetworkDataAcquisition.TroopsConfigs[data.Type].Levels[data.Level - 1].DamagePerShoot.ToString(CultureInfo.InvariantCulture);
						if (idol > 0)
						{
							Description.text += "[-] [0000ff]+" + idol.ToString("F2", CultureInfo.InvariantCulture) + "[-][2D1D00]";
						}
						Description.text += "\n"
						+ DDayLocalization.GetString("Time between shots:") + " " + DDayLocalization.GetString(NetworkDataAcquisition.TroopsConfigs[data.Type].AttackSpeed + DDayLocalization.GetString("s")) + "[-]";
					}
				}
				break;
			case "Button_Damage":
				// A building row goes first; otherwise the technology type chooses between the
				// fixed mine text and per-shot figures from levelData and baseData.
				if (buildingData != null)
				{
					GetBuildingDesc();
				}
				else if (data.Type == 12000000 || data.Type == 12000001)
				{
					Description.text = DDayLocalization.GetString("Area damage dealt to all nearby enemies when the mine explodes");
				}
				else
				{
					if (UpgradeValue.text != string.Empty)
					{
						// A Shoots value of 0 is displayed as 1 shot.
						Description.text = DDayLocalization.GetString("Damage per shot:") + " " + levelData.DamagePerShoot.ToString() + " " + UpgradeValue.text + "\n" +
							DDayLocalization.GetString("Number of shots:") + " " + (baseData.Shoots == 0 ? "1" : baseData.Shoots.ToString());
					}
					else
					{
						// Same bonus rule as the troop rows, but with gain 5000006.
						float idol = levelData.DamagePerShoot * NetworkDataAcquisition.LogonUserJson.GetIdolTechnologyGain(5000006);

						Description.color = Color.white;
						Description.text = "[2D1D00]" + DDayLocalization.GetString("Damage per shot:") + " " + levelData.DamagePerShoot.ToString(CultureInfo.InvariantCulture);
						if (idol > 0)
						{
							Description.text += "[-] [0000ff]+" + idol.ToString("F2", CultureInfo.InvariantCulture) + "[-][2D1D00]";
						}
						Description.text += "\n"
									+ DDayLocalization.GetString("Number of shots:") + " " + (baseData.Shoots == 0 ? "1" : baseData.Shoots.ToString()) + "[-]";
					}
				}

				break;
			case "Button_Duration":
				// The final else gives every other type the medkit wording.
				if (data.Type == 3000004)
				{
					Description.text = DDayLocalization.GetString("The shock bomb's disabling effect runs out after this time");
				}
				else if (data.Type == 3000006)
				{
					Description.text = DDayLocalization.GetString("The smoke screen dissipates after this time");
				}
				else if (data.Type == 3000002)
				{
					Description.text = DDayLocalization.GetString("The flare burns for this duration.when it stops burning,troops no longer move towards it");
				}
				else
				{
					Description.text = DDayLocalization.GetString("The medkit's healing area dissipates after this time");
				}
				break;
			case "Button_Mine":
				Description.text = DDayLocalization.GetString("Area damage dealt to all nearby enemies when the mine explodes");
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Builds the damage text for a placed building from its Properties, with one-decimal figures,
	/// the idol bonus (gain 5000006) when positive and any upgrade text; some building types then
	/// add extra lines.
	/// </summary>
	void GetBuildingDesc()
	{
		Description.color = Color.white;
		string content = "[2D1D00]" + DDayLocalization.GetString("Damage per shot:") + " ";
		string text;
		content += (text = buildingData.Properties.DamagePerShoot.ToString("F1", CultureInfo.InvariantCulture));

		float asd = buildingData.Properties.DamagePerShoot * NetworkDataAcquisition.LogonUserJson.GetIdolTechnologyGain(5000006);
		if (asd > 0)
		{
			content += "[-] [0000ff]+" + asd.ToString("F1", CultureInfo.InvariantCulture) + "[-][2D1D00]";
		}

		if (UpgradeValue.text != string.Empty)
		{
			content += " " + UpgradeValue.text;
		}
		content += "\n" + DDayLocalization.GetString("Time between shots:") + " ";
		content += (text = buildingData.Properties.AttackSpeed.ToString("F1", CultureInfo.InvariantCulture)) + " " + DDayLocalization.GetString("s");
		// Type 1000024 replaces everything built so far with a burn-damage description; the other
		// listed types append to it.
		switch (buildingData.Properties.Type)
		{
			case 1000023:
				content += "\n" + DDayLocalization.GetString("Time between shots:") + " " + "0.35" + " " + DDayLocalization.GetString("s");
				// The sentence's two placeholders are filled with 6 shots and 5 seconds.
				content += string.Format(DDayLocalization.GetString("After {0} shots, has to reload for {1} seconds"), 6, 5);
				break;
			case 1000024:
				content = "[2D1D00]" + DDayLocalization.GetString("Sets targets on fire") + "\n";
				content += DDayLocalization.GetString("Extra burning damage over 5 seconds:");
				content += (text = buildingData.Properties.TotalAfterBurnDamage.ToString("F1", CultureInfo.InvariantCulture));
				asd = buildingData.Properties.TotalAfterBurnDamage * NetworkDataAcquisition.LogonUserJson.GetIdolTechnologyGain(5000006);
				if (asd > 0)
				{
					content += "[-] [0000ff]+" + asd.ToString("F1", CultureInfo.InvariantCulture) + "[-][2D1D00]";
				}
				if (UpgradeValue.text != string.Empty)
				{
					content += " " + UpgradeValue.text;
				}
				break;
			case 1000022:
				content += "\n" + DDayLocalization.GetString("Can hit multiple targets") + " " + DDayLocalization.GetString("All shots might not hit, so damage per second is approximate. Accuracy improves as targets get closer.");
				break;
			case 1000021:
			case 1000049:
				content += "\n" + DDayLocalization.GetString("Can hit multiple targets");
				break;
			default:
				break;
		}
		// Closes the [2D1D00] opened at the start, including when type 1000024 rebuilt the
		// content.
		content += "[-]";
		Description.text = content;
	}
}
