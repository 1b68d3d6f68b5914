/*
 * Builds and drives the world map's active log: a sliding list of log cards, and a detail popup
 * that is placed beside the island a card refers to. SetActiveLogInfo turns each ActiveLogMessage
 * in the signed-in user's ActiveLogBox into a card, sorts the cards by timestamp and wires each
 * one to a click handler. Each click handler marks the entry as read and fills one of the detail
 * panels. It then moves the camera for 0.2 s, and iTween calls ShowLog with a Hashtable of panel,
 * target, offset and grid settings. ShowLog places the panel on screen through FinalPos. Visit,
 * Revenge, Replay and Claim act on the state that the last attack-log click left behind.
 */
using GameServer;
using GameServer.DataObjects;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Singleton-style panel with one group of serialized widgets per detail layout. Only one layout is
/// shown at a time, because every click handler calls ClearUI first.
/// </summary>
public class WorldLogPanel : PanelCommon
{
    /// <summary>
    /// Set in Awake and reset to null in Delete, so other code reading it between those calls
    /// reaches the live panel.
    /// </summary>
    public static WorldLogPanel Instance;

    //panel
    public GameObject BtnClose;
    /// <summary>
    /// Root of the sliding card list. OnEventsLog moves it to MoveRight's position, and OnClose
    /// tweens it to MoveLeft's position before MoveLeftFinished deactivates it.
    /// </summary>
    public GameObject Messages;
    /// <summary>
    /// Only the world positions of MoveRight and MoveLeft are read. They serve as the shown and
    /// hidden anchors for Messages.
    /// </summary>
    public GameObject MoveRight;
    public GameObject MoveLeft;
    //FreeIslandlostMessage
    public GameObject LostFreeIsland;
    public UILabel LostFreeIslandTitle;
    public UILabel LostFreeIslandDes;
    public UILabel LostFreeIslandGold;

    //OtherPlayerIslandlostMessage
    public GameObject LostOtherFreeIsland;
    public UILabel LostOtherFreeIslandTitle;
    public UILabel LostOtherFreeIslandDes;
    public UILabel LostOtherFreeIslandGold;

    //UserBeatenDefendSuccessHaveReward
    public GameObject UserBeatenGetReward;
    public UILabel UserBeatenGetRewardTitel;
    public UILabel UserBeatenGetRewardLevel;
    public UILabel UserBeatenGetRewardName;
    public UILabel UserBeatenGetRewardMedal;
    public UILabel UserBGRLostTitle;
    public GameObject UserBGRResTable;
    public UILabel UserBGRMedal;
    public UILabel UserBGRGold;
    public UILabel UserBGRWood;
    public UILabel UserBGRStone;
    public UILabel UserBGRIron;
    public UILabel UserBGRTroopTile;
    public GameObject UserBGRTroopGrid;
    public UILabel UserBGRResourceTitle;
    public UILabel UserBGRResReward;
    public UILabel UserBGRVisit;
    public UILabel UserBGRRevenge;
    public UILabel UserBGRReplay;
    public GameObject BtnUserBGRVisit;
    public GameObject BtnUserBGRRevenge;

    //UserBeatenDefendSuccessNoArmy
    public GameObject UserBeatenNoArmy;
    public UILabel UserBNATitle;
    public UILabel UserBNALevel;
    public UILabel UserBNAName;
    public UILabel UserBNAMedal;
    public UILabel UserBNALostTile;
    public GameObject UserBNAResTable;
    public UILabel UserBNALostMedal;
    public UILabel UserBNALostGold;
    public UILabel UserBNALostWood;
    public UILabel UserBNALostStone;
    public UILabel UserBNALostIron;
    public UILabel UserBNANotDeploy;
    public UILabel UserBNAReceiveDiamond;
    public UILabel UserBNAVisit;
    public UILabel UserBNARevenge;
    public UILabel UserBNAReplay;

    //UserBeaten
    public GameObject UserBeaten;
    public UILabel UserBeatenTile;
    public UILabel UserBeatenLevel;
    public UILabel UserBeatenName;
    public UILabel UserBeatenMedal;
    public UILabel UserBeatenLostResTile;
    public GameObject userBeatenResTable;
    public UILabel UserBeatenLostMedal;
    public UILabel UserBeatenLostGold;
    public UILabel UserBeatenLostWood;
    public UILabel UserBeatenLostStone;
    public UILabel UserBeatenLostIron;
    public UILabel UserBeatenTroopTitle;
    public GameObject UserBeatenTroopGrid;
    public UILabel UserBeatenGetResTitle;
    public UILabel UserBeatenGetResReward;
    public UILabel UserBeatenVisit;
    public UILabel UserBeatenRevenge;
    public UILabel UserBeatenClaimReward;
    public UILabel UserBeatenReplay;
    public GameObject BtnUserBeatenVisit;
    public GameObject BtnUserBeatenRevenge;
    public GameObject BtnUserBeatenClaim;

    //ResourceBeaten
    public GameObject ResourceBeaten;
    public UILabel ResourceBeatenTitle;
    public UILabel ResourceBeatenLevel;
    public UILabel ResourceBeatenName;
    public UILabel ResourceBeatenMedal;
    public UILabel ResourceBeatenLostResTitle;
    public GameObject ResourceBeatenResTable;
    public UILabel ResourceBeatenLostMedal;
    public UILabel ResourceBeatenLostGold;
    public UILabel ResourceBeatenLostWood;
    public UILabel ResourceBeatenLostStone;
    public UILabel ResourceBeatenLostIron;
    public UILabel ResourceBeatenTroopTitle;
    public GameObject ResourceBeatenTroopGrid;
    public UILabel ResourceBeatenGetResTitle;
    public UILabel ResourceBeatenReplay;

    //RddfendSuccessGetRes
    public GameObject UserDefenseGetRes;
    public UILabel UserDefenseGetResTitle;
    public UILabel UserDefenseGetResLevel;
    public UILabel UserDefenseGetResName;
    public UILabel UserDefenseGetResMedal;
    public UILabel UserDefenseGetResTroopTitle;
    public GameObject UserDefenseGetResTroopGrid;
    public UILabel UserDefenseGetResRewardTitle;
    public UILabel UserDefenseGetResReward;
    public UILabel UserDefenseGetResReplay;

    //UserDefenseSuccessNoArmy
    public GameObject UserDefenseNoArmy;
    public UILabel UserDefenseNoArmyTitle;
    public UILabel UserDefenseNoArmyLevel;
    public UILabel UserDefenseNoArmyName;
    public UILabel UserDefenseNoArmyMedal;
    public UILabel UserDefenseNoArmyRecDiamond;
    public UILabel UserDefenseNoArmyNotDeploy;
    public UILabel UserDefenseNoArmyReplay;

    //UserDefense
    public GameObject UserDefense;
    public UILabel UserDefenseTitle;
    public UILabel UserDefenseLevel;
    public UILabel UserDefenseName;
    public UILabel UserDefenseMedal;
    public UILabel UserDefenseTroopTitle;
    public GameObject UserDefenseTroopGrid;
    public UILabel UserDefenseGetRewardTitle;
    public UILabel UserDefenseReward;
    public UILabel UserDefenseClaim;
    public GameObject BtnUserDefenseClaim;
    public UILabel UserDefenseReplay;

    //lostResource
    public GameObject LostResource;
    public UILabel LostResourceTitle;
    public UILabel LostResourceLevel;
    public UILabel LostResourceName;
    public UILabel LostResourceMedal;
    public UILabel LostResourceLostResTitle;
    public GameObject LostResourceResTable;
    public UILabel LostResourceLostGold;
    public UILabel LostResourceLostWood;
    public UILabel LostResourceLostStone;
    public UILabel LostResourceLostIron;
    public UILabel LostResourceTroopTitle;
    public GameObject LostResourceTroopGrid;
    public UILabel LostResourceNotDeploy;
    public UILabel LostResourceReplay;

    //lostResourceNoArmy
    public GameObject LostResourceNoArmy;
    public UILabel LostResourceNoArmyTitle;
    public UILabel LostResourceNoArmyLevel;
    public UILabel LostResourceNoArmyName;
    public UILabel LostResourceNoArmyMedal;
    public UILabel LostResourceNoArmyNotDeploy;
    public UILabel LostResourceNoArmyReplay;

    //lostResourceDefense
    public GameObject LostResourceDefense;
    public UILabel LostResDefenseTitle;
    public UILabel LostResDefenseLevel;
    public UILabel LostResDefenseName;
    public UILabel LostResDefenseMedal;
    public UILabel LostResDefenseTroopTile;
    public GameObject LostResDefenseTroopGrid;
    public UILabel LostResourceDefenseReplay;

    //title
    public UILabel Title;
    public GameObject ScrollView;
    public GameObject Grid;

    //Log Card prefab
    public GameObject DailyPrefab;
    /// <summary>
    /// DailyPrefab and AttackPrefab must each carry a UIDragScrollView, and the matching
    /// WorldLogDailyCard or WorldLogAttackCard. SetActiveLogInfo fetches those components without
    /// null checks.
    /// </summary>
    public GameObject AttackPrefab;

    /// <summary>
    /// Instantiated once per troop key in CombatData.Troops. It must carry an EnemyLogTroopCard,
    /// whose Load receives the troop key, level text, deployed and destroyed counts, and a sprite.
    /// </summary>
    public GameObject TroopPrefab;

    /// <summary>
    /// Cached in Load from the main camera. Every click handler and the Visit, Revenge and Replay
    /// buttons depend on it, so Load has to run before any of them.
    /// </summary>
    private WorldSceneController worldSceneController;

    /// <summary>
    /// Label of the claim button in the layout now open. OnClaimReward reads both its name, which
    /// holds the reward count as text, and its parent's ActiveLogMessageControll.
    /// </summary>
    private UILabel claimObj;
    /// <summary>
    /// Combat record of the most recently opened base attack log. Only OnButtonAttackLogClick
    /// assigns it, and MoveLeftFinished clears it.
    /// </summary>
    CombatData combatData;
    /// <summary>
    /// Re-runs OnButtonAttackLogClick for the card now open, so that OnClaimReward can redraw the
    /// popup after a claim. ClearUI resets it to null.
    /// </summary>
    Action callback;
    public GameObject DoctorInvadeIsland;
    public UILabel DoctorInvadeTitle;
    public UILabel DoctorInvadeDesc;

    /// <summary>
    /// Looked up by sprite name. A troop key matches the sprite whose name equals the key's decimal
    /// text, and index 0 is the fallback when no name matches.
    /// </summary>
    public List<Sprite> TroopSprites;

    /// <summary>
    /// Main camera orthographic size saved in Load. ShowLog divides it by the current size, so
    /// panel offsets grow when the camera has zoomed in since Load and shrink when it has zoomed
    /// out.
    /// </summary>
    private float originCameraSize;


    /// <summary>
    /// Registers the singleton as soon as the component wakes, before Load or any click handler
    /// needs Instance.
    /// </summary>
    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Calls the base teardown first, then drops the static reference so that later Instance checks
    /// see null instead of a destroyed panel.
    /// </summary>
    public override void Delete()
    {
        base.Delete();
        Instance = null;
    }

    /// <summary>
    /// One-time setup. It fills the static localized captions for every layout, then caches the
    /// scene controller and the starting camera size. Click handlers later overwrite several titles
    /// with "We got revenge" or the default caption, depending on CombatData.Revenge.
    /// </summary>
    public void Load()
    {
        this.LostFreeIslandTitle.text = DDayLocalization.GetString("Evil army invasion");
        this.LostFreeIslandDes.text = DDayLocalization.GetString("The Evil army invaded this base.");
        this.LostOtherFreeIslandTitle.text = DDayLocalization.GetString("Clone man invasion");
        this.LostOtherFreeIslandDes.text = DDayLocalization.GetString("Blackguard clone man invaded this base!");

        this.UserBeatenGetRewardTitel.text = DDayLocalization.GetString("Our base was attacked by");
        this.UserBGRLostTitle.text = DDayLocalization.GetString("Resources lost:");
        this.UserBGRTroopTile.text = DDayLocalization.GetString("Troops deployed and destroyed:");
        this.UserBGRResourceTitle.text = DDayLocalization.GetString("Reward already claimed:");
        this.UserBGRVisit.text = DDayLocalization.GetString("Visit");
        this.UserBGRRevenge.text = DDayLocalization.GetString("Revenge");

        this.UserBNATitle.text = DDayLocalization.GetString("Our base was attacked by");
        this.UserBNALostTile.text = DDayLocalization.GetString("Resources lost:");
        this.UserBNANotDeploy.text = DDayLocalization.GetString("The enemy didn't deploy any troops.");
        this.UserBNAReceiveDiamond.text = DDayLocalization.GetString("Destroy more enemy troops to receive Diamonds.");
        this.UserBNAVisit.text = DDayLocalization.GetString("Visit");
        this.UserBNARevenge.text = DDayLocalization.GetString("Revenge");

        this.UserBeatenTile.text = DDayLocalization.GetString("Our base was attacked by");
        this.UserBeatenLostResTile.text = DDayLocalization.GetString("Resources lost:");
        this.UserBeatenTroopTitle.text = DDayLocalization.GetString("Troops deployed and destroyed:");
        this.UserBeatenGetResTitle.text = DDayLocalization.GetString("Reward from destroyed troops:");
        this.UserBeatenClaimReward.text = DDayLocalization.GetString("Claim Reward");
        this.UserBeatenVisit.text = DDayLocalization.GetString("Visit");
        this.UserBeatenRevenge.text = DDayLocalization.GetString("Revenge");


        this.ResourceBeatenTitle.text = DDayLocalization.GetString("Our resource base was captured by");
        this.ResourceBeatenLostResTitle.text = DDayLocalization.GetString("Resources lost:");
        this.ResourceBeatenTroopTitle.text = DDayLocalization.GetString("Troops destroyed");
        this.ResourceBeatenGetResTitle.text = DDayLocalization.GetString("Reward already claimed:");

        this.UserDefenseGetResTitle.text = DDayLocalization.GetString("We defended our base against");
        this.UserDefenseGetResTroopTitle.text = DDayLocalization.GetString("Troops deployed and destroyed:");
        this.UserDefenseGetResRewardTitle.text = DDayLocalization.GetString("Reward already claimed:");

        this.UserDefenseNoArmyTitle.text = DDayLocalization.GetString("We defended our base against");
        this.UserDefenseNoArmyRecDiamond.text = DDayLocalization.GetString("Destroy more enemy troops to receive Diamonds.");
        this.UserDefenseNoArmyNotDeploy.text = DDayLocalization.GetString("The enemy didn't deploy any troops.");

        this.UserDefenseTitle.text = DDayLocalization.GetString("We defended our base against");
        this.UserDefenseTroopTitle.text = DDayLocalization.GetString("Troops deployed and destroyed:");
        this.UserDefenseClaim.text = DDayLocalization.GetString("Claim Reward");
        this.UserDefenseGetRewardTitle.text = DDayLocalization.GetString("Reward from destroyed troops:");

        this.Title.text = DDayLocalization.GetString("ACTIVE LOG");
        this.LostResourceTitle.text = DDayLocalization.GetString("Resource base lost");
        this.LostResourceLostResTitle.text = DDayLocalization.GetString("Resources lost:");
        this.LostResourceTroopTitle.text = DDayLocalization.GetString("Troops deployed and destroyed:");
        this.LostResourceNotDeploy.text = DDayLocalization.GetString("The enemy didn't deploy any troops.");

        this.LostResourceNoArmyTitle.text = DDayLocalization.GetString("Resource base defended");
        this.LostResourceNoArmyNotDeploy.text = DDayLocalization.GetString("The enemy didn't deploy any troops.");
        this.LostResDefenseTitle.text = DDayLocalization.GetString("Resource base defended");
        this.LostResDefenseTroopTile.text = DDayLocalization.GetString("Troops deployed and destroyed:");

        this.DoctorInvadeTitle.text = DDayLocalization.GetString("Terror Base!");
        this.DoctorInvadeDesc.text = DDayLocalization.GetString("The Dr. has set up his base here. Stop him!");

        this.UserBGRReplay.text = DDayLocalization.GetString("Replay");
        this.UserBNAReplay.text = DDayLocalization.GetString("Replay");
        this.UserBeatenReplay.text = DDayLocalization.GetString("Replay");
        this.ResourceBeatenReplay.text = DDayLocalization.GetString("Replay");
        this.UserDefenseGetResReplay.text = DDayLocalization.GetString("Replay");
        this.UserDefenseNoArmyReplay.text = DDayLocalization.GetString("Replay");
        this.UserDefenseReplay.text = DDayLocalization.GetString("Replay");
        this.LostResourceReplay.text = DDayLocalization.GetString("Replay");
        this.LostResourceNoArmyReplay.text = DDayLocalization.GetString("Replay");
        this.LostResourceDefenseReplay.text = DDayLocalization.GetString("Replay");

        // Camera.main must carry a WorldSceneController. The orthographic size read next becomes
        // the zoom baseline that ShowLog uses in its scale-rate division.
        worldSceneController = Camera.main.GetComponent<WorldSceneController>();
        originCameraSize = Camera.main.orthographicSize;
    }

    /// <summary>
    /// Opens the log: it hides any leftover detail popup, shows the list and close button, snaps
    /// the list to its shown anchor, and then builds the cards.
    /// </summary>
    public void OnEventsLog()
    {
        ClearUI();

        gameObject.SetActive(true);
        Messages.SetActive(true);
        BtnClose.SetActive(true);
        // Snaps the list into place directly. Only closing uses a tween, and that tween's
        // completion callback is the one that destroys the cards.
        Messages.transform.position = MoveRight.transform.position;

        // Cards are built on every open. MoveLeftFinished destroys the previous set when the panel
        // closes, so opening twice without closing would stack duplicate cards in Grid.
        SetActiveLogInfo();
    }

    /// <summary>
    /// Hides the close button at once, then slides the list out over 0.5 s. The list is cleared
    /// only in MoveLeftFinished, when the slide ends.
    /// </summary>
    public override void OnClose()
    {
        GlobalContext.Current.RefreshInvadeLogsStatusAction();
        BtnClose.SetActive(false);
        // iTween finds the completion method by its string name on this.gameObject, so renaming
        // MoveLeftFinished breaks the close sequence without a compile error.
        iTween.MoveTo(Messages, iTween.Hash("position", MoveLeft.transform.position, "time", 0.5f, "oncomplete", "MoveLeftFinished", "oncompletetarget", this.gameObject));
    }

    /// <summary>
    /// Uses the combatData stored by the last OnButtonAttackLogClick. The Visit button belongs to
    /// layouts opened only from that handler.
    /// </summary>
    public void OnVisit()
    {
        worldSceneController.OnSetVisitClick(combatData);
    }

    public void OnRevenge()
    {
        worldSceneController.OnSetRevengeClick(combatData);
    }

    /// <summary>
    /// Sends only the combat Id to the scene controller. The Replay row is visible only where the
    /// click handler enabled it, for a Fail or Success result whose ResourceIsland is -1.
    /// </summary>
    public void OnReplay()
    {
        worldSceneController.OnReplay(combatData.Id);
    }

    /// <summary>
    /// Claims a diamond reward for the open base log. It reads the log id from the controller on
    /// the claim label's parent, which OnButtonAttackLogClick wrote there, and reads the amount
    /// from the label's name, which DefenseTroop or UserBeatenTroop set to the reward count.
    /// </summary>
    public void OnClaimReward()
    {
        ActiveLogMessageControll _currentData = claimObj.transform.parent.gameObject.GetComponent<ActiveLogMessageControll>();
        ActiveLogMessage msg = NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox.FirstOrDefault(a => a.Id == _currentData.LogId);
        // The guard makes a second claim a no-op. Once GetReward is true, a repeat press skips the
        // credit and only redraws the popup.
        if (msg != null && !msg.GetReward && msg.Reward != 0)
        {
            msg.GetReward = true;
            // Example: with msg.Reward 15, DefenseTroop named the label "15", so 15 diamonds are
            // added to the local balance before the server call is sent.
            int diamonds = int.Parse(claimObj.transform.name);
            NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds += diamonds;
            UserInfoPanel.Instance.Refresh();
            // Records the diamonds as a negative cost, so the tracked figure for a 15-diamond
            // claim is -15.
            TrackingHelper.DiamondCost("22", -diamonds);
            OnlineActionHelper.CollectInvadeLogAward(msg.Id, diamonds, null);
        }

        // Runs whether or not a reward was credited. The callback then reopens the same card, and
        // because GetReward is now true it shows the claimed layout (atype 3 or 5) instead of the
        // claim layout.
        worldSceneController.ClearUI();

        if (callback != null)
            callback();
    }

    /// <summary>
    /// Completion target of the close tween. It destroys every card, forgets the open combat, hides
    /// the panel and asks the map UI to refresh its new-message state and clear its own popups.
    /// </summary>
    private void MoveLeftFinished()
    {
        //状态重置
        //清空数据
        for (int i = 0; i < Grid.transform.childCount; i++)
        {
            // DestroyObject defers destruction to the end of the frame, so childCount and the
            // indexes stay stable while this loop runs.
            DestroyObject(Grid.transform.GetChild(i).gameObject);
        }
        // Clearing it here means a leftover Visit, Revenge or Replay press after closing works on
        // null instead of a stale combat.
        combatData = null;
        Messages.SetActive(false);
        gameObject.SetActive(false);
        WorldUIPanel.Instance.CheckNewMessage();
        WorldMapUIPanel.Instance.ClearUI();
        // Bumps the version counter on the shared user data. Other code that compares this counter
        // sees the change.
        NetworkDataAcquisition.LogonUserJson.Version++;
    }

    /// <summary>
    /// Turns every ActiveLogBox entry into a card under Grid. DailyLog entries need DailyReportData
    /// and Other entries need CombatData, and entries missing it get no card. Other combat entries
    /// split four ways by resource-island status and result. Each card gets an
    /// ActiveLogMessageControll holding the entry Id, which every click handler uses to find the
    /// entry again.
    /// </summary>
    public void SetActiveLogInfo()
    {
        // A missing box becomes an empty list. The sort and the loop below then run on zero
        // entries and leave Grid empty.
        if (NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox == null)
        {
            NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox = new List<ActiveLogMessage>();
        }
        // Sorting the data does not decide what is shown first. UITable's custom sort, SortValue,
        // sets the final order by card timestamp.
        GlobalContext.Current.SortActiveLogBox();
        CheckNewMessage();
        // Iterates the shared list directly and changes it while doing so (isNew,
        // CombatData.ResourceIsland), so click handlers later read the updated entries.
        foreach (var msgModel in NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox)
        {
            switch (msgModel.Type)
            {
                case ActiveLogType.DailyLog:
                    {
                        // A daily entry is marked read as soon as its card is built. Combat,
                        // free-island and doctor entries are marked read only when their card is
                        // clicked.
                        if (msgModel.DailyReportData != null)
                        {
                            GameObject obj = (GameObject)Instantiate(DailyPrefab);
                            obj.transform.name = "Daily";
                            obj.transform.parent = Grid.transform;
                            obj.transform.localPosition = new Vector3(0, 0, 0);
                            obj.transform.localScale = new Vector3(1, 1, 1);
                            // Links the card's drag to the list's scroll view, so dragging a card
                            // scrolls the list instead of doing nothing.
                            obj.GetComponent<UIDragScrollView>().scrollView = ScrollView.GetComponent<UIScrollView>();

                            Action click = () => { OnButtonDailyClick(obj); };
                            obj.GetComponent<WorldLogDailyCard>().LoadDailyLog(msgModel, click);

                            // Sends the read status for this entry before clearing isNew locally,
                            // so the refresh is sent only once per entry.
                            if (msgModel.isNew)
                            {
                                GlobalContext.Current.RefreshInvadeLogsStatusAction(msgModel.Id, msgModel.Type);
                                msgModel.isNew = false;
                            }

                            // Added after the card loads, so only the click handler reads LogId.
                            // It is not read during LoadDailyLog.
                            ActiveLogMessageControll logCtrl = obj.AddComponent<ActiveLogMessageControll>();
                            logCtrl.LogId = msgModel.Id;
                        }
                    }
                    break;
                case ActiveLogType.Other:
                    // Other entries without CombatData are skipped without a card.
                    if (msgModel.CombatData != null)
                    {
                        // GlobalContext.IslandIsResource decides the layout: -1 leads to the
                        // "Base" card path, and any other value is written back into CombatData
                        // and used in the card name.
                        int islandId = GlobalContext.IslandIsResource(msgModel.IslandID);
                        msgModel.CombatData.ResourceIsland = islandId;

                        // The base path uses the attack card loaders: a Success result calls
                        // LoadAttackFailed and any other result calls LoadAttackSuccess. Both
                        // paths open OnButtonAttackLogClick.
                        if (msgModel.CombatData.ResourceIsland == -1)
                        {
                            // The same pairing holds for resource islands below: Success calls
                            // LoadResourceFailed with success false, and other results call
                            // LoadResourceSuccess with success true.
                            if (msgModel.CombatData.Result == DDayCombatResult.Success)
                            {
                                GameObject obj = (GameObject)Instantiate(AttackPrefab);
                                obj.transform.name = "Base";
                                obj.transform.parent = Grid.transform;
                                obj.transform.localPosition = new Vector3(0, 0, 0);
                                obj.transform.localScale = new Vector3(1, 1, 1);
                                obj.GetComponent<UIDragScrollView>().scrollView = ScrollView.GetComponent<UIScrollView>();

                                Action click = () => { OnButtonAttackLogClick(obj); };

                                obj.GetComponent<WorldLogAttackCard>().LoadAttackFailed(msgModel, click);

                                ActiveLogMessageControll logCtrl = obj.AddComponent<ActiveLogMessageControll>();
                                logCtrl.LogId = msgModel.Id;
                            }
                            else
                            {
                                GameObject obj = (GameObject)Instantiate(AttackPrefab);
                                obj.transform.name = "Base";
                                obj.transform.parent = Grid.transform;
                                obj.transform.localPosition = new Vector3(0, 0, 0);
                                obj.transform.localScale = new Vector3(1, 1, 1);
                                obj.GetComponent<UIDragScrollView>().scrollView = ScrollView.GetComponent<UIScrollView>();

                                Action click = () => { OnButtonAttackLogClick(obj); };

                                obj.GetComponent<WorldLogAttackCard>().LoadAttackSuccess(msgModel, click);

                                ActiveLogMessageControll logCtrl = obj.AddComponent<ActiveLogMessageControll>();
                                logCtrl.LogId = msgModel.Id;
                            }
                        }
                        else
                        {
                            if (msgModel.CombatData.Result == DDayCombatResult.Success)
                            {
                                GameObject obj = (GameObject)Instantiate(AttackPrefab);
                                // OnButtonResourceIsland uses the card name with GameObject.Find,
                                // so "Island_" plus the number must match a scene object's name.
                                // Example: ResourceIsland 4 gives "Island_4".
                                obj.transform.name = "Island_" + msgModel.CombatData.ResourceIsland.ToString();
                                obj.transform.parent = Grid.transform;
                                obj.transform.localPosition = new Vector3(0, 0, 0);
                                obj.transform.localScale = new Vector3(1, 1, 1);
                                obj.GetComponent<UIDragScrollView>().scrollView = ScrollView.GetComponent<UIScrollView>();

                                // The flag passed here chooses between the defended layouts (true)
                                // and the LostResource layout (false) in OnButtonResourceIsland.
                                Action click = () => { OnButtonResourceIsland(obj, false); };

                                obj.GetComponent<WorldLogAttackCard>().LoadResourceFailed(msgModel, click);

                                ActiveLogMessageControll logCtrl = obj.AddComponent<ActiveLogMessageControll>();
                                logCtrl.LogId = msgModel.Id;
                            }
                            else
                            {
                                GameObject obj = (GameObject)Instantiate(AttackPrefab);
                                obj.transform.name = "Island_" + msgModel.CombatData.ResourceIsland.ToString();
                                obj.transform.parent = Grid.transform;
                                obj.transform.localPosition = new Vector3(0, 0, 0);
                                obj.transform.localScale = new Vector3(1, 1, 1);
                                obj.GetComponent<UIDragScrollView>().scrollView = ScrollView.GetComponent<UIScrollView>();

                                Action click = () => { OnButtonResourceIsland(obj, true); };

                                obj.GetComponent<WorldLogAttackCard>().LoadResourceSuccess(msgModel, click);

                                ActiveLogMessageControll logCtrl = obj.AddComponent<ActiveLogMessageControll>();
                                logCtrl.LogId = msgModel.Id;
                            }
                        }
                    }
                    break;
                case ActiveLogType.LostFreeIsland:
                    {
                        GameObject obj = (GameObject)Instantiate(AttackPrefab);
                        // The card is named after the entry's IslandID, so the click handler can
                        // look up the island object by that name. If the lookup fails, a warning
                        // message is shown instead of a popup.
                        obj.transform.name = msgModel.IslandID;
                        obj.transform.parent = Grid.transform;
                        obj.transform.localPosition = new Vector3(0, 0, 0);
                        obj.transform.localScale = new Vector3(1, 1, 1);
                        obj.GetComponent<UIDragScrollView>().scrollView = ScrollView.GetComponent<UIScrollView>();

                        Action click = () => { OnButtonFreeIsland(obj); };

                        obj.GetComponent<WorldLogAttackCard>().LoadLocalAttack(msgModel, click);

                        ActiveLogMessageControll logCtrl = obj.AddComponent<ActiveLogMessageControll>();
                        logCtrl.LogId = msgModel.Id;
                    }
                    break;
                case ActiveLogType.DoctorInvade:
                    {
                        GameObject obj = (GameObject)Instantiate(AttackPrefab);
                        obj.transform.name = msgModel.IslandID;
                        obj.transform.parent = Grid.transform;
                        obj.transform.localPosition = new Vector3(0, 0, 0);
                        obj.transform.localScale = new Vector3(1, 1, 1);
                        obj.GetComponent<UIDragScrollView>().scrollView = ScrollView.GetComponent<UIScrollView>();

                        Action click = () => { OnButtonDoctorInvadeIsland(obj); };

                        obj.GetComponent<WorldLogAttackCard>().LoadDoctorAttack(msgModel, click);

                        ActiveLogMessageControll logCtrl = obj.AddComponent<ActiveLogMessageControll>();
                        logCtrl.LogId = msgModel.Id;
                    }
                    break;
                default:
                    break;
            }
        }
        //Sort UITable
        Grid.GetComponent<UITable>().onCustomSort = (a, b) => { return SortValue(a, b); };
        // Reposition lays out the children and applies SortValue, so the x nudge below has to come
        // after it or the layout would overwrite it.
        Grid.GetComponent<UITable>().Reposition();

        // Daily cards are shifted 6 units right of the table's column after layout. The test is a
        // substring match on the name, and only daily cards are named "Daily".
        for (int i = 0; i < Grid.transform.childCount; i++)
        {
            if (Grid.transform.GetChild(i).name.Contains("Daily"))
            {
                Vector3 pos = Grid.transform.GetChild(i).localPosition;
                Grid.transform.GetChild(i).localPosition = new Vector3(pos.x + 6, pos.y, pos.z);
            }
        }
    }

    /// <summary>
    /// Comparison for UITable that puts larger timestamps first. A child without either card
    /// component makes the comparison return -1 straight away. Example: a.timeStamp 100 and
    /// b.timeStamp 200 give 200.CompareTo(100) = 1, so a is placed after b.
    /// </summary>
    public static int SortValue(Transform a, Transform b)
    {
        if (a.gameObject.GetComponent<WorldLogDailyCard>() == null && a.gameObject.GetComponent<WorldLogAttackCard>() == null)
            return -1;
        if (b.gameObject.GetComponent<WorldLogDailyCard>() == null && b.gameObject.GetComponent<WorldLogAttackCard>() == null)
            return -1;
        float aSerial = 0;
        if (a.gameObject.GetComponent<WorldLogDailyCard>())
        {
            aSerial = a.gameObject.GetComponent<WorldLogDailyCard>().timeStamp;
        }
        else
        {
            aSerial = a.gameObject.GetComponent<WorldLogAttackCard>().timeStamp;
        }
        float bSerial = 0;
        if (b.gameObject.GetComponent<WorldLogDailyCard>())
        {
            bSerial = b.gameObject.GetComponent<WorldLogDailyCard>().timeStamp;
        }
        else
        {
            bSerial = b.gameObject.GetComponent<WorldLogAttackCard>().timeStamp;
        }
        return bSerial.CompareTo(aSerial);
    }

    /// <summary>
    /// Forwards to the world UI panel. SetActiveLogInfo calls it after sorting and before the cards
    /// are built.
    /// </summary>
    private void CheckNewMessage()
    {
        WorldUIPanel.Instance.CheckNewMessage();
    }
    /// <summary>
    /// 登录时每日日志
    /// </summary>
    private void OnButtonDailyClick(GameObject obj)
    {
        // Shows the daily summary for the player's own island. It always focuses "Island_1",
        // formats the attacked, raided and scouted counts with the localized templates, and hands
        // them to WorldMapUIPanel together with the card's time text. It does not use the camera
        // tween.
        ClearUI();

        WorldLogDailyCard msgDaily = obj.GetComponent<WorldLogDailyCard>();

        //恢复上个岛屿动画
        worldSceneController.ClearUI();
        worldSceneController.CancelLastCircelToIsland();
        string Name = "Island_1";
        GlobalContext.LastSelectIsland = Name;
        GameObject island = GameObject.Find(Name);
        worldSceneController.SetCircelToIsland();
        ActiveLogMessageControll _controll = obj.GetComponent<ActiveLogMessageControll>();
        string time = msgDaily.TimeLabel.text;
        ActiveLogMessage msg = NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox.FirstOrDefault(a => a.Id == _controll.LogId);
        string attacked = string.Format(DDayLocalization.GetString("Attacked {0} times by {1} players"), msg.DailyReportData.Attacked, msg.DailyReportData.AttackedBy);
        string raided = string.Format(DDayLocalization.GetString("Raided {0} times by {1} players"), msg.DailyReportData.Raided, msg.DailyReportData.RaidedBy);
        string scouted = string.Format(DDayLocalization.GetString("Scouted {0} times by {1} players"), msg.DailyReportData.Scouted, msg.DailyReportData.ScoutedBy);
        WorldMapUIPanel.Instance.ShowDailyLog(time, attacked, raided, scouted);
        WorldMapUIPanel.Instance.ShowLog(island);
    }
    /// <summary>
    /// 资源岛
    /// </summary>
    private void OnButtonResourceIsland(GameObject obj, bool success)
    {
        // Opens the detail popup for a resource-island card. The card name gives the island to
        // focus, and the success flag chooses among three layouts. NoArmy is used for success with
        // no troops, LostResourceDefense for success with troops, and LostResource for failure. It
        // then tweens the camera and lets ShowLog place the popup.
        ClearUI();
        WorldLogAttackCard _currentObj = obj.GetComponent<WorldLogAttackCard>();

        //恢复上个岛屿动画
        worldSceneController.ClearUI();
        string Name = obj.name;
        worldSceneController.CancelLastCircelToIsland();
        GlobalContext.LastSelectIsland = Name;
        GameObject island = GameObject.Find(Name);
        worldSceneController.SetCircelToIsland();

        // Hides the card's new-marker at once. The entry's isNew flag and the server status are
        // updated only if the entry is still marked new.
        _currentObj.NewObj.SetActive(false);
        ActiveLogMessageControll _controll = obj.GetComponent<ActiveLogMessageControll>();
        ActiveLogMessage msg = NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox.FirstOrDefault(a => a.Id == _controll.LogId);
        // If no entry matches the LogId, msg is null. The layout code below reads msg.CombatData
        // without a check, so a matching entry is required.
        if (msg != null && msg.isNew)
        {
            msg.isNew = false;
            GlobalContext.Current.RefreshInvadeLogsStatusAction(msg.Id, msg.Type);
        }

        // The defaults here are overwritten by every branch. The table and grid chosen go through
        // the hash so that ShowLog can re-layout them once the panel is active.
        GameObject objUI = LostResource; GameObject objTable = null; GameObject objGrid = null;
        Vector2 offset = new Vector2(0, 0);
        // Example: a card built with success true and an empty Troops map gets LostResourceNoArmy
        // with offset (0, 76). With troops it gets LostResourceDefense with offset (0, 105).
        if (success)
        {
            if (msg.CombatData.Troops.Count == 0)
            {
                objUI = LostResourceNoArmy; objTable = null; objGrid = null;
                LostResourceNoArmyLevel.text = msg.CombatData.AttackerLevel.ToString();
                LostResourceNoArmyName.text = msg.CombatData.AttackerName.ToString();
                LostResourceNoArmyMedal.text = msg.CombatData.AttackerMedal.ToString();

                // The Replay row is shown only for a Fail or Success result on an entry whose
                // ResourceIsland is -1. Every other case hides the parent row.
                if (msg.CombatData.Result == DDayCombatResult.Fail
                    || msg.CombatData.Result == DDayCombatResult.Success)
                {
                    if (msg.CombatData.ResourceIsland == -1)
                    {
                        LostResourceNoArmyReplay.transform.parent.gameObject.SetActive(true);
                    }
                    else
                    {
                        LostResourceNoArmyReplay.transform.parent.gameObject.SetActive(false);
                    }
                }
                else
                {
                    LostResourceNoArmyReplay.transform.parent.gameObject.SetActive(false);
                }

                offset = new Vector2(0, 40 + 36);
            }
            else
            {
                objUI = LostResourceDefense; objTable = null; objGrid = LostResDefenseTroopGrid;
                offset = new Vector2(0, 40 + 36 + 29);

                LostResDefenseLevel.text = msg.CombatData.AttackerLevel.ToString();
                LostResDefenseName.text = msg.CombatData.AttackerName.ToString();
                LostResDefenseMedal.text = msg.CombatData.AttackerMedal.ToString();

                if (msg.CombatData.Result == DDayCombatResult.Fail
                    || msg.CombatData.Result == DDayCombatResult.Success)
                {
                    if (msg.CombatData.ResourceIsland == -1)
                    {
                        LostResourceDefenseReplay.transform.parent.gameObject.SetActive(true);
                    }
                    else
                    {
                        LostResourceDefenseReplay.transform.parent.gameObject.SetActive(false);
                    }
                }
                else
                {
                    LostResourceDefenseReplay.transform.parent.gameObject.SetActive(false);
                }

                // Old troop rows are destroyed before new ones are added. Destruction is deferred,
                // so the old rows stay in the grid until the end of the frame.
                for (int i = 0; i < LostResDefenseTroopGrid.transform.childCount; i++)
                {
                    DestroyObject(LostResDefenseTroopGrid.transform.GetChild(i).gameObject);
                }
                // Builds one troop row for each key in the Troops map. Key order follows the
                // dictionary's enumeration.
                foreach (int key in msg.CombatData.Troops.Keys)
                {
                    GameObject troopObj = (GameObject)Instantiate(TroopPrefab);
                    int value = 0;
                    // Linear search by sprite name. Example: key 12 matches a sprite named "12".
                    // Without a match, value stays 0 and the first sprite is used.
                    for (int i = 0; i < TroopSprites.Count; i++)
                    {
                        if (TroopSprites[i].name == key.ToString())
                        {
                            value = i; break;
                        }
                    }
                    troopObj.GetComponent<EnemyLogTroopCard>().Load(key.ToString(), string.Format(DDayLocalization.GetString("Level {0}"), msg.CombatData.Troops[key].Level.ToString()), msg.CombatData.Troops[key].Deployed.ToString(), msg.CombatData.Troops[key].Destroyed.ToString(), TroopSprites[value]);
                    troopObj.transform.parent = LostResDefenseTroopGrid.transform;
                    troopObj.transform.localPosition = new Vector3(0, 0, 0);
                    troopObj.transform.localScale = new Vector3(1, 1, 1);
                }
            }
        }
        else
        {
            // Failure layout: each resource label shows only when its loss is above zero. The
            // troop section turns into the "didn't deploy" text when Troops is empty.
            objUI = LostResource; objTable = LostResourceResTable; objGrid = null;
            LostResourceLevel.text = msg.CombatData.AttackerLevel.ToString();
            LostResourceName.text = msg.CombatData.AttackerName.ToString();
            LostResourceMedal.text = msg.CombatData.AttackerMedal.ToString();

            if (msg.CombatData.Result == DDayCombatResult.Fail
                    || msg.CombatData.Result == DDayCombatResult.Success)
            {
                if (msg.CombatData.ResourceIsland == -1)
                {
                    LostResourceReplay.transform.parent.gameObject.SetActive(true);
                }
                else
                {
                    LostResourceReplay.transform.parent.gameObject.SetActive(false);
                }
            }
            else
            {
                LostResourceReplay.transform.parent.gameObject.SetActive(false);
            }

            offset = new Vector2(0, 203);
            if (msg.CombatData.LostGold > 0)
            {
                LostResourceLostGold.text = msg.CombatData.LostGold.ToString();
                LostResourceLostGold.gameObject.SetActive(true);
            }
            else
            {
                LostResourceLostGold.gameObject.SetActive(false);
            }
            if (msg.CombatData.LostWood > 0)
            {
                LostResourceLostWood.text = msg.CombatData.LostWood.ToString();
                LostResourceLostWood.gameObject.SetActive(true);
            }
            else
            {
                LostResourceLostWood.gameObject.SetActive(false);
            }
            if (msg.CombatData.LostStone > 0)
            {
                LostResourceLostStone.text = msg.CombatData.LostStone.ToString();
                LostResourceLostStone.gameObject.SetActive(true);
            }
            else
            {
                LostResourceLostStone.gameObject.SetActive(false);
            }
            if (msg.CombatData.LostIron > 0)
            {
                LostResourceLostIron.text = msg.CombatData.LostIron.ToString();
                LostResourceLostIron.gameObject.SetActive(true);
            }
            else
            {
                LostResourceLostIron.gameObject.SetActive(false);
            }
            // When there are no troops, objGrid stays null, so ShowLog does not reactivate
            // LostResourceTroopGrid after it is hidden here.
            if (msg.CombatData.Troops.Count == 0)
            {
                objGrid = null;
                LostResourceTroopGrid.SetActive(false);
                LostResourceTroopTitle.gameObject.SetActive(false);
                LostResourceNotDeploy.gameObject.SetActive(true);
            }
            else
            {
                objGrid = LostResourceTroopGrid;
                LostResourceTroopTitle.gameObject.SetActive(true);
                LostResourceNotDeploy.gameObject.SetActive(false);
            }
            // The grid is emptied even when Troops is empty, so rows from an earlier popup do not
            // stay under the hidden grid.
            for (int i = 0; i < LostResourceTroopGrid.transform.childCount; i++)
            {
                DestroyObject(LostResourceTroopGrid.transform.GetChild(i).gameObject);
            }
            foreach (int key in msg.CombatData.Troops.Keys)
            {
                GameObject troopObj = (GameObject)Instantiate(TroopPrefab);
                int value = 0;
                for (int i = 0; i < TroopSprites.Count; i++)
                {
                    if (TroopSprites[i].name == key.ToString())
                    {
                        value = i; break;
                    }
                }
                troopObj.GetComponent<EnemyLogTroopCard>().Load(key.ToString(), string.Format(DDayLocalization.GetString("Level {0}"), msg.CombatData.Troops[key].Level.ToString()), msg.CombatData.Troops[key].Deployed.ToString(), msg.CombatData.Troops[key].Destroyed.ToString(), TroopSprites[value]);
                troopObj.transform.parent = LostResourceTroopGrid.transform;
                troopObj.transform.localPosition = new Vector3(0, 0, 0);
                troopObj.transform.localScale = new Vector3(1, 1, 1);
            }
        }

        // ShowLog reads these keys by name. This hash has no "type" key, so ShowLog falls back to
        // type 0 and skips its type-specific grid layout.
        Hashtable hash = new Hashtable();
        hash.Add("gameObject", objUI);
        hash.Add("target", island);
        hash.Add("vector2", offset);
        hash.Add("cameraOffset", new Vector3(-1f, 1.5f, 0));
        hash.Add("table", objTable);
        hash.Add("grid", objGrid);

        // Target camera position = current position + the focus offset that CameraOperation
        // computes for the island with this camera offset.
        Vector3 pos = Camera.main.transform.position + CameraOperation.Instance.FocusObjectOffset(island, new Vector3(-1f, 1.5f, 0));
        // After the 0.2 s move, iTween calls ShowLog on this.gameObject with the hash, so the
        // popup is placed against the camera's final position.
        iTween.MoveTo(Camera.main.gameObject, iTween.Hash("position", pos, "time", 0.2f, "oncomplete", "ShowLog", "oncompletetarget", this.gameObject, "oncompleteparams", hash));
    }
    /// <summary>
    /// 基地
    /// </summary>
    private void OnButtonAttackLogClick(GameObject obj)
    {
        // Opens the detail popup for a base combat log. It always focuses the player base at
        // AllBaseID/PlayerBase/Island_1 and stores the combat for Visit, Revenge and Replay. It
        // then picks one of six layouts by whether troops were deployed, the combat result and
        // whether the reward is already claimed, and sends the layout's atype on to ShowLog.
        ClearUI();

        // Stores a way to rebuild this exact popup. OnClaimReward invokes it, and the nested call
        // clears it through ClearUI and then sets it again.
        callback = () => { OnButtonAttackLogClick(obj); };

        CombatData data = null;
        WorldLogAttackCard _currentObj = obj.GetComponent<WorldLogAttackCard>();


        worldSceneController.ClearUI();
        worldSceneController.CancelLastCircelToIsland();
        string Name = "Island_1";
        GlobalContext.LastSelectIsland = Name;
        // Looked up by full hierarchy path instead of the card name, so every base log shows
        // beside this one object.
        GameObject member = GameObject.Find("AllBaseID/PlayerBase/Island_1");
        worldSceneController.SetCircelToIsland();
        _currentObj.NewObj.SetActive(false);
        ActiveLogMessageControll _controll = obj.GetComponent<ActiveLogMessageControll>();
        ActiveLogMessage msg = NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox.FirstOrDefault(a => a.Id == _controll.LogId);
        if (msg != null && msg.isNew)
        {
            msg.isNew = false;
            GlobalContext.Current.RefreshInvadeLogsStatusAction(msg.Id, msg.Type);
        }
        // atype values pick the layout: 8 UserDefenseNoArmy, 7 UserBeatenNoArmy, 3
        // UserDefenseGetRes, 4 UserDefense with claim, 5 UserBeatenGetReward, 2 UserBeaten with
        // claim. ShowLog re-lays out the troop grid for types 2 to 5.
        int atype = 0;
        int reward = 0;
        GameObject objUI = null; GameObject objTable = null;
        Vector2 offset = new Vector2(0, 40);
        Vector3 cameraOffset = new Vector3(-1.0f, 1.0f, 0);
        // msg must be non-null here. The combat is stored before branching, so the buttons in
        // every layout act on this entry.
        data = msg.CombatData;
        combatData = data;
        // With no troops there is no reward section. A Fail, Terminate or Unknown result uses the
        // defended layout, and any other result uses the beaten layout with resource losses.
        if (msg.CombatData.Troops.Count == 0)
        {
            // This three-way test recurs below. Fail, Terminate and Unknown lead to the defended
            // layouts, and every other result value leads to the beaten layouts.
            if (msg.CombatData.Result == DDayCombatResult.Fail || msg.CombatData.Result == DDayCombatResult.Terminate || msg.CombatData.Result == DDayCombatResult.Unknown)
            {
                atype = 8;
                UserDefenseNoArmyLevel.text = msg.CombatData.AttackerLevel.ToString();
                UserDefenseNoArmyName.text = msg.CombatData.AttackerName;
                UserDefenseNoArmyMedal.text = msg.CombatData.AttackerMedal.ToString();

                if (msg.CombatData.Revenge >= 2)
                {
                    UserDefenseNoArmyTitle.text = DDayLocalization.GetString("We got revenge");
                }
                else
                {
                    UserDefenseNoArmyTitle.text = DDayLocalization.GetString("We defended our base against");
                }


                if (msg.CombatData.Result == DDayCombatResult.Fail || msg.CombatData.Result == DDayCombatResult.Success)
                {
                    if (msg.CombatData.ResourceIsland == -1)
                    {
                        UserDefenseNoArmyReplay.transform.parent.gameObject.SetActive(true);
                    }
                    else
                    {
                        UserDefenseNoArmyReplay.transform.parent.gameObject.SetActive(false);
                    }
                }
                else
                {
                    UserDefenseNoArmyReplay.transform.parent.gameObject.SetActive(false);
                }

                objUI = UserDefenseNoArmy;
                offset = new Vector2(0, 130);
            }
            else
            {
                // Beaten with no troops: the lost-medal label is always hidden here. Each of gold,
                // wood, stone and iron shows only when its loss is above zero.
                atype = 7;
                UserBNALostMedal.gameObject.SetActive(false);

                if (msg.CombatData.LostGold > 0)
                {
                    UserBNALostGold.text = msg.CombatData.LostGold.ToString();
                    UserBNALostGold.gameObject.SetActive(true);
                }
                else
                {
                    UserBNALostGold.gameObject.SetActive(false);
                }
                if (msg.CombatData.LostWood > 0)
                {
                    UserBNALostWood.text = msg.CombatData.LostWood.ToString();
                    UserBNALostWood.gameObject.SetActive(true);
                }
                else
                {
                    UserBNALostWood.gameObject.SetActive(false);
                }
                if (msg.CombatData.LostStone > 0)
                {
                    UserBNALostStone.text = msg.CombatData.LostStone.ToString();
                    UserBNALostStone.gameObject.SetActive(true);
                }
                else
                {
                    UserBNALostStone.gameObject.SetActive(false);
                }
                if (msg.CombatData.LostIron > 0)
                {
                    UserBNALostIron.text = msg.CombatData.LostIron.ToString();
                    UserBNALostIron.gameObject.SetActive(true);
                }
                else
                {
                    UserBNALostIron.gameObject.SetActive(false);
                }
                // The Revenge label and its parent row are both hidden in this layout, for every
                // entry that reaches it.
                UserBNARevenge.gameObject.SetActive(false);
                UserBNARevenge.transform.parent.gameObject.SetActive(false);

                // With Revenge at 2 or more, the diamond hint is hidden. Nothing in this method
                // shows it again, so it stays as the last popup left it.
                if (data.Revenge >= 2)
                {
                    UserBNAReceiveDiamond.gameObject.SetActive(false);
                }

                if (msg.CombatData.Revenge >= 2)
                {
                    UserBNATitle.text = DDayLocalization.GetString("We got revenge");
                }
                else
                {
                    UserBNATitle.text = DDayLocalization.GetString("Our base was attacked by");
                }
                UserBNALevel.text = msg.CombatData.AttackerLevel.ToString();
                UserBNAName.text = msg.CombatData.AttackerName;
                UserBNAMedal.text = msg.CombatData.AttackerMedal.ToString();

                if (msg.CombatData.Result == DDayCombatResult.Fail || msg.CombatData.Result == DDayCombatResult.Success)
                {
                    if (msg.CombatData.ResourceIsland == -1)
                    {
                        UserBNAReplay.transform.parent.gameObject.SetActive(true);
                    }
                    else
                    {
                        UserBNAReplay.transform.parent.gameObject.SetActive(false);
                    }
                }
                else
                {
                    UserBNAReplay.transform.parent.gameObject.SetActive(false);
                }


                // Offset (7, 190) and the resource table go to ShowLog. The table is repositioned
                // there because label visibility changed above.
                objUI = UserBeatenNoArmy;
                objTable = UserBNAResTable;
                offset = new Vector2(7, 190);
                cameraOffset = new Vector3(-1.0f, 1.0f, 0);
            }
        }
        else
        {
            // With troops deployed, a Fail, Terminate or Unknown result goes to the defended
            // layouts (3 or 4) and any other result to the beaten layouts (5 or 2).
            if (msg.CombatData.Result == DDayCombatResult.Fail || msg.CombatData.Result == DDayCombatResult.Terminate || msg.CombatData.Result == DDayCombatResult.Unknown)
            {
                reward = msg.Reward;
                // A zero reward is marked claimed on the shared entry itself, so it always opens
                // the claimed layout and OnClaimReward's guard skips it.
                if (reward == 0) msg.GetReward = true;
                // Example: Reward 15 and GetReward false give atype 4 with a claim button. After
                // the claim, the same click gives atype 3.
                if (msg.GetReward)
                {
                    atype = 3;
                    UserDefenseGetResLevel.text = msg.CombatData.AttackerLevel.ToString();
                    UserDefenseGetResName.text = msg.CombatData.AttackerName;
                    UserDefenseGetResMedal.text = msg.CombatData.AttackerMedal.ToString();

                    if (msg.CombatData.Result == DDayCombatResult.Fail || msg.CombatData.Result == DDayCombatResult.Success)
                    {
                        if (msg.CombatData.ResourceIsland == -1)
                        {
                            UserDefenseGetResReplay.transform.parent.gameObject.SetActive(true);
                        }
                        else
                        {
                            UserDefenseGetResReplay.transform.parent.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        UserDefenseGetResReplay.transform.parent.gameObject.SetActive(false);
                    }

                    DefenseTroop(UserDefenseGetResTroopGrid, reward, atype, UserDefenseGetResReward, null, msg);

                    objUI = UserDefenseGetRes;
                    objTable = null;
                    offset = new Vector2(0, 230);
                    cameraOffset = new Vector3(-1.0f, 1.8f, 0);

                    if (msg.CombatData.Revenge >= 2)
                    {
                        UserDefenseGetResTitle.text = DDayLocalization.GetString("We got revenge");
                    }
                    else
                    {
                        UserDefenseGetResTitle.text = DDayLocalization.GetString("We defended our base against");
                    }
                }
                else
                {
                    // Unclaimed defended layout: the claim button's controller receives this
                    // entry's LogId, which OnClaimReward reads back through the claim label's
                    // parent.
                    atype = 4;
                    // Choosing claimObj here means OnClaimReward acts on the defended layout's
                    // label until another attack-log click changes it.
                    claimObj = UserDefenseClaim;
                    if (BtnUserDefenseClaim.GetComponent<ActiveLogMessageControll>() == null)
                    {
                        BtnUserDefenseClaim.AddComponent<ActiveLogMessageControll>();
                    }
                    // The controller is added only once and then reused, so its LogId must be
                    // overwritten for every entry shown.
                    BtnUserDefenseClaim.GetComponent<ActiveLogMessageControll>().LogId = _controll.LogId;
                    UserDefenseLevel.text = msg.CombatData.AttackerLevel.ToString();
                    UserDefenseName.text = msg.CombatData.AttackerName;
                    UserDefenseMedal.text = msg.CombatData.AttackerMedal.ToString();

                    if (msg.CombatData.Result == DDayCombatResult.Fail || msg.CombatData.Result == DDayCombatResult.Success)
                    {
                        if (msg.CombatData.ResourceIsland == -1)
                        {
                            UserDefenseReplay.transform.parent.gameObject.SetActive(true);
                        }
                        else
                        {
                            UserDefenseReplay.transform.parent.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        UserDefenseReplay.transform.parent.gameObject.SetActive(false);
                    }

                    DefenseTroop(UserDefenseTroopGrid, reward, atype, UserDefenseReward, UserDefenseClaim, msg);

                    objUI = UserDefense;
                    objTable = null;
                    offset = new Vector2(7, 200);

                    if (msg.CombatData.Revenge >= 2)
                    {
                        UserDefenseTitle.text = DDayLocalization.GetString("We got revenge");
                    }
                    else
                    {
                        UserDefenseTitle.text = DDayLocalization.GetString("We defended our base against");
                    }
                }

            }
            else
            {
                // Same claim rule as the defended branch. A zero reward becomes claimed at once,
                // which leads to atype 5.
                reward = msg.Reward;
                if (reward == 0) msg.GetReward = true;
                if (msg.GetReward)
                {
                    atype = 5;
                    // Revenge is hidden in both beaten-with-troops layouts. Visit remains, and it
                    // acts on combatData.
                    BtnUserBGRRevenge.SetActive(false);

                    if (msg.CombatData.Revenge >= 2)
                    {
                        UserBeatenGetRewardTitel.text = DDayLocalization.GetString("We got revenge");
                    }
                    else
                    {
                        UserBeatenGetRewardTitel.text = DDayLocalization.GetString("Our base was attacked by");
                    }


                    UserBeatenTroop(UserBeatenGetRewardLevel, UserBeatenGetRewardName, UserBeatenGetRewardMedal, UserBGRMedal, UserBGRGold, UserBGRWood, UserBGRStone, UserBGRIron, UserBGRResReward, null, reward, atype, msg, UserBGRTroopGrid);

                    if (msg.CombatData.Result == DDayCombatResult.Fail || msg.CombatData.Result == DDayCombatResult.Success)
                    {
                        if (msg.CombatData.ResourceIsland == -1)
                        {
                            UserBGRReplay.transform.parent.gameObject.SetActive(true);
                        }
                        else
                        {
                            UserBGRReplay.transform.parent.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        UserBGRReplay.transform.parent.gameObject.SetActive(false);
                    }


                    objUI = UserBeatenGetReward;
                    objTable = UserBGRResTable;
                    offset = new Vector2(7, 233);
                    cameraOffset = new Vector3(-1.0f, 1.8f, 0);
                }
                else
                {
                    // Unclaimed beaten layout (atype 2): the claim label and button are prepared
                    // the same way as atype 4. UserBeatenTroop then writes the reward into the
                    // claim label's name.
                    atype = 2;
                    claimObj = UserBeatenClaimReward;
                    if (BtnUserBeatenClaim.GetComponent<ActiveLogMessageControll>() == null)
                    {
                        BtnUserBeatenClaim.AddComponent<ActiveLogMessageControll>();
                    }
                    BtnUserBeatenClaim.GetComponent<ActiveLogMessageControll>().LogId = _controll.LogId;
                    BtnUserBeatenRevenge.SetActive(false);
                    if (msg.CombatData.Revenge >= 2)
                    {
                        UserBeatenTile.text = DDayLocalization.GetString("We got revenge");
                    }
                    else
                    {
                        UserBeatenTile.text = DDayLocalization.GetString("Our base was attacked by");
                    }

                    UserBeatenTroop(UserBeatenLevel, UserBeatenName, UserBeatenMedal, UserBeatenLostMedal, UserBeatenLostGold, UserBeatenLostWood, UserBeatenLostStone, UserBeatenLostIron, UserBeatenGetResReward, UserBeatenClaimReward, reward, atype, msg, UserBeatenTroopGrid);

                    if (msg.CombatData.Result == DDayCombatResult.Fail || msg.CombatData.Result == DDayCombatResult.Success)
                    {
                        if (msg.CombatData.ResourceIsland == -1)
                        {
                            UserBeatenReplay.transform.parent.gameObject.SetActive(true);
                        }
                        else
                        {
                            UserBeatenReplay.transform.parent.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        UserBeatenReplay.transform.parent.gameObject.SetActive(false);
                    }


                    objUI = UserBeaten;
                    objTable = userBeatenResTable;
                    offset = new Vector2(7, 233);
                    cameraOffset = new Vector3(-1.0f, 1.8f, 0);
                }
            }
        }


        // Unlike the resource-island hash, this one carries "type" for ShowLog's grid re-layout.
        // It has no "grid" key.
        Hashtable hash = new Hashtable();
        hash.Add("gameObject", objUI);
        hash.Add("target", member);
        hash.Add("vector2", offset);
        hash.Add("cameraOffset", cameraOffset);
        hash.Add("type", atype);
        hash.Add("table", objTable);

        // cameraOffset is (-1, 1) by default and (-1, 1.8) for the larger layouts. The same vector
        // goes into the hash, so ShowLog's later refocus uses it too.
        Vector3 pos = Camera.main.transform.position + CameraOperation.Instance.FocusObjectOffset(member, cameraOffset);
        iTween.MoveTo(Camera.main.gameObject, iTween.Hash("position", pos, "time", 0.2f, "oncomplete", "ShowLog", "oncompletetarget", this.gameObject, "oncompleteparams", hash));          //摄像头移动到选中的物体处
    }

    /// <summary>
    /// 防守
    /// </summary>
    private void DefenseTroop(GameObject troopGrid, int reward, int type, UILabel Reward, UILabel ClaimReward, ActiveLogMessage msg)
    {
        // Fills a defended layout's troop grid and reward label. It destroys the old rows, adds
        // one EnemyLogTroopCard per troop key, and shows the reward only when Revenge is below 2
        // and the entry's Reward is positive. For type 4 it also writes the reward into the claim
        // label's name.
        for (int i = 0; i < troopGrid.transform.childCount; i++)
        {
            DestroyObject(troopGrid.transform.GetChild(i).gameObject);
        }
        foreach (int key in msg.CombatData.Troops.Keys)
        {
            // The sprite index falls back to 0 when no sprite name equals the key text.
            int value = 0;
            for (int i = 0; i < TroopSprites.Count; i++)
            {
                if (TroopSprites[i].name == key.ToString())
                {
                    value = i; break;
                }
            }
            GameObject troopObj = (GameObject)Instantiate(TroopPrefab);
            troopObj.GetComponent<EnemyLogTroopCard>().Load(key.ToString(), string.Format(DDayLocalization.GetString("Level {0}"), msg.CombatData.Troops[key].Level.ToString()), msg.CombatData.Troops[key].Deployed.ToString(), msg.CombatData.Troops[key].Destroyed.ToString(), TroopSprites[value]);
            troopObj.transform.parent = troopGrid.transform;
            troopObj.transform.localPosition = new Vector3(0, 0, 0);
            troopObj.transform.localScale = new Vector3(1, 1, 1);
        }
        // The grid is activated before Reposition. ClearUI does not hide these two grids, but the
        // grid may be inactive in the scene.
        troopGrid.SetActive(true);
        troopGrid.GetComponent<UIGrid>().Reposition();

        // The reward argument is replaced by msg.Reward below, so the value the caller passes has
        // no effect.
        if (msg.CombatData.Revenge < 2)
        {
            // Example: Reward 0 hides both the label and its parent row. Reward 15 sets the text
            // to "15" and shows both.
            reward = msg.Reward;
            if (reward > 0)
            {
                Reward.text = reward.ToString();
                Reward.gameObject.SetActive(true);
                Reward.transform.parent.gameObject.SetActive(true);

            }
            else
            {
                Reward.gameObject.SetActive(false);
                Reward.transform.parent.gameObject.SetActive(false);
            }
            // Only type 4 passes a claim label. The name set here is what OnClaimReward parses as
            // the diamond amount.
            if (type == 4)
            {
                ClaimReward.transform.name = reward.ToString();
                ClaimReward.gameObject.SetActive(true);
                ClaimReward.transform.parent.gameObject.SetActive(true);
            }
        }
        else
        {
            // With Revenge at 2 or more, the reward row and, for type 4, the claim label and its
            // row are hidden whatever the Reward value.
            Reward.transform.parent.gameObject.SetActive(false);
            if (type == 4)
            {
                ClaimReward.gameObject.SetActive(false);
                ClaimReward.transform.parent.gameObject.SetActive(false);
            }

        }
    }
    /// <summary>
    /// 基地
    /// </summary>
    private void UserBeatenTroop(UILabel level, UILabel name, UILabel medal, UILabel lostMedal, UILabel lostGold, UILabel lostWood, UILabel lostStone, UILabel lostIron, UILabel Reward, UILabel Claim, int reward, int type, ActiveLogMessage msg, GameObject troopGrid)
    {
        // Fills a beaten layout: attacker stats, losses, troop rows and reward. The lost-medal
        // label shows "1" only when Revenge is below 2. Resource labels show only when their loss
        // is above zero. The claim row is handled only for type 2, whose Claim argument is
        // non-null.
        level.text = msg.CombatData.AttackerLevel.ToString();
        name.text = msg.CombatData.AttackerName;
        medal.text = msg.CombatData.AttackerMedal.ToString();
        // The medal loss is a fixed "1" rather than a value from CombatData.
        if (msg.CombatData.Revenge < 2)
        {
            lostMedal.text = "1";
            lostMedal.gameObject.SetActive(true);
        }
        else
        {
            lostMedal.gameObject.SetActive(false);
        }
        if (msg.CombatData.LostGold > 0)
        {
            lostGold.text = msg.CombatData.LostGold.ToString();
            lostGold.gameObject.SetActive(true);
        }
        else
        {
            lostGold.gameObject.SetActive(false);
        }
        if (msg.CombatData.LostWood > 0)
        {
            lostWood.text = msg.CombatData.LostWood.ToString();
            lostWood.gameObject.SetActive(true);
        }
        else
        {
            lostWood.gameObject.SetActive(false);
        }
        if (msg.CombatData.LostStone > 0)
        {
            lostStone.text = msg.CombatData.LostStone.ToString();
            lostStone.gameObject.SetActive(true);
        }
        else
        {
            lostStone.gameObject.SetActive(false);
        }
        if (msg.CombatData.LostIron > 0)
        {
            lostIron.text = msg.CombatData.LostIron.ToString();
            lostIron.gameObject.SetActive(true);
        }
        else
        {
            lostIron.gameObject.SetActive(false);
        }
        // Old troop rows are destroyed before new ones are created, and the deferred destruction
        // keeps the loop's indexes stable.
        for (int i = 0; i < troopGrid.transform.childCount; i++)
        {
            DestroyObject(troopGrid.transform.GetChild(i).gameObject);
        }
        foreach (int key in msg.CombatData.Troops.Keys)
        {
            GameObject troopObj = (GameObject)Instantiate(TroopPrefab);
            int value = 0;

            for (int i = 0; i < TroopSprites.Count; i++)
            {
                if (TroopSprites[i].name == key.ToString())
                {
                    value = i; break;
                }
            }
            troopObj.GetComponent<EnemyLogTroopCard>().Load(key.ToString(), string.Format(DDayLocalization.GetString("Level {0}"), msg.CombatData.Troops[key].Level.ToString()), msg.CombatData.Troops[key].Deployed.ToString(), msg.CombatData.Troops[key].Destroyed.ToString(), TroopSprites[value]);
            troopObj.transform.parent = troopGrid.transform;
            troopObj.transform.localPosition = new Vector3(0, 0, 0);
            troopObj.transform.localScale = new Vector3(1, 1, 1);
        }
        troopGrid.SetActive(true);
        troopGrid.GetComponent<UIGrid>().Reposition();
        // Same reward rule as DefenseTroop: Revenge below 2 and a positive Reward show the value.
        // For type 2 the value also becomes the claim label's name.
        if (msg.CombatData.Revenge < 2)
        {
            reward = msg.Reward;
            if (reward > 0)
            {
                Reward.text = reward.ToString();
                Reward.gameObject.SetActive(true);
                Reward.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                Reward.gameObject.SetActive(false);
                Reward.transform.parent.gameObject.SetActive(false);
            }
            // Only the claim row's parent is toggled here. The label stays active or inactive as
            // it already was.
            if (type == 2)
            {
                Claim.transform.name = reward.ToString();
                Claim.transform.parent.gameObject.SetActive(true);
            }
        }
        else
        {
            Reward.transform.parent.gameObject.SetActive(false);
            if (type == 2)
            {
                Claim.transform.parent.gameObject.SetActive(false);
            }

        }
    }

    /// <summary>
    /// 免费岛屿
    /// </summary>
    private void OnButtonFreeIsland(GameObject obj)
    {
        // Opens the free-island popup. It marks the entry read, finds the island by the card's
        // name and warns with "Free base" if it is missing or not on the Island layer. Otherwise
        // it picks the LostOtherFreeIsland layout when a Body child's owner is another player, and
        // tweens the camera.
        ClearUI();
        WorldLogAttackCard _currentObj = obj.GetComponent<WorldLogAttackCard>();

        //恢复上个岛屿动画
        worldSceneController.ClearUI();
        string Name = obj.name;
        // The new-marker is hidden and the entry is marked read even when the island turns out to
        // be missing and the method returns early.
        _currentObj.NewObj.SetActive(false);
        ActiveLogMessageControll _controll = obj.GetComponent<ActiveLogMessageControll>();
        ActiveLogMessage msg = NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox.FirstOrDefault(a => a.Id == _controll.LogId);
        if (msg != null && msg.isNew)
        {
            msg.isNew = false;
            GlobalContext.Current.RefreshInvadeLogsStatusAction(msg.Id, msg.Type);
        }

        // The previous selection ring is cancelled and LastSelectIsland is updated before the
        // existence check. A missing island still leaves the name recorded with no ring set.
        worldSceneController.CancelLastCircelToIsland();
        GlobalContext.LastSelectIsland = Name;

        GameObject island = GameObject.Find(Name);
        // Both checks are needed: Find can return an unrelated object of the same name, and the
        // layer test rejects it.
        if ((island == null) || (island.layer != LayerMask.NameToLayer("Island")))
        {
            string text = DDayLocalization.GetString("Free base");
            GlobalContext.WaringMessager.NewMessage(text, false);
            return;
        }

        // Stores a camera position of island local position + (-0.8, 0.5, -20) in GlobalContext.
        GlobalContext.Current.WorldMapCameraPosition = island.transform.localPosition + new Vector3(-0.8f, 0.5f, -20);
        worldSceneController.SetCircelToIsland();

        // atype 1 is not one of ShowLog's grid cases, so no troop grid is re-laid out for these
        // layouts.
        int atype = 1;
        GameObject objUI = LostFreeIsland;
        Vector2 offset = new Vector2(0, 70);
        // Body1 and Body2 are checked in turn. Either one with an OtherPlayer owner switches to
        // the other-player layout with offset (0, 130), and a later match cannot switch it back.
        if (island.transform.FindChild("Body1") != null)
        {
            IslandInfoModel info = island.transform.FindChild("Body1").GetComponent<IslandInfoModel>();
            if (info != null)
            {
                if (info.islandsInfo.OwnerType == OwnerType.OtherPlayer)
                {
                    atype = 6;
                    objUI = LostOtherFreeIsland;
                    offset = new Vector2(0, 70 + 30 + 30);
                }
            }
        }
        if (island.transform.FindChild("Body2") != null)
        {
            IslandInfoModel info = island.transform.FindChild("Body2").GetComponent<IslandInfoModel>();
            if (info != null)
            {
                if (info.islandsInfo.OwnerType == OwnerType.OtherPlayer)
                {
                    atype = 6;
                    objUI = LostOtherFreeIsland;
                    offset = new Vector2(0, 70 + 30 + 30);
                }
            }
        }

        // This hash has no "table" key. Hashtable's indexer returns null for a missing key, so
        // ShowLog gets a null table and skips it.
        Hashtable hash = new Hashtable();
        hash.Add("gameObject", objUI);
        hash.Add("target", island);
        hash.Add("vector2", offset);
        hash.Add("cameraOffset", new Vector3(-1f, 1f, 0));
        hash.Add("type", atype);

        // The camera offset here equals the one in the hash, so the tween target and any ShowLog
        // refocus aim at the same framing.
        Vector3 pos = Camera.main.transform.position + CameraOperation.Instance.FocusObjectOffset(island, new Vector3(-1f, 1f, 0));
        iTween.MoveTo(Camera.main.gameObject, iTween.Hash("position", pos, "time", 0.2f, "oncomplete", "ShowLog", "oncompletetarget", this.gameObject, "oncompleteparams", hash));          //摄像头移动到选中的物体处

    }

    /// <summary>
    /// Opens the doctor-invasion popup. It follows the same steps as OnButtonFreeIsland: the entry
    /// is marked read, the island is found by card name and checked for the Island layer, and the
    /// camera is tweened. It always uses the DoctorInvadeIsland layout with offset (0, 70).
    /// </summary>
    private void OnButtonDoctorInvadeIsland(GameObject obj)
    {
        ClearUI();
        WorldLogAttackCard _currentObj = obj.GetComponent<WorldLogAttackCard>();

        //恢复上个岛屿动画
        worldSceneController.ClearUI();
        string Name = obj.name;
        _currentObj.NewObj.SetActive(false);
        ActiveLogMessageControll _controll = obj.GetComponent<ActiveLogMessageControll>();
        ActiveLogMessage msg = NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox.FirstOrDefault(a => a.Id == _controll.LogId);
        if (msg != null && msg.isNew)
        {
            msg.isNew = false;
            GlobalContext.Current.RefreshInvadeLogsStatusAction(msg.Id, msg.Type);
        }

        worldSceneController.CancelLastCircelToIsland();
        GlobalContext.LastSelectIsland = Name;

        GameObject island = GameObject.Find(Name);
        // A missing island shows the "Dr. stage cleared!" message and returns without moving the
        // camera.
        if ((island == null) || (island.layer != LayerMask.NameToLayer("Island")))
        {
            string text = DDayLocalization.GetString("Dr. stage cleared!");
            GlobalContext.WaringMessager.NewMessage(text, false);
            return;
        }

        GlobalContext.Current.WorldMapCameraPosition = island.transform.localPosition + new Vector3(-0.8f, 0.5f, -20);
        worldSceneController.SetCircelToIsland();

        // The same atype 1 as free islands, so ShowLog does no grid re-layout for this popup.
        int atype = 1;
        GameObject objUI = DoctorInvadeIsland;
        Hashtable hash = new Hashtable();
        hash.Add("gameObject", objUI);
        hash.Add("target", island);
        hash.Add("vector2", new Vector2(0, 70));
        hash.Add("cameraOffset", new Vector3(-1f, 1f, 0));
        hash.Add("type", atype);

        Vector3 pos = Camera.main.transform.position + CameraOperation.Instance.FocusObjectOffset(island, new Vector3(-1f, 1f, 0));
        iTween.MoveTo(Camera.main.gameObject, iTween.Hash("position", pos, "time", 0.2f, "oncomplete", "ShowLog", "oncompletetarget", this.gameObject, "oncompleteparams", hash));          //摄像头移动到选中的物体处

    }

    /// <summary>
    /// iTween completion target for the click handlers. It projects the target island into UI
    /// space, places the popup with FinalPos and activates it. It then re-lays out its table, grid
    /// and type-specific troop grid. When the panel's PanelBound asks for a reset, the popup is
    /// placed again after the camera refocuses.
    /// </summary>
    public void ShowLog(Hashtable hash)
    {
        // The camera is resized before any projection, so the screen positions below use its
        // updated state.
        CameraOperation.Instance.ResizePosition();
        GameObject obj = (GameObject)hash["gameObject"];
        GameObject selection = (GameObject)hash["target"];
        int type = 0;
        // Optional keys fall back to defaults: type 0, a zero camera offset and no grid. "table"
        // is read directly, and a missing key yields null.
        if (hash.ContainsKey("type"))
        {
            type = (int)hash["type"];
        }
        Vector2 offset = (Vector2)hash["vector2"];
        Vector3 cameraOffset = Vector3.zero;
        if (hash.ContainsKey("cameraOffset"))
        {
            cameraOffset = (Vector3)hash["cameraOffset"];
        }

        GameObject table = (GameObject)hash["table"];

        GameObject grid = null;
        if (hash.ContainsKey("grid"))
        {
            grid = (GameObject)hash["grid"];
        }

        if (obj != null && selection != null)
        {
            // The world point goes through the main camera to screen space, and then through the
            // NGUI camera back to world space, which gives the UI position above the island.
            Vector3 screenPos = Camera.main.WorldToScreenPoint(selection.transform.position);
            //将屏幕坐标转换为UI坐标
            Vector3 uiPos = UICamera.mainCamera.ScreenToWorldPoint(screenPos);
            uiPos.z = 0;

            // Example: with an original size of 5 and a current size of 10, scaleRate is 0.5.
            // FinalPos then gets 0.9 and scales the offset by 0.95.
            float scaleRate = originCameraSize / Camera.main.orthographicSize;

            // Resetting the position to zero first puts the panel in a known place before FinalPos
            // reads the parent's transform.
            obj.transform.position = Vector3.zero;
            obj.transform.position = FinalPos(uiPos, offset, obj.transform, scaleRate + 0.4f);

            // Layout fix-up that runs after the popup is active, because UITable and UIGrid lay
            // out only active children. Types 2 to 5 map to the troop grid of their layout.
            var fixLogPanel = new Action(() =>
            {
                if (table != null)
                {
                    table.GetComponent<UITable>().Reposition();
                }
                if (grid != null)
                {
                    grid.SetActive(true);
                    grid.GetComponent<UIGrid>().Reposition();
                }
                if (type == 3)
                {
                    UserDefenseGetResTroopGrid.GetComponent<UIGrid>().Reposition();
                }
                else if (type == 4)
                {
                    UserDefenseTroopGrid.GetComponent<UIGrid>().Reposition();
                }
                else if (type == 5)
                {
                    UserBGRTroopGrid.GetComponent<UIGrid>().Reposition();
                }
                else if (type == 2)
                {
                    UserBeatenTroopGrid.GetComponent<UIGrid>().Reposition();
                }
            });

            // A popup without PanelBound, or one whose ResetBound returns false, is shown at once
            // at the position just computed.
            PanelBound pb = obj.GetComponent<PanelBound>();
            if (pb != null)
            {
                pb.Init();
                // When ResetBound returns true, activation waits for
                // CameraOperation.SetFieldAndFocus to finish with the stored camera offset, and
                // the popup is placed again from the new camera state.
                if (pb.ResetBound())
                {
                    Action callback = new Action(() =>
                    {
                        Vector3 screenPos2 = Camera.main.WorldToScreenPoint(selection.transform.position);
                        //将屏幕坐标转换为UI坐标
                        Vector3 uiPos2 = UICamera.mainCamera.ScreenToWorldPoint(screenPos2);
                        uiPos2.z = 0;
                        obj.transform.position = Vector3.zero;
                        // The refocused placement uses a scale rate of 1, so the offset is applied
                        // at its plain parent-space size, with factor 1.
                        obj.transform.position = FinalPos(uiPos2, offset, obj.transform, 1f);
                        obj.SetActive(true);
                        //重算
                        fixLogPanel();
                    });
                    CameraOperation.Instance.SetFieldAndFocus(-1f, selection, callback, cameraOffset);
                }
                else
                {
                    obj.SetActive(true);
                    //重算
                    fixLogPanel();
                }
            }
            else
            {
                obj.SetActive(true);
                //重算
                fixLogPanel();
            }
        }
    }

    //定义 函数 求输入物体UI根节点的绝对坐标
    //传入UI根节点的绝对坐标，和输入物体的偏移量
    private Vector3 FinalPos(Vector3 m_target, Vector2 offset, Transform obj, float scaleRate)
    {
        // The offset is mapped through the parent's local-to-world matrix and scaled by 1 - (1 -
        // scaleRate) / 2. Example: scaleRate 1.4 gives 1 - (-0.4) / 2 = 1.2, so an offset of (0,
        // 70) lands 84 parent units above the target, before the matrix's own scaling.
        Vector3 Offset = obj.parent.transform.localToWorldMatrix.MultiplyVector(new Vector3(offset.x, offset.y, 0)) * (1f - (1 - scaleRate) / 2);
        Vector3 pos = m_target + Offset;

        return pos;
    }

    /// <summary>
    /// Hides every detail layout, and the troop grid of UserBeatenGetReward with them, so one popup
    /// shows at a time. Each click handler calls this first.
    /// </summary>
    public void ClearUI()
    {
        LostFreeIsland.SetActive(false);
        LostOtherFreeIsland.SetActive(false);
        UserDefense.SetActive(false);
        UserDefenseNoArmy.SetActive(false);
        UserDefenseGetRes.SetActive(false);
        ResourceBeaten.SetActive(false);
        UserBeaten.SetActive(false);
        UserBeatenNoArmy.SetActive(false);
        UserBGRTroopGrid.SetActive(false);
        UserBeatenGetReward.SetActive(false);
        LostResource.SetActive(false);
        LostResourceDefense.SetActive(false);
        LostResourceNoArmy.SetActive(false);
        DoctorInvadeIsland.SetActive(false);
        // Dropping the callback means a claim made after another popup or after OnEventsLog cannot
        // reopen an outdated attack log.
        callback = null;
    }
}
