/*
 * Drives a building upgrade dialog in a Unity UI. SetInfo takes an InteractController and reads
 * the building's current and next level from the static configs in NetworkDataAcquisition. It
 * shows the wood, stone and iron cost rows, then builds parallel arrays of captions, icons,
 * current values, increases and row names, chosen by building group and type, and passes them to
 * SetButtonInfo to fill the PropertyLayer rows. It then sets the big image, the diamond price, the
 * caption and the time, and swaps the cost view for a requirement message when the player's level
 * is too low. Property and unlock buttons open a shared tooltip panel whose text and size
 * OnButtonClick and OnBuildButtonClick pick from the clicked object's name. InitSprite must run
 * before SetInfo, because SetInfo reads LogoPaths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Text;
using System.Globalization;

/// <summary>
/// Unity component; OnEnable and OnDisable toggle Islands.IslandsGestureDisabled, so island
/// gestures stay off while the dialog object is active.
/// </summary>
public class UpgradeCanvasController : MonoBehaviour
{
    /// <summary>
    /// Reference space for OnBuildButtonClick, which converts an unlock button's position into this
    /// transform's local space before placing the tooltip.
    /// </summary>
    public Transform Root;
    /// <summary>
    /// Sits inside the tooltip panel. Its parent is the panel that is shown, hidden, resized and
    /// moved. Its preferred width and height carry the size each tooltip case chooses, and the
    /// panel size is derived from them.
    /// </summary>
    public LayoutElement PropertyTips;
    public Text Caption;
    public Image BigImage;

    /// <summary>
    /// Holds reusable property rows. SetInfo hides all of them, and SetButtonInfo refills and
    /// reactivates them in child order, one per array entry.
    /// </summary>
    public Transform PropertyLayer;
    /// <summary>
    /// Expected to hold a child named Grid whose buttons list building types that a type 1000000
    /// upgrade unlocks or adds. For that type, Grid's parent is shown when at least one type is
    /// listed.
    /// </summary>
    public Transform Unlock;
    /// <summary>
    /// SetInfo shows CostLayer and hides RequiredLayer at the start. They swap at the end when the
    /// next level's experience or headquarters requirement is not met.
    /// </summary>
    public Transform CostLayer;
    public Transform RequiredLayer;

    /// <summary>
    /// Diamond price for finishing at once, computed from the next level's costs and time. It turns
    /// red when the user holds fewer diamonds.
    /// </summary>
    public Text DiamondsNumber;

    /// <summary>
    /// Each resource row needs a child named Number with a Text component. SetInfo hides the row
    /// and reshows it when the next level's cost for that resource is above zero.
    /// </summary>
    public Transform ResourceWood;
    public Transform ResourceStone;
    public Transform ResourceIron;

    /// <summary>
    /// Filled from the controller's live UpgradeTime through Formatter.TimeToString, not from the
    /// config's next-level upgrade time.
    /// </summary>
    public Text Time;

    /// <summary>
    /// Tips1 carries the tooltip body. Tips2 is shown with a building summary for unlock buttons
    /// and hidden for property tips.
    /// </summary>
    public Text Tips1;
    public Text Tips2;

    /// <summary>
    /// Building the dialog was last opened for. It is kept so that GetLogoType, the tooltip
    /// handlers and the upgrade buttons can reach it after SetInfo returns.
    /// </summary>
    private InteractController _controller;


    //资源图标
    public Sprite spriteHP;
    public Sprite spriteCure;
    public Sprite spriteDamage;
    public Sprite spriteRange;
    public Sprite spriteSpace;
    public Sprite spriteSpeed;
    public Sprite spriteTranningTime;
    public Sprite spriteProtect;
    public Sprite spriteStatue;
    public Sprite spritePowder;
    public Sprite spriteRadar;
    public Sprite spriteGold;
    public Sprite spriteWood;
    public Sprite spriteStone;
    public Sprite spriteIron;
    public Sprite spriteExp;
    public Sprite spriteEnergy;
    public Sprite spriteIronMine;

    /// <summary>
    /// RGB 4, 144, 23 scaled to the 0..1 range Unity colours use. It colours the increase column.
    /// </summary>
    private readonly Color greenColor = new Color(4.0f/255,144.0f/255,23.0f/255);


    /// <summary>
    /// Null until InitSprite runs. Every icon lookup in SetInfo goes through it, so SetInfo cannot
    /// run before InitSprite.
    /// </summary>
    private Dictionary<LogoType, Sprite> LogoPaths;
	
	/// <summary>
	/// Maps a property kind to the row object name that OnButtonClick switches on. Each name here
	/// must match a case label there, or the tooltip comes up empty.
	/// </summary>
	private static readonly Dictionary<LogoType, string> ButtonNames = new Dictionary<LogoType, string>
	{
		{LogoType.Hp, "Button_HP"},
		{LogoType.Cure, "Button_Cure"},
		{LogoType.Damage, "Button_Damage"},
		{LogoType.Range, "Button_Range"},
		{LogoType.Space, "Button_Space"},
		{LogoType.Speed, "Button_Speed"},
		{LogoType.TranningTime, "Button_TranningTime"},
		{LogoType.Protect, "Button_Protect"},
		{LogoType.Statue, "Button_Statue"},
		{LogoType.Powder, "Button_Powder"},
		{LogoType.Radar, "Button_Radar"},
		{LogoType.Energy, "Button_Energy"},
		{LogoType.Exp, "Button_Exp"},
		{LogoType.Shock, "Button_Shock"}
	};

    /// <summary>
    /// Snapshot of NetworkDataAcquisition.LogonUserJson taken in SetInfo. The resource colours and
    /// the level requirement checks compare against it.
    /// </summary>
    private UserAllInfo _logonUser;

    // 建筑物的静态数据，这儿存save是为了方便访问
    private BuildingsConfig _config;

    /// <summary>
    /// Property kinds a row can show. Gold, Wood, Stone and Iron have sprites but no entry in
    /// ButtonNames, so SetInfo names their rows with literal strings.
    /// </summary>
    public enum LogoType
    {
        Hp,
        Cure,
        Damage,
        Speed,
        Space,
        Range,
        TranningTime,
        Gold,
        Wood,
        Stone,
        Iron,
        Protect,
        Statue,
        Powder,
        Radar,
        Exp,
        Energy,
		Shock
    }

    /// <summary>
    /// Builds the LogoType to sprite map from the inspector fields. Shock reuses
    /// spriteTranningTime. spriteIronMine is not in the map; SetInfo uses it directly for type
    /// 1000004's big image.
    /// </summary>
    public void InitSprite()
    {
        LogoPaths = new Dictionary<LogoType, Sprite>
        {
			{LogoType.Hp,spriteHP},
            {LogoType.Cure, spriteCure},
            {LogoType.Damage, spriteDamage},
            {LogoType.Range, spriteRange},
            {LogoType.Space, spriteSpace},
            {LogoType.Speed, spriteSpeed},
            {LogoType.TranningTime, spriteTranningTime},
            {LogoType.Protect, spriteProtect},
            {LogoType.Statue, spriteStatue},
            {LogoType.Powder, spritePowder},
            {LogoType.Radar, spriteRadar},
            {LogoType.Gold, spriteGold},
            {LogoType.Wood, spriteWood},
            {LogoType.Stone, spriteStone},
            {LogoType.Iron, spriteIron},
            {LogoType.Exp, spriteExp},
            {LogoType.Energy, spriteEnergy},
            {LogoType.Shock, spriteTranningTime}
        };
    }

    // 外部调用，传进来一个InteractController对象
    public void SetInfo(InteractController controller)
    {
        // Fills the whole dialog from the controller's properties and the config's current and
        // next level, leaving the dialog visible.
        _logonUser = NetworkDataAcquisition.LogonUserJson;
        _config = NetworkDataAcquisition.BuildingsConfigs[controller.Properties.Type];
        // The object is activated before it is filled. OnEnable sets the gesture flag only on a
        // real activation, so the direct assignment below keeps the flag set when the dialog was
        // already active.
        gameObject.SetActive(true);
        Islands.IslandsGestureDisabled = true;
        _controller = controller;

        // All rows are hidden first, so rows left over from a building with more properties do not
        // stay visible. SetButtonInfo reshows the ones it refills.
        foreach (Transform t in PropertyLayer)
        {
            t.gameObject.SetActive(false);
        }
        ResourceWood.gameObject.SetActive(false);
        ResourceStone.gameObject.SetActive(false);
        ResourceIron.gameObject.SetActive(false);

        // Defaults to the cost view. The requirement checks at the end of SetInfo may swap the two
        // layers.
        CostLayer.gameObject.SetActive(true);
        RequiredLayer.gameObject.SetActive(false);


        // ind is Level minus one. Levels[ind] is the current level and Levels[ind + 1] the upgrade
        // target; for example, a level 3 building reads Levels[2] and Levels[3].
        int ind = controller.Properties.Level - 1;

        // With no next entry, SetInfo returns here with the dialog active, the resource rows
        // hidden and no property rows shown. For example, with five entries a level 5 building
        // gives ind 4, and 5 >= 5 returns.
        if (ind + 1 >= _config.Levels.Length) return;

        // Each cost row shows the next level's price, reset to white first, and turns red when the
        // price exceeds the user's stock. For example, 500 iron against 400 in stock is red; 400
        // against 400 stays white.
        if (_config.Levels[ind + 1].UpgradeCostIron > 0)
        {
            var diamondsQty = _config.Levels[ind + 1].UpgradeCostIron;
            var resourceNumber = ResourceIron.FindChild("Number").GetComponent<Text>();
            resourceNumber.text = diamondsQty.ToString();
            resourceNumber.color = Color.white;
            if (diamondsQty > _logonUser.UserBase.Iron)
            {
                resourceNumber.color = Color.red;
            }
            ResourceIron.gameObject.SetActive(true);
        }
        if (_config.Levels[ind + 1].UpgradeCostStone > 0)
        {
            var diamondsQty2 = _config.Levels[ind + 1].UpgradeCostStone;
            var resourceNumber = ResourceStone.FindChild("Number").GetComponent<Text>();
            resourceNumber.text = diamondsQty2.ToString();
            resourceNumber.color = Color.white;
            if (diamondsQty2 > _logonUser.UserBase.Stone)
            {
                resourceNumber.color = Color.red;
            }
            ResourceStone.gameObject.SetActive(true);
        }
        if (_config.Levels[ind + 1].UpgradeCostWood > 0)
        {
            var diamondsQty3 = _config.Levels[ind + 1].UpgradeCostWood;
            var resourceNumber = ResourceWood.FindChild("Number").GetComponent<Text>();
            resourceNumber.text = diamondsQty3.ToString();
            resourceNumber.color = Color.white;
            if (diamondsQty3 > _logonUser.UserBase.Wood)
            {
                resourceNumber.color = Color.red;
            }
            ResourceWood.gameObject.SetActive(true);
        }
        

        // Five parallel arrays, one entry per row. SetButtonInfo walks props and reads the other
        // four at the same index, so each branch below fills them to the same length.
        string[] props = null;
        Sprite[] icons = null;
        string[] values = null;
        string[] updateValues = null;
        string[] names = null;


        // Rows are picked first by the building's group and then by its numeric type.
        switch (controller.Properties.Group)
        {
            // Defensive rows read hit points, damage and stun time from the shared building
            // config, but the experience gain from the defensive config's next level.
            case TypeManager.ItemGroup.DefensiveBuilding:
                DefensiveBuildingsConfig defensiveBuilding =
                    NetworkDataAcquisition.DefensiveBuildingsConfigs[controller.Properties.Type];
                switch (controller.Properties.Type)
                {
                    // Type 1000049 inserts a stun-time row between damage and experience. Stun
                    // time is printed with the invariant culture so the decimal mark is a dot, and
                    // its increase is not floored.
                    case 1000049:
                        props = new[] {GetString("Health"), GetString("Damage per second"), GetString("Shock duration"), GetString("Experience Points")};
                        icons = new[] {LogoPaths[LogoType.Hp], LogoPaths[LogoType.Damage], LogoPaths[LogoType.Shock], LogoPaths[LogoType.Exp] };
                        // Current values are floored to whole numbers, so 812.7 hit points shows
                        // as 812.
                        values = new[] {Mathf.FloorToInt(_config.Levels[ind].HitPoints).ToString(),
                                        Mathf.FloorToInt(_config.Levels[ind].DamagePerSecond).ToString(),
										_config.Levels[ind].StunTime.ToString(CultureInfo.InvariantCulture)+" "+GetString("s"),
                                        "+" + defensiveBuilding.Levels[ind+1].XpGain};
                        // Each increase is the next level minus the current level, floored. For
                        // example, 812.7 and 950.2 give 137.5, shown as +137.
                        updateValues = new[] {"+" + Mathf.FloorToInt(_config.Levels[ind + 1].HitPoints - _config.Levels[ind].HitPoints),
                                              "+" + Mathf.FloorToInt(_config.Levels[ind + 1].DamagePerSecond - _config.Levels[ind].DamagePerSecond),
                                              "+"+(_config.Levels[ind+1].StunTime-_config.Levels[ind].StunTime).ToString(CultureInfo.InvariantCulture),
                                              "-1"};
                        names = new[] {ButtonNames[LogoType.Hp], ButtonNames[LogoType.Damage], ButtonNames[LogoType.Shock], ButtonNames[LogoType.Exp]};
                        break;

                    default:
                        props = new[] {GetString("Health"), GetString("Damage per second"), GetString("Experience Points")};
                        icons = new[] {LogoPaths[LogoType.Hp], LogoPaths[LogoType.Damage], LogoPaths[LogoType.Exp] };
                        values = new[] {Mathf.FloorToInt(_config.Levels[ind].HitPoints).ToString(),
                                        Mathf.FloorToInt(_config.Levels[ind].DamagePerSecond).ToString(),
                                        "+" + defensiveBuilding.Levels[ind+1].XpGain};
                        updateValues = new[] {"+" + Mathf.FloorToInt(_config.Levels[ind + 1].HitPoints - _config.Levels[ind].HitPoints),
                                              "+" + Mathf.FloorToInt(_config.Levels[ind + 1].DamagePerSecond - _config.Levels[ind].DamagePerSecond),
                                              "-1"};
                        names = new[] {ButtonNames[LogoType.Hp], ButtonNames[LogoType.Damage], ButtonNames[LogoType.Exp]};
                        break;
                }
                break;
            // Economy buildings read their levels from the economy config instead of _config.
            case TypeManager.ItemGroup.EconomyBuilding:
                EconomyBuildingsConfig economyBuilding = NetworkDataAcquisition.EconomyBuildingsConfigs[controller.Properties.Type];
                switch (controller.Properties.Type)
                {
                    // Types 1000001 to 1000004 start with gold captions, then overwrite rows 1 and
                    // 2 with the first resource whose live capacity is non-zero, checked in the
                    // order gold, wood, stone, iron.
                    case 1000001://采集场
                    case 1000002:
                    case 1000003:
                    case 1000004:
                        props = new[] { GetString("Health"), GetString("Storage capacity"), string.Format(GetString("{0} per hour"), GetString("Gold")), GetString("Experience Points") };
                        // The icons for rows 1 and 2 come from GetLogoType, which maps these four
                        // types to gold, wood, stone and iron by type, independent of which
                        // capacity the checks below pick.
                        icons = new[] { LogoPaths[LogoType.Hp], LogoPaths[GetLogoType()], LogoPaths[GetLogoType()], LogoPaths[LogoType.Exp] };
                        values = new[]
                                     {
                                         Mathf.FloorToInt(economyBuilding.Levels[ind].HitPoints).ToString(),
                                         economyBuilding.Levels[ind].GoldCapacity.ToString(),
                                         economyBuilding.Levels[ind].GoldPerHour.ToString(),
                                         "+" + economyBuilding.Levels[ind+1].XpGain
                                     };
                        updateValues = new[]
                                           {
                                               "+" + Mathf.FloorToInt(economyBuilding.Levels[ind + 1].HitPoints- economyBuilding.Levels[ind].HitPoints),
                                               "+" + (economyBuilding.Levels[ind+1].GoldCapacity-economyBuilding.Levels[ind].GoldCapacity),
                                               "+" + (economyBuilding.Levels[ind+1].GoldPerHour-economyBuilding.Levels[ind].GoldPerHour),
                                               "-1"
                                           };
                        names = new[] { ButtonNames[LogoType.Hp], "Button_Capacity", "Button_ProductionPerHour", ButtonNames[LogoType.Exp] };

                        // Current values come from the live controller properties, while increases
                        // come from the config difference. For example, a live capacity of 20000
                        // with config 20000 to 30000 shows 20000 +10000.
                        if (_controller.Properties.GoldCapacity != 0)
                        {
                            props[2] = string.Format(GetString("{0} per hour"), GetString("Gold"));
                            values[1] = _controller.Properties.GoldCapacity.ToString();
                            values[2] = _controller.Properties.GoldPerHour.ToString();
                            updateValues[1] = "+" +
                                              (economyBuilding.Levels[ind + 1].GoldCapacity -
                                               economyBuilding.Levels[ind].GoldCapacity);
                            updateValues[2] = "+" +
                                              (economyBuilding.Levels[ind + 1].GoldPerHour -
                                               economyBuilding.Levels[ind].GoldPerHour);
                        }
                        else if (_controller.Properties.WoodCapacity != 0)
                        {
                            props[2] = string.Format(GetString("{0} per hour"), GetString("Wood"));
                            values[1] = _controller.Properties.WoodCapacity.ToString();
                            values[2] = _controller.Properties.WoodPerHour.ToString();
                            updateValues[1] = "+" +
                                              (economyBuilding.Levels[ind + 1].WoodCapacity -
                                               economyBuilding.Levels[ind].WoodCapacity);
                            updateValues[2] = "+" +
                                              (economyBuilding.Levels[ind + 1].WoodPerHour -
                                               economyBuilding.Levels[ind].WoodPerHour);
                        }
                        else if (_controller.Properties.StoneCapacity != 0)
                        {
                            props[2] = string.Format(GetString("{0} per hour"), GetString("Stone"));
                            values[1] = _controller.Properties.StoneCapacity.ToString();
                            values[2] = _controller.Properties.StonePerHour.ToString();
                            updateValues[1] = "+" +
                                              (economyBuilding.Levels[ind + 1].StoneCapacity -
                                               economyBuilding.Levels[ind].StoneCapacity);
                            updateValues[2] = "+" +
                                              (economyBuilding.Levels[ind + 1].StonePerHour -
                                               economyBuilding.Levels[ind].StonePerHour);
                        }
                        else
                        {
                            // Reached when gold, wood and stone capacities are all zero, so iron
                            // is shown even if its own capacity is zero as well.
                            props[2] = string.Format(GetString("{0} per hour"), GetString("Iron"));
                            values[1] = _controller.Properties.IronCapacity.ToString();
                            values[2] = _controller.Properties.IronPerHour.ToString();
                            updateValues[1] = "+" +
                                              (economyBuilding.Levels[ind + 1].IronCapacity -
                                               economyBuilding.Levels[ind].IronCapacity);
                            updateValues[2] = "+" +
                                              (economyBuilding.Levels[ind + 1].IronPerHour -
                                               economyBuilding.Levels[ind].IronPerHour);
                        }
                        break;
                    // Type 1000009 builds lists because its row count varies. The order is health,
                    // one capacity row per resource with a positive next-level capacity, a
                    // protection row when some share is already protected, then experience.
                    case 1000009:
                        var temProps = new List<string>();
                        temProps.Add(GetString("Health"));
                        var temIcon = new List<Sprite>();
                        temIcon.Add(LogoPaths[LogoType.Hp]);
                        var temValues = new List<string>();
                        // Health here is the controller's live MaxHp rather than the config's hit
                        // points used by most other branches.
                        temValues.Add(Mathf.FloorToInt(_controller.Properties.MaxHp).ToString());
                        var temUpdate = new List<string>();
                        temUpdate.Add("+" + Mathf.FloorToInt(economyBuilding.Levels[ind+1].HitPoints - economyBuilding.Levels[ind].HitPoints));
                        var temNames = new List<string>();
                        temNames.Add(ButtonNames[LogoType.Hp]);

                        // The test uses the next level's capacity, so a resource first storable
                        // after the upgrade still gets a row, with a current value that may be 0.
                        if (economyBuilding.Levels[ind+1].GoldCapacity > 0)
                        {
                            temProps.Add(GetString("Storage capacity"));
                            temIcon.Add(LogoPaths[LogoType.Gold]);
                            temValues.Add(_controller.Properties.GoldCapacity.ToString());
                            temUpdate.Add("+"+(economyBuilding.Levels[ind+1].GoldCapacity-economyBuilding.Levels[ind].GoldCapacity));
                            temNames.Add("Button_GoldCapacity");
                        }

                        if (economyBuilding.Levels[ind+1].WoodCapacity > 0)
                        {
                            temProps.Add(GetString("Storage capacity"));
                            temIcon.Add(LogoPaths[LogoType.Wood]);
                            temValues.Add(_controller.Properties.WoodCapacity.ToString());
                            temUpdate.Add("+" + (economyBuilding.Levels[ind + 1].WoodCapacity - economyBuilding.Levels[ind].WoodCapacity));
                            temNames.Add("Button_WoodCapacity");
                        } 
                        if (economyBuilding.Levels[ind+1].StoneCapacity > 0)
                        {
                            temProps.Add(GetString("Storage capacity"));
                            temIcon.Add(LogoPaths[LogoType.Stone]);
                            temValues.Add(_controller.Properties.StoneCapacity.ToString());
                            temUpdate.Add("+" + (economyBuilding.Levels[ind + 1].StoneCapacity - economyBuilding.Levels[ind].StoneCapacity));
                            temNames.Add("Button_StoneCapacity");
                        }
                        if (economyBuilding.Levels[ind+1].IronCapacity > 0)
                        {
                            temProps.Add(GetString("Storage capacity"));
                            temIcon.Add(LogoPaths[LogoType.Iron]);
                            temValues.Add(_controller.Properties.IronCapacity.ToString());
                            temUpdate.Add("+" + (economyBuilding.Levels[ind + 1].IronCapacity - economyBuilding.Levels[ind].IronCapacity));
                            temNames.Add("Button_IronCapacity");
                        }


                        // Protected is a fraction, shown as a floored percentage. For example,
                        // 0.255 shows 25%, and a change to 0.3 gives floor(4.5) = +4.
                        if (_controller.Properties.Protected > 0)
                        {
                            temProps.Add(GetString("Protected"));
                            temIcon.Add(LogoPaths[LogoType.Protect]);
                            temValues.Add(Mathf.FloorToInt(_controller.Properties.Protected*100)+"%");
                            temUpdate.Add("+" + Mathf.FloorToInt((economyBuilding.Levels[ind + 1].Protected - economyBuilding.Levels[ind].Protected)*100));
                            temNames.Add("Button_Protected");
                        }

                        // The experience value starts with "+", so SetButtonInfo draws it green,
                        // and its "-1" increase leaves the increase column blank.
                        temProps.Add(GetString("Experience Points"));
                        temIcon.Add(LogoPaths[LogoType.Exp]);
                        temValues.Add("+"+economyBuilding.Levels[ind+1].XpGain);
                        temUpdate.Add("-1");
                        temNames.Add("Button_Exp");

                        props = temProps.ToArray();
                        icons = temIcon.ToArray();
                        values = temValues.ToArray();
                        updateValues = temUpdate.ToArray();
                        names = temNames.ToArray();

                        break;
                    // Other economy types show health, one capacity row and experience. names[1]
                    // starts empty and is replaced by the capacity name matching the live resource
                    // picked below, so the row's tooltip follows that choice.
                    default:
                        props = new[] { GetString("Health"), GetString("Storage capacity"), GetString("Experience Points") };
                        // The middle icon comes from GetLogoType by type, which maps 1000005 to
                        // 1000008 pairwise to the four resources and falls back to gold.
                        icons = new[] { LogoPaths[LogoType.Hp], LogoPaths[GetLogoType()], LogoPaths[LogoType.Exp] };
                        values = new[]
                                     {
                                         Mathf.FloorToInt(_controller.Properties.MaxHp).ToString(),
                                         "0",
                                         "+" + economyBuilding.Levels[ind+1].XpGain
                                     };
                        updateValues = new[]
                                           {
                                               "+" + (economyBuilding.Levels[ind+1].HitPoints-economyBuilding.Levels[ind].HitPoints),"0",
                                               "-1"
                                           };
                        names = new[] { ButtonNames[LogoType.Hp], string.Empty, ButtonNames[LogoType.Exp] };

                        if (_controller.Properties.GoldCapacity != 0)
                        {
                            values[1] = _controller.Properties.GoldCapacity.ToString();
                            updateValues[1] = "+" +
                                              (economyBuilding.Levels[ind + 1].GoldCapacity -
                                               economyBuilding.Levels[ind].GoldCapacity);
                            names[1] = "Button_GoldCapacity";
                        }
                        else if (_controller.Properties.WoodCapacity != 0)
                        {
                            values[1] = _controller.Properties.WoodCapacity.ToString();
                            updateValues[1] = "+" +
                                              (economyBuilding.Levels[ind + 1].WoodCapacity -
                                               economyBuilding.Levels[ind].WoodCapacity);
                            names[1] = "Button_WoodCapacity";
                        }
                        else if (_controller.Properties.StoneCapacity != 0)
                        {
                            values[1] = _controller.Properties.StoneCapacity.ToString();
                            updateValues[1] = "+" +
                                              (economyBuilding.Levels[ind + 1].StoneCapacity -
                                               economyBuilding.Levels[ind].StoneCapacity);
                            names[1] = "Button_StoneCapacity";
                        }
                        else
                        {
                            values[1] = _controller.Properties.IronCapacity.ToString();
                            updateValues[1] = "+" +
                                              (economyBuilding.Levels[ind + 1].IronCapacity -
                                               economyBuilding.Levels[ind].IronCapacity);
                            names[1] = "Button_IronCapacity";
                        }

                        break;
                }
                break;
            // Support buildings read everything from _config and pick rows purely by type.
            case TypeManager.ItemGroup.SupportBuilding:
                switch (controller.Properties.Type)
                {
                    case 1000010:
                        props = new[] { GetString("Health"), GetString("Experience Points") };
                        icons = new[] { LogoPaths[LogoType.Hp], LogoPaths[LogoType.Exp] };
                        values = new[]
                                     {
                                         Mathf.FloorToInt(_config.Levels[ind].HitPoints).ToString(),
                                         "+" + _config.Levels[ind+1].XpGain
                                     };
                        updateValues = new[]
                                           {
                                               "+" + Mathf.FloorToInt(_config.Levels[ind+1].HitPoints-_config.Levels[ind].HitPoints),
                                               "-1"
                                           };
                        names = new[] { ButtonNames[LogoType.Hp], ButtonNames[LogoType.Exp] };

                        break;
                    // Type 1000015 shows energy capacity and its increase instead of health.
                    case 1000015:
                        props = new[] { GetString("Energy"), GetString("Experience Points") };
                        icons = new[] { LogoPaths[LogoType.Energy], LogoPaths[LogoType.Exp] };
                        values = new[]
                                     {
                                         _config.Levels[ind].EnergyCapacity.ToString(),
                                         "+" + _config.Levels[ind+1].XpGain
                                     };
                        updateValues = new[]
                                           {
                                               "+" + (_config.Levels[ind+1].EnergyCapacity-_config.Levels[ind].EnergyCapacity),
                                               "-1"
                                           };
                        names = new[] { ButtonNames[LogoType.Energy], ButtonNames[LogoType.Exp] };

                        break;
                    // Type 1000017 shows troop capacity and its increase instead of health.
                    case 1000017:
                        props = new[] { GetString("Troop capacity"), GetString("Experience Points") };
                        icons = new[] { LogoPaths[LogoType.Space], LogoPaths[LogoType.Exp] };
                        values = new[]
                                     {
                                         _config.Levels[ind].TroopsCapacity.ToString(),
                                         "+" + _config.Levels[ind+1].XpGain
                                     };
                        updateValues = new[]
                                           {
                                               "+" + (_config.Levels[ind+1].TroopsCapacity-_config.Levels[ind].TroopsCapacity) ,
                                               "-1"
                                           };
                        names = new[] { ButtonNames[LogoType.Space], ButtonNames[LogoType.Exp]};

                        break;
                    // Type 1000000 adds, besides health and experience, an Unlock grid of building
                    // types whose allowed count grows at the next level, taken from the base
                    // config's per-level BuildingCount maps.
                    case 1000000:
                        BaseConfig baseConfig = NetworkDataAcquisition.BaseConfigs[1000000];
                        props = new[] {
                            GetString("Health"),
                            GetString("Experience Points") };
                        icons = new[] {
                            LogoPaths[LogoType.Hp],
                            LogoPaths[LogoType.Exp] };
                        values = new[] { Mathf.FloorToInt(_config.Levels[ind].HitPoints).ToString(),
                                         "+"+_config.Levels[ind+1].XpGain };
                        updateValues = new[] { "+" + 
                                               (_config.Levels[ind+1].HitPoints
                                               - _config.Levels[ind].HitPoints),
                                               "-1" };
                        names = new[] { ButtonNames[LogoType.Hp], ButtonNames[LogoType.Exp] };
                        // buildCountDict maps a building type to how many more may be built after
                        // the upgrade. newbuildTypeList collects types whose current count is 0,
                        // which are labelled New instead of with a count.
                        Dictionary<int, int> buildCountDict = new Dictionary<int, int>();
                        List<int> newbuildTypeList = new List<int>();

                        // Walks the current level's keys and looks up the same key in the next
                        // level, so the next level must contain each of those keys. Keys present
                        // only in the next level are not visited.
                        int len = baseConfig.Levels[ind].BuildingCount.Count;
                        int[] keys = baseConfig.Levels[ind].BuildingCount.Keys.ToArray();
                        for (int i = 0;i < len; i++)
                        {
                            // Types whose count does not grow are skipped. For example, 2 now and
                            // 3 next stores 1; 0 now and 1 next stores 1 and marks the type as
                            // New.
                            if (baseConfig.Levels[ind + 1].BuildingCount[keys[i]] -
                                baseConfig.Levels[ind].BuildingCount[keys[i]] <= 0)
                            {
                                continue;
                            }
                            if (buildCountDict.ContainsKey(keys[i]))
                            {
                                buildCountDict[keys[i]]++;
                            }
                            else
                            {
                                buildCountDict[keys[i]] = baseConfig.Levels[ind + 1].BuildingCount[keys[i]] -
                                                          baseConfig.Levels[ind].BuildingCount[keys[i]];
                                if (baseConfig.Levels[ind].BuildingCount[keys[i]] == 0)
                                {
                                    newbuildTypeList.Add(keys[i]);
                                }
                            }
                        }

                        int c = 0;
                        // Type 1000011 is left out of the unlock list even when its count grows.
                        if (buildCountDict.ContainsKey(1000011))
                        {
                            buildCountDict.Remove(1000011);
                        }

                        // buildType fixes the display order as the dictionary's key order, and c
                        // walks it in step with the grid children.
                        int[] buildType = buildCountDict.Keys.ToArray();
                        
                        Transform gridT = Unlock.FindChild("Grid");

                        // Grid children are reused in order. The first ones are filled up to the
                        // number of listed types and the rest are hidden; types beyond the number
                        // of children are not shown.
                        foreach (Transform t in gridT.transform)
                        {
                            var o = t.GetComponent<Button>();

                            if (c >= buildCountDict.Count)
                            {
                                t.gameObject.SetActive(false);
                            }
                            else
                            {
                                // Listeners are cleared before adding, so repeated SetInfo calls
                                // do not stack click handlers. Each click plays the button sound
                                // and then opens the building tooltip.
                                o.onClick.RemoveAllListeners();
                                o.onClick.AddListener(()=>AudioManager.Current.PlayButtonClickSound());
                                o.onClick.AddListener(OnBuildButtonClick);

                                // The child is renamed to the type id so that OnBuildButtonClick
                                // can parse the id back from the clicked object.
                                t.name = buildType[c].ToString();
                                if (newbuildTypeList.Contains(buildType[c]))
                                {
                                    t.FindChild("Amount").GetComponent<Text>().text = GetString("New");
                                }
                                else
                                {
                                    // Shows the number of extra buildings allowed, for example x2.
                                    t.FindChild("Amount").GetComponent<Text>().text = "x" + buildCountDict[buildType[c]];
                                }
                                // The icon is copied from the child of HomeIslands.BuildImageList
                                // named by the type id, so that list needs a child for each listed
                                // type.
                                t.FindChild("Icon").GetComponent<Image>().sprite =
                                (HomeIslands.BuildImageList.transform.FindChild(buildType[c].ToString())).gameObject.
                                GetComponent<Image>().sprite;

                                t.gameObject.SetActive(true);
                                c++;
                            }
                        }

                        // Shows the unlock section when at least one type is listed, and hides it
                        // otherwise.
                        gridT.parent.gameObject.SetActive(buildCountDict.Count > 0);

                        break;
                    // Type 1000011 shows statue capacity and a fixed +1 powder row. Both the
                    // experience and powder rows carry the "-1" marker, so neither shows an
                    // increase.
                    case 1000011:
                        props = new[] {
                            GetString("Health"),
                            GetString("Max statues:"),
                            GetString("Experience Points"),
                            GetString("Power Powder")};
                        icons = new[] {
                            LogoPaths[LogoType.Hp],
                            LogoPaths[LogoType.Statue],
                            LogoPaths[LogoType.Exp],
                            LogoPaths[LogoType.Powder] };
                        values = new[] {Mathf.FloorToInt(_config.Levels[ind].HitPoints).ToString(),
                                        _config.Levels[ind].StatuesCapcity.ToString(),
                                        "+" + _config.Levels[ind+1].XpGain,
                                        "+1" };
                        updateValues = new[] { 
                                               "+" + 
                                               Mathf.FloorToInt(_config.Levels[ind+1].HitPoints-
                                               _config.Levels[ind].HitPoints),
                                               "+" + (_config.Levels[ind+1].StatuesCapcity-
                                               _config.Levels[ind].StatuesCapcity),
                                               "-1","-1"};
                        names = new[] { ButtonNames[LogoType.Hp], "Button_Capacity", ButtonNames[LogoType.Exp], "Button_Powder" };

                        break;
					// Same rows as type 1000010, except that the experience gain is floored here.
					case 1000018:
						props = new[] {
							GetString("Health"),
							GetString("Experience Points") };
						icons = new[] {
							LogoPaths[LogoType.Hp],
							LogoPaths[LogoType.Exp] };
						values = new[] {
							Mathf.FloorToInt(_config.Levels [ind].HitPoints).ToString(),
							"+" + Mathf.FloorToInt(_config.Levels [ind + 1].XpGain)
						};
						updateValues = new[] {
							"+" + Mathf.FloorToInt(_config.Levels [ind + 1].HitPoints - _config.Levels [ind].HitPoints),
							"-1"
						};
						names = new[] { ButtonNames [LogoType.Hp], ButtonNames [LogoType.Exp] };

					break;
					
                }
                break;
        }

        // Fills the property rows from the five arrays built above.
        SetButtonInfo(props, icons, values, updateValues, names);

        // Type 1000004 uses the dedicated iron-mine sprite. Other types use the controller's icon,
        // falling back to the BuildImageList child named by the type id when that icon is null.
        BigImage.sprite = controller.Properties.Type == 1000004 ? spriteIronMine : _controller.Icon;
        if (BigImage.sprite == null)
        {
            BigImage.sprite =
            (HomeIslands.BuildImageList.transform.FindChild(_controller.Properties.Type.ToString()))
            .gameObject.GetComponent<Image>().sprite;
        }
        // After native sizing, types 1000017 and 1000015 stay at full scale. Other images 400 px
        // or wider are scaled to a quarter and narrower ones to half; for example, 512 px shows as
        // 128 and 300 px as 150.
        BigImage.SetNativeSize();
        if (controller.Properties.Type == 1000017 || controller.Properties.Type == 1000015)
        {
            BigImage.transform.localScale = new Vector3(1f, 1f, 1f);
        }
        else if (BigImage.preferredWidth >= 400)
        {
            BigImage.transform.localScale = new Vector3(.25f, .25f, 1f);
        }
        else
        {
            BigImage.transform.localScale = new Vector3(.5f, .5f, 1f);
        }


        // The instant-finish price sums the diamond equivalents, from Expression, of the next
        // level's wood, stone and iron costs and its upgrade time.
        int diamondQty = Expression.WoodExchangeDiamonds(_config.Levels[ind + 1].UpgradeCostWood)
        	+ Expression.StoneExchangeDiamonds(_config.Levels[ind + 1].UpgradeCostStone)
        	+ Expression.IronExchangeDiamonds(_config.Levels[ind + 1].UpgradeCostIron)
        	+ Expression.TimeExchangeDiamonds(_config.Levels[ind + 1].UpgradeTime);

        // 加速宝石数
        DiamondsNumber.text = diamondQty.ToString();
        // Compares against the live LogonUserJson rather than the _logonUser snapshot. An equal
        // amount counts as affordable and stays white.
        if(diamondQty <= NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds)
        {
            DiamondsNumber.color = Color.white;
        }else
        {
            DiamondsNumber.color = Color.red;
        }

        // The target level shown is ind + 2, that is Properties.Level + 1, so a level 3 building
        // reads as upgrading to level 4.
        Caption.text = string.Format(GetString("Upgrade {0} to Level {1}"), GetString(_config.Name), ind + 2);
        // 升级时间
        Time.text = Formatter.TimeToString(_controller.Properties.UpgradeTime);

        // Description may be missing. The checks below still swap the layers without setting any
        // text.
        Transform description = RequiredLayer.FindChild("Description");
        // Type 1000000 is gated by the user's experience level and other types by the headquarters
        // level. For example, when the next level needs headquarters 5 and the user has 4, the
        // requirement text replaces the cost view.
        if (controller.Properties.Type == 1000000)
        {
            if (_config.Levels[ind + 1].XpLevel > _logonUser.UserBase.Level)
            {
                if (description != null)
                {
                    description.GetComponent<Text>().text = string.Format(GetString("You need to reach Experience Level {0}!"),
                                                                      _config.Levels[ind + 1].XpLevel);
                }
                RequiredLayer.gameObject.SetActive(true);
                CostLayer.gameObject.SetActive(false);
            }
        }
        else
        {
            if (_config.Levels[ind + 1].Headquarters > _logonUser.Headquarters)
            {
                if (description != null)
                {
                    description.GetComponent<Text>().text =
                        string.Format(GetString("To upgrade this building, you first need Headquarters level {0}!"),
                                      _config.Levels[ind + 1].Headquarters);
                }
                RequiredLayer.gameObject.SetActive(true);
                CostLayer.gameObject.SetActive(false);
            }
        }


    }

    /// <summary>
    /// Walks PropertyLayer's children in order, filling one per entry and stopping when props runs
    /// out. Children past that point keep the hidden state SetInfo gave them, and entries beyond
    /// the number of children are dropped.
    /// </summary>
    private void SetButtonInfo(string[] props, Sprite[] icons ,string[] values,string[] updateValues,string[] names)
    {
        int k = 0;
        Transform grid = PropertyLayer;
        foreach (Transform t in grid)
        {
            if (k >= props.Length)
            {
                break;
            }

            LayoutElement l = t.GetComponent<LayoutElement>();
            Button b = t.GetComponent<Button>();

            // The object name becomes the key OnButtonClick switches on. An empty name, as can
            // come from an economy default row, matches no case and gives an empty tip.
            t.gameObject.name = names[k];
            t.FindChild("Property").gameObject.GetComponent<Text>().text = props[k];
            t.FindChild("Logo").gameObject.GetComponent<Image>().sprite = icons[k];
            // The chained assignment forces both the row's and the logo's preferred height to 19.6
            // and the logo's width to 23.1 on every fill.
            l.transform.FindChild("Logo").gameObject.GetComponent<LayoutElement>().preferredHeight =
                    l.preferredHeight = l.transform.FindChild("Logo").gameObject.GetComponent<LayoutElement>().preferredHeight = 19.6f;
            l.transform.FindChild("Logo").gameObject.GetComponent<LayoutElement>().preferredWidth = 23.1f;
            t.FindChild("Value").gameObject.GetComponent<Text>().text = values[k];
            // Values starting with "+" draw green, and this colour divided by 255 equals
            // greenColor at full alpha; other values draw black.
            t.FindChild("Value").gameObject.GetComponent<Text>().color = values[k].StartsWith("+") ? new Color(4f, 144f, 23f, 255f) / 255 : Color.black;
            // The "-1" marker becomes an empty increase; any other increase is shown as given.
            t.FindChild("UpgradeValue").gameObject.GetComponent<Text>().text = updateValues[k] != "-1" ? updateValues[k] : string.Empty;
            t.FindChild("UpgradeValue").gameObject.GetComponent<Text>().color = greenColor;

            // Listeners are cleared so refills do not stack handlers. A click plays the button
            // sound and then opens the property tooltip.
            b.onClick.RemoveAllListeners();
            b.onClick.AddListener(()=>AudioManager.Current.PlayButtonClickSound());
            b.onClick.AddListener(OnButtonClick);

            t.gameObject.SetActive(true);

            k++;
        }
    }

    /// <summary>
    /// Captions and tooltip texts in this dialog pass through DDayLocalization.GetString by way of
    /// this helper.
    /// </summary>
    private string GetString(string str)
    {
        return DDayLocalization.GetString(str);
    }

    /// <summary>
    /// Maps resource building types in pairs to a resource icon: 1000001 and 1000005 gold, 1000002
    /// and 1000006 wood, 1000003 and 1000007 stone, 1000004 and 1000008 iron. Any other type falls
    /// back to gold.
    /// </summary>
    private LogoType GetLogoType()
    {
        switch (_controller.Properties.Type)
        {
            case 1000001:
            case 1000005:
                return LogoType.Gold;
            case 1000002:
            case 1000006:
                return LogoType.Wood;
            case 1000003:
            case 1000007:
                return LogoType.Stone;
            case 1000004:
            case 1000008:
                return LogoType.Iron;
            default :
                return LogoType.Gold;
        }
    }

    /// <summary>
    /// A background click closes the tooltip panel but leaves the dialog open.
    /// </summary>
    public void BtnBackground_Click()
    {
        PropertyTips.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides the tooltip and the dialog. Deactivation runs OnDisable, which clears the gesture
    /// flag.
    /// </summary>
    public void BtnClose_Click()
    {
        PropertyTips.transform.parent.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides the tooltip and the dialog, then asks the building from the last SetInfo call to
    /// finish its upgrade at once.
    /// </summary>
    public void BtnImmediateComplete_Click()
    {
        PropertyTips.transform.parent.gameObject.SetActive(false);
        gameObject.SetActive(false);
        _controller.InstantUpgrade();
    }

    /// <summary>
    /// Hides the tooltip and the dialog, then asks the building from the last SetInfo call to start
    /// its upgrade.
    /// </summary>
    public void BtnUpgrade_Click()
    {
        PropertyTips.transform.parent.gameObject.SetActive(false);
        gameObject.SetActive(false);
        _controller.ApplyUpgrade();
    }


    /// <summary>
    /// Finds the clicked row through EventSystem.current.currentSelectedGameObject and switches on
    /// the name SetButtonInfo gave it. Each case writes the tip text and picks a panel size;
    /// unknown names leave the text empty.
    /// </summary>
    private void OnButtonClick()
    {
        var go = EventSystem.current.currentSelectedGameObject;
        var builder = new StringBuilder();
        switch (go.name)
        {
            case ("Button_HP"):
                builder.Append(GetString("Health is the amount of damage this building can absorb before it is destroyed"));
                PropertyTips.preferredWidth = 300;
                PropertyTips.preferredHeight = 60;
                break;
            case ("Button_Space"):
                builder.Append(GetString("Total space on dropship. Check troop info to see how much space each troop type takes up"));
                PropertyTips.preferredWidth = 300;
                PropertyTips.preferredHeight = 90;
                break;
            case ("Button_Energy"):
                builder.Append(GetString("Airship energy at the beginning of each battle. Artillery and other Airship abilities use energy, destroying enemy targets gives back energy"));
                PropertyTips.preferredWidth = 300;
                PropertyTips.preferredHeight = 120;
                break;
            // The damage tip reads damage per shot and time between shots from the live
            // properties. The increase is Levels[Level] minus Levels[Level - 1], which is next
            // minus current, since ind is Level - 1.
            case ("Button_Damage"):
                builder = new StringBuilder();
                builder.AppendLine(GetString("Damage per shot:"));
                string temStr = _controller.Properties.DamagePerShoot.ToString("F1", CultureInfo.InvariantCulture);
                // The invariant culture guarantees a dot, so the ".0" check works: F1 turns 12
                // into "12.0", which is trimmed to "12", while "12.5" is kept.
                temStr = temStr.EndsWith(".0") ? temStr.Remove(temStr.Length - 2, 2) : temStr;
                temStr += " ";
                // The increase is printed with two decimals inside a rich-text green tag. For
                // example, 12 to 14.5 appends <color=green>+2.50</color>.
                temStr += "<color=green>+" + (_config.Levels[_controller.Properties.Level].DamagePerShoot - _config.Levels[_controller.Properties.Level - 1].DamagePerShoot).ToString("F2", CultureInfo.InvariantCulture) + "</color>";
                builder.AppendLine(temStr);
                builder.AppendLine();
                builder.AppendLine(GetString("Time between shots:"));
                temStr = _controller.Properties.AttackSpeed.ToString("F1", CultureInfo.InvariantCulture);
                temStr = temStr.EndsWith(".0") ? temStr.Remove(temStr.Length - 2, 2) : temStr;
                builder.AppendLine(temStr + " " + GetString("s"));

                // Some turret types rework the damage tip. 1000023 and 1000024 replace it
                // entirely, while 1000022, 1000021 and 1000049 append lines, with taller panels
                // for the longer text.
                switch (_controller.Properties.Type)
                {
                    case 1000023:
                        builder = new StringBuilder();
                        builder.AppendLine(GetString("Damage per shot:"));
                        temStr = _controller.Properties.DamagePerShoot.ToString("F1", CultureInfo.InvariantCulture);
                        temStr = temStr.EndsWith(".0") ? temStr.Remove(temStr.Length - 2, 2) : temStr;
                        temStr += " ";
                        temStr += "<color=green>+" + (_config.Levels[_controller.Properties.Level].DamagePerShoot - _config.Levels[_controller.Properties.Level - 1].DamagePerShoot).ToString("F2", CultureInfo.InvariantCulture) + "</color>";
                        builder.AppendLine(temStr);
                        builder.AppendLine();
                        builder.AppendLine(GetString("Time between shots:"));
                        // Type 1000023 prints a fixed time between shots and fixed reload figures
                        // instead of values from its properties.
                        builder.AppendLine("0.35" + " " + GetString("s"));
                        builder.AppendLine();
                        builder.AppendLine(GetString("Can hit multiple targets"));
                        builder.AppendLine();
                        builder.AppendLine(String.Format(GetString("After {0} shots, has to reload for {1} seconds"), 6, 5));
                        PropertyTips.preferredWidth = 300;
                        PropertyTips.preferredHeight = 180;
                        break;
                    case 1000024:

                        builder = new StringBuilder();
                        builder.AppendLine(GetString("Sets targets on fire"));
                        builder.AppendLine();
                        builder.AppendLine(GetString("Extra burning damage over 5 seconds:"));
                        // Type 1000024's tip shows total afterburn damage, with the same ".0"
                        // trimming and a next-minus-current increase.
                        temStr = _controller.Properties.TotalAfterBurnDamage.ToString("F1", CultureInfo.InvariantCulture);
                        temStr = temStr.EndsWith(".0") ? temStr.Remove(temStr.Length - 2, 2) : temStr;
                        temStr += " ";
                        temStr += "<color=green>+" + (_config.Levels[_controller.Properties.Level].TotalAfterBurnDamage - _config.Levels[_controller.Properties.Level - 1].TotalAfterBurnDamage).ToString("F2", CultureInfo.InvariantCulture) + "</color>";
                        builder.AppendLine(temStr);
                        PropertyTips.preferredWidth = 300;
                        PropertyTips.preferredHeight = 120;
                        break;
                    case 1000022:
                        builder.AppendLine();
                        builder.AppendLine(GetString("Can hit multiple targets"));
                        builder.AppendLine();
                        builder.AppendLine(GetString("All shots might not hit, so damage per second is approximate. Accuracy improves as targets get closer."));
                        PropertyTips.preferredWidth = 380;
                        PropertyTips.preferredHeight = 190;
                        break;
                    case 1000021:
                    case 1000049:
                        builder.AppendLine();
                        builder.AppendLine(GetString("Can hit multiple targets"));
                        PropertyTips.preferredWidth = 300;
                        PropertyTips.preferredHeight = 150;
                        break;
                    default:
                        PropertyTips.preferredWidth = 300;
                        PropertyTips.preferredHeight = 110;
                        break;
                }

                break;
            case ("Button_Mine"):
                builder.Append(GetString("Area damage dealt to all nearby enemies when the mine explodes"));
                PropertyTips.preferredWidth = 300;
                PropertyTips.preferredHeight = 60;
                break;
            case ("Button_Shock"):
                builder.Append(GetString("Enemy troops are stunned and unable to move or attack for this amount of time"));
                PropertyTips.preferredWidth = 300;
                PropertyTips.preferredHeight = 60;
                break;
            case ("Button_Capacity"):
                builder.Append(GetString("The amount of resources this building can hold before it stops producing more, and must be emptied"));
                PropertyTips.preferredWidth = 300;
                PropertyTips.preferredHeight = 90;
                break;
            case ("Button_GoldCapacity"):
                builder.Append(GetString("The amount of gold that this building can store"));
                PropertyTips.preferredWidth = 300;
                PropertyTips.preferredHeight = 60;
                break;
            case ("Button_WoodCapacity"):
                builder.Append(GetString("The amount of wood that this building can store"));
                PropertyTips.preferredWidth = 300;
                PropertyTips.preferredHeight = 60;
                break;
            case ("Button_StoneCapacity"):
                builder.Append(GetString("The amount of stone that this building can store"));
                PropertyTips.preferredWidth = 300;
                PropertyTips.preferredHeight = 60;
                break;
            case ("Button_IronCapacity"):
                builder.Append(GetString("The amount of iron that this building can store"));
                PropertyTips.preferredWidth = 300;
                PropertyTips.preferredHeight = 60;
                break;
            case ("Button_ProductionPerHour"):
                builder.Append(GetString("Production rate of this building"));
                PropertyTips.preferredWidth = 300;
                PropertyTips.preferredHeight = 60;
                break;
            case ("Button_Exp"):
                builder.Append(GetString("Experience Points you earn from finishing this upgrade"));
                PropertyTips.preferredWidth = 300;
                PropertyTips.preferredHeight = 60;
                break;
            case ("Button_Powder"):
                builder.Append(GetString("The sculptor sweeps up his workshop during the upgrade, collecting all the precious powder left from working with Power Stones!"));
                PropertyTips.preferredWidth = 300;
                PropertyTips.preferredHeight = 60;
                break;
            case ("Button_Radar"):
                builder.Append(GetString("Upgrading the Radar allows you to explore more of the resource base."));
                PropertyTips.preferredWidth = 300;
                PropertyTips.preferredHeight = 60;
                break;
            case ("Button_Protected"):
                builder.Append(GetString("This percentage of your resources outside the vault is safe from enemy raids"));
                PropertyTips.preferredWidth = 300;
                PropertyTips.preferredHeight = 60;
                break;
            default:
                break;
        }

        // The panel is sized to the tip's preferred width and its preferred height plus 22; the
        // same 22 is used again when positioning below.
        PropertyTips.transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(PropertyTips.preferredWidth, PropertyTips.preferredHeight + 22);

        // Property tips use Tips1 alone, so Tips2, which may still be active from an unlock tip,
        // is hidden.
        Tips1.lineSpacing = 1f;
        Tips1.text = builder.ToString();
        Tips1.gameObject.SetActive(true);
        Tips2.gameObject.SetActive(false);
        // 得到组件在layout里的坐标
        var pos = go.GetComponent<RectTransform>().anchoredPosition;
        
        // Places the panel 118 left of the row and raises it by 143 plus half the panel's height.
        // For example, a preferred height of 60 gives a height of 82 and a raise of 143 + 41 =
        // 184.
        PropertyTips.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(pos.x - 118, pos.y + 118+25 + (PropertyTips.preferredHeight + 22) / 2);

        PropertyTips.transform.parent.gameObject.SetActive(true);
    }

    /// <summary>
    /// Reads the building id from the clicked object's name, which SetInfo set to the type id, and
    /// returns when the name is not a number.
    /// </summary>
    private void OnBuildButtonClick()
    {
        var go = EventSystem.current.currentSelectedGameObject;
        int buildId;
        if (!int.TryParse(go.name, out buildId))
        {
            return;
        }
        // Unlock tips use a fixed 200 by 92 layout and a 200 by 114 panel, with the building's
        // localized name in Tips1 and its summary in Tips2.
        PropertyTips.preferredWidth = 200;
        PropertyTips.preferredHeight = 92;
        PropertyTips.transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 92 + 22);

        Tips1.text = GetString(NetworkDataAcquisition.BuildingsConfigs[buildId].Name);
        Tips1.gameObject.SetActive(true);
        Tips2.text = GetString(NetworkDataAcquisition.BuildingsConfigs[buildId].Summary);
        Tips2.gameObject.SetActive(true);
        // The button's anchored position is taken through Unlock's transform into world space and
        // back into Root's local space before the panel is placed.
        var pos = Root.InverseTransformPoint(Unlock.TransformPoint(go.GetComponent<RectTransform>().anchoredPosition));

        // Shifts the panel left by its preferred width and up by 102 from the converted button
        // position.
        PropertyTips.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(pos.x - PropertyTips.preferredWidth, pos.y + 102);

        PropertyTips.transform.parent.gameObject.SetActive(true);
    }

    private void OnEnable()
    {
        // Blocks island gestures whenever the dialog becomes active, whichever caller activated
        // it.
        Islands.IslandsGestureDisabled = true;
    }

    private void OnDisable()
    {
        // Sets the flag to false on deactivation, whatever its value was before the dialog opened.
        Islands.IslandsGestureDisabled = false;
    }

}
