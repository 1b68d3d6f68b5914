/*
 * Shows the world-map popups that appear above a selected island and forwards their button clicks
 * to the WorldSceneController on the main camera. Each Show method fills its popup's labels,
 * tweens the main camera toward the target over 0.3 seconds and packs the popup, target and
 * offsets into a Hashtable. When the tween completes, iTween calls MoveCameraForUIClick, whose
 * coroutine places the popup in UI space and activates it with the close button. Load must run
 * before any Show call or Update pass, because it caches the controller and the reference camera
 * size they rely on. Update keeps the change-lock countdown current for another player's base
 * stored by the Other popups.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public class WorldMapUIPanel : PanelCommon
{
    /// <summary>
    /// Set in Awake and cleared in Delete, so it refers to the live panel only while that panel
    /// exists.
    /// </summary>
    public static WorldMapUIPanel Instance;
    public GameObject BtnClose;
    public GameObject PopupNPCNoScout;
    public GameObject NpcNoScout;
    public UILabel NpcNoScoutLabel;
    public GameObject NpcNoAttack;
    public UILabel NpcNoAttackLabel;
    public UILabel NpcNoAttackCoin;
    public GameObject PopupNpcScout;
    public GameObject NpcScout;
    public UILabel NpcScoutLabel;
    public GameObject NpcAttack;
    public UIGrid NpcResGrid;
    public UILabel NpcAttackLabel;
    public UILabel NpcAttackCoin;
    public UILabel NpcTrophy;
    public UILabel NpcGold;
    public UILabel NpcWood;
    public UILabel NpcStone;
    public UILabel NpcIron;
    public UILabel NpcRText;
    public GameObject PopupBase;
    public UILabel PopupBaseLabel;
    public GameObject PopupOtherNoScout;
    public UILabel OtherNoScoutLabel;
    public UILabel OtherNoAttackLabel;
    public UILabel OtherNoAttackCoin;
    public GameObject OtherNoChange1;
    public UILabel OtherNoChange1Label;
    public GameObject OtherNoChange2;
    public UILabel OtherNoChange2Label;
    public UILabel OtherNoDiamonds;
    public UILabel OtherNoTimes;
    public GameObject PopupOtherScout;
    public UILabel OtherScoutLabel;
    public UILabel OtherAttackLabel;
    public UILabel OtherAttackCoin;
    public GameObject OtherChange1;
    public UILabel OtherChange1Label;
    public GameObject OtherChange2;
    public UILabel OtherChange2Label;
    public UILabel OtherDiamonds;
    public UILabel OtherTimes;
    public UILabel OtherTrophy;
    public UILabel OtherGold;
    public UILabel OtherWood;
    public UILabel OtherStone;
    public UILabel OtherIron;
    public UILabel OtherRText;
    public UIGrid OtherResGrid;
    public GameObject PopupResourceIsland;
    public UILabel ResourceIslandLandLabel;
    public UILabel ResourceIslandRText;

    public GameObject DailyLog;
    public UILabel DailyLogTile;
    public UILabel DailyLogTime;
    public UILabel DailyLogAttack;
    public UILabel DailyLogBeaten;
    public UILabel DailyLogScout;

    bool moveMap = false;
    WorldSceneController worldSceneController;
    /// <summary>
    /// Holds the canclick flag from the most recent Show call; every click handler except OnUnLock
    /// returns early while it is false.
    /// </summary>
    bool ButtonCanClick = true;
    /// <summary>
    /// The other player's base record, set by ShowOtherNoScout and ShowOtherScout; Update reads its
    /// BaseType and InvadedTime for the countdown.
    /// </summary>
    MapIslandsInfo baseOnIslandUser;

    /// <summary>
    /// The main camera's orthographic size captured in Load; ShowLogUIPanel divides it by the
    /// current size to scale popup offsets after zooming.
    /// </summary>
    float originCameraSize;

    void Awake()
    {
        Instance = this;
    }

    public override void Delete()
    {
        base.Delete();
        Instance = null;
    }

    public override void OnClose()
    {
        ClearUI();
    }

    /// <summary>
    /// Runs the countdown only while a Change2 button is visible; both Other Show methods assign
    /// baseOnIslandUser before activating one, so it is set by the time this reads it.
    /// </summary>
    void Update()
    {
        if (OtherNoChange2.activeSelf || OtherChange2.activeSelf)
        {
            // The lock lasts 30 hours for BaseType 0 and 70 hours for any other type, measured
            // from InvadedTime.
            int lockTime = baseOnIslandUser.BaseType == 0 ? 30 : 70;
            // Elapsed seconds are integer-divided by 3600, so 29 hours 59 minutes still counts as
            // 29 and stays locked. Once the lock ends, selection is rechecked and both countdown
            // buttons are hidden.
            if ((GlobalContext.ServerTime.UtcTimestamp - baseOnIslandUser.InvadedTime) / (60 * 60) >= lockTime)
            {
                worldSceneController.CheckSelection();
                OtherNoChange2.SetActive(false);
                OtherChange2.SetActive(false);
            }
            else
            {
                //限制时间
                var time = lockTime * 60 * 60 -
                           GlobalContext.ServerTime.UtcTimestamp + baseOnIslandUser.InvadedTime;
                if (OtherNoChange2.activeSelf)
                {
                    OtherNoTimes.text = Formatter.TimeToStringHms(time);
                    // Price is one diamond per started 5-hour block (300 * 60 seconds). Example:
                    // 72000 seconds left gives 72000 / 300 / 60 = 4.0, so 4 diamonds; 72001
                    // seconds gives 5.
                    OtherNoDiamonds.text = Math.Ceiling((time / 300.0f) / 60).ToString();
                }

                if (OtherChange2.activeSelf)
                {
                    OtherTimes.text = Formatter.TimeToStringHms(time);
                    OtherDiamonds.text = Math.Ceiling((time / 300.0f) / 60).ToString();
                }
            }
        }
    }

    /// <summary>
    /// Localizes the fixed labels, then caches the scene controller and starting camera size; both
    /// are needed by the Show methods and Update.
    /// </summary>
    public void Load()
    {
        moveMap = true;
        PopupBaseLabel.text = DDayLocalization.GetString("Go here");

        NpcNoScoutLabel.text = DDayLocalization.GetString("Scout");
        NpcNoAttackLabel.text = DDayLocalization.GetString("Attack");

        NpcScoutLabel.text = DDayLocalization.GetString("Scout");
        NpcAttackLabel.text = DDayLocalization.GetString("Attack");
        NpcTrophy.text = DDayLocalization.GetString("Resource Reward:");
        NpcRText.text = DDayLocalization.GetString("Production per hour:");

        ResourceIslandLandLabel.text = DDayLocalization.GetString("Go here");

        OtherNoScoutLabel.text = DDayLocalization.GetString("Scout");
        OtherNoAttackLabel.text = DDayLocalization.GetString("Attack");
        OtherNoChange1Label.text = DDayLocalization.GetString("Change");
        OtherNoChange2Label.text = DDayLocalization.GetString("Change");

        OtherScoutLabel.text = DDayLocalization.GetString("Scout");
        OtherAttackLabel.text = DDayLocalization.GetString("Attack");
        OtherChange1Label.text = DDayLocalization.GetString("Change");
        OtherChange2Label.text = DDayLocalization.GetString("Change");
        OtherTrophy.text = DDayLocalization.GetString("Resource Reward:");

        DailyLogTile.text = DDayLocalization.GetString("Daily summary");

        worldSceneController = Camera.main.GetComponent<WorldSceneController>();
        originCameraSize = Camera.main.orthographicSize;
    }

    /// <summary>
    /// Requires an active object named EventSystem in the scene; GameObject.Find returns null
    /// otherwise and GetComponent would then throw.
    /// </summary>
    void SetEventSystemStatus(bool tag)
    {
        GameObject.Find("EventSystem").GetComponent<UnityEngine.EventSystems.EventSystem>().enabled = tag;
    }

    /// <summary>
    /// Each click handler forwards to the controller only while the last shown popup was opened
    /// with canclick true.
    /// </summary>
    public void OnLandIsland()
    {
        if (!ButtonCanClick)
            return;
        worldSceneController.OnButtonLandClick();
    }

    public void OnScout()
    {
        if (!ButtonCanClick)
            return;
        worldSceneController.OnButtonScoutClick();
    }

    public void OnAttack()
    {
        if (!ButtonCanClick)
            return;
        worldSceneController.OnButtonAttackClick();
    }

    public void OnChange()
    {
        if (!ButtonCanClick)
            return;
        worldSceneController.OnButtonChangePlayer();
    }

    /// <summary>
    /// Forwards unconditionally, without checking ButtonCanClick.
    /// </summary>
    public void OnUnLock()
    {
        worldSceneController.OnButtonUnlockClick();
    }

    public void OnLandResource()
    {
        if (!ButtonCanClick)
            return;
        worldSceneController.OnButtonResourceClick();
    }

    /// <summary>
    /// The Hashtable keys gameObject, target, vector2 and cameraOffset are the names ShowLogUIPanel
    /// reads back. vector2 is the popup offset in its own local units, and cameraOffset is used if
    /// the camera is refocused.
    /// </summary>
    public void ShowUserIslandBase(GameObject target, bool canclick)
    {
        Hashtable ht = new Hashtable();
        ht.Add("gameObject", PopupBase);
        ht.Add("target", target);
        ht.Add("vector2", new Vector2(0, 95));
        ht.Add("cameraOffset", new Vector3(0f, 0f, 0f));
        var position = Camera.main.transform.position + CameraOperation.Instance.FocusObjectOffset(target, new Vector3(0f, 0f, 0f));
        // The oncomplete name must match MoveCameraForUIClick on this object. The popup is
        // positioned only after the camera has reached the target.
        iTween.MoveTo(Camera.main.gameObject, iTween.Hash("position", position, "time", 0.3f, "oncomplete", "MoveCameraForUIClick", "oncompletetarget", this.gameObject, "oncompleteparams", ht));
        // Passing true includes inactive children, so buttons in hidden parts of the popup also
        // get the enabled or disabled sprite.
        var btns = PopupBase.transform.GetComponentsInChildren<UIButton>(true);
        for (int i = 0; i < btns.Count(); i++)
        {
            btns[i].normalSprite = canclick ? "Button" : "Button_disable";
        }
        ButtonCanClick = canclick;
    }

    public void ShowNPCNoScout(GameObject target, bool canclick)
    {
        // ExpLevels is indexed by level minus one, so a level 1 user reads entry 0. The cost is
        // turned red when it exceeds the user's gold.
        NpcNoAttackCoin.text = NetworkDataAcquisition.VariableConfigs.ExpLevels[NetworkDataAcquisition.LogonUserJson.UserBase.Level - 1].AttackCost.ToString();
        if (NetworkDataAcquisition.VariableConfigs.ExpLevels[NetworkDataAcquisition.LogonUserJson.UserBase.Level - 1].AttackCost > NetworkDataAcquisition.LogonUserJson.UserBase.Gold)
        {
            NpcNoAttackCoin.color = Color.red;
        }
        Hashtable ht = new Hashtable();
        ht.Add("gameObject", PopupNPCNoScout);
        ht.Add("target", target);
        ht.Add("vector2", new Vector2(0, 136));
        ht.Add("cameraOffset", new Vector3(0f, 1f, 0f));
        ht.Add("CameraSize", originCameraSize);
        var position = Camera.main.transform.position + CameraOperation.Instance.FocusObjectOffset(target, new Vector3(0f, 1f, 0f));
        iTween.MoveTo(Camera.main.gameObject, iTween.Hash("position", position, "time", 0.3f, "oncomplete", "MoveCameraForUIClick", "oncompletetarget", this.gameObject, "oncompleteparams", ht));
        var btns = PopupNPCNoScout.transform.GetComponentsInChildren<UIButton>(true);
        for (int i = 0; i < btns.Count(); i++)
        {
            btns[i].normalSprite = canclick ? "Button" : "Button_disable";
        }
        ButtonCanClick = canclick;
    }

    /// <summary>
    /// Loot is read from the target's IslandInfoModel component, while info supplies the island
    /// record used for the production line.
    /// </summary>
    public void ShowNpcScout(GameObject target, IslandInfoModel info, bool canclick)
    {
        // CurrentLoot holds gold, wood, stone and iron at indices 0 to 3, and each label is hidden
        // when its amount is zero.
        if (target.GetComponent<IslandInfoModel>().CurrentLoot[0] == 0)
            NpcGold.gameObject.SetActive(false);
        else
        {
            NpcGold.gameObject.SetActive(true);
            NpcGold.text = target.GetComponent<IslandInfoModel>().CurrentLoot[0].ToString();
        }

        if (target.GetComponent<IslandInfoModel>().CurrentLoot[1] == 0)
            NpcWood.gameObject.SetActive(false);
        else
        {
            NpcWood.gameObject.SetActive(true);
            NpcWood.text = target.GetComponent<IslandInfoModel>().CurrentLoot[1].ToString();
        }

        // Stone is shown only when the facility of type 1000000 is at level 6 or higher, and iron
        // only at level 9 or higher. First throws if the user has no facility of that type.
        if (target.GetComponent<IslandInfoModel>().CurrentLoot[2] == 0 || NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.First(json => json.Type == 1000000).Level < 6)
            NpcStone.gameObject.SetActive(false);
        else
        {
            NpcStone.gameObject.SetActive(true);
            NpcStone.text = target.GetComponent<IslandInfoModel>().CurrentLoot[2].ToString();
        }

        if (target.GetComponent<IslandInfoModel>().CurrentLoot[3] == 0 || NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.First(json => json.Type == 1000000).Level < 9)
            NpcIron.gameObject.SetActive(false);
        else
        {
            NpcIron.gameObject.SetActive(true);
            NpcIron.text = target.GetComponent<IslandInfoModel>().CurrentLoot[3].ToString();
        }

        // Only resource islands get the per-hour production line, built from the localized prefix
        // and ResourcePerHour.
        if (GlobalContext.IslandIsResource(info.islandsInfo.BaseType))
        {
            NpcRText.gameObject.SetActive(true);
            NpcRText.text = DDayLocalization.GetString("Production per hour:") + info.islandsInfo.ResourcePerHour;
        }
        else
        {
            NpcRText.gameObject.SetActive(false);
        }

        NpcAttackCoin.text = NetworkDataAcquisition.VariableConfigs.ExpLevels[NetworkDataAcquisition.LogonUserJson.UserBase.Level - 1].AttackCost.ToString();
        if (NetworkDataAcquisition.VariableConfigs.ExpLevels[NetworkDataAcquisition.LogonUserJson.UserBase.Level - 1].AttackCost > NetworkDataAcquisition.LogonUserJson.UserBase.Gold)
        {
            NpcAttackCoin.color = Color.red;
        }
        // Both grids are laid out again after label visibility changes. ShowLogUIPanel does this a
        // second time once the popup is active.
        NpcResGrid.Reposition();
        OtherResGrid.Reposition();

        Hashtable ht = new Hashtable();
        ht.Add("gameObject", PopupNpcScout);
        ht.Add("target", target);
        ht.Add("vector2", new Vector2(16, 145));
        ht.Add("cameraOffset", new Vector3(0f, 1f, 0f));
        var position = Camera.main.transform.position + CameraOperation.Instance.FocusObjectOffset(target, new Vector3(0f, 1f, 0f));
        iTween.MoveTo(Camera.main.gameObject, iTween.Hash("position", position, "time", 0.3f, "oncomplete", "MoveCameraForUIClick", "oncompletetarget", this.gameObject, "oncompleteparams", ht));
        var btns = PopupNpcScout.transform.GetComponentsInChildren<UIButton>(true);
        for (int i = 0; i < btns.Count(); i++)
        {
            btns[i].normalSprite = canclick ? "Button" : "Button_disable";
        }
        ButtonCanClick = canclick;
    }

    public void ShowExploreUnLock(GameObject target)
    {

    }

    public void ShowUnLockResource(GameObject target)
    {

    }

    /// <summary>
    /// Chooses between the ready Change button (Change1) and the countdown Change button (Change2)
    /// using the same 30 or 70 hour lock as Update. Activating Change2 is what makes Update start
    /// ticking.
    /// </summary>
    public void ShowOtherNoScout(GameObject target, IslandInfoModel info, MapIslandsInfo _baseOnIslandUser, bool canclick)
    {
        baseOnIslandUser = _baseOnIslandUser;
        var lockTime = baseOnIslandUser.BaseType == 0 ? 30 : 70;
        if ((GlobalContext.ServerTime.UtcTimestamp - baseOnIslandUser.InvadedTime) / (60 * 60) >= lockTime)
        {
            OtherNoChange1.SetActive(true);
            OtherNoChange2.SetActive(false);
        }
        else
        {
            OtherNoChange1.SetActive(false);
            OtherNoChange2.SetActive(true);
        }

        OtherNoAttackCoin.text = NetworkDataAcquisition.VariableConfigs.ExpLevels[NetworkDataAcquisition.LogonUserJson.UserBase.Level - 1].AttackCost.ToString();
        if (NetworkDataAcquisition.VariableConfigs.ExpLevels[NetworkDataAcquisition.LogonUserJson.UserBase.Level - 1].AttackCost > NetworkDataAcquisition.LogonUserJson.UserBase.Gold)
        {
            OtherNoAttackCoin.color = Color.red;
        }
        Hashtable ht = new Hashtable();
        ht.Add("gameObject", PopupOtherNoScout);
        ht.Add("target", target);
        // Larger vertical offset and camera offset than the NPC popups, so this popup sits higher
        // above the base.
        ht.Add("vector2", new Vector2(10, 175));
        ht.Add("cameraOffset", new Vector3(0, 1.5f, 0));
        var position = Camera.main.transform.position + CameraOperation.Instance.FocusObjectOffset(target, new Vector3(0, 1.5f, 0));
        iTween.MoveTo(Camera.main.gameObject, iTween.Hash("position", position, "time", 0.3f, "oncomplete", "MoveCameraForUIClick", "oncompletetarget", this.gameObject, "oncompleteparams", ht));
        

        var btns = PopupOtherNoScout.transform.GetComponentsInChildren<UIButton>(true);
        for (int i = 0; i < btns.Count(); i++)
        {
            btns[i].normalSprite = canclick ? "Button" : "Button_disable";
        }
        ButtonCanClick = canclick;
    }


    /// <summary>
    /// Uses info for both loot and island data, and applies the same loot visibility rules and
    /// facility-level gates for stone and iron as ShowNpcScout.
    /// </summary>
    public void ShowOtherScout(GameObject target, IslandInfoModel info, bool canclick)
    {
        if (info.CurrentLoot[0] == 0)
            OtherGold.gameObject.SetActive(false);
        else
        {
            OtherGold.text = info.CurrentLoot[0].ToString();
            OtherGold.gameObject.SetActive(true);
        }

        if (info.CurrentLoot[1] == 0)
            OtherWood.gameObject.SetActive(false);
        else
        {
            OtherWood.text = info.CurrentLoot[1].ToString();
            OtherWood.gameObject.SetActive(true);
        }

        if ((info.CurrentLoot[2] == 0) || NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.First(json => json.Type == 1000000).Level < 6)
            OtherStone.gameObject.SetActive(false);
        else
        {
            OtherStone.text = info.CurrentLoot[2].ToString();
            OtherStone.gameObject.SetActive(true);
        }

        if (info.CurrentLoot[3] == 0 || NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.First(json => json.Type == 1000000).Level < 9)
            OtherIron.gameObject.SetActive(false);
        else
        {
            OtherIron.text = info.CurrentLoot[3].ToString();
            OtherIron.gameObject.SetActive(true);
        }

        // Stored before the lock check below, so Update counts down for this island if Change2 is
        // shown.
        baseOnIslandUser = info.islandsInfo;
        if (!GlobalContext.IslandIsResource(info.islandsInfo.BaseType))
        {
            OtherRText.gameObject.SetActive(false);
        }
        else
        {
            // The production text is set and shown only for the Gold, Wood, Stone and Iron base
            // types. Other resource types leave OtherRText as it was.
            switch (info.islandsInfo.BaseType)
            {
                case BaseType.Gold:
                case BaseType.Wood:
                case BaseType.Stone:
                case BaseType.Iron:
                    OtherRText.text = DDayLocalization.GetString("Production per hour:") + info.islandsInfo.ResourcePerHour;
                    OtherRText.gameObject.SetActive(true);
                    break;
            }
        }

        var lockTime = baseOnIslandUser.BaseType == 0 ? 30 : 70;
        if ((GlobalContext.ServerTime.UtcTimestamp - baseOnIslandUser.InvadedTime) / (60 * 60) >= lockTime)
        {
            OtherChange1.SetActive(true);
            OtherChange2.SetActive(false);
        }
        else
        {
            OtherChange1.SetActive(false);
            OtherChange2.SetActive(true);
        }

        OtherAttackCoin.text = NetworkDataAcquisition.VariableConfigs.ExpLevels[NetworkDataAcquisition.LogonUserJson.UserBase.Level - 1].AttackCost.ToString();
        if (NetworkDataAcquisition.VariableConfigs.ExpLevels[NetworkDataAcquisition.LogonUserJson.UserBase.Level - 1].AttackCost > NetworkDataAcquisition.LogonUserJson.UserBase.Gold)
        {
            OtherAttackCoin.color = Color.red;
        }
        NpcResGrid.Reposition();
        OtherResGrid.Reposition();
        Hashtable ht = new Hashtable();
        ht.Add("gameObject", PopupOtherScout);
        ht.Add("target", target);
        ht.Add("vector2", new Vector2(21, 170));
        ht.Add("cameraOffset", new Vector3(0, 1.5f, 0));
        var position = Camera.main.transform.position + CameraOperation.Instance.FocusObjectOffset(target, new Vector3(0, 1.5f, 0));
        iTween.MoveTo(Camera.main.gameObject, iTween.Hash("position", position, "time", 0.3f, "oncomplete", "MoveCameraForUIClick", "oncompletetarget", this.gameObject, "oncompleteparams", ht));
        var btns = PopupOtherScout.transform.GetComponentsInChildren<UIButton>(true);
        for (int i = 0; i < btns.Count(); i++)
        {
            btns[i].normalSprite = canclick ? "Button" : "Button_disable";
        }
        ButtonCanClick = canclick;
    }


    public void ShowFreeIsland(GameObject target, int count)
    {

    }

    public void ShowUnLockBoss(GameObject target)
    {

    }

    /// <summary>
    /// count is appended directly to the localized production prefix as the per-hour figure.
    /// </summary>
    public void ShowUserResource(GameObject target, int count, bool canclick)
    {
        ResourceIslandRText.text = DDayLocalization.GetString("Production per hour:") + count;
        Hashtable ht = new Hashtable();
        ht.Add("gameObject", PopupResourceIsland);
        ht.Add("target", target);
        ht.Add("vector2", new Vector2(0, 125));
        ht.Add("cameraOffset", new Vector3(0f, 0f, 0f));
        var position = Camera.main.transform.position + CameraOperation.Instance.FocusObjectOffset(target, new Vector3(0f, 0f, 0f));
        iTween.MoveTo(Camera.main.gameObject, iTween.Hash("position", position, "time", 0.3f, "oncomplete", "MoveCameraForUIClick", "oncompletetarget", this.gameObject, "oncompleteparams", ht));
        var btns = PopupResourceIsland.transform.GetComponentsInChildren<UIButton>(true);
        for (int i = 0; i < btns.Count(); i++)
        {
            btns[i].normalSprite = canclick ? "Button" : "Button_disable";
        }
        ButtonCanClick = canclick;
    }

    /// <summary>
    /// Only fills the daily summary labels. ShowLog is what positions and opens the DailyLog popup.
    /// </summary>
    public void ShowDailyLog(string timeLabel, string attackLabel, string beatenLabel, string scoutLabel)
    {
        DailyLogTime.text = timeLabel;
        DailyLogAttack.text = attackLabel;
        DailyLogBeaten.text = beatenLabel;
        DailyLogScout.text = scoutLabel;
    }

    /// <summary>
    /// Follows the same camera tween and callback path as the other popups but does not touch
    /// button sprites or ButtonCanClick.
    /// </summary>
    public void ShowLog(GameObject target)
    {
        Hashtable ht = new Hashtable();
        ht.Add("gameObject", DailyLog);
        ht.Add("target", target);
        ht.Add("vector2", new Vector2(0, 170));
        ht.Add("cameraOffset", new Vector3(0f, 1.5f, 0f));
        var position = Camera.main.transform.position + CameraOperation.Instance.FocusObjectOffset(target, new Vector3(0f, 1.5f, 0f));
        iTween.MoveTo(Camera.main.gameObject, iTween.Hash("position", position, "time", 0.3f, "oncomplete", "MoveCameraForUIClick", "oncompletetarget", this.gameObject, "oncompleteparams", ht));
    }

    /// <summary>
    /// Hides every popup and the close button; OnClose calls this when the panel closes.
    /// </summary>
    public void ClearUI()
    {
        PopupBase.SetActive(false);
        PopupNPCNoScout.SetActive(false);
        PopupNpcScout.SetActive(false);
        PopupOtherNoScout.SetActive(false);
        PopupOtherScout.SetActive(false);
        PopupResourceIsland.SetActive(false);
        DailyLog.SetActive(false);
        BtnClose.SetActive(false); 
    }

    /// <summary>
    /// Target of the iTween oncomplete message, which passes the Hashtable from oncompleteparams.
    /// The positioning work runs as a coroutine.
    /// </summary>
    void MoveCameraForUIClick(Hashtable hash)
    {
        StartCoroutine(ShowLogUIPanel(hash));
    }

    IEnumerator ShowLogUIPanel(Hashtable hash)
    {
        // Waits until the end of the frame so the camera's final tween position is used for the
        // screen conversion below.
        yield return new WaitForEndOfFrame();
        CameraOperation.Instance.ResizePosition();
        GameObject obj = (GameObject)hash["gameObject"];
        GameObject selection = (GameObject)hash["target"];
        Vector2 offset = (Vector2)hash["vector2"];
        Vector3 cameraOffset = Vector3.zero;
        if (hash.ContainsKey("cameraOffset"))
        {
            cameraOffset = (Vector3)hash["cameraOffset"];
        }
        if (obj != null && selection != null)
        {
            // Projects the target from the main camera to the screen, then into UI-camera world
            // space. z is cleared so the popup stays on the UI plane.
            Vector3 screenPos = Camera.main.WorldToScreenPoint(selection.transform.position);
            screenPos.z = 0;
            Vector3 pos = UICamera.mainCamera.ScreenToWorldPoint(screenPos);
            // Example: a starting size of 5 and a current size of 10 give a scaleRate of 0.5,
            // which FinalPos turns into a 0.75 offset multiplier.
            float scaleRate = originCameraSize / Camera.main.orthographicSize;
            obj.transform.position = Vector3.zero;
            obj.transform.position = FinalPos(pos, offset, obj.transform, scaleRate);
           
            var bound = obj.GetComponent<PanelBound>();
            if (bound != null)
            {
                bound.Init();
                // When ResetBound returns true, the camera is refocused on the target first. The
                // action then repeats the projection with the new camera position and size before
                // showing the popup.
                if (bound.ResetBound())
                {
                    Action action = () =>
                    {
                        Vector3 _screenPos = Camera.main.WorldToScreenPoint(selection.transform.position);
                        Vector3 _pos = UICamera.mainCamera.ScreenToWorldPoint(_screenPos);
                        _pos.z = 0;
                        scaleRate = originCameraSize / Camera.main.orthographicSize;
                        obj.transform.position = FinalPos(_pos, offset, obj.transform, scaleRate);
                        obj.SetActive(true);
                        BtnClose.SetActive(true);
                    };
                    // -1 is passed through to SetFieldAndFocus unchanged, and cameraOffset comes
                    // from the Hashtable or stays zero.
                    CameraOperation.Instance.SetFieldAndFocus(-1, selection, action, cameraOffset);
                }
                else
                {
                    obj.SetActive(true);
                    BtnClose.SetActive(true);
                }
            }
            else
            {
                obj.SetActive(true);
                BtnClose.SetActive(true);
            }
            NpcResGrid.Reposition();
            OtherResGrid.Reposition();
        }
    }

    /// <summary>
    /// Converts the local offset into a world-space direction using the popup's transform;
    /// MultiplyVector ignores translation. It then scales that direction by (1 + scaleRate) / 2.
    /// </summary>
    Vector3 FinalPos(Vector3 m_target, Vector2 offset, Transform obj, float scaleRate)
    {
        // The popup named Popup_Base always gets multiplier 1, so its offset ignores camera zoom.
        if (obj.name == "Popup_Base")
            scaleRate = 1;
        Vector3 origin = obj.transform.localToWorldMatrix.MultiplyVector(new Vector3(offset.x, offset.y, 0));
        
        // 1 - (1 - s) / 2 equals (1 + s) / 2. For example, s = 1 gives 1, s = 0.5 gives 0.75 and s
        // = 2 gives 1.5, so the offset follows half of the zoom change.
        Vector3 finalPos = m_target + origin * (1 - (1 - scaleRate) / 2);
        return finalPos;
    }

}
