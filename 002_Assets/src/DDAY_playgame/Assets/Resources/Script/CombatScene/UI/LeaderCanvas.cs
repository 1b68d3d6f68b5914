/*
 * Runs scripted tutorial and story dialogues as a step machine keyed by a LeaderType and a step
 * counter. StartLead, OnButtonNextClick, OnJumpLeaderStep and OnButtonCompleteInput set the step
 * and call PlayLead, which performs that step's action: sliding a portrait in or out, swapping the
 * speech frame's text, pointing a bobbing Target marker or a NewerGuideManager guide at a control,
 * or recording a finished tutorial. Animations are chained through iTween oncomplete callbacks
 * that invoke methods of this object by name, so several method names travel as strings. When a
 * step must wait for a popup, it sets _waitPopup and Update polls every frame until the expected
 * object exists. Ending a sequence saves progress, clears the active type in GlobalContext and
 * destroys this object.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// One instance runs one sequence at a time. _currentType and _leaderStep together select what
/// PlayLead and Update do, and the instance is destroyed when its sequence ends.
/// </summary>
public class LeaderCanvas : MonoBehaviour 
{
    public Image Role;
    public Image RoleRight;
    public Text Description;
    public Button ButtonOnTextBg;
    public Button ButtonBack;
    public GameObject TextFrame;
    public GameObject TextRightFrame;
    public GameObject InputName;
    public Button ButtonNext;
    public Button ButtonCover1;
    public Button ButtonCover2;
    public Button InputButton;
    public Image Target;
    public Text WarText;
    public Text InputTitle;
    public Text InputDescription;
    public Text InputButtonText;
    public InputField InputText;
    /// <summary>
    /// Portrait sprites that PlayLead assigns to Role at a sequence's first step. PlayLead only
    /// ever assigns Role.sprite, so RoleRight keeps whatever sprite it already has.
    /// </summary>
    public Sprite SpriteRoleMan;
    public Sprite SpriteRoleWoman;
    public Sprite SpriteRoleSoldier1;
    public Sprite SpriteRoleSoldier2;
    public Sprite SpriteRoleBoss;
    private bool _isShowLeader = false;
    /// <summary>
    /// Chooses which of two position sets RoleOut and RoleIn use for the Role portrait.
    /// </summary>
    private bool _isRightRole = false;
    /// <summary>
    /// Set by a PlayLead step and cleared by Update as soon as the awaited object is found, so each
    /// wait's handling runs once.
    /// </summary>
    private bool _waitPopup = false;
    private LeaderType _currentType;
    /// <summary>
    /// Zero-based index within the current sequence. OnButtonNextClick and OnButtonCompleteInput
    /// advance it by one; StartLead and OnJumpLeaderStep set it directly.
    /// </summary>
    private int _leaderStep = 0;
    /// <summary>
    /// Original parent of whatever _tempButton points at, so a step that reparents that object can
    /// later put it back.
    /// </summary>
    private Transform _tempOrigin;
    /// <summary>
    /// Reused across steps for a popup button layer, the ActionPanel, a battle button, a building
    /// or the landing start point. SetTarget with fix true reads its offset in this transform's
    /// local space, so this field must be set before such a call.
    /// </summary>
    private Transform _tempButton;
    private Transform _tempHideButton;

    /// <summary>
    /// Runs every frame while this object is active. It keeps the name button in step with the
    /// input field and, while _waitPopup is set, looks for the object the current step waits for.
    /// GameObject.Find only returns active objects, so each branch fires only once the popup is
    /// actually shown. Each branch clears _waitPopup before doing anything else, so it does not run
    /// again on the next frame.
    /// </summary>
    void Update()
    {
        // A name made only of spaces counts as empty, matching the trimmed check in
        // OnButtonCompleteInput.
        if (InputName.activeSelf)
        {
            if (string.IsNullOrEmpty(InputText.text.Trim()))
            {
                InputButton.interactable = false;
            }
            else
            {
                InputButton.interactable = true;
            }
        }
        if (this._waitPopup)
        {
            switch (this._currentType)
            {
                // Reached from BuildTower step 3. The layer is kept in _tempButton because
                // BuildTower step 4 re-enables child 2's UIButton, which stays disabled until
                // then. The guide points at child 1.
                case LeaderType.BuildTower:
                    switch (this._leaderStep)
                    {
                        case 3:
                            if (GameObject.Find("ButtonLayer2"))
                            {
                                this._waitPopup = false;
                                this._tempButton = GameObject.Find("ButtonLayer2").transform;
                                this._tempButton.GetChild(2).GetComponent<UIButton>().enabled = false;
                                GameObject target = GameObject.Find("ButtonLayer2").transform.GetChild(1).GetComponent<UIButton>().gameObject;
                                NewerGuideManager.Instance.StartGuide(target, new Vector3(0, 70, 0));
                                base.gameObject.SetActive(false);
                                this.ButtonNext.gameObject.SetActive(false);
                            }
                            break;
                    }
                    break;
                case LeaderType.BuildShip:
                    switch (this._leaderStep)
                    {
                        case 3:
                            if (GameObject.Find("ButtonLayer2"))
                            {
                                this._waitPopup = false;
                                // Reached from BuildShip step 3. The camera moves to a fixed spot,
                                // and child 1 is re-enabled and guided. The layer is held only
                                // locally, and BuildShip step 4 does not touch these buttons
                                // afterwards.
                                Camera.main.transform.localPosition = new Vector3(83, 68, -108);
                                Transform tempButton = GameObject.Find("ButtonLayer2").transform;
                                tempButton.GetChild(1).GetComponent<UIButton>().enabled = true;
                                tempButton.GetChild(2).GetComponent<UIButton>().enabled = false;
                                this.ButtonNext.gameObject.SetActive(false);
                                NewerGuideManager.Instance.StartGuide(tempButton.GetChild(1).gameObject, new Vector3(0, 70, 0));
                                base.gameObject.SetActive(false);
                            }
                            break;
                    }
                    break;
                case LeaderType.BuildArmy:
                    switch (this._leaderStep)
                    {
                        // Branches on IsReinforcing(0) for the logged-in user's troops. If it is
                        // true, the step waits for ButtonLayer2 and guides its child 2. Otherwise
                        // it waits for ButtonLayer3, writes 2 to GlobalContext.Current.LeaderStep,
                        // disables children 1 and 2 and guides child 3. BuildArmy step 3 later
                        // re-enables those two ButtonLayer3 children.
                        case 2:
                            if (NetworkDataAcquisition.LogonUserJson.Troops.IsReinforcing(0))
                            {
                                if (GameObject.Find("ButtonLayer2"))
                                {
                                    this._waitPopup = false;
                                    Transform tempButton = GameObject.Find("ButtonLayer2").transform;
                                    tempButton.GetChild(1).GetComponent<UIButton>().enabled = false;
                                    tempButton.GetChild(2).GetComponent<UIButton>().enabled = true;
                                    NewerGuideManager.Instance.StartGuide(tempButton.GetChild(2).gameObject, new Vector3(0, 70, 0));
                                    base.gameObject.SetActive(false);
                                }
                            }
                            else
                            {
                                if (GameObject.Find("ButtonLayer3"))
                                {
                                    this._waitPopup = false;
                                    Transform tempButton = GameObject.Find("ButtonLayer3").transform;
                                    GlobalContext.Current.LeaderStep = 2;
                                    tempButton.GetChild(2).GetComponent<UIButton>().enabled = false;
                                    tempButton.GetChild(1).GetComponent<UIButton>().enabled = false;
                                    NewerGuideManager.Instance.StartGuide(tempButton.GetChild(3).gameObject, new Vector3(0, 70, 0));
                                    base.gameObject.SetActive(false);
                                }
                            }
                            break;
                        // Step 6 is reached from step 5, which calls OnButtonNextClick. The
                        // ActionPanel and its ButtonLayer2 are switched on first so that the
                        // search below can find the layer. _tempButton then goes back under
                        // _tempOrigin, the pair saved at BuildArmy step 1.
                        case 6:
                            if (!ActionPanel.Instance.gameObject.activeSelf)
                            {
                                ActionPanel.Instance.SetActive(true);
                                ActionPanel.Instance.ButtonLayer2.gameObject.SetActive(true);
                            }
                            if (GameObject.Find("ButtonLayer2"))
                            {
                                this._waitPopup = false;
                                this._tempButton.transform.SetParent(this._tempOrigin);
                                Transform tempButton = GameObject.Find("ButtonLayer2").transform;
                                tempButton.GetChild(1).GetComponent<UIButton>().enabled = false;
                                tempButton.GetChild(2).GetComponent<UIButton>().enabled = true;
                                NewerGuideManager.Instance.StartGuide(tempButton.GetChild(2).gameObject, new Vector3(0, 70, 0));
                                base.gameObject.SetActive(false);
                            }
                            break;
                    }
                    break;
                case LeaderType.LoadArmy:
                    switch (this._leaderStep)
                    {
                        // Same handling as BuildArmy step 2, but keyed on IsReinforcing(1).
                        case 2:
                            if (NetworkDataAcquisition.LogonUserJson.Troops.IsReinforcing(1))
                            {
                                if (GameObject.Find("ButtonLayer2"))
                                {
                                    this._waitPopup = false;
                                    Transform tempButton = GameObject.Find("ButtonLayer2").transform;
                                    tempButton.GetChild(1).GetComponent<UIButton>().enabled = false;
                                    tempButton.GetChild(2).GetComponent<UIButton>().enabled = true;
                                    NewerGuideManager.Instance.StartGuide(tempButton.GetChild(2).gameObject, new Vector3(0, 70, 0));
                                    base.gameObject.SetActive(false);
                                }
                            }
                            else
                            {
                                if (GameObject.Find("ButtonLayer3"))
                                {
                                    this._waitPopup = false;
                                    Transform tempButton = GameObject.Find("ButtonLayer3").transform;
                                    GlobalContext.Current.LeaderStep = 2;
                                    tempButton.GetChild(2).GetComponent<UIButton>().enabled = false;
                                    tempButton.GetChild(1).GetComponent<UIButton>().enabled = false;
                                    NewerGuideManager.Instance.StartGuide(tempButton.GetChild(3).gameObject, new Vector3(0, 70, 0));
                                    base.gameObject.SetActive(false);
                                }
                            }
                            break;
                        // Mirrors BuildArmy step 6 for the loading sequence. The ActionPanel
                        // stored in _tempButton at LoadArmy step 1 is returned to its saved
                        // parent.
                        case 6:
                            if (!ActionPanel.Instance.gameObject.activeSelf)
                            {
                                ActionPanel.Instance.SetActive(true);
                                ActionPanel.Instance.ButtonLayer2.gameObject.SetActive(true);
                            }
                            if (GameObject.Find("ButtonLayer2"))
                            {
                                this._waitPopup = false;
                                this._tempButton.transform.parent = this._tempOrigin;
                                Transform tempButton = GameObject.Find("ButtonLayer2").transform;
                                tempButton.GetChild(1).GetComponent<UIButton>().enabled = false;
                                tempButton.GetChild(2).GetComponent<UIButton>().enabled = true;
                                NewerGuideManager.Instance.StartGuide(tempButton.GetChild(2).gameObject, new Vector3(0, 70, 0));
                                base.gameObject.SetActive(false);
                            }
                            break;
                    }
                    break;
                case LeaderType.LeadWar:
                    switch (this._leaderStep)
                    {
                        case 2:
                            // Waits for the object named Island_124. OnlyShowTarget then hides
                            // ButtonBack, blocks Next and shows Target. Finally the canvas is
                            // hidden and a 3D guide starts 150 units above the island.
                            if (GameObject.Find("Island_124"))
                            {
                                this._waitPopup = false;
                                OnlyShowTarget();
                                Transform tempButton = GameObject.Find("Island_124").transform;
                                base.gameObject.SetActive(false);
                                NewerGuideManager.Instance.Start3DGuide(tempButton.gameObject, new Vector3(0, 150, 0));
                            }
                            break;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// oncomplete target of RoleOut. It receives the Hashtable built there, with the keys
    /// description (a string) and offset (a float); a missing key or a wrong type makes the casts
    /// throw. The frame moves to Description's position shifted right by offset, so LeadWar's
    /// offset of 100 puts it 100 units to the right. The shake about Z and the scale back to 1 undo
    /// the zero scale left by the Close methods.
    /// </summary>
    void ShowShakeText(Hashtable table)
    {
        string description = (string)table["description"];
        float offset = (float)table["offset"];
        this.ButtonNext.interactable = true;
        this.Description.text = description;
        Vector3 tempPos = this.Description.transform.position;
        tempPos.x += offset;
        this.TextFrame.transform.position = tempPos;
        iTween.ShakeRotation(this.TextFrame, new Vector3(0f, 0f, 10f), 0.5f);
        iTween.ScaleTo(this.TextFrame, new Vector3(1f, 1f, 1f), 1f);
    }

    /// <summary>
    /// Right-hand counterpart of ShowShakeText. It writes the text into the Text on
    /// TextRightFrame's first child and scales the frame to x = -1, which mirrors it horizontally.
    /// </summary>
    void ShowRightShakeText(string description)
    {
        this.ButtonNext.interactable = true;
        this.TextRightFrame.transform.GetChild(0).GetComponent<Text>().text = description;
        iTween.ShakeRotation(this.TextRightFrame, new Vector3(0f, 0f, 10f), 0.5f);
        iTween.ScaleTo(this.TextRightFrame, new Vector3(-1f, 1f, 1f), 1f);
    }

    /// <summary>
    /// Used as an oncomplete callback after CloseText shrinks the frame. It writes the new line and
    /// grows the frame back to full size without a shake, giving a page turn between two lines from
    /// the same speaker.
    /// </summary>
    void ShowNormalText(string description)
    {
        this.ButtonNext.interactable = true;
        this.Description.text = description;
        iTween.ScaleTo(this.TextFrame, new Vector3(1f, 1f, 1f), 0.5f);
    }

    /// <summary>
    /// Shows the line together with ButtonOnTextBg. Unlike the other Show methods, it leaves Next's
    /// interactable state unchanged.
    /// </summary>
    void ShowButtonText(string description)
    {
        this.Description.text = description;
        this.ButtonOnTextBg.gameObject.SetActive(true);
        iTween.ScaleTo(this.TextFrame, new Vector3(1f, 1f, 1f), 0.5f);
    }

    /// <summary>
    /// Shrinks TextFrame to zero in 0.3 s, then iTween calls method on this object with description
    /// as its only argument. PlayLead also uses this overload to chain two callbacks. For example,
    /// CloseText("ShowInput", "RoleIn") shrinks the frame, then calls RoleIn("ShowInput"), which
    /// slides the portrait away and then calls ShowInput. Next stays disabled until a later
    /// callback re-enables it.
    /// </summary>
    void CloseText(string description, string method)
    {
        this.ButtonNext.interactable = false;
        iTween.ScaleTo(this.TextFrame, iTween.Hash(new object[] { "scale", Vector3.zero, "time", 0.3f, "oncomplete", method, "oncompletetarget", base.gameObject, "oncompleteparams", description }));
    }

    /// <summary>
    /// Same as the overload above, for TextRightFrame. For example, CloseRightText("CloseLeader",
    /// "RoleInRight") hides the right frame, slides RoleRight off screen and then ends the sequence
    /// through CloseLeader.
    /// </summary>
    void CloseRightText(string description, string method)
    {
        this.ButtonNext.interactable = false;
        iTween.ScaleTo(this.TextRightFrame, iTween.Hash(new object[] { "scale", Vector3.zero, "time", 0.3f, "oncomplete", method, "oncompletetarget", base.gameObject, "oncompleteparams", description }));
    }

    /// <summary>
    /// Callback form with no argument, so method must take none, as RoleInWithoutMethod does in
    /// AttackAnimation step 1.
    /// </summary>
    void CloseText(string method)
    {
        this.ButtonNext.interactable = false;
        iTween.ScaleTo(this.TextFrame, iTween.Hash(new object[] { "scale", Vector3.zero, "time", 0.3f, "oncomplete", method, "oncompletetarget", base.gameObject }));
    }

    /// <summary>
    /// Callback form with no argument for the right frame, used with RoleRightInWithoutMethod in
    /// AttackAnimation step 3.
    /// </summary>
    void CloseRightText(string method)
    {
        this.ButtonNext.interactable = false;
        iTween.ScaleTo(this.TextRightFrame, iTween.Hash(new object[] { "scale", Vector3.zero, "time", 0.3f, "oncomplete", method, "oncompletetarget", base.gameObject }));
    }

    /// <summary>
    /// Shrinks the frame without disabling Next and without calling anything afterwards.
    /// </summary>
    void CloseText()
    {
        iTween.ScaleTo(this.TextFrame, Vector3.zero, 0.3f);
    }

    /// <summary>
    /// Slides the Role portrait into view with an overshooting ease, after which ShowShakeText
    /// shows description. Next is disabled for the 0.5 s move, and ShowShakeText enables it again.
    /// The Hashtable is needed because an iTween callback takes a single argument. In the
    /// right-side branch the target comes from the texture size using integer halves: a 200×300
    /// texture on an 800-wide screen goes to (700, 150, 0).
    /// </summary>
    void RoleOut(string description, float offset = 0f)
    {
        this.ButtonNext.interactable = false;
        Hashtable table = new Hashtable();
        table.Add("description", description);
        table.Add("offset", offset);
        if (!this._isRightRole)
        {
            iTween.MoveTo(this.Role.gameObject, iTween.Hash(new object[] { "position", new Vector3(0f, -100.0f, 0f), "time", 0.5f, "oncomplete", "ShowShakeText", "oncompletetarget", base.gameObject, "oncompleteparams", table, "easetype", "easeOutBack" }));
        }
        else
        {
            iTween.MoveTo(this.Role.gameObject, iTween.Hash(new object[] { "position", new Vector3(Screen.width - this.Role.sprite.texture.width / 2, this.Role.sprite.texture.height / 2, 0f), "time", 0.5f, "oncomplete", "ShowShakeText", "oncompletetarget", base.gameObject, "oncompleteparams", table, "easetype", "easeOutBack" }));
        }
    }

    /// <summary>
    /// Slides RoleRight to x = Screen.width - 238, y = -100, then calls ShowRightShakeText with
    /// description. On a 1280-wide screen that is x = 1042.
    /// </summary>
    void RoleOutRight(string description)
    {
        this.ButtonNext.interactable = false;
        iTween.MoveTo(this.RoleRight.gameObject, iTween.Hash(new object[] { "position", new Vector3(Screen.width - 238, -100.0f, 0f), "time", 0.5f, "oncomplete", "ShowRightShakeText", "oncompletetarget", base.gameObject, 
            "oncompleteparams", description, "easetype", "easeOutBack" }));
    }

    /// <summary>
    /// Sends the portrait off screen: to x = -Screen.width, or in the right-side branch to half a
    /// texture past the right edge. It then calls method with no argument. In CloseText(name,
    /// "RoleIn") chains it is the second link and receives name as method.
    /// </summary>
    void RoleIn(string method)
    {
        this.ButtonNext.interactable = false;
        if (!this._isRightRole)
        {
            iTween.MoveTo(this.Role.gameObject, iTween.Hash(new object[] { "position", new Vector3(-Screen.width, -100.0f, 0f), "time", 0.5f, "oncomplete", method, "oncompletetarget", base.gameObject }));
        }
        else
        {
            iTween.MoveTo(this.Role.gameObject, iTween.Hash(new object[] { "position", new Vector3(Screen.width + this.Role.sprite.texture.width / 2, this.Role.sprite.texture.height / 2, 0f), "time", 0.5f, "oncomplete", method, "oncompletetarget", base.gameObject }));
        }
    }

    /// <summary>
    /// Moves RoleRight to twice the screen width, past the right edge, then calls method.
    /// </summary>
    void RoleInRight(string method)
    {
        this.ButtonNext.interactable = false;
        iTween.MoveTo(this.RoleRight.gameObject, iTween.Hash(new object[] { "position", new Vector3(Screen.width * 2f, -100.0f, 0f), "time", 0.5f, "oncomplete", method, "oncompletetarget", base.gameObject }));
    }

    /// <summary>
    /// Slides the left portrait away and ends in FreeCloseButton. In AttackAnimation step 1,
    /// RoleOutRight runs at the same time; this slide starts after the 0.3 s frame shrink and
    /// finishes about 0.8 s in, when Next becomes usable again.
    /// </summary>
    void RoleInWithoutMethod()
    {
        iTween.MoveTo(this.Role.gameObject, iTween.Hash(new object[] { "position", new Vector3(-Screen.width, -100.0f, 0f), "time", 0.5f, "oncomplete", "FreeCloseButton", "oncompletetarget", base.gameObject }));
    }

    void RoleRightInWithoutMethod()
    {
        iTween.MoveTo(this.RoleRight.gameObject, iTween.Hash(new object[] { "position", new Vector3(Screen.width * 2f, -100.0f, 0f), "time", 0.5f, "oncomplete", "FreeCloseButton", "oncompletetarget", base.gameObject }));
    }

    /// <summary>
    /// Only re-enables Next. It is the oncomplete of both WithoutMethod slides.
    /// </summary>
    public void FreeCloseButton()
    {
        this.ButtonNext.interactable = true;
    }

    /// <summary>
    /// Shows the name-entry panel. From then on, Update keeps InputButton enabled only while the
    /// name is not blank.
    /// </summary>
    void ShowInput()
    {
        this.InputName.SetActive(true);
    }

    /// <summary>
    /// Hides ButtonBack and blocks Next, and leaves the Target marker as it is. LeadBackIsland step
    /// 2 uses it after that sequence has already hidden Target.
    /// </summary>
    void OnlyNotShowTarget()
    {
        this.ButtonBack.gameObject.SetActive(false);
        this.ButtonNext.interactable = false;
    }

    /// <summary>
    /// Same as OnlyNotShowTarget, and also shows the Target marker. It is the last callback of the
    /// CloseText("OnlyShowTarget", "RoleIn") chains before a guide takes over.
    /// </summary>
    void OnlyShowTarget()
    {
        this.ButtonBack.gameObject.SetActive(false);
        this.ButtonNext.interactable = false;
        this.Target.gameObject.SetActive(true);
    }

    /// <summary>
    /// Attaches the bouncing Target marker to parent, or to this canvas when parent is null, and
    /// places it at offset in that parent's local space with unit local scale. Any running iTween
    /// on Target is stopped first so the earlier loop no longer moves it. The marker then
    /// ping-pongs between offset and 10 local units above it. For example, an offset of (0,50,0)
    /// makes it bob between y 50 and y 60 above the parent's origin.
    /// </summary>
    void SetTargetParent(Vector3 offset, Transform parent = null)
    {
        iTween.Stop(this.Target.gameObject);
        if (parent == null)
        {
            parent = base.transform;
        }
        this.Target.gameObject.SetActive(true);
        this.Target.transform.SetParent(parent);
        this.Target.transform.localPosition = new Vector3(0, 0, 0);
        this.Target.transform.localScale = new Vector3(1, 1, 1);
        this.Target.transform.localPosition = offset;
        iTween.MoveTo(this.Target.gameObject, iTween.Hash(new object[] { "isLocal", true, "position", this.Target.transform.localPosition + new Vector3(0f, 10f, 0f), "time", 0.5f, "easetype", iTween.EaseType.easeInOutCubic, "looptype", iTween.LoopType.pingPong }));
    }

    /// <summary>
    /// Reparents Target to this canvas and zeroes its world position, so Target.position + offset
    /// equals offset. With fix true, offset is read in _tempButton's local space through
    /// TransformPoint, so (0,30,0) lands 30 local units above ArmyButton0 after that transform's
    /// scale and rotation. With fix false, offset is used directly as the world position; LeadWar
    /// passes screen points from WorldToScreenPoint here. The marker then bobs 15 world units
    /// upward in a loop.
    /// </summary>
    void SetTarget(Vector3 offset, bool fix = true)
    {
        iTween.Stop(this.Target.gameObject);
        this.Target.gameObject.SetActive(true);
        this.Target.transform.SetParent(base.transform);
        this.Target.transform.position = new Vector3(0, 0, 0);
        this.Target.transform.localScale = new Vector3(1, 1, 1);
        Vector3 tempTargtPos = new Vector3(0, 0, 0);
        if (fix)
        {
            tempTargtPos = this._tempButton.TransformPoint(this.Target.transform.position + offset);
        }
        else
        {
            tempTargtPos = offset;
        }
        this.Target.transform.position = tempTargtPos;
        iTween.MoveTo(this.Target.gameObject, iTween.Hash(new object[] { "position", this.Target.transform.position + new Vector3(0f, 15f, 0f), "time", 0.5f, "easetype", iTween.EaseType.easeInOutCubic, "looptype", iTween.LoopType.pingPong }));
    }

    /// <summary>
    /// Form with no rotation.
    /// </summary>
    void SetTarget(Vector3 pos, Vector3 target)
    {
        SetTarget(pos, target, 0f);
    }

    /// <summary>
    /// Places Target at pos and ping-pongs it toward pos + target. Rotate adds rotateZ degrees to
    /// the current rotation rather than setting it, so repeated calls add up until CloseLeader or
    /// FinishCurrentLeader resets the local rotation to zero. Unlike the other placement methods,
    /// it neither stops an earlier iTween nor changes the parent.
    /// </summary>
    void SetTarget(Vector3 pos, Vector3 target, float rotateZ)
    {
        this.Target.gameObject.SetActive(true);
        this.Target.transform.Rotate(0, 0, rotateZ);
        this.Target.transform.position = pos;
        iTween.MoveTo(this.Target.gameObject, iTween.Hash(new object[] { "position", this.Target.transform.position + target, "time", 0.5f, "easetype", iTween.EaseType.easeInOutCubic, "looptype", iTween.LoopType.pingPong }));
    }

    /// <summary>
    /// Sends OnButtonBuildingsClick to the components on this object via SendMessage. Unity logs an
    /// error if no component has that method.
    /// </summary>
    public void OnButtonBuild()
    {
        base.SendMessage("OnButtonBuildingsClick");
    }
    /// <summary>
    /// Handler for the Next button: advances one step and runs it. BuildArmy and LoadArmy step 5
    /// also call it to move straight on to step 6.
    /// </summary>
    public void OnButtonNextClick()
    {
        _leaderStep++;
        PlayLead();
    }

    /// <summary>
    /// Sets the step directly and runs it, with no range check. A step that has no case for the
    /// current type runs no step action.
    /// </summary>
    public void OnJumpLeaderStep(int step)
    {
        this._leaderStep = step;
        PlayLead();
    }

    /// <summary>
    /// Finishes name entry in FirstLogin. A blank name is ignored. Otherwise the step advances to
    /// 4, and the trimmed name is stored locally and sent online. The FirtLogin flag is set locally
    /// and reported through OnlineActionHelper.Leader, the menu is refreshed, the panel is hidden
    /// and step 4 plays. Next is re-enabled here because step 3 disabled it.
    /// </summary>
    public void OnButtonCompleteInput()
    {
        if (string.IsNullOrEmpty(this.InputText.text.Trim()))
        {
            return;
        }
        this.ButtonNext.interactable = true;
        this._leaderStep++;
        NetworkDataAcquisition.LogonUserJson.UserBase.UpdateName(this.InputText.text.Trim());
        OnlineActionHelper.EditPlayerName(this.InputText.text.Trim());
        NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.FirtLogin = true;
        OnlineActionHelper.Leader("FirtLogin");
        Menu.Refresh();
        this.InputName.SetActive(false);
        PlayLead();
    }

    /// <summary>
    /// Starts type from step 0.
    /// </summary>
    public void StartLead(LeaderType type)
    {
        StartLead(type, 0);
    }

    /// <summary>
    /// Overwrites the current type and step and plays that step. No other state is reset, so
    /// _tempButton, _tempOrigin, _waitPopup and the Target placement carry over from earlier steps.
    /// </summary>
    public void StartLead(LeaderType type, int step)
    {
        this._currentType = type;
        this._leaderStep = step;
        PlayLead();
    }

    /// <summary>
    /// Only LeadWar records a completion flag here. Every other type is closed without marking
    /// anything.
    /// </summary>
    public void FinishOneNewGuider(LeaderType type)
    {
        if (type == LeaderType.LeadWar)
        {
            NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.LeadWar = true;
            OnlineActionHelper.Leader("LeadWar");
        }
        CloseLeader();

    }

    /// <summary>
    /// Ends the sequence in this order: it resets Target's rotation and scale, increments the save
    /// Version, uploads at once, clears both leader fields in GlobalContext and destroys this
    /// object. Destroy takes effect at the end of the frame, so code after the call in the same
    /// PlayLead case still runs, such as CheckLeader in FirstLogin step 5. It is also reached by
    /// name as an iTween callback in CloseText("CloseLeader", ...) chains.
    /// </summary>
    void CloseLeader()
    {
        this.Target.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
        this.Target.transform.localScale = new Vector3(1f, 1f, 1f);
        NetworkDataAcquisition.LogonUserJson.Version++;
        GlobalContext.Current.UploadDataImmediately();
        GlobalContext.Current.ShowLeaderType = LeaderType.None;
        GlobalContext.Current.currentLeader = LeaderType.None;
        Destroy(base.gameObject);
    }

    /// <summary>
    /// Performs the same actions as CloseLeader. The PlayLead cases that set a LeaderInfo flag call
    /// this method after setting the flag, so the flag is part of the immediate upload.
    /// </summary>
    void FinishCurrentLeader()
    {
        this.Target.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
        this.Target.transform.localScale = new Vector3(1f, 1f, 1f);
        NetworkDataAcquisition.LogonUserJson.Version++;
        GlobalContext.Current.UploadDataImmediately();
        GlobalContext.Current.ShowLeaderType = LeaderType.None;
        GlobalContext.Current.currentLeader = LeaderType.None;
        Destroy(base.gameObject);
    }

    public void OnButtonAttack()
    {

    }

    /// <summary>
    /// Runs the action for the current pair of _currentType and _leaderStep. A step does one of
    /// three things: it starts an animation chain whose callbacks re-enable Next, it hands control
    /// to a NewerGuideManager guide and hides this canvas, or it sets _waitPopup for Update. A step
    /// number with no case does nothing beyond the type's opening lines.
    /// </summary>
    private void PlayLead()
    {
        switch (this._currentType)
        {
            //第一次登陆
            case LeaderType.FirstLogin:
                // Island gestures are blocked only for players who have not finished the whole
                // tutorial. Within this class, only FinishNewer step 2 sets the flag back to
                // false.
                if (!NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.FinishNewer)
                {
                    Islands.IslandsGestureDisabled = true;
                }
                switch (this._leaderStep)
                {
                    case 0:
                        this.Role.sprite = this.SpriteRoleMan;
                        this.Role.SetNativeSize();
                        this.RoleOut(DDayLocalization.GetString("Commander,welcome to the Vanguard base!"), 0f);
                        break;
                    case 1:
                        // Steps 1 and 2 swap the line: the frame shrinks, then ShowNormalText
                        // receives the new string.
                        this.CloseText(DDayLocalization.GetString("In order to help the aborigines drive the Evil army,our vanguard built the base in the new world."), "ShowNormalText");
                        break;
                    case 2:
                        this.CloseText(DDayLocalization.GetString("Commander,please sign to take over this base."), "ShowNormalText");
                        break;
                    case 3:
                        // The chain shrinks the frame, slides the portrait away through
                        // RoleIn("ShowInput"), then shows the name panel. Next stays blocked
                        // because OnButtonCompleteInput, not Next, moves on to step 4.
                        this.CloseText("ShowInput", "RoleIn");
                        this.ButtonNext.interactable = false;
                        break;
                    case 4:
                        this.RoleOut(DDayLocalization.GetString("We certainly can wipe out the Evil army with your leadship!"), 0f);
                        break;
                    case 5:
                        // Clears the shown type, closes this leader and asks GlobalContext to
                        // check BuildTower. Because Destroy is deferred, the check runs while this
                        // object still exists.
                        GlobalContext.Current.ShowLeaderType = LeaderType.None;
                        this.CloseLeader();
                        GlobalContext.Current.CheckLeader(LeaderType.BuildTower);
                        break;
                }
                break;
            //建造炮塔
            case LeaderType.BuildTower:
                {
                    Islands.IslandsGestureDisabled = true;
                    switch (this._leaderStep)
                    {
                        case 0:
                            this.Role.sprite = this.SpriteRoleMan;
                            this.Role.SetNativeSize();
                            RoleOut(DDayLocalization.GetString("At this stage, we should to reinfore the defense to built a Sniper Tower to prevent the Evil army's invade."), 0);
                            break;
                        case 1:
                            // Hides this canvas while the guide highlights the building button,
                            // 100 units above it.
                            CloseText("OnlyShowTarget", "RoleIn");
                            this.ButtonNext.interactable = false;
                            NewerGuideManager.Instance.StartGuide(MainUIPanel.Instance.BtnBuilding, new Vector3(0, 100, 0));
                            base.gameObject.SetActive(false);
                            break;
                        case 2:
                            // Guides to the first card of the building shop's defense grid, 150
                            // units above it.
                            GameObject target = BuildingShopPanel.Instance.DefenseGrid.transform.GetChild(0).gameObject;
                            NewerGuideManager.Instance.StartGuide(target, new Vector3(0, 150, 0));
                            break;
                        case 3:
                            // Shows the canvas again, ends the guide and waits in Update for
                            // ButtonLayer2.
                            base.gameObject.SetActive(true);
                            NewerGuideManager.Instance.StopGuide();
                            _waitPopup = true;
                            break;
                        case 4:
                            base.gameObject.SetActive(true);
                            NewerGuideManager.Instance.StopGuide();
                            // Switches the whole EventSystem off by name; BuildArmy and LoadArmy
                            // step 0 switch it back on. This step relies on the BuildTower branch
                            // of Update having stored ButtonLayer2 in _tempButton at step 3, since
                            // child 2 of that layer is re-enabled here.
                            GameObject.Find("EventSystem").GetComponent<EventSystem>().enabled = false;
                            NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.BuildTower = true;
                            OnlineActionHelper.Leader("BuildTower");
                            _tempButton.GetChild(2).GetComponent<UIButton>().enabled = true;
                            this.ButtonNext.gameObject.SetActive(true);
                            FinishCurrentLeader();
                            break;
                    }
                    break;
                }
            //攻击动画
            case LeaderType.AttackAnimation:
                Islands.IslandsGestureDisabled = true;
                switch (this._leaderStep)
                {
                    case 0:
                        this.Role.sprite = this.SpriteRoleMan;
                        this.Role.SetNativeSize();
                        this.RoleOut(DDayLocalization.GetString("Warning! Warning!"), 0f);
                        break;
                    case 1:
                        // The left frame closes and its portrait leaves while RoleRight enters
                        // with the enemy's line. Next comes back through FreeCloseButton and
                        // ShowRightShakeText.
                        this.CloseText("RoleInWithoutMethod");
                        this.RoleOutRight(DDayLocalization.GetString("I am the Hellfire legion commander, you are actually chase over here!"));
                        break;
                    case 2:
                        // The right frame shrinks, then ShowRightShakeText shows the new line.
                        this.CloseRightText(DDayLocalization.GetString("If so,I can only but to destroy your fragile base."), "ShowRightShakeText");
                        break;
                    case 3:
                        // RoleRight leaves through RoleRightInWithoutMethod while the left
                        // portrait returns with the reply.
                        this.CloseRightText("RoleRightInWithoutMethod");
                        this.RoleOut(DDayLocalization.GetString("Our Sniper had aimed at your head, make war!"), 0f);
                        break;
                    case 4:
                        // Sets up an attack on the player's own data: the shown user becomes the
                        // logged-in user and the landing mode becomes Attack. LoadingCloud then
                        // loads asynchronously, with newplayerbase as the next scene and
                        // AttackScene.LoadingCompleteCallBack as its callback.
                        NetworkDataAcquisition.ShowUserJson = NetworkDataAcquisition.LogonUserJson;
                        Islands.CurrentLanding = LandingType.Attack;
                        LoadingCloud.NextScene = "newplayerbase";
                        LoadingCloud.callback = AttackScene.LoadingCompleteCallBack;
                        Application.LoadLevelAsync("LoadingCloud");
                        break;
                    case 5:
                        this.Role.sprite = this.SpriteRoleMan;
                        this.Role.SetNativeSize();
                        this.RoleOutRight(DDayLocalization.GetString("I will come back again even I have failed this time!"));
                        break;
                    case 6:
                        // RoleRight leaves and the left portrait returns. Step 7 closes the leader
                        // without setting any LeaderInfo flag.
                        this.CloseRightText("RoleRightInWithoutMethod");
                        this.RoleOut(DDayLocalization.GetString("Our Gladiator will certinly to find the Evil army's lair and beat them!"), 0f);
                        break;
                    case 7:
                        this.CloseLeader();
                        break;
                }
                break;
            //教建造兵营
            case LeaderType.BuildArmy:
                {
                    Islands.IslandsGestureDisabled = true;
                    switch (this._leaderStep)
                    {
                        case 0:
                            // Creates the ActionPanel and re-enables input that the BuildTower and
                            // BuildShip endings switched off.
                            ActionPanel.CreateActionPanel();
                            GameObject.Find("EventSystem").GetComponent<EventSystem>().enabled = true;
                            this.Role.sprite = this.SpriteRoleMan;
                            this.Role.SetNativeSize();
                            this.RoleOut(DDayLocalization.GetString("We need to bulid a Dropship to train our gladiators."), 0f);
                            break;
                        case 1:
                            // Selects the first building whose Properties.Type is 1000017, if
                            // there is one. Then GlobalContext.Current.LeaderStep is set to 1, the
                            // camera moves to a fixed spot and the ActionPanel is shown without
                            // its ButtonLayer2. The panel and its parent are stored in _tempButton
                            // and _tempOrigin for later steps, and Target is attached 50 units
                            // above the panel's origin.
                            InteractController _base = Islands.buildingList.FirstOrDefault(c => c.Properties.Type == 1000017);
                            if (_base != null)
                            {
                                _base.Select(false, false);
                            }
                            GlobalContext.Current.LeaderStep = 1;
                            Camera.main.transform.localPosition = new Vector3(83, 68, -108);
                            this.CloseText("OnlyShowTarget", "RoleIn");
                            if (!ActionPanel.Instance.gameObject.activeSelf)
                            {
                                ActionPanel.Instance.gameObject.SetActive(true);
                                ActionPanel.Instance.ButtonLayer2.gameObject.SetActive(false);
                            }
                            _tempButton = ActionPanel.Instance.transform;
                            _tempOrigin = _tempButton.parent;
                            SetTargetParent(new Vector3(0, 50f, 0f), _tempButton);
                            this.Target.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
                            break;
                        case 2:
                            this.Target.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
                            // Next is hidden from here on. Update's step 2 branch takes over once
                            // a button layer appears.
                            this.ButtonNext.gameObject.SetActive(false);
                            _waitPopup = true;
                            break;
                        case 3:
                            // Re-enables the two ButtonLayer3 children that Update disabled, then
                            // moves straight to step 4 through a nested PlayLead. _waitPopup is
                            // set after that call returns, but Update's BuildArmy branch only
                            // reacts at steps 2 and 6, so the flag takes effect when the step
                            // reaches 6.
                            GameObject.Find("ButtonLayer3").transform.GetChild(2).GetComponent<UIButton>().enabled = true;
                            GameObject.Find("ButtonLayer3").transform.GetChild(1).GetComponent<UIButton>().enabled = true;
                            _leaderStep++;
                            PlayLead();
                            _waitPopup = true;
                            break;
                        case 4:
                            base.gameObject.SetActive(false);
                            // Hides the canvas and guides to the first troop card of
                            // TrainningTroopPanel, 90 units above it.
                            GameObject temp = TrainningTroopPanel.Instance.troopCards[0];
                            NewerGuideManager.Instance.StartGuide(temp, new Vector3(0, 90, 0));
                            break;
                        case 5:
                            // OnButtonNextClick runs step 6 inside this case, so _waitPopup is
                            // already set when control returns, and the guide is stopped only
                            // after step 6 has run.
                            _waitPopup = true;
                            base.gameObject.SetActive(true);
                            OnButtonNextClick();
                            NewerGuideManager.Instance.StopGuide();
                            break;
                        case 6:
                            _waitPopup = true;
                            break;
                        case 7:
                            NewerGuideManager.Instance.StopGuide();
                            base.gameObject.SetActive(true);
                            // Records BuildArmy locally and online before FinishCurrentLeader
                            // uploads and destroys the leader.
                            NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.BuildArmy = true;
                            OnlineActionHelper.Leader("BuildArmy");
                            FinishCurrentLeader();
                            break;
                    }
                    break;
                }
            //教建造战舰
            case LeaderType.BuildShip:
                {
                    Islands.IslandsGestureDisabled = true;
                    switch (this._leaderStep)
                    {
                        case 0:
                            this.Role.sprite = this.SpriteRoleMan;
                            this.Role.SetNativeSize();
                            RoleOut(DDayLocalization.GetString("We need to bulid another Dropship to enhance our fighting."));
                            break;
                        case 1:
                            this.ButtonNext.interactable = false;
                            this.CloseText("OnlyShowTarget", "RoleIn");
                            NewerGuideManager.Instance.StartGuide(MainUIPanel.Instance.BtnBuilding, new Vector3(0, 100, 0));
                            base.gameObject.SetActive(false);
                            break;
                        case 2:
                            // Guides to the first card of the support grid, 150 units above it.
                            GameObject target = BuildingShopPanel.Instance.SupportGrid.transform.GetChild(0).gameObject;
                            BuildingShopCard card = target.GetComponent<BuildingShopCard>();
                            NewerGuideManager.Instance.StartGuide(target, new Vector3(0, 150, 0));
                            break;
                        case 3:
                            base.gameObject.SetActive(true);
                            NewerGuideManager.Instance.StopGuide();
                            _waitPopup = true;
                            break;
                        case 4:
                            // Stops the guide, hides the canvas and switches off the EventSystem,
                            // then records BuildShip and finishes.
                            NewerGuideManager.Instance.StopGuide();
                            base.gameObject.SetActive(false);
                            GameObject.Find("EventSystem").GetComponent<EventSystem>().enabled = false;
                            NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.BuildShip = true;
                            OnlineActionHelper.Leader("BuildShip");
                            FinishCurrentLeader();
                            break;
                    }
                    break;
                }
            //教放入战士
            case LeaderType.LoadArmy:
                {
                    Islands.IslandsGestureDisabled = true;
                    switch (this._leaderStep)
                    {
                        case 0:
                            ActionPanel.CreateActionPanel();
                            GameObject.Find("EventSystem").GetComponent<EventSystem>().enabled = true;
                            this.Role.sprite = this.SpriteRoleMan;
                            this.Role.SetNativeSize();
                            this.RoleOut(DDayLocalization.GetString("Let's train the army!"), 0f);
                            break;
                        case 1:
                            // Collects every building whose Properties.Type is 1000017 and selects
                            // the second one in buildingList order; with fewer than two, none is
                            // selected. For example, with three such buildings, temp[1] is the
                            // middle one. Later in this step, Target is attached 70 units right of
                            // and 100 units above the ActionPanel's origin.
                            List<InteractController> temp = Islands.buildingList.Where(c => c.Properties.Type == 1000017).ToList<InteractController>();
                            if (temp.Count >= 2)
                            {
                                temp[1].Select(false, false);
                            }
                            GlobalContext.Current.LeaderStep = 1;
                            Camera.main.transform.localPosition = new Vector3(76, 68, -112);
                            this.CloseText("OnlyShowTarget", "RoleIn");
                            if (!ActionPanel.Instance.gameObject.activeSelf)
                            {
                                ActionPanel.Instance.SetActive(true);
                                ActionPanel.Instance.ButtonLayer2.gameObject.SetActive(false);
                            }
                            _tempButton = ActionPanel.Instance.transform;
                            _tempOrigin = _tempButton.parent;
                            SetTargetParent(new Vector3(70, 100f, 0f), _tempButton);
                            this.Target.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
                            this.Target.transform.localScale = new Vector3(1f, 1f, 1f);
                            break;
                        case 2:
                            this.ButtonNext.gameObject.SetActive(false);
                            _waitPopup = true;
                            break;
                        case 3:
                            GameObject.Find("ButtonLayer3").transform.GetChild(2).GetComponent<UIButton>().enabled = true;
                            GameObject.Find("ButtonLayer3").transform.GetChild(1).GetComponent<UIButton>().enabled = true;
                            // Also hides the ActionPanel stored in _tempButton before the nested
                            // PlayLead moves to step 4. As in BuildArmy, Update acts on the
                            // _waitPopup set afterwards only at step 6.
                            _tempButton.gameObject.SetActive(false);
                            _leaderStep++;
                            PlayLead();
                            _waitPopup = true;
                            break;
                        case 4:
                            base.gameObject.SetActive(false);
                            GameObject trainBtn = TrainningTroopPanel.Instance.troopCards[0];
                            NewerGuideManager.Instance.StartGuide(trainBtn, new Vector3(0, 90, 0));
                            break;
                        case 5:
                            // Shows the canvas, stops the guide and advances to step 6 via
                            // OnButtonNextClick.
                            base.gameObject.SetActive(true);
                            NewerGuideManager.Instance.StopGuide();
                            OnButtonNextClick();
                            break;
                        case 6:
                            _waitPopup = true;
                            break;
                        case 7:
                            NewerGuideManager.Instance.StopGuide();
                            base.gameObject.SetActive(true);
                            NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.LoadArmy = true;
                            OnlineActionHelper.Leader("LoadArmy");
                            // Puts the ActionPanel back under its saved parent before the leader
                            // is destroyed.
                            _tempButton.transform.SetParent(this._tempOrigin);
                            FinishCurrentLeader();
                            break;
                    }
                    break;
                }
            case LeaderType.LeadWar:
                switch (this._leaderStep)
                {
                    case 0:
                        this.Role.sprite = this.SpriteRoleSoldier1;
                        this.Role.SetNativeSize();
                        // The 100-unit offset shifts the speech frame right in ShowShakeText. Next
                        // is enabled right away rather than after the slide-in callback.
                        float startX = 100f;
                        RoleOut(DDayLocalization.GetString("Commander, we are ready,let's to beat the Evil army!"), startX);
                        this.ButtonNext.interactable = true;
                        break;
                    case 1:
                        this.CloseText("OnlyShowTarget", "RoleIn");
                        // Guides to the map button and hides the canvas. Step 2 then waits in
                        // Update for Island_124.
                        NewerGuideManager.Instance.StartGuide(MainUIPanel.Instance.BtnMap, new Vector3(0, 100, 0));
                        base.gameObject.SetActive(false);
                        break;
                    case 2:
                        _waitPopup = true;
                        break;
                    // Step 3 has no action.
                    case 3:
                        break;
                    case 4:
                        //显示战争UI
                        GlobalContext.Current.LeaderStep = 10;
                        this.ButtonBack.gameObject.SetActive(false);
                        this.WarText.gameObject.SetActive(true);
                        this.WarText.text = DDayLocalization.GetString("Select artillery!");
                        this.ButtonNext.gameObject.SetActive(false);
                        this.Target.gameObject.SetActive(true);
                        this._tempButton = GameObject.Find("MissileButton").transform;
                        Transform parent = GameObject.Find("AttackScene").transform;
                        this._tempButton.transform.SetParent(parent);
                        SetTargetParent(new Vector3(0, 50f, 0f), _tempButton);
                        break;
                    case 5:
                        this.WarText.text = DDayLocalization.GetString("Tap on enemy building to fire your artillery!");
                        // Moves the building named "1000022=1" under this canvas and saves its old
                        // parent in _tempOrigin. Target goes to the screen point 3 world units
                        // above the building, passed with fix false so those screen coordinates
                        // are used directly.
                        this._tempButton = GameObject.Find("1000022=1").transform;
                        this._tempOrigin = this._tempButton.parent;
                        this._tempButton.transform.SetParent(this.transform);
                        Vector3 screenPos = Camera.main.WorldToScreenPoint(this._tempButton.transform.position + new Vector3(0, 3f, 0));
                        SetTarget(screenPos, false);
                        break;
                    case 6:
                        GlobalContext.Current.LeaderStep = 11;
                        this.WarText.text = DDayLocalization.GetString("Select troops!");
                        // Returns the building to its saved parent before _tempButton is pointed
                        // elsewhere. With fix true, the offset (0,30,0) is taken in ArmyButton0's
                        // local space.
                        this._tempButton.transform.SetParent(this._tempOrigin);
                        this._tempButton = GameObject.Find("ArmyButton0").transform;
                        SetTarget(new Vector3(0, 30f, 0f), true);
                        break;
                    case 7:
                        GlobalContext.Current.LeaderStep = 15;
                        WarText.text = DDayLocalization.GetString("Tap on the shore to deploy troops!");
                        this._tempButton = GameObject.Find("StartPoint").transform;
                        // Shifts the start point by (44,-20,0) in world units before converting it
                        // to screen coordinates.
                        Vector3 startPointScreenPos = Camera.main.WorldToScreenPoint(this._tempButton.transform.position + new Vector3(44, -20f, 0));
                        SetTarget(startPointScreenPos, false);
                        break;
                    case 8:
                        // Sets and uploads the same LeadWar flag that FinishOneNewGuider records.
                        NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.LeadWar = true;
                        OnlineActionHelper.Leader("LeadWar");
                        FinishCurrentLeader();
                        break;
                }
                break;
            //教进入战争
            case LeaderType.LeadInWar:
                switch (this._leaderStep)
                {
                    case 0:
                        // Follows LeadWar steps 4 to 8, but numbered from 0, and the missile
                        // button is moved under this canvas with its old parent saved. Every
                        // SetTarget call here uses fix true, so each position passed in is
                        // transformed again through the current _tempButton's local space.
                        GlobalContext.Current.LeaderStep = 10;
                        this.ButtonBack.gameObject.SetActive(false);
                        this.WarText.gameObject.SetActive(true);
                        this.WarText.text = DDayLocalization.GetString("Select artillery!");
                        this.ButtonNext.gameObject.SetActive(false);
                        this.Target.gameObject.SetActive(true);
                        this._tempButton = GameObject.Find("MissileButton").transform;
                        this._tempOrigin = this._tempButton.parent;
                        this._tempButton.transform.SetParent(this.transform);
                        SetTarget(new Vector3(Screen.width - 50, 93.5f, 0), true);
                        break;
                    case 1:
                        WarText.text = DDayLocalization.GetString("Tap on enemy building to fire your artillery!");
                        // Disables the missile Button and returns it to its saved parent before
                        // moving on to the building.
                        this._tempButton.GetComponent<Button>().interactable = false;
                        this._tempButton.transform.parent = this._tempOrigin;
                        this._tempButton = GameObject.Find("1000022=1").transform;
                        this._tempOrigin = this._tempButton.parent;
                        this._tempButton.transform.SetParent(this.transform);
                        SetTarget(Camera.main.WorldToScreenPoint(this._tempButton.position) + new Vector3(0, 30f, 0), true);
                        break;
                    case 2:
                        GlobalContext.Current.LeaderStep = 11;
                        WarText.text = DDayLocalization.GetString("Select troops!");
                        this._tempButton.transform.SetParent(this._tempOrigin);
                        this._tempButton = GameObject.Find("ArmyButton0").transform;
                        SetTarget(this._tempButton.position + new Vector3(0, 30f, 0), true);
                        break;
                    case 3:
                        GlobalContext.Current.LeaderStep = 15;
                        WarText.text = DDayLocalization.GetString("Tap on the shore to deploy troops!");
                        this._tempButton = GameObject.Find("StartPoint").transform;
                        SetTarget(Camera.main.WorldToScreenPoint(this._tempButton.position) + new Vector3(0, -100f, 0), true);
                        break;
                    case 4:
                        // Finishes without setting a LeaderInfo flag.
                        FinishCurrentLeader();
                        break;
                }
                break;
            case LeaderType.LeadFinishWar:
                switch (this._leaderStep)
                {
                    case 0:
                        this.Role.sprite = this.SpriteRoleWoman;
                        this.Role.SetNativeSize();
                        this.RoleOut(DDayLocalization.GetString("Thanks for rescued us!We will reward you and your gladiators!"), 0f);
                        break;
                    case 1:
                        // Sets landing to Home and loads LoadingCloud with WorldMap2D as the next
                        // scene, then finishes. LoadingCloud.callback is not assigned here, so it
                        // keeps whatever value it had.
                        Islands.CurrentLanding = LandingType.Home;
                        LoadingCloud.NextScene = "WorldMap2D";
                        Application.LoadLevelAsync("LoadingCloud");
                        FinishCurrentLeader();
                        break;
                }
                break;
            //教攻克第一个岛屿并返回
            case LeaderType.LeadBackIsland:
                // Target is hidden at every step of this sequence.
                Target.gameObject.SetActive(false);
                switch (this._leaderStep)
                {
                    case 0:
                        this.Role.sprite = this.SpriteRoleMan;
                        this.Role.SetNativeSize();
                        RoleOut(DDayLocalization.GetString("It's terrific!Gladiators!It was our first time to feat the Evil army back!Keep up the good work!"), 0);
                        break;
                    case 1:
                        CloseText(DDayLocalization.GetString("Please back to your headquarters!"), "ShowNormalText");
                        break;
                    case 2:
                        // OnlyNotShowTarget ends the close chain without showing Target, and the
                        // guide points at the world map button.
                        CloseText("OnlyNotShowTarget", "RoleIn");
                        base.gameObject.SetActive(false);
                        NewerGuideManager.Instance.StartGuide(WorldUIPanel.Instance.BtnMap, new Vector3(0, 100, 0));
                        break;
                    case 3:
                        // Records LeadBackIsland locally and online, then finishes.
                        NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.LeadBackIsland = true;
                        OnlineActionHelper.Leader("LeadBackIsland");
                        FinishCurrentLeader();
                        break;
                }
                break;
            case LeaderType.FinishNewer:
                {
                    Islands.IslandsGestureDisabled = true;
                    switch (this._leaderStep)
                    {
                        case 0:
                            this.Role.sprite = this.SpriteRoleMan;
                            this.Role.SetNativeSize();
                            RoleOut(DDayLocalization.GetString("Commander,we found the Evil army were an worthy oppoent from our first battle."), 0f);
                            break;
                        case 1:
                            CloseText(DDayLocalization.GetString("We should to promote our strength,to upgrade our buliding and to drive the Evil army from every base which they had oppoent."), "ShowNormalText");
                            break;
                        case 2:
                            // Marks the whole tutorial done and is the only place in this class
                            // that turns island gestures back on.
                            NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.FinishNewer = true;
                            OnlineActionHelper.Leader("FinishNewer");
                            Islands.IslandsGestureDisabled = false;
                            FinishCurrentLeader();
                            break;
                    }
                    break;
                }
            // This sequence and the next four share one shape. Step 0 picks a sprite and slides in
            // the first line, and step 1 swaps in the second line. Step 2 closes the frame, slides
            // the portrait away and ends in CloseLeader. None of them sets a LeaderInfo flag.
            case LeaderType.Update2LevelHeadquarters:
                switch (this._leaderStep)
                {
                    case 0:
                        this.Role.sprite = this.SpriteRoleSoldier2;
                        this.Role.SetNativeSize();
                        this.RoleOut(DDayLocalization.GetString("Commander,Shield come to report!"), 0f);
                        break;
                    case 1:
                        this.CloseText(DDayLocalization.GetString("Our code is \"Shield\". Same with our arms in the battle."), "ShowNormalText");
                        break;
                    case 2:
                        this.CloseText("CloseLeader", "RoleIn");
                        break;
                }
                break;
            case LeaderType.DiscoverFirstResouceShip:
                switch (this._leaderStep)
                {
                    case 0:
                        this.Role.sprite = this.SpriteRoleWoman;
                        this.Role.SetNativeSize();
                        this.RoleOut(DDayLocalization.GetString("Thanks for you and your gladiators's help to drive the Eveil army,here are some gold here ,hope can help you."), 0f);
                        break;
                    case 1:
                        this.CloseText(DDayLocalization.GetString("Our people were scattered over the occupationed bases,if you can liberate them,they will be certin to help us to revolt the Evil army."), "ShowNormalText");
                        break;
                    case 2:
                        this.CloseText("CloseLeader", "RoleIn");
                        break;
                }
                break;
            case LeaderType.Update3LevelHeadquarters:
                switch (this._leaderStep)
                {
                    case 0:
                        this.Role.sprite = this.SpriteRoleWoman;
                        this.Role.SetNativeSize();
                        this.RoleOut(DDayLocalization.GetString("The Flare can lead your army to avoid more death."), 0f);
                        break;
                    case 1:
                        this.CloseText(DDayLocalization.GetString("Within the valid time, all the army would toward or attack the the buliding as the Flare leaded."), "ShowNormalText");
                        break;
                    case 2:
                        this.CloseText("CloseLeader", "RoleIn");
                        break;
                }
                break;
            case LeaderType.FirstFindOtherPlayer:
                switch (this._leaderStep)
                {
                    case 0:
                        this.Role.sprite = this.SpriteRoleWoman;
                        this.Role.SetNativeSize();
                        this.RoleOut(DDayLocalization.GetString("Be on the alert! This base had been captured by the clone man, the clone man were the accomplice of the Evil army."), 0f);
                        break;
                    case 1:
                        this.CloseText(DDayLocalization.GetString("Must to destory the clone man base which can destroy the Evil army's strenght!"), "ShowNormalText");
                        break;
                    case 2:
                        this.CloseText("CloseLeader", "RoleIn");
                        break;
                }
                break;
            case LeaderType.FirstFindResourceIsland:
                switch (this._leaderStep)
                {
                    case 0:
                        this.Role.sprite = this.SpriteRoleWoman;
                        this.Role.SetNativeSize();
                        this.RoleOut(DDayLocalization.GetString("Commander, we found an resources base!"), 0f);
                        break;
                    case 1:
                        this.CloseText(DDayLocalization.GetString("We need to occupy this base in order to produce the resources that we needed."), "ShowNormalText");
                        break;
                    case 2:
                        this.CloseText("CloseLeader", "RoleIn");
                        break;
                }
                break;
            case LeaderType.FirstBeaten:
                switch (this._leaderStep)
                {
                    case 0:
                        this.Role.sprite = this.SpriteRoleBoss;
                        this.Role.SetNativeSize();
                        // The first line is shown by RoleRight. In step 1 the right frame closes
                        // and then ShowNormalText writes the second line into the left frame's
                        // Description.
                        this.RoleOutRight(DDayLocalization.GetString("I am the commander HellFire and I will protect your safe from now on."));
                        break;
                    case 1:
                        this.CloseRightText(DDayLocalization.GetString("You just need to obey and hand over all of your resources!"), "ShowNormalText");
                        break;
                    case 2:
                        this.CloseText("CloseLeader", "RoleInRight");
                        break;
                }
                break;
            case LeaderType.FirstFindHellFire:
                switch (this._leaderStep)
                {
                    case 0:
                        // Two-step exchange through RoleRight alone. Step 1 closes the right
                        // frame, slides RoleRight off screen and calls CloseLeader.
                        this.RoleOutRight(DDayLocalization.GetString("It's turn out to be our army base , I only have to wipe you out on the beach!"));
                        break;
                    case 1:
                        this.CloseRightText("CloseLeader", "RoleInRight");
                        break;
                }
                break;
            case LeaderType.FirstBeatHellFire:
                switch (this._leaderStep)
                {
                    case 0:
                        // Same two-step pattern as FirstFindHellFire.
                        this.RoleOutRight(DDayLocalization.GetString("Even you have occpied our base , we have more powerfull base ! You destined failed!"));
                        break;
                    case 1:
                        this.CloseRightText("CloseLeader", "RoleInRight");
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// Returns the current step, so other code can see how far the sequence has advanced.
    /// </summary>
    public int GetLeaderStep()
    {
        return this._leaderStep;
    }
}
