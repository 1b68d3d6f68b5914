/*
 * Drives the armory research screen, which has a grid of technology cards, an upgrade panel for
 * the chosen card, and pop-up tips for each stat row. SetInfo builds the lookup tables once,
 * resets to the card grid and calls ShowAllCardLayer, which decides per card whether it can be
 * opened and records which type is researching. A card click runs ShowUpgradeLayer. It sets
 * _currentType, _currentLevel, nextLevel and _instance, which the upgrade, instant-complete and
 * tip handlers then read. Research state lives in NetworkDataAcquisition.LogonUserJson. It changes
 * locally on a confirmed dialog or when Update sees the timer run out, and the InteractController
 * and Menu.Refresh are told afterwards.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ArmoryCanvasController : MonoBehaviour
{
    public Image Background;
    /// <summary>
    /// Layout of the tip text. Its parent is the tip panel that the handlers show, hide, resize and
    /// move.
    /// </summary>
    public LayoutElement PropertyTips;
    public Text TipsText;
    public Text Caption;
    /// <summary>
    /// Its first child holds the cards. Their child order is the card index used by every int-keyed
    /// table below.
    /// </summary>
    public Transform AllCardLayer;
    public Transform UpgradeLayer;
    public Button BtnBack;
    public Image BigImage_UpgradeLayer;
    public Transform PropertyLayer2_UpgradeLayer;
    public Transform PropertyLayer4_UpgradeLayer;
    public Text GemNumber;
    /// <summary>
    /// ShowAllCardLayer reassigns this field to a card's own gold label, so later writes in
    /// ShowUpgradeLayer go to whichever label it last held.
    /// </summary>
    public Text GoldNumber;
    public Text GoldNumber2;
    /// <summary>
    /// Inside this class the name Time resolves to this field, not to UnityEngine.Time.
    /// </summary>
    public Text Time;
    public Button BtnUpgrade;

    /// <summary>
    /// Property layer that SetButtonInfo fills. ShowUpgradeLayer sets it to the layout the opened
    /// card uses.
    /// </summary>
    private Transform _activedLayer;
    /// <summary>
    /// Taken from GlobalContext on the first SetInfo call and used for the locked-card warning.
    /// </summary>
    private WarningMessage _warningMessage;
    private Text _propertyDescription;
    private Islands _islands;
    private InteractController _controller;
    /// <summary>
    /// Card objects in child order. IndexOf on the clicked object gives the card index.
    /// </summary>
    private List<GameObject> _instituteButtons;
    /// <summary>
    /// Card indices 6 to 13, which use the two-row layout. Only the keys are consulted; the type
    /// ids repeat those in _allInstituteTypes.
    /// </summary>
    private Dictionary<int, int> _upgradePropertyLayer2ShowIndex;
    /// <summary>
    /// Card indices 0 to 5, which use the four-row layout. Only the keys are consulted.
    /// </summary>
    private Dictionary<int, int> _upgradePropertyLayer4ShowIndex;
    /// <summary>
    /// Maps card index to technology type id. The type id is the key into ArmoryTechnologyConfigs
    /// and LogonUserJson.ArmoryTechnologies.
    /// </summary>
    private Dictionary<int, int> _allInstituteTypes;
    /// <summary>
    /// Stat icons built in Start from IconList. TrainningCost and DamagePerSecond have no entry, so
    /// rows for those stats borrow the Gold, Damage or Cure icon.
    /// </summary>
    private Dictionary<LogoType, Sprite> _logoPaths;
    /// <summary>
    /// Names written onto the row objects. OnButtonClick switches on the clicked row's name, so
    /// these strings decide which tip text appears.
    /// </summary>
    private Dictionary<LogoType, string> _buttonNames;
    private string _pathInfoCanvas = "Images/UI/InfoCanvas/";
    private string _pathInstitute = "Images/UI/Institute/";
    /// <summary>
    /// One flag per card index. ShowAllCardLayer fills it, and BtnInstitute_Click reads it to
    /// choose between opening the panel and showing a warning.
    /// </summary>
    private List<bool> _instituteButtonEnabled;
    /// <summary>
    /// Type id of the card open in the upgrade panel.
    /// </summary>
    private int _currentType;
    /// <summary>
    /// Example: a technology at Level 3 gives 2, so Levels[2] is the current entry and Levels[3]
    /// the next.
    /// </summary>
    private int _currentLevel; //这里是描述中的下标
    /// <summary>
    /// Config of the opened card. ShowUpgradeLayer sets it, and the upgrade and instant-complete
    /// handlers price from it.
    /// </summary>
    private ArmoryTechnologyConfig _instance;
    /// <summary>
    /// Level entries at _currentLevel and nextLevel. The Damage tip computes its increment from
    /// them.
    /// </summary>
    private ArmoryTechnologyLevel _currentTechnology;
    private ArmoryTechnologyLevel _nextTechnology;
    /// <summary>
    /// Type id of the technology flagged IsResearching, or 0 when none. FirstOrDefault on the
    /// dictionary yields a default pair with key 0 and a null value, which makes 0 the empty case.
    /// </summary>
    private int _isResearchingType;
    /// <summary>
    /// Card indices whose main row shows a duration instead of damage. Only the keys are checked,
    /// and they are compared with the card index, not the type id.
    /// </summary>
    private Dictionary<int, int> dicOnlyTime = new Dictionary<int, int>
    {
        {7, 3000002},
        {9, 3000004},
        {11, 3000006}
    };
    /// <summary>
    /// Keys for the stat icons and row names. The first six follow the order of IconList.
    /// </summary>
    public enum LogoType
    {
        Hp,
        Cure,
        Damage,
        Gold,
        Exp,
        Time,
        TrainningCost,
        DamagePerSecond
    }

    /// <summary>
    /// 当前时间正在研究的科技建筑,用于在升级时,展示升级该科技所需资源数量。
    /// </summary>
    private ArmoryTechnologyConfig currentTechnologyIngInstance;
    /// <summary>
    /// Level of currentTechnologyIngInstance. It is used directly as an index into that config's
    /// Levels to read the running research's time.
    /// </summary>
    private int currentIngLevel;
    /// <summary>
    /// Index of the next level's entry. It is _currentLevel + 1 unless a config's Levels length
    /// pulls it back.
    /// </summary>
    private int nextLevel;
    /// <summary>
    /// 是否刷新
    /// </summary>
    private bool refresh = true;
    /// <summary>
    /// Sprites for the upgrade panel's big image, looked up by asset name. Two-row cards use the
    /// type id; four-row cards use the type id plus "_3".
    /// </summary>
    public List<Sprite> AllNeedSpriteList = new List<Sprite>();
    private Dictionary<string, Sprite> allNeedSpriteDic = new Dictionary<string, Sprite>();
    /// <summary>
    /// Must hold at least six sprites, in LogoType order Hp, Cure, Damage, Gold, Exp, Time, or
    /// Start throws when indexing.
    /// </summary>
    public List<Sprite> IconList = new List<Sprite>();
    private void Start()
    {
        if (allNeedSpriteDic == null)
        {
            allNeedSpriteDic = new Dictionary<string, Sprite>();
        }
        foreach (var item in AllNeedSpriteList)
        {
            if (item != null)
            {
                // Null slots are skipped. Add throws when two sprites share a name, so names in
                // AllNeedSpriteList must be unique.
                allNeedSpriteDic.Add(item.name, item);
            }
        }
        // Indexes 0 to 5 are bound to these icons, so reordering IconList changes the icon on
        // every stat row.
        _logoPaths = new Dictionary<LogoType, Sprite>
        {
            {LogoType.Hp, IconList[0]},
            {LogoType.Cure, IconList [1]},
            {LogoType.Damage, IconList [2]},
            {LogoType.Gold, IconList [3]},
            {LogoType.Exp, IconList [4]},
            {LogoType.Time, IconList [5]}
        };
    }

    /// <summary>
    /// Setting information for ArmoryCanvasController.
    /// </summary>
    /// <param name="controller">Target Interact Controller.</param>
    public void SetInfo(InteractController controller)
    {
        // The tables and row listeners are built only on the first call. The null check keeps
        // later calls from adding a second click listener to each row.
        if (_instituteButtons == null)
        {
            _warningMessage = GlobalContext.WaringMessager;

            _instituteButtons = new List<GameObject>();
            // The order of cards under this child defines the card index used by all int-keyed
            // tables.
            var buildingList = AllCardLayer.GetChild(0);
            foreach (Transform item in buildingList)
            {
                _instituteButtons.Add(item.gameObject);
            }

            // Every row in both property layers opens its tip through OnButtonClick.
            var layers = new List<Transform> { PropertyLayer2_UpgradeLayer, PropertyLayer4_UpgradeLayer };
            foreach (var layer in layers)
            {
                foreach (Transform button in layer)
                {
                    button.GetComponent<Button>().onClick.AddListener(OnButtonClick);
                }
            }

            _upgradePropertyLayer2ShowIndex = new Dictionary<int, int>
            {
                {6, 3000001},
                {7, 3000002},
                {8, 3000003},
                {9, 3000004},
                {10, 3000005},
                {11, 3000006},
                {12,12000000},
                {13,12000001}

            };

            _upgradePropertyLayer4ShowIndex = new Dictionary<int, int>
            {
                {0, 2000001},
                {1, 2000002},
                {2, 2000003},
                {3, 2000004},
                {4, 2000005},
                {5, 2000006}
            };

            _allInstituteTypes = new Dictionary<int, int>
            {
                {0, 2000001},
                {1, 2000002},
                {2, 2000003},
                {3, 2000004},
                {4, 2000005},
                {5, 2000006},
                {6, 3000001},
                {7, 3000002},
                {8, 3000003},
                {9, 3000004},
                {10, 3000005},
                {11, 3000006},
                {12,12000000},
                {13,12000001},
            };

            _buttonNames = new Dictionary<LogoType, string>
            {
                {LogoType.Hp, "Button_HP"},
                {LogoType.Cure, "Button_Cure"},
                {LogoType.Damage, "Button_Damage"},
                {LogoType.Exp, "Button_Exp"},
                {LogoType.Time, "Button_ValidTime"},
                {LogoType.TrainningCost, "Button_TrainningCost"},
                {LogoType.DamagePerSecond, "Button_DamagePerSecond"}
            };

            _instituteButtonEnabled = new List<bool>();
            // Fourteen flags, one per entry in _allInstituteTypes.
            for (int i = 0; i < 14; i++)
            {
                _instituteButtonEnabled.Add(false);
            }
        }

        if (_islands == null)
        {
            // Islands is read off the main camera once and kept for ShowActionCanvas.
            _islands = Camera.main.GetComponent<Islands>();
        }

        gameObject.SetActive(true);
        // OnEnable sets this too. It is set here as well because SetActive(true) on an already
        // active object does not fire OnEnable.
        Islands.IslandsGestureDisabled = true;

        _controller = controller;
        // Every opening starts at the card grid, with the upgrade panel, back button and tip panel
        // hidden.
        AllCardLayer.gameObject.SetActive(true);
        UpgradeLayer.gameObject.SetActive(false);
        BtnBack.gameObject.SetActive(false);
        PropertyTips.transform.parent.gameObject.SetActive(false);

        //判断是否有正在研究
        var _armoryTechnologyJson = NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies.FirstOrDefault(tech => tech.Value.IsResearching);
        // Value is null when nothing is researching, because FirstOrDefault returns the default
        // pair.
        if (_armoryTechnologyJson.Value != null)
        {
            _isResearchingType = _armoryTechnologyJson.Key;
        }
        else
        {
            _isResearchingType = 0;
        }
        ShowAllCardLayer();
    }

    /// <summary>
    /// A button of institute will be called when the institute button is clicked.
    /// </summary>
    public void BtnInstitute_Click()
    {
        // The clicked card is the EventSystem's selected object. Its position in _instituteButtons
        // is the card index, so this handler must be wired only to card buttons.
        GameObject institute = EventSystem.current.currentSelectedGameObject;
        int instituteType = _instituteButtons.IndexOf(institute);
        // Locked cards keep the panel closed. The warning reuses the Restrict label text that
        // ShowAllCardLayer wrote on that card.
        if (_instituteButtonEnabled[instituteType])
        {
            AllCardLayer.gameObject.SetActive(false);
            UpgradeLayer.gameObject.SetActive(true);
            BtnBack.gameObject.SetActive(true);
            // ShowUpgradeLayer reads the same selected object again to pick the type.
            ShowUpgradeLayer();
        }
        else
        {
            _warningMessage.NewMessage(institute.transform.FindChild("Restrict").GetComponent<Text>().text, false);
        }
    }

    /// <summary>
    /// A button will be called when the property information button is clicked.
    /// </summary>
    public void BtnInfo_Click(int type)
    {
        // Hides this canvas while the details canvas is up. It comes back only when the details
        // callback passes true.
        gameObject.SetActive(false);
        ArmoryDetailsCanvasContoller.Setup(type, result =>
        {
            if (result)
                gameObject.SetActive(true);
        });
    }

    /// <summary>
    /// A button will be called when the back button is clicked.
    /// </summary>
    public void BtnBack_Click()
    {
        AllCardLayer.gameObject.SetActive(true);
        UpgradeLayer.gameObject.SetActive(false);
        BtnBack.gameObject.SetActive(false);
        // Redraws the cards, since research may have started or finished while the panel was open.
        ShowAllCardLayer();
        PropertyTips.transform.parent.gameObject.SetActive(false);
    }

    public void BtnBackground_Click()
    {
        PropertyTips.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// A button will be called when the Canvas button is clicked.
    /// </summary>
    public void BtnCanvas_Click()
    {
        PropertyTips.transform.parent.gameObject.SetActive(false);
        gameObject.SetActive(false);
        Debug.Log("BtnCanvas");
    }

    /// <summary>
    /// A button will be called when the close button is clicked.
    /// </summary>
    public void BtnClose_Click()
    {
        gameObject.SetActive(false);
        // Restores the selected building's action menu.
        ShowActionCanvas();
    }

    public void BtnImmediateComplete_Click()
    {
        // Entry of the next level. Its price is its research gold converted to diamonds plus its
        // research time converted to diamonds, the same sum ShowUpgradeLayer shows in GemNumber.
        int technologyLevelIndex = _currentLevel + 1;
        int costGold = Expression.GoldExchangeDiamonds(_instance.Levels[technologyLevelIndex].ResearchCost) + Expression.TimeExchangeDiamonds(_instance.Levels[technologyLevelIndex].ResearchTime);
        string title = GetString("Instant Upgrade!");
        // Placeholder {0} takes the diamond price and {1} the localized technology name.
        string des = string.Format(DDayLocalization.GetString("Do you want to instant upgrade {1} for {0} Diamonds?"), costGold, DDayLocalization.GetString(NetworkDataAcquisition.ArmoryTechnologyConfigs[_currentType].Name));

        // The callback runs after the player answers, and "1" means confirmed. The canvas is
        // hidden right after Confirm opens, so the callback runs while this canvas is inactive.
        ConfirmCanvasController.Confirm(ConfirmAction.GoldLack, title, des, 0, costGold, result =>
        {
            if (result == "1")
            {
                if(_instance != null)
                {
                    // XP is added at the screen position of the facility of type 1000018 when one
                    // exists. Otherwise it is added at Vector3.zero with the last argument false.
                    FacilityJson armoryOne = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.FirstOrDefault(x => (x.Type == 1000018));
                    if (armoryOne == null)
                    {
                        // XpGain is read at index Level before Level is incremented. Since
                        // _currentLevel is Level - 1, that entry is the level being reached.
                        Menu.AddRecource(AwardsType.Exp, NetworkDataAcquisition.ArmoryTechnologyConfigs[_instance.Type].Levels[NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[_instance.Type].Level].XpGain, Vector3.zero, false);
                    }
                    else
                    {
                        var ScreenPointPosition = Camera.main.WorldToScreenPoint(Helper.ConvertPointToPosition(armoryOne.Position, NetworkDataAcquisition.BuildingsConfigs[1000018].Size));
                        Menu.AddRecource(AwardsType.Exp, NetworkDataAcquisition.ArmoryTechnologyConfigs[_instance.Type].Levels[NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[_instance.Type].Level].XpGain, ScreenPointPosition, true);
                    }
                    AudioManager.Current.PlaySound("Audio/HomeScene/building_finished_01", false, false);
                    // Completion is applied to local state only: the research flag goes off, then
                    // Level rises by one.
                    NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[_instance.Type].IsResearching = false;
                    NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[_instance.Type].Level++;
                }
                Menu.Refresh();
            }
        });
        gameObject.SetActive(false);
        ShowActionCanvas();
    }

    /// <summary>
    /// A button will be called when the upgrade button is clicked.
    /// </summary>
    public void BtnUpgrade_Click()
    {
        // Re-reads the researching type, since it may have changed since the panel opened. When
        // none is running, the cached running-research config is dropped so the time below comes
        // from the chosen card.
        var _armoryTechnologyJson = NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies.FirstOrDefault(tech => tech.Value.IsResearching);
        if (_armoryTechnologyJson.Value != null)
        {
            _isResearchingType = _armoryTechnologyJson.Key;
        }
        else
        {
            currentTechnologyIngInstance = null;
            _isResearchingType = 0;
        }

        string title = string.Empty;
        string des = string.Empty;
        int goldCost = 0;
        int totalResearchTime = 0;

        // Gold needed for the chosen card's next level.
        goldCost = _instance.Levels[_currentLevel + 1].ResearchCost;
        if (currentTechnologyIngInstance != null)
        {
            // When another research is running, its total time comes from the config and level
            // cached by ShowAllCardLayer. Using Level as the index picks the entry being
            // researched.
            totalResearchTime = currentTechnologyIngInstance.Levels[currentIngLevel].ResearchTime;
        }
        else
        {
            totalResearchTime = _instance.Levels[_currentLevel + 1].ResearchTime;
        }

        int costDiamonds = 0;
        // The canvas hides before any dialog appears. ShowActionCanvas at the end reopens the
        // building menu.
        gameObject.SetActive(false);
        // Four cases: busy with enough gold, busy without, idle without, and idle with. Only the
        // last starts research without a dialog.
        if (_isResearchingType != 0)
        {
            if (goldCost <= NetworkDataAcquisition.LogonUserJson.UserBase.Gold)
            {
                title = GetString("Armory is busy!");
                des = GetString("You can only research one thing at a time. Complete the current research to start a new one?");

                if (_armoryTechnologyJson.Value != null)
                {
                    // Remaining time is the total minus the time elapsed since the start. For
                    // example, a total of 600 with 150 elapsed gives 450, which
                    // TimeExchangeDiamonds prices.
                    var leftReasearchTime = totalResearchTime - (GlobalContext.ServerTime.UtcTimestamp - _armoryTechnologyJson.Value.BeginReseachTime);
                    costDiamonds = Expression.TimeExchangeDiamonds(leftReasearchTime);
                }
                else
                {
                    costDiamonds = Expression.TimeExchangeDiamonds(totalResearchTime);
                }

                // On confirm, the running research is finished and credited, gold for the new one
                // is taken, and the chosen card starts at the current server time. ApplyResearch
                // and Menu.Refresh pass the change on.
                ConfirmCanvasController.Confirm(ConfirmAction.GoldLack, title, des, 0, costDiamonds, result =>
                {
                    if (result == "1")
                    {
                        NetworkDataAcquisition.LogonUserJson.UserBase.Gold -= goldCost;

                        FacilityJson armoryOne = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.FirstOrDefault(x => (x.Type == 1000018));
                        if (armoryOne == null)
                        {
                            Menu.AddRecource(AwardsType.Exp, NetworkDataAcquisition.ArmoryTechnologyConfigs[_isResearchingType].Levels[NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[_isResearchingType].Level].XpGain, Vector3.zero, false);
                        }
                        else
                        {
                            var ScreenPointPosition = Camera.main.WorldToScreenPoint(Helper.ConvertPointToPosition(armoryOne.Position, NetworkDataAcquisition.BuildingsConfigs[1000018].Size));
                            Menu.AddRecource(AwardsType.Exp, NetworkDataAcquisition.ArmoryTechnologyConfigs[_isResearchingType].Levels[NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[_isResearchingType].Level].XpGain, ScreenPointPosition, true);
                        }
                        AudioManager.Current.PlaySound("Audio/HomeScene/building_finished_01", false,false);
                        NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[_isResearchingType].IsResearching = false;
                        NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[_isResearchingType].Level++;
                        // The old type is closed before the new one is flagged. When the types
                        // differ, this leaves only one IsResearching entry.
                        NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[_currentType].BeginReseachTime = GlobalContext.ServerTime.UtcTimestamp;
                        NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[_currentType].IsResearching = true;
                        _controller.ApplyResearch(_currentType);
                        Menu.Refresh();
                    }

                });
            }
            else
            {
                // Busy and short of gold: the dialog prices both the remaining time and the
                // missing gold.
                title = GetString("Spend Diamonds");
                des = GetString("Complete the current research and buy the missing resources:");

                if (_armoryTechnologyJson.Value != null)
                {
                    var leftReasearchTime = totalResearchTime - (GlobalContext.ServerTime.UtcTimestamp - _armoryTechnologyJson.Value.BeginReseachTime);
                    costDiamonds = Expression.TimeExchangeDiamonds(leftReasearchTime);
                }
                else
                {
                    costDiamonds = Expression.TimeExchangeDiamonds(totalResearchTime);
                }

                // Adds the gold shortfall priced in diamonds. For example, a cost of 1000 with 700
                // gold adds GoldExchangeDiamonds(300), and 300 is also passed to the dialog as the
                // missing amount.
                costDiamonds += Expression.GoldExchangeDiamonds(goldCost - NetworkDataAcquisition.LogonUserJson.UserBase.Gold);

                // On confirm, the running research is credited and closed and the chosen one
                // starts. Gold is not changed in this callback.
                ConfirmCanvasController.Confirm(ConfirmAction.GoldLack, title, des, goldCost - NetworkDataAcquisition.LogonUserJson.UserBase.Gold, costDiamonds, result =>
                {
                    if (result == "1")
                    {
                        FacilityJson armoryOne = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.FirstOrDefault(x => (x.Type == 1000018));
                        if (armoryOne == null)
                        {
                            Menu.AddRecource(AwardsType.Exp, NetworkDataAcquisition.ArmoryTechnologyConfigs[_isResearchingType].Levels[NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[_isResearchingType].Level].XpGain, Vector3.zero, false);
                        }
                        else
                        {
                            var ScreenPointPosition = Camera.main.WorldToScreenPoint(Helper.ConvertPointToPosition(armoryOne.Position, NetworkDataAcquisition.BuildingsConfigs[1000018].Size));
                            Menu.AddRecource(AwardsType.Exp, NetworkDataAcquisition.ArmoryTechnologyConfigs[_isResearchingType].Levels[NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[_isResearchingType].Level].XpGain, ScreenPointPosition, true);
                        }
                        AudioManager.Current.PlaySound("Audio/HomeScene/building_finished_01",false, false);
                        NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[_isResearchingType].IsResearching = false;
                        NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[_isResearchingType].Level++;
                        NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[_currentType].BeginReseachTime = GlobalContext.ServerTime.UtcTimestamp;
                        NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[_currentType].IsResearching = true;
                        _controller.ApplyResearch(_currentType);
                        Menu.Refresh();
                    }

                });
            }
        }
        else
        {
            if (NetworkDataAcquisition.LogonUserJson.UserBase.Gold < goldCost)
            {
                title = GetString("Spend Diamonds");
                des = GetString("Buy the missing resources:");
                // Only the shortfall is priced; for example, a cost of 500 with 450 gold prices
                // 50.
                costDiamonds = Expression.GoldExchangeDiamonds(goldCost - NetworkDataAcquisition.LogonUserJson.UserBase.Gold);

                ConfirmCanvasController.Confirm(ConfirmAction.GoldLack, title, des, goldCost - NetworkDataAcquisition.LogonUserJson.UserBase.Gold, costDiamonds, result =>
                {
                    if (result == "1")
                    {
                        // On confirm, research starts at the current server time. Gold is not
                        // changed in this path.
                        NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[_currentType].BeginReseachTime = GlobalContext.ServerTime.UtcTimestamp;
                        NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[_currentType].IsResearching = true;
                        _controller.ApplyResearch(_currentType);
                        Menu.Refresh();
                    }
                });
            }
            else
            {
                // With enough gold and nothing running, gold is taken and research starts
                // immediately, with no dialog.
                NetworkDataAcquisition.LogonUserJson.UserBase.Gold -= goldCost;
                NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[_currentType].BeginReseachTime = GlobalContext.ServerTime.UtcTimestamp;
                NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[_currentType].IsResearching = true;
                _controller.ApplyResearch(_currentType);
                Menu.Refresh();
            }
        }
        ShowActionCanvas();
    }

    /// <summary>
    /// Reopens the action menu of the building currently selected on the islands. It does nothing
    /// when Islands was never found or nothing is selected.
    /// </summary>
    private void ShowActionCanvas()
    {
        if (_islands != null && _islands.OnSelectedBuilding != null)
        {
            _islands.OnSelectedBuilding.ToggleActionCanvas(true);
        }
    }

    /// <summary>
    /// Redraws each card's lock state, label, tint and gold cost, and refreshes
    /// _instituteButtonEnabled. It runs on open, on back, when Update sees research expire, and
    /// once on the first Update.
    /// </summary>
    private void ShowAllCardLayer()
    {
        var _armoryTechnologyJson = NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies.FirstOrDefault(tech => tech.Value.IsResearching);
        if (_armoryTechnologyJson.Value != null)
        {
            _isResearchingType = _armoryTechnologyJson.Key;
        }
        else
        {
            _isResearchingType = 0;
        }

        // The caption reflects the armory's own upgrade first, then the controller's research
        // flag.
        if (_controller.Properties.CoreJson.IsUpgrading)
        {
            Caption.text = GetString("Cannot start upgrade while Armory is under construction");
        }
        else
        {
            Caption.text = _controller._isResearching ? GetString("Upgrade in progress") : GetString("Choose what to upgrade");
        }
        // Cards are matched to types by position, so the card count must not exceed the 14 entries
        // in _allInstituteTypes.
        int i = 0; //用来映射  _allInstituteTypes

        Transform buildingList = AllCardLayer.GetChild(0);
        foreach (Transform best in buildingList)
        {
            int currentType = _allInstituteTypes[i];
            // Level doubles as the index of the next level's entry in technology.Levels. For
            // example, Level 2 reads Levels[2] for the next cost and armory requirement.
            int currentTechLevel = NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[currentType].Level;
            ArmoryTechnologyConfig technology = NetworkDataAcquisition.ArmoryTechnologyConfigs[currentType];

            Text restrict = best.FindChild("Restrict").gameObject.GetComponent<Text>();
            Transform gold = best.FindChild("Gold");
            bool isShowGold = true;
            // Order of checks: an upgrading armory locks every card, then the researching card is
            // locked, then the headquarters level, armory level and max level are checked.
            if (_controller.Properties.CoreJson.IsUpgrading)
            {
                // While the armory upgrades, every card overwrites these, so the last card's
                // config and level stay cached.
                currentTechnologyIngInstance = technology;
                currentIngLevel = currentTechLevel;

                restrict.text = GetString("Armory is being upgraded");
                restrict.gameObject.SetActive(true);
                best.GetComponent<Image>().color = Color.black;
                best.FindChild("Head").GetComponent<Image>().color = Color.black;
                gold.gameObject.SetActive(false);
                _instituteButtonEnabled[i] = false;
            }
            else if (currentType == _isResearchingType)
            {
                // Caches the running research's config and level for the remaining-time price in
                // BtnUpgrade_Click.
                currentTechnologyIngInstance = technology;
                currentIngLevel = currentTechLevel;

                restrict.text = GetString("Upgrade in progress");
                restrict.gameObject.SetActive(true);
                best.GetComponent<Image>().color = Color.black;
                best.FindChild("Head").GetComponent<Image>().color = Color.black;
                gold.gameObject.SetActive(false);
                _instituteButtonEnabled[i] = false;
            }
            else
            {
                // First throws when no facility of the given type exists, so the user's buildings
                // must include types 1000000 and 1000018.
                int levelOfHeadquarters = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.First(f => f.Type == 1000000).Level;
                int armoryLevel = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.First(f => f.Type == 1000018).Level;
                int headquarters = technology.Headquarters;

                // A Level at or past the entry count means there is no next level, so the card
                // shows Max Level.
                if (currentTechLevel < technology.Levels.Length)
                {
                    // The headquarters requirement is per technology; the armory requirement below
                    // is per level.
                    if (headquarters > levelOfHeadquarters)
                    {
                        restrict.text = string.Format(GetString("Level {0} Headquarters Required"), headquarters);
                        restrict.gameObject.SetActive(true);
                        best.GetComponent<Image>().color = Color.black;
                        best.FindChild("Head").GetComponent<Image>().color = Color.black;
                        gold.gameObject.SetActive(false);
                        _instituteButtonEnabled[i] = false;
                    }
                    else if (armoryLevel < technology.Levels[currentTechLevel].Armory)
                    {
                        _instituteButtonEnabled[i] = false;
                        restrict.gameObject.SetActive(true);
                        restrict.text = string.Format(GetString("Level {0} Armory Required"), technology.Levels[currentTechLevel].Armory);
                        best.GetComponent<Image>().color = Color.black;
                        best.FindChild("Head").GetComponent<Image>().color = Color.black;
                        gold.gameObject.SetActive(false);
                    }
                    else
                    {
                        _instituteButtonEnabled[i] = true;
                        restrict.gameObject.SetActive(false);
                        best.GetComponent<Image>().color = Color.white;
                        best.FindChild("Head").GetComponent<Image>().color = Color.white;
                        gold.gameObject.SetActive(true);

                        // The fourth child's first child is the gold amount label. It turns red
                        // when the user cannot pay the next cost.
                        Text goldN = best.GetChild(3).GetChild(0).GetComponent<Text>();
                        if (NetworkDataAcquisition.LogonUserJson.UserBase.Gold < technology.Levels[currentTechLevel].ResearchCost)
                        {
                            goldN.color = Color.red;
                        }
                        else
                        {
                            goldN.color = Color.white;
                        }
                    }
                }
                else
                {
                    isShowGold = false;

                    restrict.text = GetString("Max Level");
                    restrict.gameObject.SetActive(true);
                    best.GetComponent<Image>().color = Color.black;
                    best.FindChild("Head").GetComponent<Image>().color = Color.black;
                    gold.gameObject.SetActive(false);
                    _instituteButtonEnabled[i] = false;
                }
            }

            // Writes the next cost into this card's GoldNumber label, reassigning the shared field
            // to that label.
            if (isShowGold && currentTechLevel < technology.Levels.Length)
            {
                GoldNumber = gold.FindChild("GoldNumber").gameObject.GetComponent<Text>();
                GoldNumber.text = technology.Levels[currentTechLevel].ResearchCost.ToString();
            }
            i++;
        }
    }

    /// <summary>
    /// Fills the upgrade panel for the card selected in the EventSystem. It picks the two-row or
    /// four-row layout by card index and builds parallel arrays of row name, icon, value and
    /// increment. SetButtonInfo then writes those arrays, and this method sets the costs, caption
    /// and time.
    /// </summary>
    private void ShowUpgradeLayer()
    {
        PropertyLayer2_UpgradeLayer.gameObject.SetActive(false);
        PropertyLayer4_UpgradeLayer.gameObject.SetActive(false);

        int instituteType = _instituteButtons.IndexOf(EventSystem.current.currentSelectedGameObject);
        _currentType = _allInstituteTypes [instituteType];

        // Example: Level 3 gives _currentLevel 2 and nextLevel 3, and the caption below reads
        // Level 4.
        _currentLevel = NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[_currentType].Level - 1;
        _instance = NetworkDataAcquisition.ArmoryTechnologyConfigs [_currentType];
        ArmoryTechnologyConfig technology = _instance;
        _currentTechnology = _instance.Levels [_currentLevel];

        nextLevel = _currentLevel + 1 > _instance.Levels.Length ? _instance.Levels.Length - 1 : _currentLevel + 1;
        _nextTechnology = _instance.Levels [nextLevel];

        string[] props = null;
        Sprite[] icons = null;
        string[] values = null;
        string[] updateValues = null;
        string[] names = null;

        // Card indices 6 to 13.
        if (_upgradePropertyLayer2ShowIndex.Keys.Contains(instituteType))
        {
            PropertyLayer2_UpgradeLayer.gameObject.SetActive(true);
            _activedLayer = PropertyLayer2_UpgradeLayer;
            // These two types read damage from the defensive building configs. nextLevel is pulled
            // back by one when it equals that config's Levels length.
            if (_currentType == 12000000 || _currentType == 12000001)
            {
                var defenseBuild = NetworkDataAcquisition.DefensiveBuildingsConfigs[_currentType];
                if (nextLevel==defenseBuild.Levels.Length)
                {
                    nextLevel = defenseBuild.Levels.Length - 1;
                }
                props = new string[2];
                icons = new Sprite[2];
                values = new string[2];
                updateValues = new string[2];
                // Row names start as Cure and Exp. The first is overwritten below, so only the Exp
                // default remains.
                names = new string[] { _buttonNames[LogoType.Cure], _buttonNames[LogoType.Exp] };

                props[0] = GetString("Damage");
                icons[0] = _logoPaths[LogoType.Damage];
                values[0] = Mathf.FloorToInt(defenseBuild.Levels[_currentLevel].DamagePerShoot).ToString();
                updateValues[0] = "+" + Mathf.FloorToInt(defenseBuild.Levels[nextLevel].DamagePerShoot - defenseBuild.Levels[_currentLevel].DamagePerShoot);
                names[0]= _buttonNames[LogoType.Damage];
                
                props[1] = GetString("Experience Points");
                icons[1] = _logoPaths[LogoType.Exp];
                values[1] = "+" + technology.Levels[nextLevel].XpGain;
                // -1 marks a row with no increment, and SetButtonInfo leaves its increment blank.
                updateValues[1] = "-1";

                // Two-row cards use the type id itself as the sprite name.
                BigImage_UpgradeLayer.sprite = allNeedSpriteDic[_currentType.ToString()];
                BigImage_UpgradeLayer.SetNativeSize();
                BigImage_UpgradeLayer.transform.localScale = new Vector3(1, 1, 1);
            }
            else 
            {
                // attackTool stays null when the type has no attack tool config. The duration and
                // damage branches below need an entry for the type.
                AttackToolsConfig attackTool = null;
                if (NetworkDataAcquisition.AttackToolsConfigs.ContainsKey(_currentType))
                {
                    attackTool = NetworkDataAcquisition.AttackToolsConfigs[_currentType];
                    if (nextLevel == attackTool.Levels.Length)
                    {
                        nextLevel = attackTool.Levels.Length - 1;
                    }
                }
                props = new string[2];
                icons = new Sprite[2];
                values = new string[2];
                updateValues = new string[2];
                names = new string[] { _buttonNames[LogoType.Cure], _buttonNames[LogoType.Exp] };

                // Compared with the card index, not the type id, so this matches cards 7, 9 and
                // 11.
                if (dicOnlyTime.ContainsKey(instituteType) == true)
                {
                    props[0] = GetString("Duration Time");
                    icons[0] = _logoPaths[LogoType.Time];

                    values[0] = Mathf.FloorToInt(attackTool.Levels[_currentLevel].Duration) + GetString("s");
                    updateValues[0] = "+" + Mathf.FloorToInt(attackTool.Levels[nextLevel].Duration - attackTool.Levels[_currentLevel].Duration);
                    names[0] = _buttonNames[LogoType.Time];
                }
                else if (_currentType == 3000003 || _currentType == 2000006)
                {
                    props[0] = GetString("Heal");
                    icons[0] = _logoPaths[LogoType.Cure];

                    // Heal is DamagePerShoot times Shoots, with 0 shots counted as 1. For example,
                    // 40 per shot and 3 shots show 120, while 40 per shot and 0 shots show 40.
                    values[0] = Mathf.FloorToInt(_currentTechnology.DamagePerShoot * (technology.Shoots == 0 ? 1 : technology.Shoots)).ToString();
                    updateValues[0] = "+" + Mathf.FloorToInt((technology.Levels[nextLevel].DamagePerShoot - technology.Levels[_currentLevel].DamagePerShoot) * (technology.Shoots == 0 ? 1 : technology.Shoots));
                    names[0] = _buttonNames[LogoType.Cure];
                }
                else
                {
                    props[0] = GetString("Damage");
                    icons[0] = _logoPaths[LogoType.Damage];

                    // Damage follows the same rule but takes Damage from the attack tool levels,
                    // with the shot count from the technology config.
                    values[0] = Mathf.FloorToInt(attackTool.Levels[_currentLevel].Damage * (technology.Shoots == 0 ? 1 : technology.Shoots)).ToString();
                    updateValues[0] = "+" + Mathf.FloorToInt((attackTool.Levels[nextLevel].Damage - attackTool.Levels[_currentLevel].Damage) * (technology.Shoots == 0 ? 1 : technology.Shoots));
                    names[0] = _buttonNames[LogoType.Damage];
                }

                props[1] = GetString("Experience Points");
                icons[1] = _logoPaths[LogoType.Exp];
                values[1] = "+" + technology.Levels[nextLevel].XpGain;
                updateValues[1] = "-1";
                BigImage_UpgradeLayer.sprite = allNeedSpriteDic[_currentType.ToString()];
                BigImage_UpgradeLayer.SetNativeSize();
                BigImage_UpgradeLayer.transform.localScale = new Vector3(1, 1, 1);
            }
        }

        // Card indices 0 to 5: health, training cost, damage or heal per second, and XP.
        if (_upgradePropertyLayer4ShowIndex.Keys.Contains(instituteType))
        {
            PropertyLayer4_UpgradeLayer.gameObject.SetActive(true);
            _activedLayer = PropertyLayer4_UpgradeLayer;
            int propLength = 4;

            props = new string[propLength];
            icons = new Sprite[propLength];
            values = new string[propLength];
            updateValues = new string[propLength];
            names = new string[] { _buttonNames[LogoType.Hp], _buttonNames[LogoType.TrainningCost], _buttonNames[LogoType.DamagePerSecond], _buttonNames[LogoType.Exp] };

            props[0] = GetString("Health");
            props[1] = GetString("Training Cost");
            props[2] = GetString("Damage per second");
            props[3] = GetString("Experience Points");

            icons[0] = _logoPaths[LogoType.Hp];
            icons[1] = _logoPaths[LogoType.Gold];
            // This type swaps the third row to heal and renames it, so its tip shows the Cure
            // text.
            if (_currentType == 2000006)
            {
                icons[2] = _logoPaths[LogoType.Cure];
                props[2] = GetString("Heal");
                names[2] = _buttonNames[LogoType.Cure];
            }
            else
            {
                icons[2] = _logoPaths[LogoType.Damage];
            }
            icons[3] = _logoPaths[LogoType.Exp];

            values[0] = Mathf.FloorToInt(technology.Levels[_currentLevel].HitPoints).ToString();
            values[1] = technology.Levels[_currentLevel].TrainingCost.ToString();
            values[2] = Mathf.FloorToInt(technology.Levels[_currentLevel].DamagePerSecond).ToString();
            values[3] = "+" + technology.Levels[nextLevel].XpGain;
            // Increments are raw differences. A difference of 0 prints "+0", which SetButtonInfo
            // blanks.
            updateValues[0] = "+" + (technology.Levels[nextLevel].HitPoints - technology.Levels[_currentLevel].HitPoints);
            updateValues[1] = "+" + (technology.Levels[nextLevel].TrainingCost - technology.Levels[_currentLevel].TrainingCost);
            updateValues[2] = "+" + (technology.Levels[nextLevel].DamagePerSecond - technology.Levels[_currentLevel].DamagePerSecond);
            updateValues[3] = "-1";

            // Four-row cards use the type id followed by "_3" as the sprite name, shown at 70%
            // scale.
            BigImage_UpgradeLayer.sprite = allNeedSpriteDic[_currentType + "_3"];
            BigImage_UpgradeLayer.SetNativeSize();
            BigImage_UpgradeLayer.transform.localScale = new Vector3(0.7f, 0.7f, 1);
        }

        SetButtonInfo(props, icons, values, updateValues, names);

        // The instant price is the next entry's gold cost and research time, each converted to
        // diamonds, then summed.
        int instantUpgradeExchangeGem = Expression.GoldExchangeDiamonds(technology.Levels[nextLevel].ResearchCost) + Expression.TimeExchangeDiamonds(technology.Levels[nextLevel].ResearchTime);
        GemNumber.text = instantUpgradeExchangeGem.ToString();
        // Both labels get the next cost. GoldNumber is whichever label the field last referenced.
        GoldNumber.text = GoldNumber2.text = technology.Levels[nextLevel].ResearchCost.ToString();

        if (NetworkDataAcquisition.LogonUserJson.UserBase.Gold < technology.Levels[nextLevel].ResearchCost)
        {
            GoldNumber2.color = GoldNumber.color = Color.red;
        }
        else
        {
            GoldNumber.color = GoldNumber2.color = Color.white;
        }

        // _currentLevel + 2 is the target level, because _currentLevel is Level - 1.
        Caption.text = string.Format(GetString("Upgrade {0} to Level {1}"), GetString(technology.Name), _currentLevel + 2);
        Time.text = Formatter.TimeToString(technology.Levels[nextLevel].ResearchTime);
    }

    /// <summary>
    /// Shows the tip for the clicked stat row. The row's object name picks the text, lineCount
    /// picks the panel height, and the panel is moved above the row.
    /// </summary>
    private void OnButtonClick()
    {
        GameObject btn = EventSystem.current.currentSelectedGameObject;
        float deltaValue = 0f; //显示增量的多余属性说明
        PropertyTips.transform.parent.gameObject.SetActive(true);
        string des = string.Empty;
        // Rich-text format for the green increment shown after a value.
        string greenStr = "<color=green> +{0}</color>";
        StringBuilder sb = new StringBuilder();
        // Number of text blocks: 1 for plain descriptions, 2 or 3 for built stat text. More blocks
        // make the panel taller.
        int lineCount = 1;
        switch (btn.name)
        {
            case "Button_HP":
                des = GetString("Health is the amount of damage this unit can absorb before it is destroyed");
                break;
            case "Button_Space":
                des = GetString("Amount of space a single unit takes on a Dropship");
                break;
            case "Button_TrainningCost":
                des = GetString("Cost of a single unit");
                break;
            case "Button_TrainningTime":
                des = GetString("Time to load a single unit on a dropship");
                break;
            case "Button_Speed":
                des = GetString("Movement speed when deployed: slow, moderate or fast");
                break;
            case "Button_Range":
                des = GetString("Weapon range: melee, short, medium or long");
                break;
            case "Button_DamagePerSecond":
                // Troop config delta between the next and current level, so _currentType must have
                // a TroopsConfigs entry here.
                deltaValue = NetworkDataAcquisition.TroopsConfigs[_currentType].Levels[nextLevel].DamagePerShoot -
                    NetworkDataAcquisition.TroopsConfigs[_currentType].Levels[_currentLevel].DamagePerShoot;

                // This type shows three blocks: damage per hit, self-heal per hit, and time
                // between hits.
                if (_currentType == 2000004) //医生比较特殊，需要显示自动恢复
                {
                    sb.AppendLine(GetString("Damage per hit:"));
                    sb.AppendLine(NetworkDataAcquisition.TroopsConfigs[_currentType].Levels[_currentLevel].DamagePerShoot.ToString() + string.Format(greenStr, deltaValue));
                    sb.AppendLine();

                    sb.AppendLine(GetString("Self-heal per hit:"));
                    var hpHealedPerAttackDelta = Mathf.FloorToInt(NetworkDataAcquisition.TroopsConfigs[_currentType].Levels[nextLevel].HpHealedPerAttack - NetworkDataAcquisition.TroopsConfigs[_currentType].Levels[_currentLevel].HpHealedPerAttack);
                    sb.AppendLine(NetworkDataAcquisition.TroopsConfigs[_currentType].Levels[_currentLevel].HpHealedPerAttack + string.Format(greenStr, hpHealedPerAttackDelta));
                    sb.AppendLine();

                    sb.AppendLine(GetString("Time between hits:"));
                    sb.Append(GetString(NetworkDataAcquisition.TroopsConfigs[_currentType].AttackSpeed + DDayLocalization.GetString("s")));
                    des = sb.ToString();

                    lineCount = 3;
                    break;
                }


                sb.AppendLine(GetString("Damage per shot:"));
                sb.AppendLine(NetworkDataAcquisition.TroopsConfigs[_currentType].Levels[_currentLevel].DamagePerShoot + string.Format(greenStr, deltaValue));
                sb.AppendLine();

                sb.AppendLine(GetString("Time between shots:"));
                sb.Append(GetString(NetworkDataAcquisition.TroopsConfigs[_currentType].AttackSpeed + DDayLocalization.GetString("s")));
                des = sb.ToString();

                lineCount = 2;

                break;
            case "Button_Damage":
                // Floored increment of damage per shot, taken from the cached level entries.
                deltaValue = Mathf.FloorToInt (_nextTechnology.DamagePerShoot - _currentTechnology.DamagePerShoot);
                if (_currentType == 12000000 || _currentType == 12000001)
                {
                    des = GetString("Area damage dealt to all nearby enemies when the mine explodes");
                }
                else
                {
                    sb.AppendLine(DDayLocalization.GetString("Damage per shot:"));
                    sb.AppendLine(_currentTechnology.DamagePerShoot.ToString() + "<color=green> +" + deltaValue + "</color>");
                    sb.AppendLine();

                    sb.AppendLine(DDayLocalization.GetString("Number of shots:"));
                    // Shots of 0 are shown as 1, matching the multiplier in ShowUpgradeLayer.
                    sb.Append(_instance.Shoots == 0 ? "1" : _instance.Shoots.ToString());
                    des = sb.ToString();

                    lineCount = 2;
                }
                break;
            case "Button_Cure":
                if (_currentType == 2000006)
                {
                    des = DDayLocalization.GetString("Troops that stay inside the healing area can recover this much health over time");
                }
                else
                { 
                    des = DDayLocalization.GetString("Troops inside the healing area regain this much health in total");
                }
                break;
            // Only these four types have text; any other type leaves des empty.
            case "Button_ValidTime":
                if (_currentType == 3000002)
                {
                    des = DDayLocalization.GetString("The flare burns for this duration.when it stops burning,troops no longer move towards it");
                }
                else if (_currentType == 3000004)
                {
                    des = GetString("The shock bomb's disabling effect runs out after this time");
                }
                else if (_currentType == 3000006)
                {
                    des = GetString("The smoke screen dissipates after this time");
                }
                else if (_currentType == 3000003)
                {
                    des = GetString("The medkit's healing area dissipates after this time");
                }
                break;
            case "Button_Exp":
                des = GetString("Experience Points you earn from finishing this upgrade");
                break;
            default:
                break;
        }
        // Heights are 180 for 3 blocks and 120 for 2 blocks. Otherwise the height is 60, or 100
        // for type 3000002's longer flare text.
        if (lineCount == 3)
        {
            PropertyTips.preferredWidth = 300;
            PropertyTips.preferredHeight = 180;
        }
        else if (lineCount == 2)
        {
            PropertyTips.preferredWidth = 300;
            PropertyTips.preferredHeight = 120;
        }
        else
        {
            PropertyTips.preferredWidth = 300;

            if (_currentType == 3000002)
            {
                PropertyTips.preferredHeight = 100;
            }
            else
            {
                PropertyTips.preferredHeight = 60;
            }
        }
        // The panel is the text height plus 22; for example, two blocks give 120 + 22 = 142.
        PropertyTips.transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(PropertyTips.preferredWidth, PropertyTips.preferredHeight + 22);
        //调整显示框位置
        Vector2 pos = btn.GetComponent<RectTransform>().anchoredPosition;
        // The panel is raised from the row's anchored position by half its height, which is 71 in
        // the two-block case.
        PropertyTips.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(pos.x, pos.y + (PropertyTips.preferredHeight + 22) / 2f);
        TipsText.text = des;
    }

    /// <summary>
    /// Shorthand for DDayLocalization.GetString.
    /// </summary>
    private string GetString(string str)
    {
        return DDayLocalization.GetString(str);
    }

    /// <summary>
    /// Writes element i of the arrays into the i-th child of _activedLayer and stops when props
    /// runs out, so extra rows keep their old content. Each row's object name is replaced so that
    /// OnButtonClick can identify it.
    /// </summary>
    private void SetButtonInfo(string[] props, Sprite[] icons, string[] values, string[] updateValues, string[] names)
    {
        int i = 0;
        foreach (Transform item in _activedLayer)
        {
            if (i >= props.Length)
                break;

            item.gameObject.name = names[i];
            item.FindChild("Property").gameObject.GetComponent<Text>().text = props[i]; //属性名称
            item.FindChild("Logo").gameObject.GetComponent<Image>().sprite = icons[i]; //图标
            item.FindChild("Logo").gameObject.GetComponent<Image>().SetNativeSize(); 
            Text valueText = item.FindChild("Value").gameObject.GetComponent<Text>();
            valueText.text = values[i];
            Text updateValueText = item.FindChild("UpgradeValue").gameObject.GetComponent<Text>();
            // Both -1 and +0 leave the increment text empty.
            if (updateValues[i] != "-1")
            {
                updateValueText.text = updateValues[i].Equals("+0") ? string.Empty : updateValues[i];
            }
            else
            {
                updateValueText.text = string.Empty;
            }

            i++;
        }
        
    }

    private void Update()
    {
        // Update runs only while the canvas is active, so expiry is detected here only while the
        // armory screen is open.
        if (_isResearchingType != 0)
        {

            // Remaining time is TotalResearchTime minus the time elapsed since BeginReseachTime.
            // For example, a total of 600 begun 600 ago gives 0, which completes the research.
            var remainTime = NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[_isResearchingType].TotalResearchTime - (GlobalContext.ServerTime.UtcTimestamp - NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[_isResearchingType].BeginReseachTime);

            if (remainTime <= 0)
            {
                // Completion matches the dialog paths: the flag goes off, Level rises, the
                // researching type resets to 0, and the cards are redrawn.
                NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[_isResearchingType].IsResearching = false;
                NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[_isResearchingType].Level++;
                _isResearchingType = 0;

                ShowAllCardLayer();
            }
        }

        // refresh starts true and is never set back, so this redraws the cards only on the first
        // Update.
        if (refresh)
        {
            ShowAllCardLayer();
            refresh = false;
        }

    }

    /// <summary>
    /// Blocks island gestures while the canvas is shown; OnDisable releases them.
    /// </summary>
    private void OnEnable()
    {
        Islands.IslandsGestureDisabled = true;
    }

    private void OnDisable()
    {
        Islands.IslandsGestureDisabled = false;
    }


}
