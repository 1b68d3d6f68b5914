/*
 * Drives the statue-sculpting panel: the player picks one of four categories and one of three
 * sizes, spends 7 of the matching stored item, waits out a countdown, then either plants the
 * result on the islands or reclaims it. State lives in the logged-in user's UserFaneConfig, where
 * CrystalFragments is a flat array indexed category * 3 + size and a non-null BuildingStatue marks
 * a sculpt in progress. SetInfo must run first: it lazily builds the sprite and text tables, wires
 * button listeners once, refreshes counts and shows one of three layers (card selection, in
 * progress, complete). Update counts _buildingTime down while the in-progress layer is visible and
 * switches to the complete layer at zero, and OnDisable hands any unfinished build to the
 * InteractController.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

public class FaneCanvasController : MonoBehaviour
{
    [Header ("CommonLayer")]
    public Transform AllCardLayer;
    public Transform BuildingLayer;
    public Transform BuildCompleteLayer;
    public Transform PropertyDescritionBackground;
    /// <summary>
    /// Tint for a crystal counter whose stored amount is below the 7 needed to start a sculpt;
    /// counters at 7 or more turn white.
    /// </summary>
    public Color LackOfFragmentsColor;

    public Text Caption;
    public Text Numerator;
    public Text Denominator;
    public Button BtnPowder;
    /// <summary>
    /// UpdateUserInfo indexes up to 12 entries (four categories times three sizes), so this list
    /// needs at least 12 buttons.
    /// </summary>
    public List<Button> BottomCrystalButtons;

    [Header ("AllCardLayer")]
    [Space (10)]
    public List<Button> CategoryButtons;
    public Text Description;
    public Text TextSmallCrystal;
    public Text TextMiddleCrystal;
    public Text TextBigCrystal;
    public Image ImgSmallDiamond;
    public Image ImgMiddleDiamond;
    public Image ImgBigDiamond;
    public Image ImgSmallSoldier;
    public Image ImgMiddleSoldier;
    public Image ImgBigSoldier;

    [Space (10)]
    [Header ("BuildingLayer")]
    public Image BuildingLayerAvatar;
    public Text RemainningTime;

    [Header ("BuildCompleteLayer")]
    [Space (10)]
    public Image BuildCompleteLayerAvatar;
    public Text Warning;
    public Text TextResourceValue;
    public Text TextReclaimValue;
    public Button BtnPlant;

    /// <summary>
    /// Selected category, 0 to 3; it selects the avatar, crystal sprites, description and the
    /// category * 3 block of CrystalFragments.
    /// </summary>
    int _typeIndex;

    /// <summary>
    /// Selected size, 0 to 2, set by the three crystal click handlers; it picks the fragment slot,
    /// the build time and the sprite suffix.
    /// </summary>
    int _size;
    WarningMessage _warningMessage;
    List<string> _descriptions;
    /// <summary>
    /// Per-category sprite path prefix; a size digit is appended when loading, e.g. category 1,
    /// size 1 gives "Images/UI/Fane/Blue1".
    /// </summary>
    Dictionary<int, string> _avatars;
    /// <summary>
    /// Per category, three sprite paths ordered small, middle, big, matching the size index.
    /// </summary>
    Dictionary<int, List<string>> _imgCrystals;
    /// <summary>
    /// Indexed [category][size]; each inner list holds a localization key for the title at 0 and
    /// for the description at 1.
    /// </summary>
    Dictionary<int, List<List<string>>> _bottomCrystalDescriptions;
    /// <summary>
    /// Statue capacity from the current facility level; compared with _numerator to decide whether
    /// planting is allowed.
    /// </summary>
    int _denominator;
    /// <summary>
    /// Count of statues already placed, taken from Statues.Count.
    /// </summary>
    int _numerator;

    Text _textPowder;
    /// <summary>
    /// Remaining sculpt time; Update decrements it by frame time and OnDisable tests it to decide
    /// whether a build is still running.
    /// </summary>
    float _buildingTime;

    Islands _islands;

    InteractController _controller;

    /// <summary>
    /// Entry point each time the panel opens; stores the controller used later by OnDisable and
    /// shows the layer that matches the user's stored build state.
    /// </summary>
    public void SetInfo (InteractController controller) {
        if (_islands == null) {
            _islands = Camera.main.GetComponent<Islands> ();
        }
        // All tables and listeners are built only on the first call; the null check on _avatars
        // keeps later calls from adding duplicate onClick listeners.
        if (_avatars == null) {
            string specialIconsBasePath = "Images/UI/Fane/";
            string crystalsIconsBasePath = "Images/UI/AttackScene/";
            _avatars = new Dictionary<int, string> {
                {
                    0,
                    specialIconsBasePath + "Green"
                },
                {
                    1,
                    specialIconsBasePath + "Blue"
                },
                {
                    2,
                    specialIconsBasePath + "Red"
                },
                {
                    3,
                    specialIconsBasePath + "Purple"
                }
            };
            string Crystals_Little = "_Little";
            string Crystals_Middle = "_Middle";
            string Crystals_Big = "_Big";
            _imgCrystals = new Dictionary<int, List<string>> {
                {
                    0,
                    new List<string> () {
                        crystalsIconsBasePath + "Diamond_Green" + Crystals_Little,
                        crystalsIconsBasePath + "Diamond_Green" + Crystals_Middle,
                        crystalsIconsBasePath + "Diamond_Green" + Crystals_Big
                    }
                },
                {
                    1,
                    new List<string> () {
                        crystalsIconsBasePath + "Diamond_Blue" + Crystals_Little,
                        crystalsIconsBasePath + "Diamond_Blue" + Crystals_Middle,
                        crystalsIconsBasePath + "Diamond_Blue" + Crystals_Big
                    }
                },
                {
                    2,
                    new List<string> () {
                        crystalsIconsBasePath + "Diamond_Orange" + Crystals_Little,
                        crystalsIconsBasePath + "Diamond_Orange" + Crystals_Middle,
                        crystalsIconsBasePath + "Diamond_Orange" + Crystals_Big
                    }
                },
                {
                    3,
                    new List<string> () {
                        crystalsIconsBasePath + "Diamond_Purple" + Crystals_Little,
                        crystalsIconsBasePath + "Diamond_Purple" + Crystals_Middle,
                        crystalsIconsBasePath + "Diamond_Purple" + Crystals_Big
                    }
                }
            };

            // Labels are localized once here; indices 0 to 3 fix the category order that every
            // other table follows.
            CategoryButtons[0].transform.GetChild (0).GetComponent<Text> ().text = GetString ("Life");
            CategoryButtons[1].transform.GetChild (0).GetComponent<Text> ().text = GetString ("Ice");
            CategoryButtons[2].transform.GetChild (0).GetComponent<Text> ().text = GetString ("Magma");
            CategoryButtons[3].transform.GetChild (0).GetComponent<Text> ().text = GetString ("Dark");
            foreach (var btn in CategoryButtons) {
                btn.onClick.AddListener (OnBtnCategory_Click);
            }

            foreach (var btn in BottomCrystalButtons) {
                btn.onClick.AddListener (OnBtnCrystal_Click);
            }

            // The powder button shares the crystal handler, which tells it apart by its GameObject
            // name.
            BtnPowder.onClick.AddListener (OnBtnCrystal_Click);
            _textPowder = BtnPowder.transform.GetChild (0).GetComponent<Text> ();

            _warningMessage = GlobalContext.WaringMessager;

            _descriptions = new List<string> {
                GetString ("Life statues boost production"),
                GetString ("Ice statues improve base defense"),
                GetString ("Magma statues power up troops"),
                GetString ("Dark statues have various powers"),
            };

            // The same three descriptions are shared by all four categories; only the titles
            // differ per category.
            string[] bottomCrystalDescriptions = new string[] {
                "This small fragment of crystalline material still holds a memory of ancient power.",
                "\"A life shard, either reclaimed from an Idol or found whole, is a powerful thing.\"",
                "\"Crystal of life! With this, the Sculptor can recreate the most powerful ancient statues.\"",
            };

            _bottomCrystalDescriptions = new Dictionary<int, List<List<string>>> {
                {
                    0,
                    new List<List<string>> {
                        new List<string> {
                            "Life Fragment", bottomCrystalDescriptions[0]
                        },
                        new List<string> {
                            "Life Shard", bottomCrystalDescriptions[1]
                        },
                        new List<string> {
                            "Life Crystal", bottomCrystalDescriptions[2]
                        },
                    }
                },
                {
                    1,
                    new List<List<string>> {
                        new List<string> {
                            "Ice Fragment", bottomCrystalDescriptions[0]
                        },
                        new List<string> {
                            "Ice Shard", bottomCrystalDescriptions[1]
                        },
                        new List<string> {
                            "Ice Crystal", bottomCrystalDescriptions[2]
                        },
                    }
                },
                {
                    2,
                    new List<List<string>> {
                        new List<string> {
                            "Magma Fragment", bottomCrystalDescriptions[0]
                        },
                        new List<string> {
                            "Magma Shard", bottomCrystalDescriptions[1]
                        },
                        new List<string> {
                            "Magma Crystal", bottomCrystalDescriptions[2]
                        },
                    }
                },
                {
                    3,
                    new List<List<string>> {
                        new List<string> {
                            "Dark Fragment", bottomCrystalDescriptions[0]
                        },
                        new List<string> {
                            "Dark Shard", bottomCrystalDescriptions[1]
                        },
                        new List<string> {
                            "Dark Crystal", bottomCrystalDescriptions[2]
                        },
                    }
                }
            };
        }

        _controller = controller;

        // Blocks island gestures while the panel is up; OnDisable clears the flag again.
        Islands.IslandsGestureDisabled = true;

        gameObject.SetActive (true);

        // UpdateUserInfo must run before the branches below, since the complete-layer check
        // compares the _numerator and _denominator it refreshes.
        UpdateUserInfo ();
        UpdateCrystalStatus ();

        if (GetUserFaneConfig().BuildingStatue != null) {
            // Remaining time is the stored total minus what has elapsed since the stored start,
            // e.g. total 3600 with a start 600 earlier leaves 3000; zero or less means the sculpt
            // is already done.
            _buildingTime = GetUserFaneConfig().TotalBuildingTime - (GlobalContext.ServerTime.UtcTimestamp - GetUserFaneConfig().StartBuildingTime);
            if (_buildingTime <= 0)
            {
                AllCardLayer.gameObject.SetActive (false);
                BuildCompleteLayer.gameObject.SetActive (true);
                BuildingLayer.gameObject.SetActive (false);

                // The avatar uses this instance's current _typeIndex and _size fields; they are
                // not read from the stored statue.
                BuildCompleteLayerAvatar.sprite = Resources.Load<Sprite> (_avatars[_typeIndex] + _size.ToString ());
                Caption.text = DDayLocalization.GetString("暂缺");

                Warning.gameObject.SetActive (false);
                // Planting is blocked when the placed count equals the capacity, e.g. 5 of 5.
                if (_numerator == _denominator) {
                    Warning.gameObject.SetActive (true);
                    Warning.text = DDayLocalization.GetString("\"Statue limit reached!Upgrade Sculptor to deploy more, or reclaim a statue.\"");
                    BtnPlant.interactable = false;
                }
                else 
                {
                    Warning.gameObject.SetActive (false);
                    BtnPlant.interactable = true;
                }             
            }        
            else
            {
                AllCardLayer.gameObject.SetActive (false);
                BuildCompleteLayer.gameObject.SetActive (false);
                BuildingLayer.gameObject.SetActive (true);

                BuildingLayerAvatar.sprite = Resources.Load<Sprite>(_avatars[_typeIndex] + _size.ToString());
                Caption.text = DDayLocalization.GetString("Statue is being sculpted");
            }          
        }
        else
        {
            AllCardLayer.gameObject.SetActive (true);
            BuildingLayer.gameObject.SetActive (false);
            BuildCompleteLayer.gameObject.SetActive (false);

            // Reopening with no build resets the selection to category 0; when it is already 0 the
            // existing button sprites and description are left as they are.
            if (_typeIndex != 0)
            {
                // The previously selected button is switched off before _typeIndex changes,
                // otherwise the old highlight would remain.
                CategoryButtons[_typeIndex].GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Images/UI/Fane/CategoryButton_Off");
                _typeIndex = 0;
                CategoryButtons[_typeIndex].GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Images/UI/Fane/CategoryButton_On");
                Description.text = _descriptions[_typeIndex];

                ImgSmallSoldier.sprite = Resources.Load<Sprite> (_avatars[_typeIndex] + "0");
                ImgMiddleSoldier.sprite = Resources.Load<Sprite> (_avatars[_typeIndex] + "1");
                ImgBigSoldier.sprite = Resources.Load<Sprite> (_avatars[_typeIndex] + "2");

                UpdateCrystalStatus ();
            }
        }
    }

    /// <summary>
    /// Rebuilds the bottom inventory, placed-statue counter, capacity and powder count from the
    /// user config.
    /// </summary>
    void UpdateUserInfo () {
        var crystalFragments = GetUserFaneConfig().CrystalFragments;
        int index = 0;
        for (int i = 0; i < 4; i++) {
            for (int j = 0; j < 3; j++) {
                // Only non-empty slots get a button, packed from the left; e.g. if only slots 1
                // and 7 are filled, button 0 shows category 0 size 1 and button 1 shows category 2
                // size 1.
                if (crystalFragments[i * 3 + j] > 0) {
                    // The button is renamed to the two digits category and size, e.g. "21";
                    // OnBtnCrystal_Click parses this name back to find its description.
                    BottomCrystalButtons[index].gameObject.name = i.ToString () + j.ToString ();
                    BottomCrystalButtons[index].gameObject.GetComponent<Image> ().sprite = Resources.Load<Sprite> (_imgCrystals[i][j]);
                    BottomCrystalButtons[index].gameObject.transform.GetChild (0).GetComponent<Text> ().text = crystalFragments[i * 3 + j].ToString ();
                    BottomCrystalButtons[index].gameObject.SetActive (true);
                    index++;
                }
            }
        }
        // Buttons past the last filled slot are hidden so stale entries from an earlier call don't
        // stay visible.
        for (int i = index; i < 12; i++) {
            BottomCrystalButtons[i].gameObject.SetActive (false);
        }

        _numerator = GetUserFaneConfig().Statues.Count;
        // First throws if the user has no facility of type 1000011, so the panel relies on that
        // building existing.
        var facilityJson = NetworkDataAcquisition.LogonUserJson
            .Buildings
            .Facilitys
            .Where (json => json.Type == 1000011)
            .First ();

        // Levels is zero-based while Level starts at 1, so level 1 reads Levels[0].
        _denominator = NetworkDataAcquisition.BuildingsConfigs[1000011].Levels[facilityJson.Level - 1].StatuesCapcity;
        Numerator.text = _numerator.ToString ();
        Denominator.text = _denominator.ToString ();

        _textPowder.text = GetUserFaneConfig().Powder.ToString ();
    }

    /// <summary>
    /// Colours the three counters and swaps the three diamond sprites for the selected category;
    /// the 7 threshold matches the amount ActivateBuildingLayer deducts.
    /// </summary>
    void UpdateCrystalStatus () {
        var crystalFragments = GetUserFaneConfig().CrystalFragments;

        if (crystalFragments[_typeIndex * 3] >= 7) {
            TextSmallCrystal.color = Color.white;
        } else {
            TextSmallCrystal.color = LackOfFragmentsColor;
        }

        if (crystalFragments[_typeIndex * 3 + 1] >= 7) {
            TextMiddleCrystal.color = Color.white;
        } else {
            TextMiddleCrystal.color = LackOfFragmentsColor;
        }

        if (crystalFragments[_typeIndex * 3 + 2] >= 7) {
            TextBigCrystal.color = Color.white;
        } else {
            TextBigCrystal.color = LackOfFragmentsColor;
        }

        ImgSmallDiamond.sprite = Resources.Load<Sprite> (_imgCrystals[_typeIndex][0]);
        ImgMiddleDiamond.sprite = Resources.Load<Sprite> (_imgCrystals[_typeIndex][1]);
        ImgBigDiamond.sprite = Resources.Load<Sprite> (_imgCrystals[_typeIndex][2]);
    }

    /// <summary>
    /// Shared by all category buttons; the clicked button is found from the EventSystem's current
    /// selection rather than from a parameter.
    /// </summary>
    void OnBtnCategory_Click () {
        PropertyDescritionBackground.gameObject.SetActive (false);

        CategoryButtons[_typeIndex].GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Images/UI/Fane/CategoryButton_Off");
        // IndexOf yields -1 if the selected object is not in CategoryButtons, which would make the
        // indexing below fail.
        _typeIndex = CategoryButtons.IndexOf (EventSystem.current.currentSelectedGameObject.GetComponent<Button> ());

        CategoryButtons[_typeIndex].GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Images/UI/Fane/CategoryButton_On");
        Description.text = _descriptions[_typeIndex];

        ImgSmallSoldier.sprite = Resources.Load<Sprite> (_avatars[_typeIndex] + "0");
        ImgMiddleSoldier.sprite = Resources.Load<Sprite> (_avatars[_typeIndex] + "1");
        ImgBigSoldier.sprite = Resources.Load<Sprite> (_avatars[_typeIndex] + "2");

        UpdateCrystalStatus ();
    }

    /// <summary>
    /// Starts a small sculpt if the category's size-0 slot holds at least 7, otherwise posts a
    /// category-specific warning.
    /// </summary>
    public void OnSmallCrystal_Click () {
        PropertyDescritionBackground.gameObject.SetActive (false);

        if (GetUserFaneConfig().CrystalFragments[_typeIndex * 3] < 7) {
            string warningMsg = string.Empty;
            // _typeIndex only ranges 0 to 3, so one of these cases always sets the message.
            switch (_typeIndex) {
                case 0:
                    warningMsg = GetString ("Not enough Life Fragments!");
                    break;
                case 1:
                    warningMsg = GetString ("Not enough Ice Fragments!");
                    break;
                case 2:
                    warningMsg = GetString ("Not enough Magma Fragments!");
                    break;
                case 3:
                    warningMsg = GetString("Not enough Dark Fragments!");
                    break;
            }
            _warningMessage.NewMessage (warningMsg, false);
        } else {
            _size = 0;
            ActivateBuildingLayer();
        }
    }

    /// <summary>
    /// Same flow as the small crystal, on slot category * 3 + 1 and size 1.
    /// </summary>
    public void OnMiddleCrystal_Click () {
        PropertyDescritionBackground.gameObject.SetActive (false);

        if (GetUserFaneConfig().CrystalFragments[_typeIndex * 3+ 1] < 7 ) {
            string warningMsg = string.Empty;
            switch (_typeIndex) {
                case 0:
                    warningMsg = GetString ("Not enough Life Shards!");
                    break;
                case 1:
                    warningMsg = GetString ("Not enough Ice Shards!");
                    break;
                case 2:
                    warningMsg = GetString ("Not enough Magma Shards!");
                    break;
                case 3:
                    warningMsg = GetString ("Not enough Dark Shards!");
                    break;
            }
            _warningMessage.NewMessage (warningMsg, false);
        } else {
            _size = 1;
            ActivateBuildingLayer();
        }
    }

    /// <summary>
    /// Same flow on slot category * 3 + 2 and size 2.
    /// </summary>
    public void OnBigCrystal_Click () {
        PropertyDescritionBackground.gameObject.SetActive (false);

        if (GetUserFaneConfig().CrystalFragments[_typeIndex * 3+ 2] < 7 ) {
            string warningMsg = string.Empty;
            switch (_typeIndex) {
                case 0:
                    warningMsg = GetString ("Not enough Life Crystals!");
                    break;
                case 1:
                    warningMsg = GetString ("Not enough Ice Crystals!");
                    break;
                case 2:
                    warningMsg = GetString ("Not enough Magma Crystals!");
                    break;
                case 3:
                    warningMsg = GetString ("Not enough Dark Crystals!");
                    break;
            }
            _warningMessage.NewMessage (warningMsg, false);
        } else {
            _size = 2;
            ActivateBuildingLayer();
        }
    }

    /// <summary>
    /// Commits a sculpt: shows the in-progress layer, then writes the cost, start time and chosen
    /// statue into the user config.
    /// </summary>
    void ActivateBuildingLayer () {
        AllCardLayer.gameObject.SetActive (false);
        BuildCompleteLayer.gameObject.SetActive (false);
        BuildingLayer.gameObject.SetActive (true);
		
        int timeNum = 0;
        // Build time by size: 10, 3600 or 36000, in the units Update counts down with frame time.
        switch (_size) {
            case 0:
                timeNum = 10;
                break;
            case 1:
                timeNum = 3600;
                break;
            case 2:
                timeNum = 36000;
                break;
        }
        _buildingTime = timeNum;

        BuildingLayerAvatar.sprite = Resources.Load<Sprite> (_avatars[_typeIndex] + _size.ToString());
        Caption.text = DDayLocalization.GetString("Statue is being sculpted");

        GetUserFaneConfig().TotalBuildingTime = timeNum;
        // Deducts the 7 that the caller checked; e.g. category 3 at size 2 takes from slot 11.
        GetUserFaneConfig().CrystalFragments[_typeIndex * 3 + _size] -= 7;
        GetUserFaneConfig().StartBuildingTime = GlobalContext.ServerTime.UtcTimestamp;
        // The first queued statue for this category and size becomes the one being built and is
        // removed from the queue.
        GetUserFaneConfig().BuildingStatue = GetUserFaneConfig().StatueArray[_typeIndex][_size][0];
        GetUserFaneConfig().StatueArray[_typeIndex][_size].RemoveAt (0);

        // Refreshing afterwards hides a bottom button whose slot dropped to 0 and updates its
        // count.
        UpdateUserInfo ();
    }

    /// <summary>
    /// Reached from Update when the countdown ends; because it hides BuildingLayer, Update stops
    /// calling it after the first time.
    /// </summary>
    void ActivateBuildCompleteLayer () {
        AllCardLayer.gameObject.SetActive (false);
        BuildCompleteLayer.gameObject.SetActive (true);
        BuildingLayer.gameObject.SetActive (false);

        BuildCompleteLayerAvatar.sprite = Resources.Load<Sprite> (_avatars[_typeIndex] + _size.ToString());
        // The caption uses a localization key as given; the in-progress text set earlier is
        // replaced here.
        Caption.text = DDayLocalization.GetString("暂缺");
		
        Warning.gameObject.SetActive (false);

        if (_numerator == _denominator) {
            Warning.gameObject.SetActive (true);
            Warning.text = DDayLocalization.GetString("\"Statue limit reached!Upgrade Sculptor to deploy more, or reclaim a statue.\"");
            BtnPlant.interactable = false;
        }
        else {
            Warning.gameObject.SetActive (false);
            BtnPlant.interactable = true;
        }
    }

    /// <summary>
    /// Places the finished statue on the islands, stamps its plant time and moves it from
    /// BuildingStatue into Statues, which frees the builder for a new sculpt.
    /// </summary>
    public void OnBtnPlantClick () {
        _islands.CreateBuilding (0);

        var userFaneConfig = NetworkDataAcquisition.LogonUserJson.UserFaneConfig;
        userFaneConfig.BuildingStatue.PlantTime = GlobalContext.ServerTime.UtcTimestamp;
        userFaneConfig.Statues.Add (userFaneConfig.BuildingStatue);
        userFaneConfig.BuildingStatue = null;
    }

    /// <summary>
    /// Does nothing when no statue is built; otherwise credits 7 one tier up in the same category
    /// and discards the statue.
    /// </summary>
    public void OnBtnReclaimClick () {
        if (NetworkDataAcquisition.LogonUserJson.UserFaneConfig.BuildingStatue == null) {
            return;
        }
        // Size 0 credits the shard slot, size 1 the crystal slot, size 2 adds Powder; e.g.
        // category 2, size 0 adds 7 to slot 7.
        switch (_size) {
            case 0:
                NetworkDataAcquisition.LogonUserJson.UserFaneConfig.CrystalFragments[_typeIndex * 3 + 1] += 7;
                break;
            case 1:
                NetworkDataAcquisition.LogonUserJson.UserFaneConfig.CrystalFragments[_typeIndex * 3 + 2] += 7;
                break;
            case 2:
                NetworkDataAcquisition.LogonUserJson.UserFaneConfig.Powder += 7;
                break;
        }
        NetworkDataAcquisition.LogonUserJson.UserFaneConfig.BuildingStatue = null;
    }

    /// <summary>
    /// Deactivating triggers OnDisable, which restores island gestures and may pass an unfinished
    /// build to the controller.
    /// </summary>
    public void OnButtonClose_Click () {
        gameObject.SetActive (false);
        PropertyDescritionBackground.gameObject.SetActive (false);
    }

    public void OnButtonBackground_Click () {
        PropertyDescritionBackground.gameObject.SetActive (false);
    }

    // 点击背景关闭
    public void OnButtonCanvas_Click () {
        gameObject.SetActive (false);
        PropertyDescritionBackground.gameObject.SetActive (false);
    }

    /// <summary>
    /// Shows the tooltip for an inventory button; the powder button is recognised by the exact name
    /// "ButtonPowder", and every other button must carry the two-digit name set in UpdateUserInfo.
    /// </summary>
    void OnBtnCrystal_Click () {
        string description = string.Empty;
        string instruction = string.Empty;

        GameObject btn = EventSystem.current.currentSelectedGameObject;
        if (btn.name != "ButtonPowder") {
            // Converting a char gives its code point, so subtracting '0' yields the digit; for
            // "21", first is 2 and second is 1, selecting the Magma Shard entry.
            int first = Convert.ToInt32 (btn.name[0]) - Convert.ToInt32 ('0');
            int second = Convert.ToInt32 (btn.name[1]) - Convert.ToInt32 ('0');
            description = GetString(_bottomCrystalDescriptions[first][second][0]);
            instruction = GetString(_bottomCrystalDescriptions[first][second][1]);
        } else {
            description = GetString("Power Powder");
            instruction = GetString("Power Powder can supercharge any statue for a limited amount of time.");
        }

        PropertyDescritionBackground.gameObject.SetActive (true);
        PropertyDescritionBackground.GetChild (0).GetComponent<Text> ().text = description;
        PropertyDescritionBackground.GetChild (1).GetComponent<Text> ().text = instruction;
        // The tooltip takes the button's anchored position raised by 10 on y.
        PropertyDescritionBackground.GetComponent<RectTransform> ().anchoredPosition = btn.transform.GetComponent<RectTransform> ().anchoredPosition + new Vector2 (0, 10f);
    }

    string GetString (string str) {
        return DDayLocalization.GetString (str);
    }

    /// <summary>
    /// All config reads and writes go through the logged-in user's data, so changes here are shared
    /// with anything else reading it.
    /// </summary>
    UserFaneConfig GetUserFaneConfig () {
        return NetworkDataAcquisition.LogonUserJson.UserFaneConfig;
    }

    /// <summary>
    /// Runs the countdown only while the in-progress layer is visible; the cast to int truncates,
    /// so 59.7 is shown as 59.
    /// </summary>
    void Update () {
	
        if (BuildingLayer.gameObject.activeSelf) {
		
            if (_buildingTime > 0) {
			
                _buildingTime -= Time.deltaTime;

                RemainningTime.text = Formatter.TimeToString ((int) _buildingTime);
			
            } else {
			
                ActivateBuildCompleteLayer ();		
			
            }		

        }
    }

    /// <summary>
    /// Repeats the gesture block for any activation that doesn't go through SetInfo.
    /// </summary>
    void OnEnable () {	
        Islands.IslandsGestureDisabled = true;
    }

    /// <summary>
    /// Passes a build with time left to the controller via ApplyBuildForStatue; a build already at
    /// zero or below is not passed on.
    /// </summary>
    void OnDisable () {
        Islands.IslandsGestureDisabled = false;
        if (_buildingTime > 0) {
            _controller.ApplyBuildForStatue ();
        }
    }
}
