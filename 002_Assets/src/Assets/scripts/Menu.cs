/*
 * Runs a top menu bar that reads and writes shared game state held in GlobalContext, Islands,
 * AttackScene and NetworkDataAcquisition.LogonUserJson. Start picks the world/home button sprite
 * and hides profile widgets on some load targets, and Update mirrors the online-time and tips text
 * every frame. The level, medal and resource buttons each close every open popup through
 * OnClearClick, then fill one popup from the logged-in user's data, so at most one of these popups
 * is open at a time. The static AddRecource overloads add an award to the user's totals, refresh
 * the user info panel, play a sound and run an optional callback. OnButtonMapClick switches
 * between the home islands and the world map by loading the LoadingCloud scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class Menu : MonoBehaviour
{
    public static GameObject mainMenu;
    public Image ExpProgress;
    public Image GoldProgress;   
    public Image WoodProgress;   
    public Image StoneProgress;
    public Image SteelProgress;
    public Text Username;        
    public Text Level;           
    public Text Medal;          
    public Text Gold;           
	public Text Wood;           
	public Text Stone;           
    public Text Iron;         
    public Text Diamonds;
    public Text Worker;
    public Button Clear;
    public Button ButtonWorldandHome;
    public GameObject LevelBackground;
    public GameObject ButtonMedal;
    public GameObject DiamondWorkerCanvas;
    public Sprite[] SpriteButtonWorldandHome;
    /// <summary>
    /// Popup roots for the info buttons; the gold, wood, stone and iron popups keep their content
    /// in child index 1 and find their labels by the names Text1 to Text11.
    /// </summary>
    public Transform LevelInfo;
    public Transform MedalInfo;
    public Transform GoldInfo;
    public Transform WoodInfo;
    public Transform StoneInfo;
    public Transform IronInfo;
    /// <summary>
    /// The online-time label, the button that opens the tips popup, the label inside that popup,
    /// and the popup root whose active state decides whether tips text is refreshed.
    /// </summary>
    public Text OnLineTimeTips ;
    public Button ButtonTips;
    public Text TipsText;
    public Transform TipsImageTransform;

    /// <summary>
    /// Refreshes the user info panel first, then sets up this bar for the current scene context.
    /// </summary>
    void Start()
    {
        Refresh();

        // Sprite 0 is used when the context is not on an island and sprite 1 when it is, so the
        // array needs at least two entries.
        if (!GlobalContext.Current.IsIsland)
        {
            ButtonWorldandHome.image.sprite = SpriteButtonWorldandHome[0];
        }
        else
        {
            ButtonWorldandHome.image.sprite = SpriteButtonWorldandHome[1];
        }

        // Visiting another player always shows sprite 0, overriding the island choice above.
        if (Islands.CurrentLanding == LandingType.VisitPlayer)
        {
            ButtonWorldandHome.image.sprite = SpriteButtonWorldandHome[0];
        }
	
        // For the Scout and Resource load targets, the user name, medal button and level
        // background are hidden.
        if (GlobalContext.Current.LoadName == "Scout"||GlobalContext.Current.LoadName== "Resource")
        {
            Username.gameObject.SetActive(false);
            ButtonMedal.SetActive(false);
            LevelBackground.SetActive(false);
        }

        // The tips button is shown only when there is online-time text to show, for example hidden
        // while FormatOnLineTimeText is empty.
        OnLineTimeTips.text = string.Empty;
        ButtonTips.gameObject.SetActive(GlobalContext.FormatOnLineTimeText.Length > 0);
    }  

    void Update ()
	{
        // The online-time text is copied every frame, so the label follows any change to
        // GlobalContext without a callback.
        OnLineTimeTips.text = GlobalContext.FormatOnLineTimeText;
        // Update can only switch the tips button on: once it is active it stays active here even
        // if the text becomes empty again.
        if (!ButtonTips.gameObject.activeSelf)
        {
            ButtonTips.gameObject.SetActive(GlobalContext.FormatOnLineTimeText.Length > 0);
        }

        // Tips text is copied only while the tips popup is open, so a closed popup is not updated.
        if (TipsImageTransform.gameObject.activeSelf)
        {
            TipsText.text = GlobalContext.TipsText;
        }

        // The flag is cleared before the check, so CheckNewMessage runs once each time the flag is
        // raised rather than every frame.
        if (GlobalContext.Current.getActiveLog)
        {
            GlobalContext.Current.getActiveLog = false;

            CheckNewMessage();
        }
    }

    /// <summary>
    /// Sets this canvas to screen-space-camera mode and, when an object at "UI Root/Camera" exists,
    /// renders it through that camera; without that object the canvas keeps whatever camera it
    /// already had.
    /// </summary>
    void InitNGUILayout()
    {
        gameObject.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
        if (GameObject.Find("UI Root/Camera") != null)
        {
            gameObject.GetComponent<Canvas>().worldCamera = GameObject.Find("UI Root/Camera").GetComponent<Camera>();
        }   
    }    

    /// <summary>
    /// Opens the tips popup, unless an object named AchieveCanvas is in the scene, which blocks
    /// this and every other info button.
    /// </summary>
    public void OnShowTipsClick()
    {
        if (GameObject.Find("AchieveCanvas") != null)
        {
            return;
        }

        // Clicking while the popup is already open does nothing; the popup is closed only through
        // OnClearClick.
        if (!TipsImageTransform.gameObject.activeSelf)
        {
            OnClearClick();

            TipsImageTransform.gameObject.SetActive(true);
            Clear.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Static, so the AddRecource overloads and other callers can refresh the profile display
    /// without a Menu instance. Does nothing when CommonRoot has no instance.
    /// </summary>
    public static void Refresh()
    {
        if (CommonRoot.Instance == null)
        {
            return;
        }

        // The UserInfo panel is created on first use under CommonRoot, and the next line reads
        // UserInfoPanel.Instance right after that creation.
        if (UserInfoPanel.Instance == null)
        {
            DynamicPanelController.Instance.CreatePanel("UserInfo", CommonRoot.Instance.transform);
        }
        
        UserInfoPanel.Instance.Refresh();
    }

    //Clear panel
    public void OnClearClick()
    {
        // When the main camera carries a WorldSceneController, its own UI is cleared as well, so
        // opening a popup here also closes world-scene UI.
        if(Camera.main.GetComponent<WorldSceneController>())
        {
            Camera.main.GetComponent<WorldSceneController>().ClearUI();
        }

        // All six info popups, the Clear button and the tips popup are hidden together; each show
        // method calls this first and then turns on Clear with its own popup, so Clear is visible
        // exactly while one of them is open.
        LevelInfo.gameObject.SetActive(false);
        MedalInfo.gameObject.SetActive(false);
        GoldInfo.gameObject.SetActive(false);
        WoodInfo.gameObject.SetActive(false);
        StoneInfo.gameObject.SetActive(false);
        IronInfo.gameObject.SetActive(false);
        Clear.gameObject.SetActive(false);
        TipsImageTransform.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the level popup with the current level and progress toward the next one.
    /// </summary>
    public void OnLevelClick()
    {
        if (GameObject.Find("AchieveCanvas") != null)
        {
            return;
        }

        AudioManager.Current.PlayButtonClickSound();

        OnClearClick();

        //select experience points to show
        int level = NetworkDataAcquisition.LogonUserJson.UserBase.Level;
        int exp = NetworkDataAcquisition.LogonUserJson.UserBase.UserExp;
        // ExpLevels is indexed from level 1: a level 3 user reads ExpLevels[2], and with 450
        // experience and an entry Exp of 600 the second line shows "450/600".
        int maxExp = NetworkDataAcquisition.VariableConfigs.ExpLevels[level-1].Exp;

        LevelInfo.FindChild("Text1").GetComponent<Text>().text = string.Format(DDayLocalization.GetString("Experience Level {0}"), level);
        LevelInfo.FindChild("Text2").GetComponent<Text>().text = string.Format("{0}\n {1}/{2}", DDayLocalization.GetString("Experience Points to next level"), exp, maxExp);
        LevelInfo.FindChild("Text3").GetComponent<Text>().text = DDayLocalization.GetString("Earn Experience Points at the Armory or with building construction and upgrades");

        LevelInfo.gameObject.SetActive(true);
        Clear.gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows the victory point popup, which has only fixed localized text.
    /// </summary>
    public void OnMedalClick()
    { 
        if (GameObject.Find("AchieveCanvas") != null)
        {
            return;
        }

        AudioManager.Current.PlayButtonClickSound();

        OnClearClick();

        MedalInfo.FindChild("Text1").GetComponent<Text>().text = DDayLocalization.GetString("Victory Points");
        MedalInfo.FindChild("Text2").GetComponent<Text>().text = DDayLocalization.GetString("Victory Points represent the success of your campaign. Destroy enemy bases and explore new territory to gain more Victory Points!");

        MedalInfo.gameObject.SetActive(true);
        Clear.gameObject.SetActive(true);
    }        
    
    /// <summary>
    /// Fills the gold popup from the user's base: total production, the home and island shares,
    /// storage, and a vault row when there is a vault.
    /// </summary>
    public void OnGoldClick()
    {
        if (GameObject.Find("AchieveCanvas") != null)
        {
            return;
        }

        AudioManager.Current.PlayButtonClickSound();

        OnClearClick();

        int fromhomegold = NetworkDataAcquisition.LogonUserJson.UserBase.GoldPerHourFromBase;
        // Gold counts production and islands from the FreeIslands fields, while wood, stone and
        // iron use their own per-resource island counts.
        int fromresourcesgold = NetworkDataAcquisition.LogonUserJson.UserBase.GoldPerHourFromFreeIslands;
        int resourcesiscount = NetworkDataAcquisition.LogonUserJson.FreeIslandsCount;
        int goldcapacity = NetworkDataAcquisition.LogonUserJson.UserBase.GoldCapacity;
        int protectgold = NetworkDataAcquisition.LogonUserJson.UserBase.GoldProtected;
        
        GoldInfo.GetChild(1).FindChild("Text1").GetComponent<Text>().text = DDayLocalization.GetString("Gold");
        GoldInfo.GetChild(1).FindChild("Text2").GetComponent<Text>().text = DDayLocalization.GetString("Production per hour:");
        // The total is the sum of both sources, for example 300 per hour from home plus 120 from
        // islands shows 420.
        GoldInfo.GetChild(1).FindChild("Text3").GetComponent<Text>().text = (fromhomegold + fromresourcesgold).ToString();
        GoldInfo.GetChild(1).FindChild("Text4").GetComponent<Text>().text = DDayLocalization.GetString("From home:");
        GoldInfo.GetChild(1).FindChild("Text5").GetComponent<Text>().text = fromhomegold.ToString();
        GoldInfo.GetChild(1).FindChild("Text6").GetComponent<Text>().text = string.Format(DDayLocalization.GetString("From {0} resource bases:"), resourcesiscount);
        GoldInfo.GetChild(1).FindChild("Text7").GetComponent<Text>().text = fromresourcesgold.ToString();
        // The island row is hidden when the user has no such islands, so its label and value
        // appear only for a count above zero.
        GoldInfo.GetChild(1).FindChild("Text6").gameObject.SetActive(resourcesiscount>0);
        GoldInfo.GetChild(1).FindChild("Text7").gameObject.SetActive(resourcesiscount > 0);
        GoldInfo.GetChild(1).FindChild("Text8").GetComponent<Text>().text = DDayLocalization.GetString("Storage capacity:");
        GoldInfo.GetChild(1).FindChild("Text9").GetComponent<Text>().text = goldcapacity.ToString();

        // The popup object is reused between clicks, so the vault row is emptied and hidden first
        // and shown again only when the vault check passes.
        Text text10 = GoldInfo.GetChild(1).FindChild("Text10").GetComponent<Text>();
        Text text11 = GoldInfo.GetChild(1).FindChild("Text11").GetComponent<Text>();
        text10.text = text11.text = string.Empty;
        text10.gameObject.SetActive(false);
        text11.gameObject.SetActive(false);

        // Popup size is 229 by 240 without the vault row and 229 by 280 with it, giving the extra
        // row 40 units of height.
        LayoutElement layoutElement = GoldInfo.GetChild(1).GetComponent<LayoutElement>();
        layoutElement.preferredWidth = 229;
        layoutElement.preferredHeight = 240;
        if (Islands.HaveVault)
        {
            text10.text = DDayLocalization.GetString("Protected by vault:");
            text11.text = protectgold.ToString();
            text10.gameObject.SetActive(true);
            text11.gameObject.SetActive(true);
            layoutElement.preferredHeight = 280;
        }

        // The same size is written to the content child and to the popup root so both match the
        // chosen height.
        GoldInfo.GetChild(1).GetComponent<RectTransform>().sizeDelta = new Vector2(layoutElement.preferredWidth, layoutElement.preferredHeight);
        GoldInfo.GetComponent<RectTransform>().sizeDelta = new Vector2(layoutElement.preferredWidth, layoutElement.preferredHeight);
        GoldInfo.gameObject.SetActive(true);
        Clear.gameObject.SetActive(true);
    }

    /// <summary>
    /// Same layout as the gold popup, filled from the wood fields and the wood island count.
    /// </summary>
    public void OnWoodClick()
    {
        if (GameObject.Find("AchieveCanvas") != null)
        {
            return;
        }

        AudioManager.Current.PlayButtonClickSound();

        OnClearClick();

        int fromhomeWOOD = NetworkDataAcquisition.LogonUserJson.UserBase.WoodPerHourFromBase;
        int fromresourcesWOOD = NetworkDataAcquisition.LogonUserJson.UserBase.WoodPerHourFromResourceIslands;
        int resourcesiscount = NetworkDataAcquisition.LogonUserJson.WoodIslandsCount;
        int capacityWOOD = NetworkDataAcquisition.LogonUserJson.UserBase.WoodCapacity;
        int protectWOOD = NetworkDataAcquisition.LogonUserJson.UserBase.WoodProtected;

        WoodInfo.GetChild(1).FindChild("Text1").GetComponent<Text>().text = DDayLocalization.GetString("Wood");
        WoodInfo.GetChild(1).FindChild("Text2").GetComponent<Text>().text = DDayLocalization.GetString("Production per hour:");
        WoodInfo.GetChild(1).FindChild("Text3").GetComponent<Text>().text = (fromhomeWOOD + fromresourcesWOOD).ToString();
        WoodInfo.GetChild(1).FindChild("Text4").GetComponent<Text>().text = DDayLocalization.GetString("From home:");
        WoodInfo.GetChild(1).FindChild("Text5").GetComponent<Text>().text = fromhomeWOOD.ToString();
        WoodInfo.GetChild(1).FindChild("Text6").GetComponent<Text>().text = string.Format(DDayLocalization.GetString("From {0} resource bases:"), resourcesiscount);
        WoodInfo.GetChild(1).FindChild("Text7").GetComponent<Text>().text = fromresourcesWOOD.ToString();
        WoodInfo.GetChild(1).FindChild("Text6").gameObject.SetActive(resourcesiscount > 0);
        WoodInfo.GetChild(1).FindChild("Text7").gameObject.SetActive(resourcesiscount > 0);
        WoodInfo.GetChild(1).FindChild("Text8").GetComponent<Text>().text = DDayLocalization.GetString("Storage capacity:");
        WoodInfo.GetChild(1).FindChild("Text9").GetComponent<Text>().text = capacityWOOD.ToString();

        Text text10 = WoodInfo.GetChild(1).FindChild("Text10").GetComponent<Text>();
        Text text11 = WoodInfo.GetChild(1).FindChild("Text11").GetComponent<Text>();
        text10.text = text11.text = string.Empty;
        text10.gameObject.SetActive(false);
        text11.gameObject.SetActive(false);

        LayoutElement layoutElement = WoodInfo.GetChild(1).GetComponent<LayoutElement>();
        layoutElement.preferredWidth = 229;
        layoutElement.preferredHeight = 240;
        if (Islands.HaveVault)
        {
            text10.text = DDayLocalization.GetString("Protected by vault:");
            text11.text = protectWOOD.ToString();
            text10.gameObject.SetActive(true);
            text11.gameObject.SetActive(true);
            layoutElement.preferredHeight = 280;
        }

        WoodInfo.GetChild(1).GetComponent<RectTransform>().sizeDelta = new Vector2(layoutElement.preferredWidth, layoutElement.preferredHeight);
        WoodInfo.GetComponent<RectTransform>().sizeDelta = new Vector2(layoutElement.preferredWidth, layoutElement.preferredHeight);
        WoodInfo.gameObject.SetActive(true);
        Clear.gameObject.SetActive(true);
    }

    /// <summary>
    /// Same layout as the gold popup, filled from the stone fields and the stone island count.
    /// </summary>
    public void OnStoneClick()
    {
        if (GameObject.Find("AchieveCanvas") != null)
        {
            return;
        }

        AudioManager.Current.PlayButtonClickSound();

        OnClearClick();

        int fromhomeSTONE = NetworkDataAcquisition.LogonUserJson.UserBase.StonePerHourFromBase;
        int fromresourcesSTONE = NetworkDataAcquisition.LogonUserJson.UserBase.StonePerHourFromResourceIslands;
        int resourcesiscount = NetworkDataAcquisition.LogonUserJson.StoneIslandsCount;
        int capacitySTONE = NetworkDataAcquisition.LogonUserJson.UserBase.StoneCapacity;
        int protectSTONE = NetworkDataAcquisition.LogonUserJson.UserBase.StoneProtected;

        StoneInfo.GetChild(1).FindChild("Text1").GetComponent<Text>().text = DDayLocalization.GetString("Stone");
        StoneInfo.GetChild(1).FindChild("Text2").GetComponent<Text>().text = DDayLocalization.GetString("Production per hour:");
        StoneInfo.GetChild(1).FindChild("Text3").GetComponent<Text>().text = (fromhomeSTONE + fromresourcesSTONE).ToString();
        StoneInfo.GetChild(1).FindChild("Text4").GetComponent<Text>().text = DDayLocalization.GetString("From home:");
        StoneInfo.GetChild(1).FindChild("Text5").GetComponent<Text>().text = fromhomeSTONE.ToString();
        StoneInfo.GetChild(1).FindChild("Text6").GetComponent<Text>().text = string.Format(DDayLocalization.GetString("From {0} resource bases:"), resourcesiscount);
        StoneInfo.GetChild(1).FindChild("Text7").GetComponent<Text>().text = fromresourcesSTONE.ToString();
        StoneInfo.GetChild(1).FindChild("Text6").gameObject.SetActive(resourcesiscount > 0);
        StoneInfo.GetChild(1).FindChild("Text7").gameObject.SetActive(resourcesiscount > 0);
        StoneInfo.GetChild(1).FindChild("Text8").GetComponent<Text>().text = DDayLocalization.GetString("Storage capacity:");
        StoneInfo.GetChild(1).FindChild("Text9").GetComponent<Text>().text = capacitySTONE.ToString();

        Text text10 = StoneInfo.GetChild(1).FindChild("Text10").GetComponent<Text>();
        Text text11 = StoneInfo.GetChild(1).FindChild("Text11").GetComponent<Text>();
        text10.text = text11.text = string.Empty;
        text10.gameObject.SetActive(false);
        text11.gameObject.SetActive(false);
        LayoutElement layoutElement = StoneInfo.GetChild(1).GetComponent<LayoutElement>();
        layoutElement.preferredWidth = 229;
        layoutElement.preferredHeight = 240;
        if (Islands.HaveVault)
        {
            text10.text = DDayLocalization.GetString("Protected by vault:");
            text11.text = protectSTONE.ToString();
            text10.gameObject.SetActive(true);
            text11.gameObject.SetActive(true);
            layoutElement.preferredHeight = 280;
        }

        StoneInfo.GetChild(1).GetComponent<RectTransform>().sizeDelta = new Vector2(layoutElement.preferredWidth, layoutElement.preferredHeight);
        StoneInfo.GetComponent<RectTransform>().sizeDelta = new Vector2(layoutElement.preferredWidth, layoutElement.preferredHeight);
        StoneInfo.gameObject.SetActive(true);
        Clear.gameObject.SetActive(true);
    }

    /// <summary>
    /// Same layout as the gold popup, filled from the iron fields and the iron island count.
    /// </summary>
    public void OnIronClick()
    {
        if (GameObject.Find("AchieveCanvas") != null)
        {
            return;
        }

        AudioManager.Current.PlayButtonClickSound();

        OnClearClick();

        int fromhomeIRON = NetworkDataAcquisition.LogonUserJson.UserBase.IronPerHourFromBase;
        int fromresourcesIRON = NetworkDataAcquisition.LogonUserJson.UserBase.IronPerHourFromResourceIslands;
        int capacityIRON = NetworkDataAcquisition.LogonUserJson.UserBase.IronCapacity;
        int protectIRON = NetworkDataAcquisition.LogonUserJson.UserBase.IronProtected;
        int IronIslandsCount = NetworkDataAcquisition.LogonUserJson.IronIslandsCount;

        IronInfo.GetChild(1).FindChild("Text1").GetComponent<Text>().text = DDayLocalization.GetString("Iron");
        IronInfo.GetChild(1).FindChild("Text2").GetComponent<Text>().text = DDayLocalization.GetString("Production per hour:");
        IronInfo.GetChild(1).FindChild("Text3").GetComponent<Text>().text = (fromhomeIRON + fromresourcesIRON).ToString();
        IronInfo.GetChild(1).FindChild("Text4").GetComponent<Text>().text = DDayLocalization.GetString("From home:");
        IronInfo.GetChild(1).FindChild("Text5").GetComponent<Text>().text = fromhomeIRON.ToString();
        IronInfo.GetChild(1).FindChild("Text6").GetComponent<Text>().text = string.Format(DDayLocalization.GetString("From {0} resource bases:"), IronIslandsCount);
        IronInfo.GetChild(1).FindChild("Text7").GetComponent<Text>().text = fromresourcesIRON.ToString();
        IronInfo.GetChild(1).FindChild("Text6").gameObject.SetActive(IronIslandsCount > 0);
        IronInfo.GetChild(1).FindChild("Text7").gameObject.SetActive(IronIslandsCount > 0);
        IronInfo.GetChild(1).FindChild("Text8").GetComponent<Text>().text = DDayLocalization.GetString("Storage capacity:");
        IronInfo.GetChild(1).FindChild("Text9").GetComponent<Text>().text = capacityIRON.ToString();
        Text text10 = IronInfo.GetChild(1).FindChild("Text10").GetComponent<Text>();
        Text text11 = IronInfo.GetChild(1).FindChild("Text11").GetComponent<Text>();
        text10.text = text11.text = string.Empty;
        text10.gameObject.SetActive(false);
        text11.gameObject.SetActive(false);

        LayoutElement layoutElement = IronInfo.GetChild(1).GetComponent<LayoutElement>();
        layoutElement.preferredWidth = 229;
        layoutElement.preferredHeight = 240;
        // Unlike the other resources, the iron vault row also appears when the user owns any iron
        // island, even without a vault, and the popup grows to 280 in either case.
        if (Islands.HaveVault || IronIslandsCount>0)
        {
            text10.text = DDayLocalization.GetString("Protected by vault:");
            text11.text = protectIRON.ToString();
            text10.gameObject.SetActive(true);
            text11.gameObject.SetActive(true);
            layoutElement.preferredHeight = 280;
        }
       
        IronInfo.GetChild(1).GetComponent<RectTransform>().sizeDelta = new Vector2(layoutElement.preferredWidth, layoutElement.preferredHeight);
        IronInfo.GetComponent<RectTransform>().sizeDelta = new Vector2(layoutElement.preferredWidth, layoutElement.preferredHeight);
        IronInfo.gameObject.SetActive(true);
        Clear.gameObject.SetActive(true);
    }

    /// <summary>
    /// Works out how many icons an award is worth, then hands it to the overload that takes a
    /// count; without animation it goes straight to the private overload, which does not apply the
    /// amount check below.
    /// </summary>
    public static void AddRecource(AwardsType type, int amount, Vector3 baseposition, bool showAnimation, System.Action callback = null)
    {
        if (!showAnimation)
        {
            AddRecource(type, amount, callback);
            return;
        }

        // Types not listed below keep a count of 1.
        int showcount = 1;
        switch (type)
        {
            case AwardsType.Diamonds:
                // The count is ceil(amount * 10 / divisor), with divisor 50 for diamonds, 1000 for
                // gold and wood, 5000 for stone and iron, and 30 for experience; 250 gold gives
                // ceil(2.5) = 3, and 20 diamonds gives 4.
                showcount = Mathf.CeilToInt(amount * 10f / 50);
                break;
            case AwardsType.Gold:
                showcount =Mathf.CeilToInt( amount*10f/1000);
                break;
            case AwardsType.Wood:
                showcount =Mathf.CeilToInt( amount*10f/1000);
                break;
            case AwardsType.Stone:
                showcount = Mathf.CeilToInt(amount * 10f / 5000);
                break;
            case AwardsType.Iron:
                showcount =Mathf.CeilToInt( amount*10f/5000);
                break;
            case AwardsType.Exp:
                showcount =Mathf.CeilToInt( amount*10f/30);
                break;
        }

        AddRecource(type, amount, baseposition,showcount, showAnimation,callback);
    }

    /// <summary>
    /// Credits an award using a given icon count; nothing happens while visiting another user or
    /// when the amount is zero or negative.
    /// </summary>
    public static void AddRecource(AwardsType type, int amount,Vector3 baseposition,int showcount, bool showAnimation, System.Action callback = null)
    {
        if (AttackScene.IsVisitOtherUser)
        {
            return;
        }

        if (amount<=0)
        {
            return;
        }

        // Without animation the award is passed on to the private overload, which plays the ding
        // sound instead of a collect sound.
        if (!showAnimation)
        {
            AddRecource(type, amount, callback);
            return;
        }

        string audioString = string.Empty;
        string imageString = string.Empty;
        string targetName = string.Empty;
        Color color = new Color(255f, 255f, 255f, 255f);

        // The count is bucketed into 1, 5 or 10: up to 3 gives 1, 4 to 6 gives 5, 7 and above
        // gives 10; 250 gold, with a count of 3, gives 1, 500 gold gives 5 and 800 gold gives 10.
        showcount = showcount <= 3 ? 1 : (showcount < 7 ? 5 : 10);
        // The amount is added to the shared user totals right away, before the Refresh below, so
        // the profile display already shows the new total.
        switch (type)
        {
            case AwardsType.Diamonds:
                NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds += amount;
                audioString = "Audio/HomeScene/collect_diamond";
                // The bucket is appended to the icon path, for example
                // "Prefabs/New/diamond2DIcon5" for a bucket of 5.
                imageString = "Prefabs/New/diamond2DIcon"+ showcount;
                targetName = "ButtonDiamonds";
                color = new Color(194f, 62f, 232f, 255f);
                break;
            case AwardsType.Gold:
                NetworkDataAcquisition.LogonUserJson.UserBase.Gold += amount;
                audioString = "Audio/HomeScene/collect_gold";
                imageString = "Prefabs/New/gold2DIcon"+ showcount;
                targetName = "ButtonGold";
                color = new Color(227f, 233f, 0f, 255f);
                break;
            case AwardsType.Wood:
                NetworkDataAcquisition.LogonUserJson.UserBase.Wood += amount;
                audioString = "Audio/HomeScene/collect_wood";
                imageString = "Prefabs/New/wood2DIcon"+ showcount;
                targetName = "ButtonWood";
                color = new Color(255f, 143f, 0f, 255f);
                break;
            case AwardsType.Stone:
                NetworkDataAcquisition.LogonUserJson.UserBase.Stone += amount;
                audioString = "Audio/HomeScene/collect_stone";
                imageString = "Prefabs/New/stone2DIcon"+ showcount;
                targetName = "ButtonStone";
                color = new Color(232f, 234f, 104f, 255f);
                break;
            case AwardsType.Iron:
                NetworkDataAcquisition.LogonUserJson.UserBase.Iron += amount;
                audioString = "Audio/HomeScene/collect_iron";
                imageString = "Prefabs/New/iron2DIcon"+ showcount;
                targetName = "ButtonIron";
                color = new Color(228f, 247f, 255f, 255f);
                break;
            // Experience sets no audio path, so no collect sound plays for it.
            case AwardsType.Exp:
                NetworkDataAcquisition.LogonUserJson.UserBase.UserExp += amount;
                imageString = "Prefabs/New/exp2DIcon"+ showcount;
                targetName = "LevelBackground";
                break;
        }

        Refresh();

        if (!string.IsNullOrEmpty(audioString))
        {
            AudioManager.Current.PlaySound(audioString, false, false);
        }

        // The callback runs synchronously, after the totals are updated and the sound has started.
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Takes a Hashtable with the keys "gameObject", "type" and "callback". It plays the ding sound
    /// for the type, refreshes the display, removes the given object and runs the callback, but
    /// does not change any resource total.
    /// </summary>
    void CompleteAction(Hashtable param)
    {
        GameObject gameObject = (GameObject)param["gameObject"];
        // The type is parsed from its string form, so the entry may hold the enum value or its
        // name; a name that is not an AwardsType member makes Enum.Parse throw.
        AwardsType type = (AwardsType)System.Enum.Parse(typeof(AwardsType), param["type"].ToString());
        System.Action callback = (System.Action)param["callback"];

        string audioPath = string.Empty;
        switch (type)
        {
            case AwardsType.Gold:
                audioPath = "Audio/HomeScene/ding_gold";
                break;
            case AwardsType.Wood:
                audioPath = "Audio/HomeScene/ding_wood";
                break;
            case AwardsType.Stone:
                audioPath = "Audio/HomeScene/ding_stone";
                break;
            case AwardsType.Iron:
                audioPath = "Audio/HomeScene/ding_iron";
                break;
            case AwardsType.Diamonds:
                audioPath = "Audio/HomeScene/ding_diamond";
                break;
            case AwardsType.Exp:
                break;
            default:
                break;
        }

        Refresh();

        if (!string.IsNullOrEmpty(audioPath))
        {
            AudioManager.Current.PlaySound(audioPath, false, false);
        }

        // The object is deactivated before Destroy, so it disappears this frame even though
        // Destroy takes effect later.
        if (gameObject != null)
        {
            gameObject.SetActive(false);
            Destroy(gameObject);
        }

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Credits an award without animation: it adds the amount, refreshes, plays the ding sound for
    /// the type and runs the callback.
    /// </summary>
    static void AddRecource(AwardsType type, int amount, System.Action callback)
    {
        if (AttackScene.IsVisitOtherUser)
        {
            return;
        }

        string audioPath = string.Empty;
        switch (type)
        {
            case AwardsType.Gold:
                NetworkDataAcquisition.LogonUserJson.UserBase.Gold += amount;
                audioPath = "Audio/HomeScene/ding_gold";
                break;
            case AwardsType.Wood:
                NetworkDataAcquisition.LogonUserJson.UserBase.Wood += amount;
                audioPath = "Audio/HomeScene/ding_wood";
                break;
            case AwardsType.Stone:
                NetworkDataAcquisition.LogonUserJson.UserBase.Stone += amount;
                audioPath = "Audio/HomeScene/ding_stone";
                break;
            case AwardsType.Iron:
                NetworkDataAcquisition.LogonUserJson.UserBase.Iron += amount;
                audioPath = "Audio/HomeScene/ding_iron";
                break;
            case AwardsType.Diamonds:
                NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds += amount;
                audioPath = "Audio/HomeScene/ding_diamond";
                break;
            case AwardsType.Exp:
                NetworkDataAcquisition.LogonUserJson.UserBase.UserExp += amount;
                break;
            // Types with no case change no total and play no sound, but the display is still
            // refreshed and the callback still runs.
            default:
                break;
        }

        Refresh();

        if (!string.IsNullOrEmpty(audioPath))
        {
            AudioManager.Current.PlaySound(audioPath, false, false);
        }

        if (callback != null)
        {
            callback();
        }
    }
    
    /// <summary>
    /// Switches between home islands and the world map; while an AchieveCanvas object exists the
    /// click is ignored.
    /// </summary>
    public void OnButtonMapClick()
    {
        if (GameObject.Find("AchieveCanvas") != null)
        {
            return;
        }

        // Leaving a detect landing on one's own account increments the logon data Version and
        // turns the landing into a world map one.
        if (Islands.CurrentLanding == LandingType.Detect && !AttackScene.IsVisitOtherUser)
        {
            NetworkDataAcquisition.LogonUserJson.Version++;
            Islands.CurrentLanding = LandingType.WorldMap;
        }
        // A visiting landing forces IsIsland to false, so the click always takes the else branch
        // to the world map.
        if (Islands.CurrentLanding == LandingType.VisitPlayer)
        {
            GlobalContext.Current.IsIsland=false;
        }

        // With IsIsland set, the click returns home: the camera moves to a fixed world map
        // position over one second, the selected island resets to "Island_1", the landing becomes
        // Home and any visit state is dropped.
        if (GlobalContext.Current.IsIsland)
        {
            GlobalContext.Current.LoadName = string.Empty;
            GlobalContext.Current.WorldMapCameraPosition = new Vector3(.3f, .49f, -20f);
            iTween.MoveTo(Camera.main.gameObject, GlobalContext.Current.WorldMapCameraPosition, 1f);

            GlobalContext.LastSelectIsland = "Island_1";
            Camera.main.orthographicSize = 1;
            Islands.CurrentLanding = LandingType.Home;

            GlobalContext.Current.IsIsland = false;

            if (AttackScene.IsVisitOtherUser)
            {
                AttackScene.IsVisitOtherUser = false;
            }
            
            Islands.IsLoad = false;
            // NextScene is assigned before LoadingCloud starts loading, so HomeIslands is already
            // in place when that scene begins.
            LoadingCloud.NextScene = "HomeIslands";
            Application.LoadLevelAsync("LoadingCloud");

            // If the guided sequence is on its return-to-island step, it is advanced once the
            // return load has started.
            if (GlobalContext.Current.ShowLeaderType == LeaderType.LeadBackIsland)
            {
                GlobalContext.Current.GoonLeader();
            }
        }
        else
        {
            // Otherwise the world map is entered: InvadeIslands is called, IsIsland becomes true
            // so the button sprite shows index 1 next time, and WorldMap2D is queued behind
            // LoadingCloud.
            GlobalContext.Current.InvadeIslands();
            GlobalContext.Current.IsIsland = true;
            GlobalContext.Current.LoadName = string.Empty;
            LoadingCloud.NextScene = "WorldMap2D";
            Islands.CurrentLanding = LandingType.WorldMap;
            Application.LoadLevelAsync("LoadingCloud");
        }    
    }

    /// <summary>
    /// Counts the active log entries marked new and shows that count on a badge: child 1 of the
    /// world/home button holds a Text in its child 0, so 3 new entries show "3" and none hides the
    /// badge.
    /// </summary>
    private void CheckNewMessage()
    {
        List<ActiveLogMessage>  NewActiveLogBox =NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox.Where(a => a.isNew).ToList();
        int number = NewActiveLogBox.Count;
        if (number>0)
        {
            ButtonWorldandHome.transform.GetChild(1).gameObject.SetActive(true);
            ButtonWorldandHome.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = number.ToString();
        }
        else
        {
            ButtonWorldandHome.transform.GetChild(1).gameObject.SetActive(false);
        }   
    }
}
