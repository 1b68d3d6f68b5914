/*
 * Shows one shared detail panel for an armory technology (a troop, an attack tool or a defensive
 * building) at the logged-in user's current level. Setup creates the panel from a prefab the first
 * time, rebuilds a sprite lookup, then calls SetInfo, which reads config and user data, fills the
 * texts and shows or hides stat rows by item group and type. OnPropertyClick later reads the type,
 * level and config that SetInfo stored to build a tooltip for the tapped stat, so SetInfo must run
 * first. Close and back hide the panel and report to the stored callback.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ArmoryDetailsCanvasContoller : MonoBehaviour
{
    #region Public Properties
    /// <summary>
    /// Its sprite is swapped per type from allNeedSpriteDic, and SetNativeSize resizes the image to
    /// each sprite.
    /// </summary>
    public Image Portrait;
    /// <summary>
    /// The parent of this element is the tooltip panel that gets toggled, while this element's
    /// preferred size sets the text area in OnPropertyClick.
    /// </summary>
    public LayoutElement PropertyTips;
    public Text TipsText;
    public Text Name;
    public Text Level;
    public Text Summary;
    public Text Details;
    //统状奖励加成
    public Text StatueBonus;
    /// <summary>
    /// Row visibility for Hp, DamagePerSecond and Damage is set on the grandparent object; the
    /// other stat rows use the parent.
    /// </summary>
    public Text Hp;
    public Text HpBuff;
    public Text UnitSize;
    public Text TrainingCost;
    public Text TrainingTime;
    public Text Speed;
    public Text AttackRange;
    public Text DamagePerSecond;
    public Text DamagePerSecondBuff;
    public Text Damage;
    public Text DamageBuff;
    public Text Heal;
    public Text Duration;
    /// <summary>
    /// These four objects swap between damage and healing wording: only Medic shows the healing
    /// pair.
    /// </summary>
    public GameObject DamagePerSecondLabel;
    public GameObject HealingPerSecondLabel;
    public GameObject DamagePerSecondLogo;
    public GameObject HealingPerSecondLogo;
    public LayoutElement PropertyTipsBackground;
    /// <summary>
    /// Filled in the inspector; sprite names become lookup keys, "&lt;type&gt;_3" for troops and
    /// "&lt;type&gt;" for other groups.
    /// </summary>
    public List<Sprite> AllNeedSpriteList = new List<Sprite>();
    #endregion

    #region Private Fields
    //界面实例
    private static GameObject _instanceOBJ;
    /// <summary>
    /// Static, so every Setup call reuses the one panel that was created first.
    /// </summary>
    private static ArmoryDetailsCanvasContoller _controller;
    /// <summary>
    /// _currentType through _faneConfig are set by SetInfo and read again by OnPropertyClick.
    /// </summary>
    private int _currentType;
    private int _currentLevel;
    private UserAllInfo _logonUser;
    private ArmoryTechnologyLevel _currentTechnology;
    private ArmoryTechnologyConfig _instance;
    private UserFaneConfig _faneConfig;
    private Action<bool> _callback;
    /// <summary>
    /// Zero means no position has been captured yet, so the Details position is stored only on the
    /// first SetInfo.
    /// </summary>
    private Vector3 oldVector = Vector3.zero;
    #endregion

    #region Event Call
    //字典
    private static Dictionary<string, Sprite> allNeedSpriteDic = new Dictionary<string, Sprite>();
    /// <summary>
    /// The close and back handlers call the callback before deactivating the panel, so the callback
    /// still runs before it is cleared here.
    /// </summary>
    private void OnDisable()
    {
        _callback = null;
    }
    #endregion

    #region Public Method
    /// <summary>
    /// Entry point: the type must be a key in both the armory configs and the user's technologies,
    /// or SetInfo throws.
    /// </summary>
    public static void Setup(int type, Action<bool> callback)
    {
        // Unity reports a destroyed object as null here, so a panel destroyed along with its scene
        // is created again.
        if (_instanceOBJ == null)
        {
            _instanceOBJ = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/New/ArmoryDetailsCanvas"), Vector3.zero, Quaternion.identity);
            _instanceOBJ.SetActive(true);
            _controller = _instanceOBJ.GetComponent<ArmoryDetailsCanvasContoller>();
        }

        if (allNeedSpriteDic == null)
        {

            allNeedSpriteDic = new Dictionary<string, Sprite>();
        }
        else
        {
            // Clearing before refilling keeps Add from throwing on keys left over from the
            // previous call.
            allNeedSpriteDic.Clear();
        }

        foreach (var spriteAssets in _controller.AllNeedSpriteList)
        {

            // Dictionary.Add throws ArgumentException if two sprites in the list share a name.
            allNeedSpriteDic.Add(spriteAssets.name, spriteAssets);

        }

        _controller.SetInfo(type, callback);
    }
    #endregion

    #region Input Methods
    /// <summary>
    /// Levels are stored from zero while user levels start at 1, so level 3 reads Levels[2] and a
    /// level of 0 would index -1 and throw.
    /// </summary>
    private void SetInfo(int type, Action<bool> callback)
    {
        _callback = callback;
        if (oldVector.Equals(Vector3.zero))
            oldVector = Details.rectTransform.position;

        _currentType = type;
        _instance = NetworkDataAcquisition.ArmoryTechnologyConfigs[type];

        _currentLevel = NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[type].Level;
        _currentTechnology = _instance.Levels[_currentLevel - 1];
        _faneConfig = NetworkDataAcquisition.LogonUserJson.UserFaneConfig;

        TypeManager.ItemGroup itemGroup = TypeManager.GetGroup(_currentType);

        // Hides any tooltip still open from an earlier display of the panel.
        PropertyTips.transform.parent.gameObject.SetActive(false);
        Name.text = DDayLocalization.GetString(_instance.Name);
        Level.text = string.Format(DDayLocalization.GetString("Level {0}"), _currentLevel);
        if (string.IsNullOrEmpty(_instance.Summary))
        {
            Summary.gameObject.SetActive(false);
        }
        else
        {
            Summary.text = DDayLocalization.GetString(_instance.Summary);
            Summary.gameObject.SetActive(true);
        }

        // Newlines become "&" before the localization lookup and go back as "\r\n" after it, so
        // "A\nB" is looked up as "A&B" and shown as "A\r\nB"; any "&" in the translated text also
        // becomes a line break.
        Details.text = DDayLocalization.GetString(_instance.Description.Replace("\n", "&")).Replace("&", "\r\n");

        switch (itemGroup)
        {
            case TypeManager.ItemGroup.Troops:

                // For type 5 the key is "5_3"; a missing sprite raises KeyNotFoundException.
                Portrait.sprite = allNeedSpriteDic[type + "_3"];
                Portrait.SetNativeSize();

                Hp.text = _currentTechnology.HitPoints.ToString(CultureInfo.InvariantCulture);
                Hp.transform.parent.parent.gameObject.SetActive(true);

                // The bonus is base health times the statue factor: 200 HP with a factor of 0.1
                // gives 20, shown as "+20.00" because "F" formats with two decimals in the
                // invariant culture.
                float hpBuff = _currentTechnology.HitPoints * _faneConfig.Buff(StatueType.AtkHP);
                // A factor of zero or less hides the bonus text, rather than showing "+0.00".
                if (hpBuff > 0)
                {
                    HpBuff.text = string.Format("+{0}", hpBuff.ToString("F", CultureInfo.InvariantCulture));
                    HpBuff.gameObject.SetActive(true);
                }
                else
                {
                    HpBuff.gameObject.SetActive(false);
                }

                UnitSize.text = _instance.UnitSize.ToString();
                UnitSize.transform.parent.gameObject.SetActive(true);

                TrainingCost.text = _currentTechnology.TrainingCost.ToString();
                TrainingCost.transform.parent.gameObject.SetActive(true);
                TrainingTime.text = Formatter.TimeToString(_instance.TrainingTime);
                TrainingTime.transform.parent.gameObject.SetActive(true);

                Speed.text = Formatter.MovementSpeedToString(_instance.MovementSpeed);
                Speed.transform.parent.gameObject.SetActive(true);
                AttackRange.text = Formatter.AttackRangeToString(_instance.AttackRange);
                AttackRange.transform.parent.gameObject.SetActive(true);

                //Damage Healing Label
                if (type == (int)TypeManager.TroopsType.Medic)
                {
                    DamagePerSecondLabel.SetActive(false);
                    HealingPerSecondLabel.SetActive(true);
                    DamagePerSecondLogo.SetActive(false);
                    HealingPerSecondLogo.SetActive(true);
                }
                else
                {
                    DamagePerSecondLabel.SetActive(true);
                    HealingPerSecondLabel.SetActive(false);
                    DamagePerSecondLogo.SetActive(true);
                    HealingPerSecondLogo.SetActive(false);
                }
                // FloorToInt drops the fraction, so a DPS of 12.7 shows as 12 while its bonus
                // keeps two decimals.
                DamagePerSecond.text = Mathf.FloorToInt(_currentTechnology.DamagePerSecond).ToString();
                DamagePerSecond.transform.parent.parent.gameObject.SetActive(true);

                float dpsBuff = _currentTechnology.DamagePerSecond * _faneConfig.Buff(StatueType.AtkDPS);
                if (dpsBuff > 0)
                {
                    DamagePerSecondBuff.text = string.Format("+{0}", dpsBuff.ToString("F", CultureInfo.InvariantCulture));
                    DamagePerSecondBuff.gameObject.SetActive(true);
                }
                else
                {
                    DamagePerSecondBuff.gameObject.SetActive(false);
                }

                // Troops never use the damage, heal or duration rows, so they are hidden here in
                // case a tool or building showed them earlier.
                Damage.transform.parent.parent.gameObject.SetActive(false);
                Heal.transform.parent.gameObject.SetActive(false);
                Duration.transform.parent.gameObject.SetActive(false);

                // The statue bonus caption shows only when at least one of the two bonuses is
                // shown.
                if (hpBuff > 0 || dpsBuff > 0)
                {
                    StatueBonus.gameObject.SetActive(true);      
                }
                else
                {
                    StatueBonus.gameObject.SetActive(false);
                      
                }
                break;
            // Attack tools and defensive buildings start with every stat row hidden, and the inner
            // switch turns on only the rows that apply; any other type in these groups shows no
            // stat rows.
            case TypeManager.ItemGroup.AttackTools:
            case TypeManager.ItemGroup.DefensiveBuilding:

                // Here the key is the type number alone, with no "_3" suffix.
                Portrait.sprite = allNeedSpriteDic[type.ToString()];
                Portrait.SetNativeSize();

                Hp.transform.parent.parent.gameObject.SetActive(false);
                UnitSize.transform.parent.gameObject.SetActive(false);
                TrainingCost.transform.parent.gameObject.SetActive(false);
                TrainingTime.transform.parent.gameObject.SetActive(false);
                Speed.transform.parent.gameObject.SetActive(false);
                AttackRange.transform.parent.gameObject.SetActive(false);
                DamagePerSecond.transform.parent.parent.gameObject.SetActive(false);
                Damage.transform.parent.parent.gameObject.SetActive(false);
                Heal.transform.parent.gameObject.SetActive(false);
                Duration.transform.parent.gameObject.SetActive(false);
                StatueBonus.gameObject.SetActive(false);
               

                switch (type)
                {
                    case (int)TypeManager.AttackToolType.GrenadeLauncher:
                    case (int)TypeManager.AttackToolType.Mortar:
                    case (int)TypeManager.DefensiveBuildingType.Mines:
                    case (int)TypeManager.DefensiveBuildingType.SmartMines:

                        // Total damage is damage per shot times shot count, with zero shots
                        // counted as one: 50 per shot and 3 shots shows 150, and 50 with 0 shots
                        // shows 50.
                        Damage.text = Mathf.FloorToInt(_currentTechnology.DamagePerShoot * (_instance.Shoots == 0 ? 1 : _instance.Shoots)).ToString();
                        DamageBuff.gameObject.SetActive(false);
                        Damage.transform.parent.parent.gameObject.SetActive(true);

                        if (type == (int)TypeManager.DefensiveBuildingType.Mines)
                        {
                            // Mines replace the description set earlier with one that has the
                            // periods removed before lookup, and this text skips the "&"
                            // line-break conversion.
                            Details.text = DDayLocalization.GetString(_instance.Description.Replace(".", string.Empty));
                        }

                        break;
                    case (int)TypeManager.AttackToolType.Flare:
                    case (int)TypeManager.AttackToolType.ShockBomb:
                    case (int)TypeManager.AttackToolType.SmokeScreen:

                        // "F1" keeps one decimal, so 7.5 seconds shows as "7.5" followed by the
                        // localized "s".
                        Duration.text = string.Format("{0}{1}", _currentTechnology.Duration.ToString("F1", CultureInfo.InvariantCulture), DDayLocalization.GetString("s"));
                        Duration.transform.parent.gameObject.SetActive(true);

                        break;
                    case (int)TypeManager.AttackToolType.Medkit:

                        // Healing uses the same shots-times-amount rule as damage, reading
                        // DamagePerShoot as the heal per shot.
                        Heal.text = Mathf.FloorToInt((_instance.Shoots == 0 ? 1 : _instance.Shoots) * _currentTechnology.DamagePerShoot).ToString();
                        Heal.transform.parent.gameObject.SetActive(true);
                        Duration.text = string.Format("{0}{1}", _currentTechnology.Duration.ToString("F1", CultureInfo.InvariantCulture), DDayLocalization.GetString("s"));
                        Duration.transform.parent.gameObject.SetActive(true);

                        break;
                }
                break;
        }

        gameObject.SetActive(true);
        // Island gestures stay off while the panel is open; only OnCloseClick turns them back on.
        Islands.IslandsGestureDisabled = true;
    }

    /// <summary>
    /// Reports false to the callback, hides the panel and turns island gestures back on.
    /// </summary>
    public void OnCloseClick()
    {
        if (_callback != null)
        {
            _callback(false);
        }
        gameObject.SetActive(false);
        Islands.IslandsGestureDisabled = false;
    }

    /// <summary>
    /// Reports true to the callback and hides the panel, but leaves IslandsGestureDisabled as it
    /// was.
    /// </summary>
    public void OnBackClick()
    {
        if (_callback != null)
        {
            _callback(true);
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides only the tooltip panel, leaving the detail panel open.
    /// </summary>
    public void BtnBackground_Click()
    {
        PropertyTips.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// The button just pressed is taken from the EventSystem's selected object, and its GameObject
    /// name chooses the text; a name that matches no case leaves the text empty.
    /// </summary>
    public void OnPropertyClick()
    {

        GameObject tmpButton = EventSystem.current.currentSelectedGameObject;

        PropertyTips.transform.parent.gameObject.SetActive(true);
        StringBuilder sb = new StringBuilder();
        // Counts the blocks of text in the tip and sets the tooltip height: 1 for a single
        // sentence, 2 or 3 for the built stat breakdowns.
        int sbRow = 1;
        string tipsText = string.Empty;
        switch (tmpButton.name)
        {
            case "Hp":
                tipsText = DDayLocalization.GetString("Health is the amount of damage this unit can absorb before it is destroyed");
                break;
            case "UnitSize":
                tipsText = DDayLocalization.GetString("Amount of space a single unit takes on a Dropship");
                break;
            case "TrainingCost":
                tipsText = DDayLocalization.GetString("Cost of a single unit");
                break;
            case "TrainingTime":
                tipsText = DDayLocalization.GetString("Time to load a single unit on a dropship");
                break;
            case "Speed":
                tipsText = DDayLocalization.GetString("Movement speed when deployed: slow, moderate or fast");
                break;
            case "AttackRange":
                tipsText = DDayLocalization.GetString("Weapon range: melee, short, medium or long");
                break;
            case "DamagePerSecond":
                // The Shocker's breakdown reads TroopsConfigs, not the armory config, at the same
                // zero-based level index, and adds the self-heal value.
                if (_currentType == (int)TypeManager.TroopsType.Shocker)
                {
                    sb.AppendLine(DDayLocalization.GetString("Damage per hit:"));
                    sb.AppendLine(NetworkDataAcquisition.TroopsConfigs[_currentType].Levels[_currentLevel - 1].DamagePerShoot.ToString());
                    sb.AppendLine();                
                    sb.AppendLine(DDayLocalization.GetString("Self-heal per hit:"));
                    sb.AppendLine(NetworkDataAcquisition.TroopsConfigs[_currentType].Levels[_currentLevel - 1].HpHealedPerAttack.ToString());
                    sb.AppendLine();                   
                    sb.AppendLine(DDayLocalization.GetString("Time between hits:"));
                    // The attack interval is joined to the localized "s" and the whole string is
                    // passed through localization again.
                    sb.Append(DDayLocalization.GetString((NetworkDataAcquisition.TroopsConfigs[_currentType].AttackSpeed + DDayLocalization.GetString("s")).ToString()));
                    tipsText = sb.ToString();
                    sbRow = 3;
                }
                else if (_currentType == (int)TypeManager.TroopsType.Medic)
                {
                    // Medic has a single sentence here, which keeps sbRow at 1.
                    tipsText = DDayLocalization.GetString("Troops that stay inside the healing area can recover this much health over time");
                }
                else
                {
                    sb.AppendLine(DDayLocalization.GetString("Damage per shot:"));
                    sb.AppendLine(NetworkDataAcquisition.TroopsConfigs[_currentType].Levels[_currentLevel - 1].DamagePerShoot.ToString());
                    sb.AppendLine();
                    sb.AppendLine(DDayLocalization.GetString("Time between shots:"));
                    sb.Append(DDayLocalization.GetString((NetworkDataAcquisition.TroopsConfigs[_currentType].AttackSpeed + DDayLocalization.GetString("s")).ToString()));
                    tipsText = sb.ToString();
                    sbRow = 2;
                }
                break;
            case "Damage":
                // Mines get one sentence; other damage rows get the shot breakdown, again counting
                // zero shots as one.
                if (_currentType == (int)TypeManager.DefensiveBuildingType.Mines ||
                    _currentType == (int)TypeManager.DefensiveBuildingType.SmartMines)
                {
                    tipsText = DDayLocalization.GetString("Area damage dealt to all nearby enemies when the mine explodes");
                }
                else
                {
                    sb.AppendLine(DDayLocalization.GetString("Damage per shot:"));
                    sb.AppendLine(_currentTechnology.DamagePerShoot.ToString());
                    sb.AppendLine();
                    sb.AppendLine(DDayLocalization.GetString("Number of shots:"));
                    sb.Append(_instance.Shoots == 0 ? "1" : _instance.Shoots.ToString());
                    tipsText = sb.ToString();
                    sbRow = 2;
                }
                break;
            case "Heal":
                if (_currentType == (int)TypeManager.TroopsType.Medic)
                {
                    tipsText = DDayLocalization.GetString("Troops that stay inside the healing area can recover this much health over time");
                }
                else
                {
                    tipsText = DDayLocalization.GetString("Troops inside the healing area regain this much health in total");
                }
                break;
            case "Duration":
                if (_currentType == (int)TypeManager.AttackToolType.ShockBomb)
                {
                    tipsText = DDayLocalization.GetString("The shock bomb's disabling effect runs out after this time");
                }
                else if (_currentType == (int)TypeManager.AttackToolType.SmokeScreen)
                {
                    tipsText = DDayLocalization.GetString("The smoke screen dissipates after this time");
                }
                else if (_currentType == (int)TypeManager.AttackToolType.Flare)
                {
                    tipsText = DDayLocalization.GetString("The flare burns for this duration.when it stops burning,troops no longer move towards it");
                }
                else
                {
                    tipsText = DDayLocalization.GetString("The medkit's healing area dissipates after this time");
                }
                break;
        }

        // Width is always 300; height is 180 for three blocks, 120 for two, and for one block 100
        // when the current type is Flare or Medic, whose single tips are longer, or 60 otherwise.
        if (sbRow == 3)
        {
            PropertyTips.preferredWidth = 300;
            PropertyTips.preferredHeight = 180;
        }
        else if (sbRow == 2)
        {
            PropertyTips.preferredWidth = 300;
            PropertyTips.preferredHeight = 120;
        }
        else
        {
            PropertyTips.preferredWidth = 300;
            if (_currentType == (int)TypeManager.AttackToolType.Flare || _currentType == (int)TypeManager.TroopsType.Medic)
            {
                PropertyTips.preferredHeight = 100;
            }
            else
            {
                PropertyTips.preferredHeight = 60;
            }
        }

        // The panel is 22 units taller than the text area to leave a margin around it.
        PropertyTips.transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(PropertyTips.preferredWidth, PropertyTips.preferredHeight + 22);
        Vector2 v2 = tmpButton.GetComponent<RectTransform>().anchoredPosition;
        // Places the panel above the pressed button, 30 units to its left: with a preferred height
        // of 120 the panel is 142 tall and its center sits 140 + 71 = 211 above the button.
        PropertyTips.transform.parent.GetComponent<RectTransform>().anchoredPosition
            = new Vector2(v2.x - 30, v2.y + 140 + (PropertyTips.preferredHeight + 22) / 2);
        TipsText.text = tipsText;
    }
    #endregion
}
