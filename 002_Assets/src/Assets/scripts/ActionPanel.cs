/*
 * Shows a floating action menu over the selected island object and sends its button clicks to that
 * object's InteractController. SetStatus is the entry point. It hides every button and info label,
 * then fills in the name and level text, and also health and damage text when visiting or
 * detecting. On Home or Resource landings it then builds a list of ActionType values from the
 * status type, group, type id and level, and passes it to ActiveLayer, which picks a one-, two- or
 * three-button layer and wires each button through AddClickListener. Follow runs in every
 * LateUpdate: it projects the target's position into UI space and scales the panel by the camera's
 * field of view, while Update keeps the build confirm button and the collect cooldown in step.
 * Init should run before the first SetStatus, and CreateActionPanel calls them in that order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

/// <summary>
/// MonoBehaviour used as a singleton. Awake stores it in Instance, and at any moment it works on
/// the one controller held in _interactController.
/// </summary>
public class ActionPanel : MonoBehaviour
{
    /// <summary>
    /// Names each button a menu can show. It keys both the sprite table built in SetStatus and the
    /// switch in AddClickListener that picks the click handler.
    /// </summary>
    enum ActionType
    {
        Gold = 0,
        Wood,
        Stone,
        Iron,
        Upgrade,
        Ok,
        Cancel,
        Axe,
        Research,
        Info,
        Reinforce,
        Magnifier,
        Fane,
        FinishNow,
        GemProduct,
        GemResearch
    }

    /// <summary>
    /// Set by Awake. CreateActionPanel checks it for null to decide whether the panel still has to
    /// be created.
    /// </summary>
    public static ActionPanel Instance;

    /// <summary>
    /// Set by SetStatus and cleared by the first Follow after it. The panel, hidden during
    /// SetStatus, is switched on only once it has been moved and scaled over the new target, so it
    /// never shows at the previous target's position.
    /// </summary>
    bool _firstFollow;
    /// <summary>
    /// Z rotation in degrees applied to the chosen button layer and to each of its buttons.
    /// SetStatus sets it to 180 for type 1 and to 0 for every other type.
    /// </summary>
    float _rotation;
    /// <summary>
    /// Status type passed to SetStatus. Type 1 marks placing a building, which Update and Follow
    /// handle specially. Type 5 is one of the conditions for showing the first child of the third
    /// layer-3 button.
    /// </summary>
    int _type;
    InteractController _interactController;

    /// <summary>
    /// UI-space positions of the target's Top and Bottom points. GetTopAndBottom refreshes them
    /// every time Follow runs, and keeps the old values when either point is missing.
    /// </summary>
    Vector2 _top;
    Vector2 _bottom;

    public Transform Panel;

    public Transform TopInfoLayer;
    public Transform BottomInfoLayer;

    public Transform ButtonLayer1;
    public Transform ButtonLayer2;
    public Transform ButtonLayer3;

    /// <summary>
    /// The button layer ActiveLayer last switched on, which Follow moves every frame. A SetStatus
    /// that returns before reaching ActiveLayer leaves the previous value in place, although
    /// SetStatus has already hidden that layer.
    /// </summary>
    Transform _currentButtonLayer;

    public UILabel Name;
    public UILabel Level;
    public UILabel Health;
    public UILabel ArmoryDiamond;
    public UILabel DamageDesc;

    public UIButton Btn0_Layer1;
    public UIButton Btn0_Layer2;
    public UIButton Btn1_Layer2;

    public UIButton Btn0_Layer3;
    public UIButton Btn1_Layer3;
    public UIButton Btn2_Layer3;

    /// <summary>
    /// Maps each ActionType to the sprite name its button shows. It is built on the first
    /// SetStatus, and several actions share one sprite.
    /// </summary>
    Dictionary<ActionType, string> _differentActionSprites;

    /// <summary>
    /// Seconds left before the collect button may be used again. Update subtracts frame time from
    /// it and keeps _btnCollect disabled while it is above zero. AddClickListener can set it
    /// negative when more than one production interval has passed since the last collect, and a
    /// negative value enables the button at once.
    /// </summary>
    public float RemainningCollectTime = 0;

    /// <summary>
    /// Both offsets start in the parent's local units, and Init turns them into world-space
    /// directions. Follow multiplies them by scale, so the labels and buttons move further from the
    /// panel centre as the field of view narrows.
    /// </summary>
    public Vector3 nameMoveOffset = new Vector3(0, 60, 0); // in screen
    public Vector3 menuMoveOffset = new Vector3(0, -60, 0); // in screen
    /// <summary>
    /// Sets how much of the zoom factor reaches the panel's size. For example, with scale 1.5 and
    /// iconScaleRate 0.5 the panel gets 1 + (1.5 - 1) * 0.5 = 1.25.
    /// </summary>
    public float iconScaleRate = 1;
    public float textScaleRate = 1;
    /// <summary>
    /// Bounds for scale in Follow. With originSize 14, a field of view of 10 gives 1.4 and is kept,
    /// 20 gives 0.7 and is raised to minScale 1, and 5 gives 2.8 and is lowered to maxScale 2.
    /// </summary>
    public float maxScale = 2f;
    public float minScale = 1f;

    /// <summary>
    /// The button bound to a collect action (Axe, Gold, Wood, Stone or Iron), or null when the
    /// current menu has none. Update enables or disables it from RemainningCollectTime.
    /// </summary>
    UIButton _btnCollect;

    /// <summary>
    /// Set to 14 by Init and divided by the main camera's field of view in Follow. It stays 0 until
    /// Init runs, which makes scale clamp to minScale.
    /// </summary>
    float originSize = 0f;
    Vector3 originIconScale;
    Vector3 originTextScale;

    /// <summary>
    /// Btn0_Layer1's colours, stored by Init in the order default, hover, pressed, disabled. The
    /// normal-colour Axe branch reads them back by those indices, so Init must have run before an
    /// Axe menu is built.
    /// </summary>
    List<Color> btn_layer1Color = new List<Color>();

    /// <summary>
    /// Zoom factor recomputed in every Follow and kept within minScale to maxScale. It scales both
    /// the panel size and the offsets of the info and button layers.
    /// </summary>
    public float scale = 0;

    public UILabel DiamondNeedCount;
    public UISprite DiamondImage;
    /// <summary>
    /// True when the current Axe button is drawn black because the headquarters level is too low.
    /// Every AddClickListener call resets it to false.
    /// </summary>
    bool btnGray = false;

    /// <summary>
    /// Publishes this component as Instance as soon as Unity creates it. CreateActionPanel and its
    /// Init call depend on this happening inside CreatePanel.
    /// </summary>
    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
    }

    /// <summary>
    /// Prepares the values that depend on where the panel sits in the hierarchy. It appends to
    /// btn_layer1Color without clearing it, so a second call adds entries after the first four
    /// instead of replacing them.
    /// </summary>
    public void Init()
    {
        originSize = 14;
        // MultiplyVector applies only the parent's rotation and scale, not its position. The
        // offsets therefore stay directions that Follow can add to the panel position.
        nameMoveOffset = this.transform.parent.localToWorldMatrix.MultiplyVector(nameMoveOffset);
        menuMoveOffset = this.transform.parent.localToWorldMatrix.MultiplyVector(menuMoveOffset);

        // When visiting or detecting, the converted menu offset is replaced by a fixed world-space
        // vector.
        if (Islands.CurrentLanding == LandingType.VisitPlayer || Islands.CurrentLanding == LandingType.Detect)
        {
            menuMoveOffset = new Vector3(0, -0.2f, 0);
        }

        originIconScale = Vector3.one;
        originTextScale = Vector3.one;

        btn_layer1Color.Add(Btn0_Layer1.defaultColor);
        btn_layer1Color.Add(Btn0_Layer1.hover);
        btn_layer1Color.Add(Btn0_Layer1.pressed);
        btn_layer1Color.Add(Btn0_Layer1.disabledColor);
    }

    /// <summary>
    /// Maps the target's Top and Bottom transforms from the main camera's screen space into the UI
    /// camera's world space, the same path Follow uses for the panel itself. If either transform is
    /// missing, it logs an error with the item's name and leaves _top and _bottom unchanged.
    /// </summary>
    void GetTopAndBottom()
    {
        var t = _interactController.Top;
        var b = _interactController.Bottom;

        if (t == null || b == null)
        {
            AEDebugger.Error(string.Format("{0} missing top and bottom point.", _interactController.Properties.Name));
            return;
        }

        var topScreenPoint = Camera.main.WorldToScreenPoint(t.position);
        // The depth from the main camera means nothing to the UI camera, so it is set to 0 before
        // projecting back.
        topScreenPoint.z = 0;
        _top = UICamera.mainCamera.ScreenToWorldPoint(topScreenPoint);

        var bottponScreenPoint = Camera.main.WorldToScreenPoint(b.position);
        bottponScreenPoint.z = 0;
        _bottom = UICamera.mainCamera.ScreenToWorldPoint(bottponScreenPoint);
    }

    // Update is called once per frame
    void Update()
    {
        // While a building is being placed (type 1), the first layer-2 button, which SetStatus
        // binds to Ok, is enabled only while the controller reports ValidPostion. The isEnabled
        // checks avoid setting the same state again every frame.
        if (_type == 1)
        {
            if (Btn0_Layer2 != null)
            {
                if (_interactController.ValidPostion)
                {
                    if(!Btn0_Layer2.isEnabled)
                    {
                        Btn0_Layer2.isEnabled = true;
                    }
                }
                else if(Btn0_Layer2.isEnabled)
                {
                    Btn0_Layer2.isEnabled = false;
                }
            }
        }

        // Collect cooldown. While time remains, it counts down and keeps the collect button
        // disabled. Once the time reaches zero or below, the button is enabled again on every
        // frame.
        if (RemainningCollectTime > 0)
        {
            RemainningCollectTime -= Time.deltaTime;

            if (_btnCollect != null)
            {
                _btnCollect.isEnabled = false;
            }
        }
        else
        {
            if (_btnCollect != null)
            {
                _btnCollect.isEnabled = true;
            }
        }
    }

    /// <summary>
    /// Positioning happens in LateUpdate so that it uses the camera and target positions after this
    /// frame's Update calls have moved them.
    /// </summary>
    void LateUpdate()
    {
        Follow();
    }


    /// <summary>
    /// Does nothing until SetStatus has given it a target, or while no main camera exists. Each
    /// frame it converts the target's world position into UI space, places and sizes the panel,
    /// then places the info layers and the active button layer relative to it.
    /// </summary>
    void Follow()
    {
        if (_interactController == null || Camera.main == null) return;

        // A narrower field of view gives a larger panel. For example, a field of view of 7 gives
        // 14 / 7 = 2, exactly maxScale.
        scale = originSize / Camera.main.fieldOfView;
        scale = Mathf.Clamp(scale, minScale, maxScale);

        GetTopAndBottom();
        var posInScreen = Camera.main.WorldToScreenPoint(_interactController.transform.position);
        posInScreen.z = 0;
        // Same screen-to-UI conversion as in GetTopAndBottom, with the depth cleared first.
        posInScreen = UICamera.mainCamera.ScreenToWorldPoint(posInScreen);
        Panel.transform.position = posInScreen;
        // With the default iconScaleRate of 1, the panel scale equals scale. With a rate of 0 it
        // stays at the original size.
        Panel.localScale = originIconScale * (1 + (scale - 1) * iconScaleRate);


        TopInfoLayer.position = Panel.transform.position + nameMoveOffset * scale;

        BottomInfoLayer.position = Panel.transform.position + menuMoveOffset * scale;

        if (_currentButtonLayer != null)
        {
            // While a building is being placed (type 1), the button layer sits above the panel at
            // the name offset. Otherwise it sits below at the menu offset. Together with the
            // 180-degree rotation set for type 1, this shows Ok and Cancel above the building
            // being placed.
            _currentButtonLayer.position = Panel.transform.position + (_type == 1 ? nameMoveOffset : menuMoveOffset) * scale;
        }

        // Switched on only after the position and scale above have been set for the new target.
        if(_firstFollow)
        {
            Panel.gameObject.SetActive(true);
            _firstFollow = false;
        }
    }

    /// <summary>
    /// Rebuilds the panel for a newly selected controller. The type values follow the labels in the
    /// switch below (1 building, 2 tower, 3 learn, 4 ship, 5 armor), and any other value shows the
    /// normal menu for the object's group and type id. Everything is hidden first, so nothing from
    /// the previous selection remains. The next Follow shows the panel again.
    /// </summary>
    internal void SetStatus(InteractController interactController, int type)
    {
        _firstFollow = true;

        if (_differentActionSprites == null)
        {
            // Research, Magnifier, GemProduct and GemResearch all use the same sprite name, so
            // those buttons look alike.
            _differentActionSprites = new Dictionary<ActionType, string>()
                                          {
                                              {ActionType.Gold, "Btn_Gold_1"},
                                              {ActionType.Wood, "Btn_Wood_1"},
                                              {ActionType.Stone, "Btn_Stone_1"},
                                              {ActionType.Iron, "Btn_Iron_1"},
                                              {ActionType.Upgrade, "Btn_LevelUp_1"},
                                              {ActionType.Ok, "Btn_Confirm_1"},
                                              {ActionType.Cancel, "Btn_Cancel_1"},
                                              {ActionType.Axe, "Btn_Eradicate"},
                                              {ActionType.Research, "Btn_View"},
                                              {ActionType.Info, "Btn_informationPreview_1"},
                                              {ActionType.Reinforce, "Btn_AddTroops_1"},
                                              {ActionType.Magnifier, "Btn_View"},
                                              {ActionType.Fane, "Btn_Statue_1"},
                                              {ActionType.FinishNow, "Btn_Speed_1"},
                                              { ActionType.GemResearch, "Btn_View"},
                                              {ActionType.GemProduct, "Btn_View"}
                                          };
        }

        // Each button layer hides its buttons but keeps the child named Background, so the backing
        // is already on when ActiveLayer switches that layer on again.
        foreach (Transform btn in ButtonLayer1.transform)
        {
            if (btn.name == "Background")
                continue;
            btn.gameObject.SetActive(false);
        }
        ButtonLayer1.gameObject.SetActive(false);

        foreach (Transform btn in ButtonLayer2.transform)
        {
            if (btn.name == "Background")
                continue;
            btn.gameObject.SetActive(false);
        }
        ButtonLayer2.gameObject.SetActive(false);

        foreach (Transform btn in ButtonLayer3.transform)
        {
            if (btn.name == "Background")
                continue;
            btn.gameObject.SetActive(false);
        }
        ButtonLayer3.gameObject.SetActive(false);

        // The two info layers have no Background child to keep, so all of their children are
        // hidden.
        foreach (Transform btn in TopInfoLayer.transform)
        {
            btn.gameObject.SetActive(false);
        }
        TopInfoLayer.gameObject.SetActive(false);

        foreach (Transform btn in BottomInfoLayer.transform)
        {
            btn.gameObject.SetActive(false);
        }
        // The loop only reaches direct children of BottomInfoLayer, so these two labels are hidden
        // by reference in case they sit deeper.
        Health.gameObject.SetActive(false);
        DamageDesc.gameObject.SetActive(false);
        BottomInfoLayer.gameObject.SetActive(false);
        Panel.gameObject.SetActive(false);

        // Bonus ratios for health and damage, used only when visiting or detecting. Each comes
        // from the shown user's IdolTechnologyInfos entry for 5000005 or 5000006, which gives a
        // level whose Gain is read from GemTechnologyConfigs. Both stay 0 when that info is null,
        // and a ratio of 0 adds no bonus text.
        float hpPro = 0;
        float dampro = 0;
        if (Islands.CurrentLanding == LandingType.Detect || Islands.CurrentLanding == LandingType.VisitPlayer)
        {
            if (NetworkDataAcquisition.ShowUserJson.IdolTechnologyInfos != null)
            {
                var tid = NetworkDataAcquisition.ShowUserJson.IdolTechnologyInfos[5000005];
                hpPro = NetworkDataAcquisition.GemTechnologyConfigs[5000005][tid].Gain;

                tid = NetworkDataAcquisition.ShowUserJson.IdolTechnologyInfos[5000006];
                dampro = NetworkDataAcquisition.GemTechnologyConfigs[5000006][tid].Gain;
            }
        }

        // From here on, _interactController and the interactController parameter refer to the same
        // object, and the code below uses both.
        _interactController = interactController;
        _type = type;

        // The localized Name text is reused below as the Level text for decorative buildings and
        // two natural products.
        Name.text = DDayLocalization.GetString(interactController.Properties.Name);
        Name.gameObject.SetActive(true);

        // Decorative buildings, and the natural products 8000004 and 8000005, show their name in
        // the Level label and hide Name. Other natural products show only Name. Every other group
        // shows Name plus a Level line.
        if (_interactController.Properties.Group == TypeManager.ItemGroup.DecorativeBuilding)
        {
            Name.gameObject.SetActive(false);

            Level.text = Name.text;
            Level.gameObject.SetActive(true);
        }
        else if (_interactController.Properties.Group == TypeManager.ItemGroup.NaturalProducts)
        {
            if (_interactController.Properties.Type == 8000004 || _interactController.Properties.Type == 8000005)
            {
                Name.gameObject.SetActive(false);

                Level.text = Name.text;
                Level.gameObject.SetActive(true);
            }
        }
        else
        {
            // For ids 12000000 and 12000001, the level comes from ArmoryTechnologies: the shown
            // user's when visiting or detecting, the logged-in user's otherwise. It is written
            // back into Properties.Level, so the level text, the damage lookup below and the
            // controller itself all see that value.
            if (_interactController.Properties.Type == 12000000 || _interactController.Properties.Type == 12000001)
            {
                if (Islands.CurrentLanding == LandingType.Detect || Islands.CurrentLanding == LandingType.VisitPlayer)
                {
                    if (NetworkDataAcquisition.ShowUserJson.ArmoryTechnologies != null)
                    {
                        interactController.Properties.Level = NetworkDataAcquisition.ShowUserJson.ArmoryTechnologies[interactController.Properties.Type].Level;
                    }
                }
                else if (Islands.CurrentLanding != LandingType.Detect && Islands.CurrentLanding != LandingType.VisitPlayer)
                {
                    if (NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies != null)
                    {
                        interactController.Properties.Level = NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[interactController.Properties.Type].Level;
                    }
                }
            }

            // The localized "Level {0}" string is used as a format pattern, so every translation
            // must keep the {0} placeholder.
            Level.text = string.Format(DDayLocalization.GetString("Level {0}"), interactController.Properties.Level);
            Level.gameObject.SetActive(true);
        }

        TopInfoLayer.gameObject.SetActive(true);

        // Health and damage lines are filled only when visiting or detecting. BottomInfoLayer is
        // shown in that case even when neither line applies.
        if (Islands.CurrentLanding == LandingType.Detect || Islands.CurrentLanding == LandingType.VisitPlayer)
        {
            if (interactController.Properties.MaxHp > 0)
            {
                // Example: MaxHp 1000 and hpPro 0.1 give the localized "Health:" text followed by
                // "1000+100". The bonus is cut to an int, so 0.15 of 1005 adds "+150".
                Health.text = DDayLocalization.GetString("Health:") + interactController.Properties.MaxHp.ToString(CultureInfo.InvariantCulture);
                Health.gameObject.SetActive(true);
                // The label's grandparent is also switched on so that the label can actually
                // appear.
                Health.transform.parent.parent.gameObject.SetActive(true);
                if (hpPro > 0)
                {
                    Health.text += "+" + ((int)(_interactController.Properties.MaxHp * hpPro)).ToString(CultureInfo.InvariantCulture);
                }
            }
            if (interactController.Properties.DamagePerSecond > 0 || interactController.Properties.DamagePerShoot > 0)
            {
                // For 12000000 and 12000001, the Health label is reused for damage and its health
                // text is overwritten. DamagePerShoot is read from the defensive config at index
                // Level - 1, so levels count from 1.
                if (_interactController.Properties.Type == 12000000 || _interactController.Properties.Type == 12000001)
                {
                    Health.text = DDayLocalization.GetString("Damage:") + NetworkDataAcquisition.DefensiveBuildingsConfigs[_interactController.Properties.Type].Levels[_interactController.Properties.Level - 1].DamagePerShoot.ToString(CultureInfo.InvariantCulture);
                    Health.gameObject.SetActive(true);
                }
                else
                {
                    DamageDesc.gameObject.SetActive(true);
                    DamageDesc.text = DDayLocalization.GetString("Damage per second:");
                    // DamagePerSecond is shown when it is above zero. Otherwise DamagePerShoot is
                    // shown, divided by 6 for type 1000030. Example for 1000030: DamagePerShoot 60
                    // shows 10.
                    if (interactController.Properties.DamagePerSecond > 0)
                    {
                        DamageDesc.text += interactController.Properties.DamagePerSecond.ToString(CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        if (_interactController.Properties.Type == 1000030)
                        {
                            DamageDesc.text += (interactController.Properties.DamagePerShoot / 6).ToString(CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            DamageDesc.text += interactController.Properties.DamagePerShoot.ToString(CultureInfo.InvariantCulture);
                        }
                    }
                    if (dampro > 0)
                    {
                        // The bonus uses the same choice of base value as the text above, so the
                        // two must be changed together. Example: base 10 with dampro 0.2 appends
                        // "+2".
                        DamageDesc.text += "+" + ((int)((interactController.Properties.DamagePerSecond > 0 ? interactController.Properties.DamagePerSecond : (_interactController.Properties.Type == 1000030 ? interactController.Properties.DamagePerShoot / 6 : interactController.Properties.DamagePerShoot)) * dampro)).ToString(CultureInfo.InvariantCulture);
                    }
                }
            }
            BottomInfoLayer.gameObject.SetActive(true);
        }

        // Action buttons exist only on Home and Resource landings. Other landings stop here with
        // only the info layers set.
        if (Islands.CurrentLanding != LandingType.Home && Islands.CurrentLanding != LandingType.Resource)
        {
            return;
        }

        // The diamond widgets start hidden for every type. Types 2 to 4 show DiamondImage and
        // DiamondNeedCount, and type 5 shows ArmoryDiamond instead.
        DiamondImage.gameObject.SetActive(false);
        DiamondNeedCount.gameObject.SetActive(false);
        ArmoryDiamond.gameObject.SetActive(false);
        switch (type)
        {
            // Type 1 hides the name layer and uses the two-button layer rotated 180 degrees.
            // Update then enables or disables Ok from ValidPostion.
            case 1: // building
                _rotation = 180;
                TopInfoLayer.gameObject.SetActive(false);
                ActiveLayer(new List<ActionType>
                                {
                                    ActionType.Ok,
                                    ActionType.Cancel
                                });
                break;
            case 2: //tower
            case 3: //learn 
            case 4: //ship
                _rotation = 0;
                ActiveLayer(new List<ActionType>
                                {
                                    ActionType.Cancel,
                                    ActionType.FinishNow
                                });
                DiamondImage.gameObject.SetActive(true);
                DiamondNeedCount.gameObject.SetActive(true);
                break;
            case 5: //armor
                _rotation = 0;
                ActiveLayer(new List<ActionType>
                                {
                                    ActionType.Cancel,
                                    ActionType.Magnifier,
                                    ActionType.FinishNow
                                });
                ArmoryDiamond.gameObject.SetActive(true);
                break;
            // On Resource landings, natural products get only Axe and everything else only Info.
            // On Home, the group and type id choose the list, and Upgrade is left out once Level
            // equals MaxLevel. A group or SupportBuilding id not listed below gets no ActiveLayer
            // call, so no button layer appears.
            default:
                _rotation = 0;
                if (Islands.CurrentLanding == LandingType.Resource)
                {
                    switch (interactController.Properties.Group)
                    {
                        case TypeManager.ItemGroup.NaturalProducts:
                            ActiveLayer(new List<ActionType>
                                {
                                    ActionType.Axe,
                                });
                            break;
                        default:
                            ActiveLayer(new List<ActionType>
                                {
                                    ActionType.Info,
                                });
                            break;
                    }
                }
                else
                {
                    switch (interactController.Properties.Group)
                    {
                        case TypeManager.ItemGroup.DefensiveBuilding:
                            // Ids 12000000 and 12000001 never get Upgrade here, whatever their
                            // level.
                            if (interactController.Properties.Type == 12000000 || interactController.Properties.Type == 12000001)
                            {
                                ActiveLayer(new List<ActionType> {
                                    ActionType.Info,
                                });
                            }
                            else
                            {
                                if (_interactController.Properties.Level == _interactController.Properties.MaxLevel)
                                {
                                    ActiveLayer(new List<ActionType>{
                                    ActionType.Info,
                                });
                                }
                                else
                                {
                                    ActiveLayer(new List<ActionType>{
                                    ActionType.Info,
                                    ActionType.Upgrade,
                                });
                                }
                            }
                            break;
                        case TypeManager.ItemGroup.SupportBuilding:
                            switch (interactController.Properties.Type)
                            {
                                // For the camp, Reinforce stays at every level and only Upgrade
                                // drops out at max level.
                                case 1000017://camp
                                    if (_interactController.Properties.Level == _interactController.Properties.MaxLevel)
                                    {
                                        ActiveLayer(new List<ActionType>
                                            {
                                                ActionType.Info,
                                                ActionType.Reinforce
                                            });
                                    }
                                    else
                                    {
                                        ActiveLayer(new List<ActionType>
                                            {
                                                ActionType.Info,
                                                ActionType.Upgrade,
                                                ActionType.Reinforce
                                            });
                                    }
                                    break;
                                case 1300001:
                                    // Ids 1300001 and 1300002 never get Upgrade. Their second
                                    // button opens a gem panel instead of calling the controller.
                                    ActiveLayer(new List<ActionType>
                                            {
                                                ActionType.Info,
                                                ActionType.GemProduct
                                            });
                                    break;
                                case 1300002:
                                    ActiveLayer(new List<ActionType>
                                            {
                                                ActionType.Info,
                                                ActionType.GemResearch
                                            });
                                    break;
                                case 1000010:
                                case 1000015:
                                case 1000019:
                                case 1000000:
                                case 1000025:
                                    if (_interactController.Properties.Level == _interactController.Properties.MaxLevel)
                                    {
                                        ActiveLayer(new List<ActionType>
                                            {
                                                ActionType.Info
                                            });
                                    }
                                    else
                                    {
                                        ActiveLayer(new List<ActionType>
                                            {
                                                ActionType.Info,
                                                ActionType.Upgrade
                                            });
                                    }
                                    break;
                                case 1000018://porter
                                    {
                                        // While _isResearching, the 1000018 building gets the same
                                        // three buttons as type 5. Its Cancel then calls
                                        // CancleTechology instead of CancelBuild, as
                                        // OnButtonBuildCancelClick shows.
                                        if (_interactController._isResearching)
                                        {
                                            ActiveLayer(new List<ActionType>
                                            {
                                                ActionType.Cancel,
                                                ActionType.Magnifier,
                                                ActionType.FinishNow
                                            });
                                        }
                                        else
                                        {
                                            if (_interactController.Properties.Level == _interactController.Properties.MaxLevel)
                                            {
                                                ActiveLayer(new List<ActionType>
                                                 {
                                                 ActionType.Info,                                   
                                                 ActionType.Magnifier
                                                 });
                                            }
                                            else
                                            {
                                                ActiveLayer(new List<ActionType>
                                                 {
                                                 ActionType.Info,
                                                 ActionType.Upgrade,
                                                 ActionType.Magnifier
                                                 });
                                            }
                                        }
                                        break;
                                    }
                                case 1000011://church
                                    // For the church, Fane stays at every level.
                                    if (_interactController.Properties.Level == _interactController.Properties.MaxLevel)
                                    {
                                        ActiveLayer(new List<ActionType>
                                            {
                                                ActionType.Info,
                                                ActionType.Fane
                                            });
                                    }
                                    else
                                    {
                                        ActiveLayer(new List<ActionType>
                                            {
                                                ActionType.Info,
                                                ActionType.Upgrade,
                                                ActionType.Fane
                                            });
                                    }
                                    break;
                            }
                            break;
                        case TypeManager.ItemGroup.EconomyBuilding:
                            // Each producer puts its collect action last in the list.
                            // AddClickListener clears _btnCollect on every call, so only the
                            // button bound last keeps its collect cooldown tracked.
                            switch (interactController.Properties.Type)
                            {
                                case 1000001://gold
                                    if (_interactController.Properties.Level == _interactController.Properties.MaxLevel)
                                    {
                                        ActiveLayer(new List<ActionType>
                                            {
                                                ActionType.Info,
                                                ActionType.Gold
                                            });
                                    }
                                    else
                                    {
                                        ActiveLayer(new List<ActionType>
                                            {
                                                ActionType.Info,
                                                ActionType.Upgrade,
                                                ActionType.Gold
                                            });
                                    }
                                    break;
                                case 1000002://wood
                                    if (_interactController.Properties.Level == _interactController.Properties.MaxLevel)
                                    {
                                        ActiveLayer(new List<ActionType>
                                            {
                                                ActionType.Info,
                                                ActionType.Wood
                                            });
                                    }
                                    else
                                    {
                                    ActiveLayer(new List<ActionType>
                                            {
                                                ActionType.Info,
                                                ActionType.Upgrade,
                                                ActionType.Wood
                                            }); 
                                    }
                                    break;
                                case 1000003://stone
                                    if (_interactController.Properties.Level == _interactController.Properties.MaxLevel)
                                    {
                                        ActiveLayer(new List<ActionType>
                                            {
                                                ActionType.Info,
                                                ActionType.Stone
                                            });
                                    }
                                    else
                                    {
                                    ActiveLayer(new List<ActionType>
                                            {
                                                ActionType.Info,
                                                ActionType.Upgrade,
                                                ActionType.Stone
                                            }); 
                                    }
                                    break;
                                case 1000004://iron
                                    if (_interactController.Properties.Level == _interactController.Properties.MaxLevel)
                                    {
                                        ActiveLayer(new List<ActionType>
                                            {
                                                ActionType.Info,
                                                ActionType.Iron
                                            });
                                    }
                                    else
                                    {
                                    ActiveLayer(new List<ActionType>
                                            {
                                                ActionType.Info,
                                                ActionType.Upgrade,
                                                ActionType.Iron
                                            });
                                    }
                                    break;
                                default:
                                    if (_interactController.Properties.Level == _interactController.Properties.MaxLevel)
                                    {
                                        ActiveLayer(new List<ActionType>
                                            {
                                                ActionType.Info
                                            });
                                    }
                                    else
                                    {
                                    ActiveLayer(new List<ActionType>
                                            {
                                                ActionType.Info,
                                                ActionType.Upgrade,
                                            });
                                    }
                                    break;
                            }
                            break;
                        case TypeManager.ItemGroup.NaturalProducts:
                            // On Home, natural products get only Axe, as on Resource landings.
                            ActiveLayer(new List<ActionType>
                                        {
                                            ActionType.Axe,
                                        });
                            break;
                        case TypeManager.ItemGroup.DecorativeBuilding:
                            ActiveLayer(new List<ActionType>
                                        {
                                            ActionType.Info,
                                        });
                            break;
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Picks the layer by list length: one action uses ButtonLayer1, two use ButtonLayer2, and
    /// three or more use ButtonLayer3 with only the first three actions. The same _rotation goes on
    /// the layer and on each button. At 180 degrees the layer mirrors its buttons' positions, while
    /// each button's own 180 degrees cancels out and keeps its icon upright.
    /// </summary>
    void ActiveLayer(List<ActionType> actions)
    {
        switch (actions.Count)
        {
            case 1:
                _currentButtonLayer = ButtonLayer1;
                ButtonLayer1.gameObject.SetActive(true);
                ButtonLayer1.transform.localRotation = Quaternion.Euler(0, 0, _rotation);

                // Both the sprite's current spriteName and the button's normalSprite are set, so
                // the new icon shows now and comes back when the button returns to its normal
                // state.
                Btn0_Layer1.GetComponent<UISprite>().spriteName = _differentActionSprites[actions[0]];
                Btn0_Layer1.normalSprite = _differentActionSprites[actions[0]];
                Btn0_Layer1.transform.localRotation = Quaternion.Euler(0, 0, _rotation);
                AddClickListener(Btn0_Layer1.GetComponent<UIButton>(), actions[0]);
                Btn0_Layer1.gameObject.SetActive(true);
                break;
            case 2:
                _currentButtonLayer = ButtonLayer2;
                ButtonLayer2.gameObject.SetActive(true);
                ButtonLayer2.transform.localRotation = Quaternion.Euler(0, 0, _rotation);

                Btn0_Layer2.GetComponent<UISprite>().spriteName = _differentActionSprites[actions[0]];
                Btn0_Layer2.normalSprite = _differentActionSprites[actions[0]];
                Btn0_Layer2.transform.localRotation = Quaternion.Euler(0, 0, _rotation);
                AddClickListener(Btn0_Layer2.GetComponent<UIButton>(), actions[0]);
                Btn0_Layer2.gameObject.SetActive(true);

                Btn1_Layer2.GetComponent<UISprite>().spriteName = _differentActionSprites[actions[1]];
                Btn1_Layer2.normalSprite = _differentActionSprites[actions[1]];
                Btn1_Layer2.transform.localRotation = Quaternion.Euler(0, 0, _rotation);
                AddClickListener(Btn1_Layer2.GetComponent<UIButton>(), actions[1]);
                Btn1_Layer2.gameObject.SetActive(true);

                // Two-button menus move the BuildArmy or LoadArmy leader sequence on through
                // GoonLeader, but only at step 1 and only when the logged-in user's troops report
                // IsReinforcing for index 0 or 1 respectively.
                if (GlobalContext.Current.ShowLeaderType == LeaderType.BuildArmy
                    && GlobalContext.Current.GetLeaderStep() == 1
                    && NetworkDataAcquisition.LogonUserJson.Troops.IsReinforcing(0))
                {
                    GlobalContext.Current.GoonLeader();
                }
                if (GlobalContext.Current.ShowLeaderType == LeaderType.LoadArmy && GlobalContext.Current.GetLeaderStep() == 1 && NetworkDataAcquisition.LogonUserJson.Troops.IsReinforcing(1))
                {
                    GlobalContext.Current.GoonLeader();
                }

                break;
            default:
                _currentButtonLayer = ButtonLayer3;
                ButtonLayer3.gameObject.SetActive(true);
                ButtonLayer3.transform.localRotation = Quaternion.Euler(0, 0, _rotation);

                Btn0_Layer3.GetComponent<UISprite>().spriteName = _differentActionSprites[actions[0]];
                Btn0_Layer3.normalSprite = _differentActionSprites[actions[0]];
                Btn0_Layer3.transform.localRotation = Quaternion.Euler(0, 0, _rotation);
                AddClickListener(Btn0_Layer3.GetComponent<UIButton>(), actions[0]);
                Btn0_Layer3.gameObject.SetActive(true);

                Btn1_Layer3.GetComponent<UISprite>().spriteName = _differentActionSprites[actions[1]];
                Btn1_Layer3.normalSprite = _differentActionSprites[actions[1]];
                Btn1_Layer3.transform.localRotation = Quaternion.Euler(0, 0, _rotation);
                AddClickListener(Btn1_Layer3.GetComponent<UIButton>(), actions[1]);
                Btn1_Layer3.gameObject.SetActive(true);

                Btn2_Layer3.GetComponent<UISprite>().spriteName = _differentActionSprites[actions[2]];
                Btn2_Layer3.normalSprite = _differentActionSprites[actions[2]];
                // The third button's first child is shown only for the 1000018 building while
                // researching or when SetStatus received type 5. In every other three-button menu
                // it is hidden.
                Btn2_Layer3.transform.GetChild(0).gameObject.SetActive(_interactController.Properties.Type == 1000018 && (_interactController._isResearching || _type == 5));
                Btn2_Layer3.transform.localRotation = Quaternion.Euler(0, 0, _rotation);
                AddClickListener(Btn2_Layer3.GetComponent<UIButton>(), actions[2]);
                Btn2_Layer3.gameObject.SetActive(true);

                // Any three-button menu moves the BuildArmy or LoadArmy sequence on, with no step
                // or troop check.
                if (GlobalContext.Current.ShowLeaderType == LeaderType.BuildArmy || GlobalContext.Current.ShowLeaderType == LeaderType.LoadArmy)
                {
                    GlobalContext.Current.GoonLeader();
                }

                break;
        }
    }

    /// <summary>
    /// Removes every onClick delegate from the button so handlers from earlier selections never
    /// pile up. It then adds the click sound ahead of the action handler. Each call re-enables the
    /// button and resets _btnCollect and btnGray, so the collect state reflects only the last
    /// action bound.
    /// </summary>
    void AddClickListener(UIButton button, ActionType action)
    {
        button.onClick.RemoveRange(0, button.onClick.Count);
        EventDelegate.Add(button.onClick, () => { AudioManager.Current.PlayButtonClickSound(); });

        button.isEnabled = true;
        _btnCollect = null;
        btnGray = false;
        switch (action)
        {
            case ActionType.Axe:
                EventDelegate.Add(button.onClick, OnButtonCollectClick);
                _btnCollect = button;
                RemainningCollectTime = 0;
                // Axe turns gray when the headquarters level is below the Headquarters value at
                // level index 0 of this item's building config. The headquarters is the logged-in
                // user's facility of type 1000000; when no such facility exists, the button keeps
                // its normal colours. Gray changes only colours, and the button stays enabled.
                int headNeedLv = NetworkDataAcquisition.BuildingsConfigs[_interactController.Properties.Type].Levels[0].Headquarters;
                FacilityJson headQuarter = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.FirstOrDefault(f => f.Type == 1000000);
                if (headQuarter != null)
                {
                    btnGray = headNeedLv > headQuarter.Level;
                }
                if (btnGray)
                {
                    // All four colour states are set to black so that hover or press cannot bring
                    // the normal tint back. Btn0_Layer1 is addressed directly because Axe only
                    // ever appears alone, in the one-button layer.
                    Btn0_Layer1.GetComponent<UISprite>().color = new Color(0, 0, 0, 1);
                    Btn0_Layer1.defaultColor = new Color(0, 0, 0, 1);
                    Btn0_Layer1.pressed = new Color(0, 0, 0, 1);
                    Btn0_Layer1.hover = new Color(0, 0, 0, 1);
                    Btn0_Layer1.disabledColor = new Color(0, 0, 0, 1);
                }
                else
                {
                    // Restores the colours Init stored, in case an earlier gray Axe left the
                    // button black.
                    Btn0_Layer1.GetComponent<UISprite>().color = btn_layer1Color[0];
                    Btn0_Layer1.defaultColor = btn_layer1Color[0];
                    Btn0_Layer1.hover = btn_layer1Color[1];
                    Btn0_Layer1.pressed = btn_layer1Color[2];
                    Btn0_Layer1.disabledColor = btn_layer1Color[3];
                }
                break;
            case ActionType.Gold:
                EventDelegate.Add(button.onClick, OnButtonCollectClick);
                _btnCollect = button;
                // Remaining time is the interval 3600 / GoldPerHour minus the time since
                // LastCollectTime. Example: GoldPerHour 360 gives a 10-second interval, and 4
                // seconds after the last collect 6 seconds remain. After 25 seconds the result is
                // -15, which enables the button.
                RemainningCollectTime = 3600 / _interactController.Properties.GoldPerHour - (GlobalContext.ServerTime.UtcTimestamp - _interactController.Properties.CoreJson.LastCollectTime);
                break;
            case ActionType.Wood:
                EventDelegate.Add(button.onClick, OnButtonCollectClick);
                _btnCollect = button;
                RemainningCollectTime = 3600 / _interactController.Properties.WoodPerHour - (GlobalContext.ServerTime.UtcTimestamp - _interactController.Properties.CoreJson.LastCollectTime);
                break;
            case ActionType.Stone:
                EventDelegate.Add(button.onClick, OnButtonCollectClick);
                _btnCollect = button;
                RemainningCollectTime = 3600 / _interactController.Properties.StonePerHour - (GlobalContext.ServerTime.UtcTimestamp - _interactController.Properties.CoreJson.LastCollectTime);
                break;
            case ActionType.Iron:
                EventDelegate.Add(button.onClick, OnButtonCollectClick);
                _btnCollect = button;
                RemainningCollectTime = 3600 / _interactController.Properties.IronPerHour - (GlobalContext.ServerTime.UtcTimestamp - _interactController.Properties.CoreJson.LastCollectTime);
                break;
            case ActionType.Info:
                EventDelegate.Add(button.onClick, OnButtonInfoClick);
                break;
            case ActionType.Upgrade:
                EventDelegate.Add(button.onClick, OnButtonUpgradeClick);
                break;
            case ActionType.Ok:
                EventDelegate.Add(button.onClick, OnButtonBuildOkClick);
                break;
            case ActionType.Cancel:
                EventDelegate.Add(button.onClick, OnButtonBuildCancelClick);
                break;
            case ActionType.Magnifier:
                EventDelegate.Add(button.onClick, OnButtonMagnifierClick);
                break;
            case ActionType.Fane:
                EventDelegate.Add(button.onClick, OnButtonFaneClick);
                break;
            case ActionType.FinishNow:
                EventDelegate.Add(button.onClick, OnButtonFinishNowClick);
                break;
            case ActionType.Reinforce:
                EventDelegate.Add(button.onClick, OnButtonReinforceClick);
                break;
            case ActionType.GemProduct:
                EventDelegate.Add(button.onClick, OnButtonGemProductClick);
                break;
            case ActionType.GemResearch:
                EventDelegate.Add(button.onClick, OnButtonGemResearchClick);
                break;
        }
    }

    /// <summary>
    /// Ignored while another panel is open or while the cooldown is running. After Collect, natural
    /// products return without a cooldown. Other items get a 10-second cooldown unless the
    /// controller reports capacityoverflow, in which case the button stays usable.
    /// </summary>
    public void OnButtonCollectClick()
    {
        if (CheckMask())
        {
            return;
        }

        if (RemainningCollectTime > 0)
        {
            return;
        }

        if (_interactController != null)
        {
            _interactController.Collect();

            if (_interactController.Properties.Group == TypeManager.ItemGroup.NaturalProducts)
            {
                return;
            }

            // Update counts these 10 seconds down and keeps _btnCollect disabled until they run
            // out.
            if (!_interactController.capacityoverflow)
                RemainningCollectTime = 10;
        }
    }

    public void OnButtonUpgradeClick()
    {
        if(CheckMask())
        {
            return;
        }

        if (_interactController != null)
        {
            _interactController.Upgrade();
        }
    }

    public void OnButtonInfoClick()
    {
        if (CheckMask())
        {
            return;
        }

        if (_interactController != null)
        {
            _interactController.Info();
        }
    }

    public void OnButtonBuildOkClick()
    {
        if (CheckMask())
        {
            return;
        }

        if (_interactController != null)
        {
            ApplyBuildContinue();
        }
    }

    /// <summary>
    /// Applies the placement. During the BuildTower or BuildShip leader sequence it then calls
    /// GoonLeader. The mask is checked here as well as in OnButtonBuildOkClick.
    /// </summary>
    void ApplyBuildContinue()
    {
        if (CheckMask())
        {
            return;
        }

        _interactController.ApplyBuild();
        if (GlobalContext.Current.ShowLeaderType == LeaderType.BuildTower || GlobalContext.Current.ShowLeaderType == LeaderType.BuildShip)
        {
            GlobalContext.Current.GoonLeader();
        }
    }

    public void OnButtonBuildCancelClick()
    {
        if (CheckMask())
        {
            return;
        }

        if (_interactController != null)
        {
            // Only the 1000018 building, while researching, cancels research. Everything else,
            // including a building still being placed, goes through CancelBuild(false).
            if (_interactController.Properties.Type == 1000018 && _interactController._isResearching)
            {
                _interactController.CancleTechology();
            }
            else
            {
                _interactController.CancelBuild(false);
            }
        }
    }

    public void OnButtonFinishNowClick()
    {
        if (CheckMask())
        {
            return;
        }

        if (_interactController != null)
        {
            // Serves every FinishNow button, whether the menu came from types 2 to 5 or from
            // research on the 1000018 building.
            _interactController.FinishBuildNow();
        }
    }

    public void OnButtonMagnifierClick()
    {
        if (CheckMask())
        {
            return;
        }

        if (_interactController != null)
        {
            _interactController.Magnifier();
        }
    }

    /// <summary>
    /// Calls Fane directly; no CheckMask test is made first.
    /// </summary>
    public void OnButtonFaneClick()
    {
        if (_interactController != null)
        {
            _interactController.Fane();
        }
    }

    public void OnButtonReinforceClick()
    {
        if (CheckMask())
        {
            return;
        }

        if (_interactController != null)
        {
            _interactController.Reinforce();
        }
    }

    /// <summary>
    /// Creates GemstonePanel under CommonRoot if none exists, relying on that creation to set
    /// GemstonePanel.Instance before Init is called. Neither gem handler looks at CheckMask or the
    /// selected controller.
    /// </summary>
    public void OnButtonGemProductClick()
    {
        if (GemstonePanel.Instance == null)
        {
            DynamicPanelController.Instance.CreatePanel("GemstonePanel", CommonRoot.Instance.transform);
        }
        GemstonePanel.Instance.Init();
    }
    /// <summary>
    /// Same create-then-Init pattern as the gem product handler, for IdolTechnologyPanel.
    /// </summary>
    public void OnButtonGemResearchClick()
    {
        if (IdolTechnologyPanel.Instance == null)
        {
            DynamicPanelController.Instance.CreatePanel("IdolTechnologyPanel", CommonRoot.Instance.transform);
        }
        IdolTechnologyPanel.Instance.Init();
    }

    /// <summary>
    /// Returns true when any PanelCommon under CommonRoot, other than UserInfoPanel, MainUIPanel
    /// and ResourceIslandUIPanel, is active. GetComponentsInChildren is called without
    /// includeInactive, so components on inactive objects are not returned at all. The type test is
    /// exact, so subclasses of the three skipped panels still block clicks.
    /// </summary>
    bool CheckMask()
    {
        var panels = CommonRoot.Instance.gameObject.GetComponentsInChildren<PanelCommon>();
        bool activeThingsExist = false;
        for (int i = 0; i < panels.Length; i++)
        {
            if (panels[i].GetType() == typeof(UserInfoPanel) || panels[i].GetType() == typeof(MainUIPanel) || panels[i].GetType() == typeof(ResourceIslandUIPanel))
            {
                continue;
            }

            if (panels[i].gameObject.activeSelf == true)
            {
                activeThingsExist = true;
            }
        }

        return activeThingsExist;
    }

    /// <summary>
    /// Shows or hides the whole panel object. While it is hidden, Unity does not run Update or
    /// LateUpdate, so neither positioning nor the cooldown countdown advances.
    /// </summary>
    public void SetActive(bool visible)
    {
        gameObject.SetActive(visible);
    }

    /// <summary>
    /// Creates the panel once under CommonRoot, then runs Init and hides it until a selection
    /// arrives. Instance.Init works only because the created object's Awake has already set
    /// Instance inside CreatePanel. Later calls do nothing while Instance exists.
    /// </summary>
    public static void CreateActionPanel()
    {
        if (Instance == null)
        {
            DynamicPanelController.Instance.CreatePanel("ActionPanel", CommonRoot.Instance.transform);
            Instance.Init();
            Instance.SetActive(false);
        }
    }
}
