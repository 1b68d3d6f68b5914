/*
 * Fills and shows a building info panel for one InteractController. The panel shows a caption,
 * level, description and icon, plus a row of property buttons drawn from one of six attribution
 * layers, picked by the building's group and type. SetInfo builds the layer list on its first call
 * and wires every button in it to OnButtonClick. It then activates a layer through
 * ActiveAttributionLayer and writes parallel label, icon, value and name arrays into that layer
 * through SetButtonInfo. The button names written there are what OnButtonClick switches on to
 * choose the tooltip text and size before placing the tooltip beside the clicked button.
 * InitSprite must run before SetInfo, because every branch reads LogoPaths. Island gestures stay
 * disabled while the panel is active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A MonoBehaviour whose UI references and sprites are assigned in the Inspector. Its public click
/// handlers are meant to be hooked to UI events.
/// </summary>
public class InfoCanvasController : MonoBehaviour
{
    /// <summary>
    /// Keys for the LogoPaths sprite map and the ButtonNames map. Gold, Wood, Stone, Iron and Exp
    /// have sprites but no ButtonNames entry, so branches that need those rows use literal button
    /// names instead.
    /// </summary>
    public enum LogoType
    {
        Hp = 0,
        Cure = 1,
        Damage = 2,
        Speed = 3,
        Space = 4,
        Range = 5,
        TranningTime = 6,
        Gold = 7,
        Wood = 8,
        Stone = 9,
        Iron = 10,
        Protect = 11,
        Statue = 12,
        Powder = 13,
        Radar = 14,
        Exp = 15,
        Energy = 16,
        Shock = 17
    }

    /// <summary>
    /// Header texts and the icon, rewritten on every SetInfo call.
    /// </summary>
    public Text Caption;
	    public Text Level;
    public Text Description;
    public Image Icon;

    /// <summary>
    /// Become _attributionLayers[0..5] in this order. Callers pair layer N with arrays of N
    /// entries, and SetButtonInfo indexes those arrays by child position, so a layer must not have
    /// more children than the arrays passed with it.
    /// </summary>
    public Transform AttributionLayer1;
    public Transform AttributionLayer2;
    public Transform AttributionLayer3;
    public Transform AttributionLayer4;
    public Transform AttributionLayer5;
    public Transform AttributionLayer6;

    /// <summary>
    /// Its preferred width and height set the tooltip size. Its parent is the tooltip container
    /// that is resized, moved, shown and hidden, and its first child holds the tooltip Text.
    /// </summary>
    public LayoutElement PropertyDescriptionBackground;
    /// <summary>
    /// Found on the first SetInfo call, so it stays null until then; OnButtonClick checks for that.
    /// </summary>
    Text _propertyDescription;

    /// <summary>
    /// Built once in SetInfo. The vault branches index into it by a count of nonzero capacities
    /// instead of naming a layer.
    /// </summary>
    List<GameObject> _attributionLayers;
    /// <summary>
    /// The layer last shown by ActiveAttributionLayer. SetButtonInfo writes into it, so a layer
    /// must be activated before its rows are filled.
    /// </summary>
    GameObject _activedLayer;
    /// <summary>
    /// The building currently shown. GetLogoType and OnButtonClick read its Properties, so they
    /// depend on SetInfo having run.
    /// </summary>
    InteractController _controller;

    #region Sprites
    /// <summary>
    /// Used through LogoPaths, except spriteIronMine, which is only used directly as the header
    /// icon for type 1000004.
    /// </summary>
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
    /// Null until InitSprite runs; indexing it before then throws.
    /// </summary>
    Dictionary<LogoType, Sprite> LogoPaths;
    /// <summary>
    /// These strings become button GameObject names in SetButtonInfo and must match the case labels
    /// in OnButtonClick for a description to appear.
    /// </summary>
    static readonly Dictionary<LogoType, string> ButtonNames = new Dictionary<LogoType, string>()
    {
        {LogoType.Hp, "Button_HP"},
		{LogoType.Cure, "Button_Cure"},
        {LogoType.Damage, "Button_Damage"},
        {LogoType.Range, "Button_Range"},
        {LogoType.Space, "Button_Space"},
        {LogoType.Speed, "Button_Speed"},
        {LogoType.TranningTime, "Button_TranningTime"},
        {LogoType.Protect, "Button_Protected"},
        {LogoType.Statue, "Button_Statue"},
        {LogoType.Powder, "Button_Powder"},
        {LogoType.Radar, "Button_Radar"},
        {LogoType.Energy, "Button_Energy"},
        {LogoType.Shock, "Button_Shock"}
    };
    #endregion

    /// <summary>
    /// Builds LogoPaths from the Inspector sprites and replaces any earlier map. Shock is mapped to
    /// the same sprite as TranningTime.
    /// </summary>
    public void InitSprite()
    {
        LogoPaths = new Dictionary<LogoType, Sprite>()
        {
            {LogoType.Hp, this.spriteHP},
			{LogoType.Cure, spriteCure},
            {LogoType.Damage, this.spriteDamage},
            {LogoType.Range, this.spriteRange},
            {LogoType.Space, this.spriteSpace},
            {LogoType.Speed, this.spriteSpeed},
            {LogoType.TranningTime, this.spriteTranningTime},
            {LogoType.Protect, this.spriteProtect},
            {LogoType.Statue, this.spriteStatue},
            {LogoType.Powder, this.spritePowder},
            {LogoType.Radar, this.spriteRadar},
            {LogoType.Gold, this.spriteGold},
            {LogoType.Wood, this.spriteWood},
            {LogoType.Stone, this.spriteStone},
            {LogoType.Iron, this.spriteIron},
            {LogoType.Exp, this.spriteExp},
            {LogoType.Energy, this.spriteEnergy},
            {LogoType.Shock, this.spriteTranningTime}
        };
    }

    #region 建筑信息信息
    /// <summary>
    /// Fetched from the main camera on the first SetInfo call. Only the landing-craft branch reads
    /// it, to get the logged-on user's troops.
    /// </summary>
    Islands _islands;
    /// <summary>
    /// Runs in this order: block gestures, show the panel, do the one-time setup, fill the header
    /// and icon, then choose and fill a property layer. Groups other than defensive, economy and
    /// support, and support types with no case, leave the layers as the previous call left them.
    /// </summary>
    public void SetInfo(InteractController controller)
    {
        if (_islands == null)
        {
            _islands = Camera.main.GetComponent<Islands>();
        }
        // OnEnable also sets this flag, but OnEnable does not run when the panel is already
        // active, so setting it here keeps gestures blocked in that case too.
        Islands.IslandsGestureDisabled = true;
        gameObject.SetActive(true);
        _controller = controller;
        #region 子菜单设置
        // The null guard keeps listeners from being added again on later calls, which would make
        // OnButtonClick run several times per click.
        if (_attributionLayers == null)
        {
            _attributionLayers = new List<GameObject>()
            {
                AttributionLayer1.gameObject,
                AttributionLayer2.gameObject,
                AttributionLayer3.gameObject,
                AttributionLayer4.gameObject,
                AttributionLayer5.gameObject,
                AttributionLayer6.gameObject
            };
            foreach (GameObject layer in _attributionLayers)
            {
                foreach (Transform button in layer.transform)
                {
                    // Every direct child of every layer needs a Button component. The lambda
                    // ignores which button fired; OnButtonClick finds it through the EventSystem's
                    // current selection.
                    button.gameObject.GetComponent<Button>().onClick.AddListener(() => { OnButtonClick(); });
                }
            }
            // The tooltip Text is taken as the first child of the description background.
            _propertyDescription = PropertyDescriptionBackground.transform.GetChild(0).GetComponent<Text>();
        }
        #endregion

        Caption.text = GetString(_controller.Properties.Name);
        // The localized format string receives the level number, so a translation must keep the
        // {0} placeholder.
        Level.text = string.Format(GetString("Level {0}"), _controller.Properties.Level);
        Description.text = GetString(_controller.Properties.Description);
        // Type 1000004 always uses spriteIronMine. Other types use the controller's icon and fall
        // back to the build image list below when that icon is null.
        Icon.sprite = controller.Properties.Type == 1000004 ? spriteIronMine : _controller.Icon;
        if (Icon.sprite == null)
        {
            // Looks for a child of the build image list named with the type number, such as
            // "1000001". That child must exist and carry an Image.
            Icon.sprite = HomeIslands.BuildImageList.transform.FindChild(_controller.Properties.Type.ToString()).gameObject.GetComponent<Image>().sprite;
        }
        // Native size comes first so that preferredWidth below reflects the sprite's own width.
        Icon.SetNativeSize();
        if (controller.Properties.Type == 1000017 || controller.Properties.Type == 1000015)
        {
            Icon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }
        else
        {
            // A 512-wide sprite scales by 0.25 and shows 128 wide; a 300-wide sprite scales by 0.5
            // and shows 150 wide. Types 1000017 and 1000015 keep full scale.
            Icon.transform.localScale = Icon.preferredWidth >= 400 ? new Vector3(0.25f, 0.25f, 1.0f) : new Vector3(0.5f, 0.5f, 1.0f) ;
        }
        switch (_controller.Properties.Group)
        {
            case TypeManager.ItemGroup.DefensiveBuilding:
                switch (_controller.Properties.Type)
                {
                    // One damage row whose value comes from the server building config rather than
                    // from Properties. The type number is the key for both BuildingsConfigs and
                    // ArmoryTechnologies.
                    case 12000000:
                    case 12000001:
                        ActiveAttributionLayer(AttributionLayer1);
                        var propsGround = new[] { GetString("Damage") };
                        var propsIconsGround = new[] { LogoPaths[LogoType.Damage] };
                        var level = _controller.Properties.Type;
                        var config = NetworkDataAcquisition.BuildingsConfigs[level];
                        // Config levels are indexed from zero, so a stored level of 3 reads
                        // Levels[2]. A stored level of 0 would give index -1.
                        var serverLevel = NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[level].Level - 1;
                        var valuesGround = new[] { config.Levels[serverLevel].DamagePerShoot.ToString(CultureInfo.InvariantCulture) };
                        // A literal name, because ButtonNames has no mine entry; OnButtonClick has
                        // a Button_Mine case.
                        var namesGround = new[] { "Button_Mine" };
                        SetButtonInfo(propsGround, propsIconsGround, valuesGround, namesGround);
                        break;
					// Three rows: health, damage per second, and stun time followed by the
					// localized seconds suffix.
					case 1000049:
						ActiveAttributionLayer (AttributionLayer3);
						string[] Props = { GetString ("Health"), GetString ("Damage per second"), GetString ("Shock duration") };
						Sprite[] PropsIcons = { LogoPaths [LogoType.Hp], LogoPaths [LogoType.Damage], LogoPaths [LogoType.Shock] };
						string[] Values = { _controller.Properties.Hp.ToString (CultureInfo.InvariantCulture), _controller.Properties.DamagePerSecond.ToString (CultureInfo.InvariantCulture), _controller.Properties.StunTime.ToString (CultureInfo.InvariantCulture) + " " + GetString ("s") };
						string[] Names = { ButtonNames [LogoType.Hp], ButtonNames [LogoType.Damage], ButtonNames [LogoType.Shock] };
						SetButtonInfo (Props, PropsIcons, Values, Names);
						break;

                    default:
                        // Every other defensive type gets two rows, health and damage per second,
                        // both taken from Properties.
                        ActiveAttributionLayer(AttributionLayer2);
                        var props = new[] { GetString("Health"), GetString("Damage per second") };
                        var propsIcons = new[] { LogoPaths[LogoType.Hp], LogoPaths[LogoType.Damage] };
                        var value = new[] { _controller.Properties.Hp.ToString(CultureInfo.InvariantCulture), _controller.Properties.DamagePerSecond.ToString(CultureInfo.InvariantCulture) };
                        var name = new[] { ButtonNames[LogoType.Hp], ButtonNames[LogoType.Damage] };
                        SetButtonInfo(props, propsIcons, value, name);
                        break;
                }
                break;
            case TypeManager.ItemGroup.EconomyBuilding:
                switch (_controller.Properties.Type)
                {
                    case 1000001:
                    case 1000002:
                    case 1000003:
                    case 1000004:
                        // Producer types get three rows: health from MaxHp, storage capacity and
                        // hourly output. Both resource icons come from GetLogoType, which maps
                        // these four types to gold, wood, stone and iron.
                        ActiveAttributionLayer(AttributionLayer3);
                        string[] Props = { GetString("Health"), GetString("Storage capacity"), string.Format(GetString("{0} per hour"), GetString("Gold")) };
                        Sprite[] PropsIcons = { LogoPaths[LogoType.Hp], LogoPaths[GetLogoType()], LogoPaths[GetLogoType()] };
                        string[] Values = { _controller.Properties.MaxHp.ToString(CultureInfo.InvariantCulture), _controller.Properties.GoldCapacity.ToString(), _controller.Properties.GoldPerHour.ToString() };
                        string[] Names = { ButtonNames[LogoType.Hp], "Button_Capacity", "Button_ProductionPerHour" };
                        // The first nonzero capacity, checked in the order gold, wood, stone,
                        // iron, decides the label and values. With GoldCapacity 0 and WoodCapacity
                        // 500, the rows read "Wood per hour", 500 and WoodPerHour. If all are
                        // zero, the iron branch shows IronCapacity.
                        if (_controller.Properties.GoldCapacity != 0)
                        {
                            Props[2] = string.Format(GetString("{0} per hour"), GetString("Gold"));
                            Values[1] = _controller.Properties.GoldCapacity.ToString();
                            Values[2] = _controller.Properties.GoldPerHour.ToString();
                        }
                        else if (_controller.Properties.WoodCapacity != 0)
                        {
                            Props[2] = string.Format(GetString("{0} per hour"), GetString("Wood"));
                            Values[1] = _controller.Properties.WoodCapacity.ToString();
                            Values[2] = _controller.Properties.WoodPerHour.ToString();
                        }
                        else if (_controller.Properties.StoneCapacity != 0)
                        {
                            Props[2] = string.Format(GetString("{0} per hour"), GetString("Stone"));
                            Values[1] = _controller.Properties.StoneCapacity.ToString();
                            Values[2] = _controller.Properties.StonePerHour.ToString();
                        }
                        else
                        {
                            Props[2] = string.Format(GetString("{0} per hour"), GetString("Iron"));
                            Values[1] = _controller.Properties.IronCapacity.ToString();
                            Values[2] = _controller.Properties.IronPerHour.ToString();
                        } 
                        SetButtonInfo(Props, PropsIcons, Values, Names);
                        break;
                    case 1000009:
                        // The vault shows a health row, a row per nonzero capacity and a final
                        // protected-percentage row.
                        var vaultNames = new List<string>()
						{
							"Button_ProtectedGoldCapacity",
							"Button_ProtectedWoodCapacity",
							"Button_ProtectedStoneCapacity",
							"Button_ProtectedIronCapacity"
						};
                        var vaultLogos = new List<Sprite>()
						{
							LogoPaths[LogoType.Gold],
							LogoPaths[LogoType.Wood],
							LogoPaths[LogoType.Stone],
							LogoPaths[LogoType.Iron]
							
						};
                        var capContainer = new List<int>() {_controller.Properties.GoldCapacity,_controller.Properties.WoodCapacity, _controller.Properties.StoneCapacity, _controller.Properties.IronCapacity };
                        // extraCap is 0 to 4. With two nonzero capacities, extraCap is 2, so index
                        // 3 (AttributionLayer4) is shown and four rows are filled.
                        var extraCap = capContainer.Count(c => c != 0);
                        ActiveAttributionLayer(_attributionLayers[extraCap + 1].transform);
                        var stringVault = new string[extraCap + 2];
                        var spriteVault = new Sprite[extraCap + 2];
                        var strVlt = new string[extraCap + 2];
                        var strVltNames = new string[extraCap + 2];
                        for (int i = 0; i < stringVault.Length; i++)
                        {
                            // Row 0 is health and the last row is the protection percentage. Each
                            // middle row i takes entry i-1 of the gold, wood, stone, iron lists,
                            // in list order.
                            if (i == 0)
                            {
                                stringVault[i] = GetString("Health");
                                spriteVault[i] = LogoPaths[LogoType.Hp];
                                strVlt[i] = _controller.Properties.MaxHp.ToString(CultureInfo.InvariantCulture);
                                strVltNames[i] = ButtonNames[LogoType.Hp];
                            }
                            else if(i == stringVault.Length - 1)
                            {
                                stringVault[i] = GetString("Protected");
                                spriteVault[i] = LogoPaths[LogoType.Protect];
                                // A Protected value of 0.5 becomes "50%".
                                strVlt[i] = _controller.Properties.Protected * 100 + "%";
                                // Replaces the header description set earlier, substituting the
                                // percentage for the "xx%" placeholder in the localized text.
                                Description.text = GetString(_controller.Properties.Description).Replace("xx%", strVlt[strVlt.Length - 1]);
                                strVltNames[i] = ButtonNames[LogoType.Protect];
                            }
                            else
                            {
                                stringVault[i] = GetString("Storage capacity");
                                spriteVault[i] = vaultLogos[i - 1];
                                strVlt[i] = capContainer[i - 1].ToString();
                                strVltNames[i] = vaultNames[i - 1];
                            }
                        }
                        SetButtonInfo(stringVault, spriteVault, strVlt, strVltNames);
                        break;
                    default:
                        // Other economy types get two rows: health and one storage capacity.
                        ActiveAttributionLayer(AttributionLayer2);
                        var propsDefault = new[] { GetString("Health"), GetString("Storage capacity") };
                        // The icon comes from the type through GetLogoType, while the value and
                        // button name below come from the first nonzero capacity.
                        var propsIconsDefault = new[] { LogoPaths[LogoType.Hp], LogoPaths[GetLogoType()] };
                        // The empty name is always replaced by one of the four branches below.
                        var nameDefault = new[] { ButtonNames[LogoType.Hp], string.Empty };
                        string[] valuesDefault;
                        if (_controller.Properties.GoldCapacity != 0)
                        {
                            valuesDefault = new[] { _controller.Properties.MaxHp.ToString(CultureInfo.InvariantCulture), _controller.Properties.GoldCapacity.ToString() };
                            nameDefault[1] = "Button_GoldCapacity";
                        }
                        else if (_controller.Properties.WoodCapacity != 0)
                        {
                            valuesDefault = new[] { _controller.Properties.MaxHp.ToString(CultureInfo.InvariantCulture), _controller.Properties.WoodCapacity.ToString() };
                            nameDefault[1] = "Button_WoodCapacity";
                        }
                        else if (_controller.Properties.StoneCapacity != 0)
                        {
                            valuesDefault = new[] { _controller.Properties.MaxHp.ToString(CultureInfo.InvariantCulture), _controller.Properties.StoneCapacity.ToString() };
                            nameDefault[1] = "Button_StoneCapacity";
                        }
                        else
                        {
                            valuesDefault = new[] { _controller.Properties.MaxHp.ToString(CultureInfo.InvariantCulture), _controller.Properties.IronCapacity.ToString() };
                            nameDefault[1] = "Button_IronCapacity";
                        }
                        SetButtonInfo(propsDefault, propsIconsDefault, valuesDefault, nameDefault);
                        break;
                }
                break;
            case TypeManager.ItemGroup.SupportBuilding:
                switch (_controller.Properties.Type)
                {
                    case 1000011:
                        // Two rows: health from Hp and the maximum statue count.
                        ActiveAttributionLayer(AttributionLayer2);
                        var props = new[] { GetString("Health"), GetString("Max statues:") };
                        var propsIcons = new[] { LogoPaths[LogoType.Hp], LogoPaths[LogoType.Statue] };
                        var value = new[] { _controller.Properties.Hp.ToString(CultureInfo.InvariantCulture), _controller.Properties.StatuesCapcity.ToString() };
                        var name = new[] { ButtonNames[LogoType.Hp], ButtonNames[LogoType.Statue] };
                        SetButtonInfo(props, propsIcons, value, name);
                        break;
                    case 1000017:
                        // One row showing used versus total troop space for this landing craft,
                        // written as "used/capacity".
                        ActiveAttributionLayer(AttributionLayer1);
                        var craftProps = new[] { GetString("Troop capacity") };
                        var craftPropsIcons = new[] { LogoPaths[LogoType.Space] };
                        var spaceValue = 1;
                        var troopLevel = -1;
                        var troopAmount = 0;
                        // With no troops stored at LandingCraftIndex, troopLevel stays -1 and
                        // troopAmount stays 0, so the row reads "0/" plus the capacity.
                        if (_islands._logonUser.Troops.AvailableTroops.ContainsKey(controller.Properties.LandingCraftIndex))
                        {
                            troopLevel = _islands._logonUser.Troops.AvailableTroops[controller.Properties.LandingCraftIndex].Type;
                            troopAmount = _islands._logonUser.Troops.AvailableTroops[controller.Properties.LandingCraftIndex].Amount;
                        }
                        // Turns the stored troop type into space per unit. Types not listed keep
                        // the default of 1. For example, 5 units of type 2000004 (space 3) with
                        // capacity 20 give "15/20".
                        switch (troopLevel)
                        {
                            case 2000001:
                                spaceValue = 1;
                                break;
                            case 2000003:
                                spaceValue = 2;
                                break;
                            case 2000004:
                                spaceValue = 3;
                                break;
                            case 2000002:
                                spaceValue = 4;
                                break;
                            case 2000006:
                                spaceValue = 5;
                                break;
                            case 2000005:
                                spaceValue = 8;
                                break;
                        }
                        var craftValues = new[] { (troopAmount * spaceValue) + "/" +_controller.Properties.TroopsCapacity };
                        var craftNames = new[] { ButtonNames[LogoType.Space] };
                        SetButtonInfo(craftProps, craftPropsIcons, craftValues, craftNames);
                        break;
                    case 1000015:
                        // One energy row, labelled with a colon after the localized word.
                        ActiveAttributionLayer(AttributionLayer1);
                        var proEnergyUnitProps = new[] { GetString("Energy") + ":" };
                        var proEnergyUnitPropsIcons = new[] { LogoPaths[LogoType.Energy] };
                        var proEnergyUnitValue = new[] { _controller.Properties.EnergyCapacity.ToString() };
                        var proEnergyUnitName = new[] { ButtonNames[LogoType.Energy] };
                        SetButtonInfo(proEnergyUnitProps, proEnergyUnitPropsIcons, proEnergyUnitValue, proEnergyUnitName);
                        break;
					case 1000010:
						// One health row, read from Hp.
						ActiveAttributionLayer(AttributionLayer1);
						var cannonProps = new[] { GetString("Health") };
						var cannonPropsIcons = new[] { LogoPaths[LogoType.Hp] };
						var cannonValue = new[] { _controller.Properties.Hp.ToString(CultureInfo.InvariantCulture) };
						var cannonName = new[] { ButtonNames[LogoType.Hp] };
						SetButtonInfo(cannonProps, cannonPropsIcons, cannonValue, cannonName);
						break;
                    case 1000000:
                        // Like the vault, but with no protection row: health plus one row per
                        // nonzero capacity, on layer index extraCap. With all four nonzero this is
                        // index 4 (AttributionLayer5) with five rows; with none it is
                        // AttributionLayer1 with health only.
                        var vaultNames = new List<string>()
						{
							"Button_GoldCapacity",
							"Button_WoodCapacity",
							"Button_StoneCapacity",
							"Button_IronCapacity"
						};
                        var vaultLogos = new List<Sprite>()
						{
							LogoPaths[LogoType.Gold],
							LogoPaths[LogoType.Wood],
							LogoPaths[LogoType.Stone],
							LogoPaths[LogoType.Iron]
						};
                        var capContainer = new List<int>() {_controller.Properties.GoldCapacity,_controller.Properties.WoodCapacity, _controller.Properties.StoneCapacity, _controller.Properties.IronCapacity };
                        var extraCap = capContainer.Count(c => c != 0);
                        ActiveAttributionLayer(_attributionLayers[extraCap].transform);
                        var stringVault = new string[extraCap + 1];
                        var spriteVault = new Sprite[extraCap + 1];
                        var strVlt = new string[extraCap + 1];
                        var strVltNames = new string[extraCap + 1];
                        for (int i = 0; i < stringVault.Length; i++)
                        {
                            if (i == 0)
                            {
                                stringVault[i] = GetString("Health");
                                spriteVault[i] = LogoPaths[LogoType.Hp];
                                strVlt[i] = _controller.Properties.MaxHp.ToString(CultureInfo.InvariantCulture);
                                strVltNames[i] = ButtonNames[LogoType.Hp];
                            }
                            else
                            {
                                stringVault[i] = GetString("Storage capacity");
                                spriteVault[i] = vaultLogos[i - 1];
                                strVlt[i] = capContainer[i - 1].ToString();
                                strVltNames[i] = vaultNames[i - 1];
                            }
                        }
                        SetButtonInfo(stringVault, spriteVault, strVlt, strVltNames);
                        break;
                    case 1000018:
                    case 1000025:
                    {
                        ActiveAttributionLayer(AttributionLayer1);
                        var healthProps = new[] {GetString("Health")};
                        var healthPropsIcons = new[] {LogoPaths[LogoType.Hp]};
                        var healthValues = new[] {_controller.Properties.MaxHp.ToString(CultureInfo.InvariantCulture)};
                        var healthNames = new[] {ButtonNames[LogoType.Hp]};
                        SetButtonInfo(healthProps, healthPropsIcons, healthValues, healthNames);
                        break;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Shows the matching layer, hides the other five and records it in _activedLayer. A transform
    /// that is not one of the six hides them all and leaves _activedLayer unchanged.
    /// </summary>
    void ActiveAttributionLayer(Transform layer)
    {
        foreach (GameObject at in _attributionLayers)
        {
            if (at == layer.gameObject)
            {
                at.gameObject.SetActive(true);
                _activedLayer = at;
            }
            else
            {
                at.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Walks the active layer's children in hierarchy order, using the child position as the array
    /// index. Inside each button, child 0 gets the label text, child 1 the icon sprite and child 2
    /// the value text; any further children are left alone.
    /// </summary>
    void SetButtonInfo(string[] props, Sprite[] icons, string[] values, string[] names)
    {
        var count = 0;
        foreach (Transform obj in _activedLayer.transform)
        {
            var child = 0;
            // The button's name is overwritten on every fill, because OnButtonClick picks the
            // tooltip from this name.
            obj.name = names[count];
            foreach (Transform item in obj)
            {
                switch (child)
                {
                    case 0:
                        item.gameObject.GetComponent<Text>().text = props[count];
                        break;
                    case 1:
                        item.gameObject.GetComponent<Image>().sprite = icons[count];
                        break;
                    case 2:
                        item.gameObject.GetComponent<Text>().text = values[count];
                        break;
                }
                child++;
            }
            count++;
        }
    }

    /// <summary>
    /// Maps types in pairs to a resource icon; for example, 1000002 and 1000006 give Wood. Any
    /// other type falls back to Gold.
    /// </summary>
    LogoType GetLogoType()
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
            default:
                return LogoType.Gold;
        }
    }
    #endregion

    /// <summary>
    /// Localization keys are the English source strings passed in.
    /// </summary>
    string GetString(string str)
    {
        return DDayLocalization.GetString(str);
    }

    /// <summary>
    /// Builds the tooltip for the button just clicked. It chooses the text and preferred size from
    /// the button's name, sizes the container to match, fills the text, then places the tooltip
    /// relative to the button and shows it.
    /// </summary>
    void OnButtonClick()
    {
        // Relies on the EventSystem having selected the clicked button, whose name SetButtonInfo
        // set.
        GameObject button = EventSystem.current.currentSelectedGameObject;
        string propertyDesc = string.Empty;
        switch (button.name)
        {
            #region 子菜单面板按钮监听事件
            case "Button_HP":
                {
                    propertyDesc = GetString("Health is the amount of damage this building can absorb before it is destroyed");
                    PropertyDescriptionBackground.preferredWidth = 300f;
                    PropertyDescriptionBackground.preferredHeight = 60f;
                    break;
                }
            case "Button_Space":
                {
					propertyDesc = GetString("Total space on dropship. Check troop info to see how much space each troop type takes up");
                    PropertyDescriptionBackground.preferredWidth = 300f;
                    PropertyDescriptionBackground.preferredHeight = 90f;
                    break;
                }
            case "Button_Energy":
                {
					propertyDesc = GetString("Airship energy at the beginning of each battle. Artillery and other Airship abilities use energy, destroying enemy targets gives back energy");
					PropertyDescriptionBackground.preferredWidth = 300f;
                    PropertyDescriptionBackground.preferredHeight = 120f;
                    break;
                }
            // The base text is damage per shot and time between shots, each formatted to one
            // decimal with a trailing ".0" removed. Some types then add to it or replace it, and
            // each case sets a height to fit its text.
            case "Button_Damage":
                {
                    var descBuilder = new StringBuilder();

                    descBuilder.AppendLine(GetString("Damage per shot:"));
                    var strDamagePerShot = _controller.Properties.DamagePerShoot.ToString("F1", CultureInfo.InvariantCulture);
                    // For example, 12 formats as "12.0" and becomes "12", while 1.5 stays "1.5".
                    strDamagePerShot = strDamagePerShot.EndsWith(".0") ? strDamagePerShot.Remove(strDamagePerShot.Length - 2, 2) : strDamagePerShot;
                    descBuilder.AppendLine(strDamagePerShot);
                    descBuilder.AppendLine();

                    descBuilder.AppendLine(GetString("Time between shots:"));
                    var strAttackSpeed = _controller.Properties.AttackSpeed.ToString("F1", CultureInfo.InvariantCulture);
                    strAttackSpeed = strAttackSpeed.EndsWith(".0") ? strAttackSpeed.Remove(strAttackSpeed.Length - 2, 2) : strAttackSpeed;
                    descBuilder.AppendLine(strAttackSpeed + " " + GetString("s"));
                    switch (_controller.Properties.Type)
                    {
                        // Starts over with a fresh builder, showing a fixed 0.35 s interval and a
                        // reload note for 6 shots and 5 seconds instead of AttackSpeed.
                        case 1000023:
                            {
                                descBuilder = new StringBuilder();
                                descBuilder.AppendLine(GetString("Damage per shot:"));
                                strDamagePerShot = _controller.Properties.DamagePerShoot.ToString("F1", CultureInfo.InvariantCulture);
                                strDamagePerShot = strDamagePerShot.EndsWith(".0") ? strDamagePerShot.Remove(strDamagePerShot.Length - 2, 2) : strDamagePerShot;
                                descBuilder.AppendLine(strDamagePerShot);
                                descBuilder.AppendLine();

                                descBuilder.AppendLine(GetString("Time between shots:"));
                                descBuilder.AppendLine("0.35 " + GetString("s"));
                                descBuilder.AppendLine();
                                descBuilder.AppendLine(GetString("Can hit multiple targets"));
                                descBuilder.AppendLine();
                                descBuilder.AppendLine(string.Format(GetString("After {0} shots, has to reload for {1} seconds"), 6, 5));
                                PropertyDescriptionBackground.preferredWidth = 300f;
                                PropertyDescriptionBackground.preferredHeight = 180f;
                                break;
                            }
                        // Discards the base text and reuses strDamagePerShot to hold the formatted
                        // total afterburn damage.
                        case 1000024:
                            {
                                descBuilder = new StringBuilder();
                                descBuilder.AppendLine(GetString("Sets targets on fire"));
                                descBuilder.AppendLine();
                                descBuilder.AppendLine(GetString("Extra burning damage over 5 seconds:"));
                                strDamagePerShot = _controller.Properties.TotalAfterBurnDamage.ToString("F1", CultureInfo.InvariantCulture);
                                strDamagePerShot = strDamagePerShot.EndsWith(".0") ? strDamagePerShot.Remove(strDamagePerShot.Length - 2, 2) : strDamagePerShot;
                                descBuilder.AppendLine(strDamagePerShot);
                                PropertyDescriptionBackground.preferredWidth = 300f;
                                PropertyDescriptionBackground.preferredHeight = 120f;
                                break;
                            }
                        // Adds to the base text and widens the tooltip to 380 for the longer
                        // accuracy note.
                        case 1000022:
                            {
                                descBuilder.AppendLine();
                                descBuilder.AppendLine(GetString("Can hit multiple targets"));
                                descBuilder.AppendLine();
                                descBuilder.AppendLine(GetString("All shots might not hit, so damage per second is approximate. Accuracy improves as targets get closer."));
                                PropertyDescriptionBackground.preferredWidth = 380f;
                                PropertyDescriptionBackground.preferredHeight = 200f;
                                break;
                            }
                        // Adds only the multi-target line to the base text.
                        case 1000021:
                        case 1000049:
                            {
                                descBuilder.AppendLine();
                                descBuilder.AppendLine(GetString("Can hit multiple targets"));
                                PropertyDescriptionBackground.preferredWidth = 300f;
                                PropertyDescriptionBackground.preferredHeight = 150f;
                                break;
                            }
                        default:
                            PropertyDescriptionBackground.preferredWidth = 300f;
                            PropertyDescriptionBackground.preferredHeight = 110f;
                            break;
                    }
                    propertyDesc = descBuilder.ToString();
                    break;
                }
            case "Button_Mine":
                {
                    propertyDesc = GetString("Area damage dealt to all nearby enemies when the mine explodes");
					PropertyDescriptionBackground.preferredWidth = 300f;
                    PropertyDescriptionBackground.preferredHeight = 60f;
                    break;
                }
			case "Button_Shock":
				{
					propertyDesc = GetString("Enemy troops are stunned and unable to move or attack for this amount of time");
					PropertyDescriptionBackground.preferredWidth = 300f;
					PropertyDescriptionBackground.preferredHeight = 60f;
					break;
				}
            case "Button_Capacity":
                {
					propertyDesc = GetString("The amount of resources this building can hold before it stops producing more, and must be emptied");
					PropertyDescriptionBackground.preferredWidth = 300f;
                    PropertyDescriptionBackground.preferredHeight = 90f;
                    break;
                }
            case "Button_GoldCapacity":
                {
					propertyDesc = GetString("The amount of gold that this building can store");
					PropertyDescriptionBackground.preferredWidth = 300f;
                    PropertyDescriptionBackground.preferredHeight = 60f;
                    break;
                }
            case "Button_WoodCapacity":
                {
					propertyDesc = GetString("The amount of wood that this building can store");
                    PropertyDescriptionBackground.preferredWidth = 300f;
                    PropertyDescriptionBackground.preferredHeight = 60f;
                    break;
                }
            case "Button_StoneCapacity":
                {
					propertyDesc = GetString("The amount of stone that this building can store");
					PropertyDescriptionBackground.preferredWidth = 300f;
                    PropertyDescriptionBackground.preferredHeight = 60f;
                    break;
                }
            case "Button_IronCapacity":
                {
					propertyDesc = GetString("The amount of iron that this building can store");
					PropertyDescriptionBackground.preferredWidth = 300f;
                    PropertyDescriptionBackground.preferredHeight = 60f;
                    break;
                }
            case "Button_ProductionPerHour":
                {
                    propertyDesc = GetString("Production rate of this building");
					PropertyDescriptionBackground.preferredWidth = 300f;
                    PropertyDescriptionBackground.preferredHeight = 60f;
                    break;
                }
            case "Button_Exp":
                {
                    propertyDesc = GetString("Experience Points you earn from finishing this upgrade");
					PropertyDescriptionBackground.preferredWidth = 300f;
                    PropertyDescriptionBackground.preferredHeight = 60f;
                    break;
                }
            case "Button_Powder":
                {
					propertyDesc = GetString("The sculptor sweeps up his workshop during the upgrade, collecting all the precious powder left from working with Power Stones!");
					PropertyDescriptionBackground.preferredWidth = 300f;
                    PropertyDescriptionBackground.preferredHeight = 60f;
                    break;
                }
            case "Button_Radar":
                {
					propertyDesc = GetString("Upgrading the Radar allows you to explore more of the resource base.");
					PropertyDescriptionBackground.preferredWidth = 300f;
                    PropertyDescriptionBackground.preferredHeight = 60f;
                    break;
                }
            case "Button_Protected":
                {
					propertyDesc = GetString("This percentage of your resources outside the vault is safe from enemy raids");
					PropertyDescriptionBackground.preferredWidth = 300f;
                    PropertyDescriptionBackground.preferredHeight = 60f;
                    break;
                }
            case "Button_ProtectedGoldCapacity":
                {
					propertyDesc = GetString("The amount of gold that cannot be stolen by the enemy");
					PropertyDescriptionBackground.preferredWidth = 300f;
                    PropertyDescriptionBackground.preferredHeight = 60f;
					break;
                }
            case "Button_ProtectedWoodCapacity":
                {
					propertyDesc = GetString("The amount of wood that cannot be stolen by the enemy");
					PropertyDescriptionBackground.preferredWidth = 300f;
                    PropertyDescriptionBackground.preferredHeight = 60f;
                    break;
                }
            case "Button_ProtectedStoneCapacity":
                {
					propertyDesc = GetString("The amount of stone that cannot be stolen by the enemy");
					PropertyDescriptionBackground.preferredWidth = 300f;
                    PropertyDescriptionBackground.preferredHeight = 60f;
                    break;
                }
            case "Button_ProtectedIronCapacity":
                {
					propertyDesc = GetString("The amount of stone that cannot be stolen by the enemy");
					PropertyDescriptionBackground.preferredWidth = 300f;
                    PropertyDescriptionBackground.preferredHeight = 60f;
                    break;
                }
            // A name with no case leaves the text empty and keeps the last preferred size, and the
            // tooltip is still shown.
            default:
                break;
            #endregion
        }
        // The container is the preferred size plus 22 in height; for example, 300 by 60 becomes
        // 300 by 82.
        PropertyDescriptionBackground.transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(PropertyDescriptionBackground.preferredWidth, PropertyDescriptionBackground.preferredHeight + 22);//转换后矩形含文字的总宽和总高
        // Null if SetInfo has never run; then only the container is resized and shown.
        if (_propertyDescription != null)
        {
			_propertyDescription.lineSpacing = 1.0f;
            _propertyDescription.text = propertyDesc;
            _propertyDescription.gameObject.SetActive(true);
        }
        // Passes the button's anchoredPosition through the root's InverseTransformPoint as if it
        // were a world point.
        var loPoiLocal = transform.root.InverseTransformPoint(button.GetComponent<RectTransform>().anchoredPosition); //获取该按钮的坐标
        // Adds fixed offsets and half the container height. A converted point of (10, 20) with
        // preferred height 60 puts the container at (517, 305).
        PropertyDescriptionBackground.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(loPoiLocal.x + 507, loPoiLocal.y + 244 + (PropertyDescriptionBackground.preferredHeight + 22) / 2);//将文字背景框平移至按钮位置
        PropertyDescriptionBackground.transform.parent.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hiding the panel fires OnDisable, which re-enables island gestures; the tooltip is hidden as
    /// well.
    /// </summary>
    public void OnCanvasClick()
    {
        this.gameObject.SetActive(false);
        PropertyDescriptionBackground.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides only the tooltip and keeps the panel open.
    /// </summary>
    public void OnBackgroundClick()
    {
        PropertyDescriptionBackground.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Behaves the same as OnCanvasClick.
    /// </summary>
    public void OnButtonCloseClick()
    {
        this.gameObject.SetActive(false);
        PropertyDescriptionBackground.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Keeps island gestures blocked whenever the panel becomes active, including activations that
    /// do not go through SetInfo.
    /// </summary>
    void OnEnable()
    {
        Islands.IslandsGestureDisabled = true;
    }

    /// <summary>
    /// Lets island gestures work again whenever the panel is hidden by any path.
    /// </summary>
    void OnDisable()
    {
        Islands.IslandsGestureDisabled = false;
    }
}
