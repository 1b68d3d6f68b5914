/*
 * Drives one object of an island through its life. Init fills its properties from the
 * configuration of its level and builds the model, and Update advances construction, upgrade,
 * troop loading, research or sculpting against server time and shows a progress bar. The public
 * actions ask ConfirmCanvasController for consent, change the logged-on user's data and call
 * OnlineActionHelper, taking the cost as the drop of ResourceExpress.CurrentResourceExpress over
 * the confirmation. StateChanged refreshes the properties, the action panel and the upgrade tip
 * after each change, and every server reply goes through ActionCallback.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using VelveNo.DDay.DataModels;

/// <summary>
/// One building, natural resource or ship of an island: its properties, its model, and the actions the panels
/// ask of it (build, upgrade, research, finish now, cancel, collect, load troops...). Each action changes the
/// player's data locally and tells the server.
/// </summary>
public class InteractController : MonoBehaviour
{
    /// <summary>
    /// Raised when the buildings of the player changed (built, upgraded, completed, cancelled).
    /// </summary>
    public static event EventHandler OnBuildListRefreshEvent;

    /// <summary>
    /// Raised when a landing craft is selected (CanShow) or unselected.
    /// </summary>
    public static event EventHandler<EventAKeyArgs> OnSelectLandingCraftEvent;

    /// <summary>
    /// Created anew by Init from the facility data; RefreshProperties rewrites all its level values
    /// from the configuration, so values set on it elsewhere last only until the next refresh.
    /// </summary>
    public ItemProperties Properties;

    /// <summary>
    /// The model; its first child is the body.
    /// </summary>
    public GameObject Prefab;
    /// <summary>
    /// The first child of the model, moved to the model's origin; CreateModel adds an empty child
    /// when the model has none, so Body is never missing.
    /// </summary>
    public GameObject Body;
    public GameObject BuildingFence;
    public BuildingAnimation BuildingAnimation;
    /// <summary>
    /// Anchors made by CreateModel: Top sits Size units above the object and carries the upgrade
    /// tip, Bottom sits at its base.
    /// </summary>
    public Transform Top;
    public Transform Bottom;
    public Sprite Icon;

    /// <summary>
    /// Only set for an armory on the home island, by Init and ApplyResearch; FinishResearch,
    /// CancleTechology and Update clear it again.
    /// </summary>
    public bool _isResearching;

    /// <summary>
    /// Set by a collection that did not fit into the storages.
    /// </summary>
    public bool capacityoverflow;

    /// <summary>
    /// Server time of the last boat collection, set by CollectBoat.
    /// </summary>
    public int lastcollectTime;

    Islands _islands;
    /// <summary>
    /// True while the building is only being placed; Update skips it, ActionType reports 1, and
    /// CancelBuild removes it without asking.
    /// </summary>
    bool _pending;
    Point _point;
    GameObject _upgradeTip;
    /// <summary>
    /// The progress card, with the status and icon it was last set to, so ShowProgress sets its
    /// status again only when one of them changes.
    /// </summary>
    UpgradeBarCanvasCard _bar;
    BugUpgradeStatus _barStatus;
    int _barIcon;
    /// <summary>
    /// Resources at the moment the troop panels opened; ApplyReinforce sends their drop as the cost
    /// of the troops.
    /// </summary>
    ResourceExpress _reinforceExpress;
    FaneCanvasController _faneCanvas;
    /// <summary>
    /// Set by ApplyBuildForStatue; Update shows the sculpting progress until the time of the user's
    /// fane configuration is over.
    /// </summary>
    bool _isSculpting;

    /// <summary>
    /// Whether the building being placed or moved stands on free ground.
    /// </summary>
    public bool ValidPostion { get; private set; }

    /// <summary>
    /// Whether this landing craft is being loaded with troops.
    /// </summary>
    public bool IsReinforce
    {
        get
        {
            // Only a landing craft can be loading troops, and the troop data decides it by the
            // craft's index.
            return Properties.Type == TypeManager.LandingCraft
                && NetworkDataAcquisition.LogonUserJson.Troops.IsReinforcing(Properties.LandingCraftIndex);
        }
    }

    /// <summary>
    /// The grid point the object stands on (while moved, where it is shown).
    /// </summary>
    public Point GridPoint
    {
        get { return _point; }
    }

    /// <summary>
    /// Seconds left of the construction or upgrade.
    /// </summary>
    public int RemainingTime
    {
        get
        {
            FacilityJson json = Properties.CoreJson;
            int total = json.IsBuilding ? Properties.BuildTime : json.IsUpgrading ? Properties.UpgradeTime : 0;
            // The time since BeginUpgradeTime is taken from the build or upgrade duration and
            // clamped at zero: a 600 s upgrade begun 100 s ago gives 500, one begun 650 s ago
            // gives 0; an idle building gives 0.
            return Math.Max(0, total - (GlobalContext.ServerTime.UtcTimestamp - json.BeginUpgradeTime));
        }
    }

    Vector3 ScreenPosition
    {
        // The screen point of the object, where the flying resource and experience awards start.
        get { return Camera.main.WorldToScreenPoint(transform.position); }
    }

    /// <summary>
    /// The kind of action panel: 1 placing, 2 construction, 3 upgrade, 4 troops loading, 5 research.
    /// </summary>
    int ActionType
    {
        get
        {
            // Checked in this order, so a building being placed reports 1 even away from home,
            // while on other islands every other object reports 0.
            if (_pending)
            {
                return 1;
            }
            if (Islands.CurrentLanding != LandingType.Home)
            {
                return 0;
            }
            if (Properties.CoreJson.IsBuilding)
            {
                return 2;
            }
            if (Properties.CoreJson.IsUpgrading)
            {
                return 3;
            }
            if (IsReinforce)
            {
                return 4;
            }
            // Research counts only for the armory; other objects never have _isResearching set.
            if (Properties.Type == TypeManager.Armory && _isResearching)
            {
                return 5;
            }
            return 0;
        }
    }

    #region 初始化

    /// <summary>
    /// The order matters: CreateModel reads Type, Level and Size from the properties, and MoveTo
    /// needs the size and the islands to place the model and test the ground.
    /// </summary>
    internal void Init(Islands islands, FacilityJson json, int landingCraftIndex, bool pending)
    {
        _islands = islands;
        _pending = pending;
        Properties = new ItemProperties
        {
            CoreJson = json,
            Type = json.Type,
            Id = json.Id,
            LandingCraftIndex = landingCraftIndex
        };
        RefreshProperties();
        CreateModel();
        MoveTo(json.Position);
        if (Properties.Type == TypeManager.Armory && Islands.CurrentLanding == LandingType.Home)
        {
            // Any running research of the player puts the armory into its research state.
            _isResearching = NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies.Any(t => t.Value.IsResearching);
        }
    }

    /// <summary>
    /// Fills the properties from the configuration of the building's level.
    /// </summary>
    void RefreshProperties()
    {
        BuildingsConfig config = NetworkDataAcquisition.BuildingsConfigs[Properties.Type];
        // Level 0 is read as level 1 and a level past the table as its last entry: with 5 levels
        // and level 3, current is Levels[2] and next Levels[3]; at level 5 next is null and every
        // upgrade value below becomes 0.
        int level = Math.Max(1, Properties.CoreJson.Level);
        BuildingLevel current = config.Levels[Math.Min(level, config.Levels.Length) - 1];
        BuildingLevel next = level < config.Levels.Length ? config.Levels[level] : null;

        Properties.Group = TypeManager.GetGroup(Properties.Type);
        Properties.Size = config.Size;
        Properties.Name = config.Name;
        Properties.Description = config.Description;
        Properties.Level = level;
        Properties.MaxLevel = config.Levels.Length;
        Properties.Hp = current.HitPoints;
        // Hit points start full on every refresh.
        Properties.MaxHp = current.HitPoints;
        // The construction time is the upgrade time of the first level entry.
        Properties.BuildTime = config.Levels[0].UpgradeTime;
        // The upgrade values come from the next level, since they are what the next upgrade takes.
        Properties.UpgradeTime = next != null ? next.UpgradeTime : 0;
        Properties.UpgradeCostGold = next != null ? next.UpgradeCostGold : 0;
        Properties.UpgradeCostWood = next != null ? next.UpgradeCostWood : 0;
        Properties.UpgradeCostStone = next != null ? next.UpgradeCostStone : 0;
        Properties.UpgradeCostIron = next != null ? next.UpgradeCostIron : 0;
        Properties.GoldCapacity = current.GoldCapacity;
        Properties.WoodCapacity = current.WoodCapacity;
        Properties.StoneCapacity = current.StoneCapacity;
        Properties.IronCapacity = current.IronCapacity;
        Properties.Protected = current.Protected;
        Properties.GoldPerHour = current.GoldPerHour;
        Properties.WoodPerHour = current.WoodPerHour;
        Properties.StonePerHour = current.StonePerHour;
        Properties.IronPerHour = current.IronPerHour;
        // Natural products, boats and ships can never be moved.
        Properties.Moveable = Properties.Group != TypeManager.ItemGroup.NaturalProducts && !TypeManager.BoatList.Contains(Properties.Type) && !Islands.IsShip(Properties.Type);
        Properties.DamagePerSecond = current.DamagePerSecond;
        Properties.DamagePerShoot = current.DamagePerShoot;
        Properties.TotalAfterBurnDamage = current.TotalAfterBurnDamage;
        Properties.AttackSpeed = config.AttackSpeed;
        Properties.RangeStart = current.RangeStart;
        Properties.RangeEnd = current.RangeEnd;
        Properties.StunTime = current.StunTime;
        Properties.TroopsCapacity = current.TroopsCapacity;
        Properties.EnergyCapacity = current.EnergyCapacity;
        Properties.ExplorableRegionsCumulative = current.ExplorableRegionsCumulative;
        Properties.StatuesCapcity = current.StatuesCapcity;
    }

    /// <summary>
    /// The object: a collider to be picked, the model with its body, the points above and below it.
    /// </summary>
    void CreateModel()
    {
        BuildingsConfig config = NetworkDataAcquisition.BuildingsConfigs[Properties.Type];
        // The prefab of the current level, with the same clamp to the table as RefreshProperties.
        string prefabPath = config.Levels[Math.Min(Properties.Level, config.Levels.Length) - 1].Prefab;
        // The collider on the object itself is a cube Size cells wide, covering the object's
        // ground area.
        gameObject.AddComponent<BoxCollider>().size = Vector3.one * Properties.Size;
        // Natural products other than stone and boulder get the tag Trees.
        if (Properties.Group == TypeManager.ItemGroup.NaturalProducts && Properties.Type != TypeManager.Stone && Properties.Type != TypeManager.Boulder)
        {
            gameObject.tag = "Trees";
        }

        Prefab = (GameObject)Instantiate(Resources.Load<GameObject>(prefabPath));
        // the battle finds a landing craft's body and shadow under "Model", the gunboat's body under "model", a mine's sprite as "Body"
        Prefab.name = Properties.Type == TypeManager.LandingCraft ? "Model" : Properties.Type == TypeManager.Mine || Properties.Type == TypeManager.BoomMine ? "Body" : "model";
        Prefab.layer = gameObject.layer;
        Prefab.transform.parent = transform;
        Prefab.transform.localPosition = Vector3.zero;
        // A model without its own collider gets one of the same size as the object's.
        if (Prefab.GetComponent<BoxCollider>() == null)
        {
            Prefab.AddComponent<BoxCollider>().size = Vector3.one * Properties.Size;
        }
        Transform role = Prefab.transform.Find("Role");
        if (role != null)
        {
            // a tower's gunner stands on the building beside the model
            role.parent = transform;
        }
        // An empty child keeps GetChild(0) from throwing for a model with no children, so Body is
        // always set.
        if (Prefab.transform.childCount == 0)
        {
            new GameObject("body").transform.parent = Prefab.transform;
        }
        Body = Prefab.transform.GetChild(0).gameObject;
        Body.transform.localPosition = Vector3.zero;
        SpriteRenderer bodySprite = Body.GetComponent<SpriteRenderer>();
        // The icon is the body's sprite, or null when the body has no SpriteRenderer.
        Icon = bodySprite != null ? bodySprite.sprite : null;

        // The animation, where the model has one, is given this object as its parent.
        BuildingAnimation = Prefab.GetComponentInChildren<BuildingAnimation>();
        if (BuildingAnimation != null)
        {
            BuildingAnimation.Parent = this;
        }
        // Only types in HaveFenceArray get an empty Fence holder.
        if (TypeManager.HaveFenceArray.Contains(Properties.Type))
        {
            BuildingFence = new GameObject("Fence");
            BuildingFence.transform.parent = transform;
            BuildingFence.transform.localPosition = Vector3.zero;
        }

        Top = new GameObject("Top").transform;
        Top.parent = transform;
        Top.localPosition = Vector3.up * Properties.Size;
        Bottom = new GameObject("Bottom").transform;
        Bottom.parent = transform;
        Bottom.localPosition = Vector3.zero;

        // The upgrade tip hangs on Top and starts hidden; ShowUpgradeTip switches it on and off.
        _upgradeTip = new GameObject("UpgradeTip");
        _upgradeTip.transform.parent = Top;
        _upgradeTip.transform.localPosition = Vector3.zero;
        _upgradeTip.SetActive(false);
    }

    /// <summary>
    /// Shows the object at a grid point and tells whether it could stand there.
    /// </summary>
    internal void MoveTo(Point point)
    {
        // The model is centred on its size x size cells: point (4, 6) with size 3 stands at (5.5,
        // 0, 7.5). ValidPostion is worked out again on every move, and ApplyBuild refuses while it
        // is false.
        _point = point;
        transform.position = Helper.ConvertPointToPosition(point, Properties.Size);
        ValidPostion = _islands.CanPlace(point, Properties.Size);
    }

    /// <summary>
    /// After a construction, upgrade, troop loading or research changed: new properties, panels brought up to date;
    /// when the buildings of the player changed, the listeners of OnBuildListRefreshEvent are told.
    /// </summary>
    internal void StateChanged(bool buildingsChanged)
    {
        RefreshProperties();
        // The action panel is updated only when it is open and shows this object.
        if (_islands.OnSelectedBuilding == this && ActionPanel.Instance != null && ActionPanel.Instance.gameObject.activeSelf)
        {
            ActionPanel.Instance.SetStatus(this, ActionType);
        }
        // The tip is judged again because the level and the costs may have changed with the
        // properties.
        ShowUpgradeTip();
        if (buildingsChanged && OnBuildListRefreshEvent != null)
        {
            OnBuildListRefreshEvent(this, EventArgs.Empty);
        }
    }

    #endregion

    #region 时间推进

    void Update()
    {
        // Progress runs only on the home island, and not for a building that is still being
        // placed.
        if (Islands.CurrentLanding != LandingType.Home || _pending)
        {
            return;
        }

        FacilityJson json = Properties.CoreJson;
        int now = GlobalContext.ServerTime.UtcTimestamp;
        int total = 0;
        int left = 0;
        // Only one activity is followed, in this order: construction, upgrade, troop loading,
        // research, sculpting; an idle object hides its bar.
        if (json.IsBuilding)
        {
            total = Properties.BuildTime;
            // The time left is the duration minus the time since BeginUpgradeTime: a 300 s
            // construction begun 320 s ago gives -20 and completes in this frame.
            left = total - (now - json.BeginUpgradeTime);
            if (left <= 0)
            {
                // Completion hides the bar through Finished, so the return skips the progress and
                // diamond updates.
                CompleteBuild();
                return;
            }
            ShowProgress(BugUpgradeStatus.Fix, 0, total, left);
        }
        else if (json.IsUpgrading)
        {
            total = Properties.UpgradeTime;
            left = total - (now - json.BeginUpgradeTime);
            if (left <= 0)
            {
                CompleteUpgrade();
                return;
            }
            ShowProgress(BugUpgradeStatus.Upgrade, 0, total, left);
        }
        else if (IsReinforce)
        {
            // TrainTroops moves finished troops into the craft; null means loading ended, so the
            // panel is refreshed and the bar removed.
            TroopsData training = TrainTroops(now);
            if (training == null)
            {
                StateChanged(false);
                HideProgress();
                return;
            }
            total = training.TotalTime;
            left = total - (now - training.BeginTime);
            // The bar shows the troop type in training as its icon.
            ShowProgress(BugUpgradeStatus.Pinned, training.Type, total, left);
        }
        else if (_isResearching)
        {
            var research = NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies.FirstOrDefault(t => t.Value.IsResearching);
            // FirstOrDefault on the technologies gives a pair with a null Value when no research
            // runs, which ends the research state here.
            if (research.Value == null)
            {
                _isResearching = false;
                StateChanged(false);
                HideProgress();
                return;
            }
            total = research.Value.TotalResearchTime;
            left = total - (now - research.Value.BeginReseachTime);
            if (left <= 0)
            {
                FinishResearch();
                return;
            }
            ShowProgress(BugUpgradeStatus.Pinned, research.Key, total, left);
        }
        else if (_isSculpting)
        {
            UserFaneConfig fane = NetworkDataAcquisition.LogonUserJson.UserFaneConfig;
            total = fane.TotalBuildingTime;
            // Sculpting counts from StartBuildingTime: start 1000, total 600 and now 1300 leave
            // 300.
            left = fane.StartBuildingTime + total - now;
            if (left <= 0)
            {
                // The end of sculpting only hides the bar; nothing is completed or sent from here.
                _isSculpting = false;
                HideProgress();
                return;
            }
            ShowProgress(BugUpgradeStatus.HandedUp, 0, total, left);
        }
        else
        {
            HideProgress();
            return;
        }

        // While the panel shows this object, the diamond price of finishing now follows the
        // seconds left on every frame; the armory panel has its own label for research.
        if (_islands.OnSelectedBuilding == this && ActionPanel.Instance != null && ActionPanel.Instance.gameObject.activeSelf)
        {
            string diamonds = Expression.TimeExchangeDiamonds(left).ToString();
            if (ActionType == 5)
            {
                ActionPanel.Instance.ArmoryDiamond.text = diamonds;
            }
            else
            {
                ActionPanel.Instance.DiamondNeedCount.text = diamonds;
            }
        }
    }

    /// <summary>
    /// Moves the troops whose training time is over into the landing craft; the training left, or null.
    /// </summary>
    TroopsData TrainTroops(int now)
    {
        UserTroops troops = NetworkDataAcquisition.LogonUserJson.Troops;
        int index = Properties.LandingCraftIndex;
        TroopsData training = troops.TrainingTroops[index];
        // The unit time is the training time of the troop type in this craft.
        int unitTime = NetworkDataAcquisition.TroopsConfigs[training.Type].TrainingTime;
        // Each full unit past BeginTime completes one troop and moves the start on by one unit:
        // with 30 s units and 75 s passed, two troops complete, BeginTime moves on 60 s and
        // TotalTime drops by 60, leaving 15 s into the third.
        while (now - training.BeginTime >= unitTime)
        {
            troops.CompleteOne(index, Properties.Level);
            // When loading ends, null is returned before the times are moved on.
            if (!troops.IsReinforcing(index))
            {
                return null;
            }
            training.BeginTime += unitTime;
            training.TotalTime -= unitTime;
        }
        return training;
    }

    void ShowProgress(BugUpgradeStatus status, int icon, int total, int left)
    {
        // The card is created on the first call, with the bar panel if that is missing; later
        // calls set its status again only when status or icon changed.
        if (_bar == null)
        {
            if (BuildingUpgradeBarPanel.Instance == null)
            {
                BuildingUpgradeBarPanel.Create();
            }
            var card = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/New/UpgradeBarCard"));
            card.transform.parent = BuildingUpgradeBarPanel.Instance.transform;
            card.transform.localScale = Vector3.one;
            _bar = card.GetComponent<UpgradeBarCanvasCard>();
            _bar.SetStatus(this, (int)status, icon);
        }
        else if (_barStatus != status || _barIcon != icon)
        {
            _bar.SetStatus(this, (int)status, icon);
        }
        _barStatus = status;
        _barIcon = icon;
        // The fraction done: total 600 and left 150 give 0.75; a zero total shows a full bar
        // instead of dividing by zero.
        _bar.UpdateProgress(total > 0 ? 1f - left / (float)total : 1f, left);
    }

    void HideProgress()
    {
        // A null card makes further calls do nothing.
        if (_bar != null)
        {
            Destroy(_bar.gameObject);
            _bar = null;
        }
    }

    void OnDestroy()
    {
        // The card lives under the bar panel, not under this object, so it has to be destroyed
        // with it.
        HideProgress();
    }

    void CompleteBuild()
    {
        // The experience of the first level entry is read before the data changes.
        int xpGain = NetworkDataAcquisition.BuildingsConfigs[Properties.Type].Levels[0].XpGain;
        // Production is counted from the moment of completion.
        Properties.CoreJson.LastCollectTime = GlobalContext.ServerTime.UtcTimestamp;
        NetworkDataAcquisition.LogonUserJson.Buildings.CompleteBuild(this);
        Finished(xpGain);
    }

    void CompleteUpgrade()
    {
        // Properties.Level is still the old level, so Levels[Level] is the entry of the level
        // being reached: level 2 reads Levels[2], the third entry; it must be read before the
        // upgrade is completed.
        int xpGain = NetworkDataAcquisition.BuildingsConfigs[Properties.Type].Levels[Properties.Level].XpGain;
        Properties.CoreJson.LastCollectTime = GlobalContext.ServerTime.UtcTimestamp;
        NetworkDataAcquisition.LogonUserJson.Buildings.CompleteUpgrade(this);
        Finished(xpGain);
    }

    void FinishResearch()
    {
        var research = NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies.First(t => t.Value.IsResearching);
        // The experience is read from the research's current level before CompeteResearch changes
        // the data; First needs a running research.
        int xpGain = NetworkDataAcquisition.ArmoryTechnologyConfigs[research.Key].Levels[research.Value.Level].XpGain;
        NetworkDataAcquisition.LogonUserJson.CompeteResearch();
        _isResearching = false;
        StateChanged(false);
        Finished(xpGain);
    }

    /// <summary>
    /// Shared ending of construction, upgrade and research: removes the bar, flies the experience
    /// award from the object's screen point, redraws the menu and plays the finish sound.
    /// </summary>
    void Finished(int xpGain)
    {
        HideProgress();
        Menu.AddRecource(AwardsType.Exp, xpGain, ScreenPosition, true);
        Menu.Refresh();
        AudioManager.Current.PlaySound("Audio/HomeScene/building_finished_01", false, false);
    }

    #endregion

    #region 选择与面板

    /// <summary>
    /// Selects the object: a resource boat is collected, anything else shows its action panel.
    /// </summary>
    public void Select(bool moveCamera, bool playSound)
    {
        if (playSound)
        {
            AudioManager.Current.PlayButtonClickSound();
        }
        // On the home island a boat of BoatList is collected on tap instead of being selected.
        if (Islands.CurrentLanding == LandingType.Home && TypeManager.BoatList.Contains(Properties.Type))
        {
            Collect();
            return;
        }

        _islands.SetSelected(this);
        if (moveCamera)
        {
            // The camera's view ray is cut with the horizontal plane through the object, and the
            // camera is moved by the gap between that point and the object so the object comes to
            // the centre at the same angle: a hit at (2, 0, 5) with the object at (4, 0, 5) moves
            // the camera 2 along x in 0.5 s.
            Transform cameraTransform = Camera.main.transform;
            var sight = new Ray(cameraTransform.position, cameraTransform.forward);
            float distance;
            if (new Plane(Vector3.up, transform.position).Raycast(sight, out distance))
            {
                iTween.MoveTo(Camera.main.gameObject, cameraTransform.position + transform.position - sight.GetPoint(distance), 0.5f);
            }
        }
        ToggleActionCanvas(true);
        // Listeners of landing craft selection get CanShow true here and false in Unselect.
        if (Properties.Type == TypeManager.LandingCraft && OnSelectLandingCraftEvent != null)
        {
            OnSelectLandingCraftEvent(this, new EventAKeyArgs { CanShow = true });
        }
    }

    internal void Unselect()
    {
        if (Properties.Type == TypeManager.LandingCraft && OnSelectLandingCraftEvent != null)
        {
            OnSelectLandingCraftEvent(this, new EventAKeyArgs { CanShow = false });
        }
    }

    /// <summary>
    /// Shows the action panel of this object, or hides it.
    /// </summary>
    public void ToggleActionCanvas(bool show)
    {
        if (show)
        {
            // The panel is created if needed before Instance is used; hiding does nothing when no
            // panel exists.
            ActionPanel.CreateActionPanel();
            ActionPanel.Instance.SetStatus(this, ActionType);
            ActionPanel.Instance.SetActive(true);
        }
        else if (ActionPanel.Instance != null)
        {
            ActionPanel.Instance.SetActive(false);
        }
    }

    /// <summary>
    /// Marks the building when the player can start its upgrade.
    /// </summary>
    internal void ShowUpgradeTip()
    {
        bool canUpgrade = false;
        FacilityJson json = Properties.CoreJson;
        // Only economy, defence and support buildings on the home island that are idle, below
        // their last level and neither boats nor mines can show the tip.
        if (Islands.CurrentLanding == LandingType.Home && !_pending && !json.IsBuilding && !json.IsUpgrading
            && Properties.Level < Properties.MaxLevel
            && (Properties.Group == TypeManager.ItemGroup.EconomyBuilding || Properties.Group == TypeManager.ItemGroup.DefensiveBuilding || Properties.Group == TypeManager.ItemGroup.SupportBuilding)
            && !TypeManager.BoatList.Contains(Properties.Type) && Properties.Type != TypeManager.Mine && Properties.Type != TypeManager.BoomMine)
        {
            UserAllInfo user = NetworkDataAcquisition.LogonUserJson;
            // Besides the level limit of ReachBuildingMaxLevel, the user's wood, stone and iron
            // must cover the next level's costs.
            canUpgrade = !user.Buildings.ReachBuildingMaxLevel(json.Type, json.Level)
                && user.UserBase.Wood >= Properties.UpgradeCostWood
                && user.UserBase.Stone >= Properties.UpgradeCostStone
                && user.UserBase.Iron >= Properties.UpgradeCostIron;
        }
        _upgradeTip.SetActive(canUpgrade);
    }

    void ShowPanel(PanelCommon panel, string name)
    {
        // Hides the action panel and stops island gestures, then creates the named panel only when
        // its instance is missing; the callers then load it through its static Instance.
        ToggleActionCanvas(false);
        Islands.IslandsGestureDisabled = true;
        if (panel == null)
        {
            DynamicPanelController.Instance.CreatePanel(name, CommonRoot.Instance.transform);
        }
    }

    public void Info()
    {
        ShowPanel(BuildingInfoPanel.Instance, "BuildingInfoPanel");
        BuildingInfoPanel.Instance.Load(this);
    }

    public void Upgrade()
    {
        ShowPanel(BuildingUpgradePanel.Instance, "BuildingUpgradePanel");
        BuildingUpgradePanel.Instance.Load(this);
    }

    public void Magnifier()
    {
        ShowPanel(ResearchPanel.Instance, "ResearchPanel");
        ResearchPanel.Instance.Load(this);
    }

    public void Fane()
    {
        ToggleActionCanvas(false);
        // The fane canvas is made once and reused on later calls.
        if (_faneCanvas == null)
        {
            _faneCanvas = ((GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/New/FaneCanvas"), Vector3.zero, Quaternion.identity)).GetComponent<FaneCanvasController>();
        }
        _faneCanvas.SetInfo(this);
    }

    #endregion

    #region 建造

    /// <summary>
    /// Builds the building being placed, paying its cost (or diamonds for what is missing).
    /// </summary>
    public void ApplyBuild()
    {
        // Only a building being placed on free ground can be built.
        if (!_pending || !ValidPostion)
        {
            return;
        }

        // Resources before the confirmation; their drop afterwards, less what finishing another
        // building cost, is the construction cost sent to the server.
        ResourceExpress oldExpress = ResourceExpress.CurrentResourceExpress;
        ToggleActionCanvas(false);
        ConfirmCanvasController.Confirm(ConfirmAction.Build, Properties.Type, 1, delegate(string result)
        {
            // Any answer but "1" is a refusal and brings the panel back.
            if (result != "1")
            {
                ToggleActionCanvas(true);
                return;
            }

            // An engineer is freed first, so the diamonds for finishing the other building are
            // kept out of the construction cost.
            ResourceExpress completeCost = FreeEngineer();
            FacilityJson json = Properties.CoreJson;
            // The position is fixed and the placing state ended before the building is placed on
            // the island and recorded in the user's buildings.
            json.Position = _point;
            _pending = false;
            _islands.Place(this);
            NetworkDataAcquisition.LogonUserJson.Buildings.Build(this);
            // If gold fell from 1000 to 600 and finishing the other building cost 50 diamonds, the
            // cost sent is 400 gold and the diamonds spent less those 50.
            OnlineActionHelper.ApplyBuild(json.Id, json.Position, oldExpress - ResourceExpress.CurrentResourceExpress - completeCost, new Action<string>(ActionCallback));
            Menu.Refresh();
            StateChanged(true);
            ToggleActionCanvas(true);
        });
    }

    /// <summary>
    /// With all engineers busy, finishes the construction that ends first with the diamonds of the confirmation.
    /// </summary>
    ResourceExpress FreeEngineer()
    {
        ResourceExpress cost = ResourceExpress.Zero;
        InteractController onBuilding = _islands.OnBuilding;
        // Nothing is finished while the player can still build or upgrade, or when no building is
        // in progress; the empty cost is returned.
        if (NetworkDataAcquisition.LogonUserJson.UserBase.CanBuildOrUpgrade || onBuilding == null)
        {
            return cost;
        }
        // The diamonds are those the confirmation showed for finishing the other building.
        cost.Diamond = ConfirmCanvasController._controller.CompleteCostDiamond;
        onBuilding.CompleteNow(cost);
        return cost;
    }

    void CompleteNow(ResourceExpress cost)
    {
        // The id is kept before the completion, which is then reported to the server with the
        // cost.
        string id = Properties.CoreJson.Id;
        if (Properties.CoreJson.IsBuilding)
        {
            CompleteBuild();
        }
        else
        {
            CompleteUpgrade();
        }
        OnlineActionHelper.CompleteBuildImmediately(id, cost, new Action<string>(ActionCallback));
    }

    public void ApplyBuildForStatue()
    {
        // Update shows the sculpting progress from now on, counted from the user's fane
        // configuration.
        _isSculpting = true;
        NetworkDataAcquisition.LogonUserJson.Version++;
    }

    #endregion

    #region 升级

    bool CheckUpgradeRequirement()
    {
        FacilityJson json = Properties.CoreJson;
        UserAllInfo user = NetworkDataAcquisition.LogonUserJson;
        // While the type's level limit is not reached the upgrade may go on; otherwise the next
        // level's requirement is shown, an experience level for the headquarters and a
        // headquarters level for every other building.
        if (!user.Buildings.ReachBuildingMaxLevel(json.Type, json.Level))
        {
            return true;
        }
        // Levels[Level] is the entry of the next level.
        BuildingLevel next = NetworkDataAcquisition.BuildingsConfigs[json.Type].Levels[json.Level];
        GlobalContext.WaringMessager.NewMessage(json.Type == TypeManager.Headquarters
            ? string.Format(DDayLocalization.GetString("You need to reach Experience Level {0}!"), next.XpLevel)
            : string.Format(DDayLocalization.GetString("To upgrade this building, you first need Headquarters level {0}!"), next.Headquarters), false);
        return false;
    }

    public void ApplyUpgrade()
    {
        Upgrade(false);
    }

    public void InstantUpgrade()
    {
        Upgrade(true);
    }

    /// <summary>
    /// Asks to confirm the upgrade and its price, then starts it (instant: completes it at once, paid in diamonds).
    /// </summary>
    void Upgrade(bool instant)
    {
        if (!CheckUpgradeRequirement())
        {
            return;
        }

        FacilityJson json = Properties.CoreJson;
        ResourceExpress oldExpress = ResourceExpress.CurrentResourceExpress;
        ToggleActionCanvas(false);
        // The confirmation is asked for the next level; an instant upgrade takes its own
        // confirmation kind.
        ConfirmCanvasController.Confirm(instant ? ConfirmAction.InstantUpgrade : ConfirmAction.Upgrade, json.Type, json.Level + 1, delegate(string result)
        {
            if (result == "1")
            {
                // The cost is the drop of resources over the confirmation; for a normal upgrade,
                // the diamonds spent on freeing an engineer are taken out.
                ResourceExpress cost = oldExpress - ResourceExpress.CurrentResourceExpress;
                if (!instant)
                {
                    cost -= FreeEngineer();
                }
                int collectTime;
                int resourceTime;
                // Production is gathered before the upgrade starts, so the time up to now counts
                // at the old rate; the collect and resource times go to the server with the
                // upgrade.
                ResourceExpress resource = GatherProduction(out collectTime, out resourceTime);
                if (instant)
                {
                    CompleteUpgrade();
                    NetworkDataAcquisition.LogonUserJson.Version++;
                }
                else
                {
                    NetworkDataAcquisition.LogonUserJson.Buildings.Upgrade(this);
                }
                OnlineActionHelper.ApplyUpgrade(json.Id, cost, collectTime, resourceTime, instant, resource, new Action<string>(ActionCallback));
                // Only a normal upgrade redraws the menu and raises the buildings-changed event
                // here.
                if (!instant)
                {
                    Menu.Refresh();
                    StateChanged(true);
                }
            }
            // The panel comes back whether the upgrade was confirmed or not.
            ToggleActionCanvas(true);
        });
    }

    #endregion

    #region 立即完成与取消

    /// <summary>
    /// Finishes the construction, upgrade, troop loading or research now, for diamonds.
    /// </summary>
    public void FinishBuildNow()
    {
        FacilityJson json = Properties.CoreJson;
        ResourceExpress oldExpress = ResourceExpress.CurrentResourceExpress;
        ToggleActionCanvas(false);
        // Construction and upgrade are finished through CompleteNow, troop loading and research
        // through their own confirmations; an object doing none of these is left with its panel
        // hidden.
        if (json.IsBuilding || json.IsUpgrading)
        {
            // The level asked for is 1 for a construction and the next level for an upgrade.
            ConfirmCanvasController.Confirm(json.IsBuilding ? ConfirmAction.FinishBuildNow : ConfirmAction.FinishUpgradeNow, json.Type, json.IsBuilding ? 1 : json.Level + 1, delegate(string result)
            {
                if (result == "1")
                {
                    // The cost sent is the drop of resources over the confirmation.
                    CompleteNow(oldExpress - ResourceExpress.CurrentResourceExpress);
                }
                ToggleActionCanvas(true);
            }, json);
        }
        else if (IsReinforce)
        {
            int index = Properties.LandingCraftIndex;
            UserTroops troops = NetworkDataAcquisition.LogonUserJson.Troops;
            ConfirmCanvasController.Confirm(ConfirmAction.FinishReinforceNow, index, Properties.Level, troops.TrainingTroops[index].Type, delegate(string result)
            {
                if (result == "1")
                {
                    // All troops of the craft become ready at once; the bar is removed and the
                    // panel refreshed after the server is told.
                    troops.CompleteAll(index, Properties.Level);
                    NetworkDataAcquisition.LogonUserJson.Version++;
                    OnlineActionHelper.CompleteBuildImmediately(json.Id, oldExpress - ResourceExpress.CurrentResourceExpress, new Action<string>(ActionCallback));
                    HideProgress();
                    StateChanged(false);
                }
                ToggleActionCanvas(true);
            });
        }
        else if (_isResearching)
        {
            // The research type is read before confirming; its name identifies the research to the
            // server where a building id goes otherwise.
            int type = NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies.First(t => t.Value.IsResearching).Key;
            ConfirmCanvasController.Confirm(ConfirmAction.FinishTechnologyNow, delegate(string result)
            {
                if (result == "1")
                {
                    FinishResearch();
                    OnlineActionHelper.CompleteBuildImmediately(TypeManager.ResearchName[type], oldExpress - ResourceExpress.CurrentResourceExpress, new Action<string>(ActionCallback));
                }
                ToggleActionCanvas(true);
            });
        }
    }

    /// <summary>
    /// Gives up the building being placed, or stops the construction, upgrade or troop loading (part of the
    /// cost comes back). When the player is leaving the island the action panel is not shown again.
    /// </summary>
    public void CancelBuild(bool isLeaving)
    {
        FacilityJson json = Properties.CoreJson;
        // A building still being placed is removed without asking or telling the server.
        if (_pending)
        {
            _islands.RemoveBuilding(this);
            return;
        }

        ToggleActionCanvas(false);
        // Shared ending that brings the panel back unless the player is leaving.
        Action<string> afterCancel = delegate(string result)
        {
            if (!isLeaving)
            {
                ToggleActionCanvas(true);
            }
        };
        if (json.IsBuilding)
        {
            ConfirmCanvasController.Confirm(ConfirmAction.CancelBuild, json.Type, 1, delegate(string result)
            {
                // Answers starting with "1" carry the refund after it, which Refund adds.
                if (result.StartsWith("1"))
                {
                    Refund(result);
                    NetworkDataAcquisition.LogonUserJson.Buildings.CancelBuild(this);
                    OnlineActionHelper.CancelBuild(json.Id, new Action<string>(ActionCallback));
                    // A cancelled construction removes the object, so the panel is not brought
                    // back.
                    _islands.RemoveBuilding(this);
                    return;
                }
                afterCancel(result);
            });
        }
        else if (json.IsUpgrading)
        {
            ConfirmCanvasController.Confirm(ConfirmAction.CancelUpgrade, json.Type, json.Level + 1, delegate(string result)
            {
                if (result.StartsWith("1"))
                {
                    Refund(result);
                    NetworkDataAcquisition.LogonUserJson.Buildings.CancelUpgrade(this);
                    OnlineActionHelper.CancelBuild(json.Id, new Action<string>(ActionCallback));
                    HideProgress();
                }
                afterCancel(result);
            });
        }
        else if (IsReinforce)
        {
            int index = Properties.LandingCraftIndex;
            UserTroops troops = NetworkDataAcquisition.LogonUserJson.Troops;
            ConfirmCanvasController.Confirm(ConfirmAction.CancelReinforce, index, Properties.Level, troops.TrainingTroops[index].Type, delegate(string result)
            {
                // Troop loading needs the exact answer "1", and Refund is not called for it here.
                if (result == "1")
                {
                    troops.CancelReinforce(index, Properties.Level);
                    OnlineActionHelper.CancelBuild(json.Id, new Action<string>(ActionCallback));
                    Menu.Refresh();
                    HideProgress();
                    StateChanged(false);
                }
                afterCancel(result);
            });
        }
    }

    /// <summary>
    /// Stops the research running in the armory (half of its cost comes back).
    /// </summary>
    public void CancleTechology()
    {
        // Must only be called while a research runs, since First throws when none does.
        int type = NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies.First(t => t.Value.IsResearching).Key;
        ToggleActionCanvas(false);
        ConfirmCanvasController.Confirm(ConfirmAction.CancleTechnology, delegate(string result)
        {
            if (result.StartsWith("1"))
            {
                Refund(result);
                NetworkDataAcquisition.LogonUserJson.CancelResearch();
                _isResearching = false;
                OnlineActionHelper.CancelBuild(TypeManager.ResearchName[type], new Action<string>(ActionCallback));
                HideProgress();
                StateChanged(false);
            }
            ToggleActionCanvas(true);
        });
    }

    /// <summary>
    /// Gives back what the confirmation reports: "1_gold_wood_stone_iron".
    /// </summary>
    void Refund(string result)
    {
        // Field i of the answer is the refund of types[i - 1]: "1_100_50_0_20" adds 100 gold, 50
        // wood, 0 stone and 20 iron; missing fields are skipped and extra ones ignored.
        string[] values = result.Split('_');
        AwardsType[] types = { AwardsType.Gold, AwardsType.Wood, AwardsType.Stone, AwardsType.Iron };
        for (int i = 1; i < values.Length && i <= types.Length; i++)
        {
            Menu.AddRecource(types[i - 1], int.Parse(values[i]), ScreenPosition, true);
        }
        Menu.Refresh();
    }

    #endregion

    #region 研究

    /// <summary>
    /// The armory started researching a technology.
    /// </summary>
    public void ApplyResearch(int type)
    {
        // Records the research in the user's data; Update then shows its progress and completes it
        // when its time is over.
        NetworkDataAcquisition.LogonUserJson.Research(type);
        _isResearching = true;
        StateChanged(false);
    }

    #endregion

    #region 收集

    /// <summary>
    /// Collects what the building produced, what a boat brought, or removes a tree or a stone.
    /// </summary>
    public void Collect()
    {
        // Natural products are removed, the daily reward boat opens its awards panel (made when
        // none exists yet), other boats of BoatList are emptied, and any other building gathers
        // its production.
        if (Properties.Group == TypeManager.ItemGroup.NaturalProducts)
        {
            RemoveNaturalProduct();
        }
        else if (Properties.Type == TypeManager.DailyRewardBoat)
        {
            ToggleActionCanvas(false);
            var panel = FindObjectOfType<DailyAwardsControl>();
            if (panel == null)
            {
                panel = ((GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/New/DailyAwardsCanvas"), Vector3.zero, Quaternion.identity)).GetComponent<DailyAwardsControl>();
            }
            panel.DailyAwardsCanvas.SetActive(true);
            panel.SetInfo(this);
        }
        else if (TypeManager.BoatList.Contains(Properties.Type))
        {
            CollectBoat();
        }
        else
        {
            int collectTime;
            int resourceTime;
            ResourceExpress resource = GatherProduction(out collectTime, out resourceTime);
            // GatherProduction has already added the amount locally; the server gets the new
            // collect time, the production time used, the amount and the current time.
            OnlineActionHelper.Gather(Properties.CoreJson.Id, collectTime, resourceTime, resource, GlobalContext.ServerTime.UtcTimestamp, new Action<string>(ActionCallback));
        }
    }

    /// <summary>
    /// Collects a daily reward that the boat brought.
    /// </summary>
    public void Collect(AwardsType type, int amount)
    {
        Menu.AddRecource(type, amount, ScreenPosition, true);
        Menu.Refresh();
    }

    /// <summary>
    /// The boat sails away.
    /// </summary>
    public void Disappear()
    {
        // The action panel is hidden only when it belongs to this boat.
        if (_islands.OnSelectedBuilding == this)
        {
            ToggleActionCanvas(false);
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Takes into the storages what a producer made since its last collection, as far as there is room.
    /// </summary>
    ResourceExpress GatherProduction(out int collectTime, out int resourceTime)
    {
        collectTime = 0;
        resourceTime = 0;
        // Reset first, so a call that gathers nothing reports no overflow.
        capacityoverflow = false;
        UserAllInfo user = NetworkDataAcquisition.LogonUserJson;
        AwardsType type;
        float perHour;
        int stored;
        int capacity;
        // A building produces one resource, the first of gold, wood, stone and iron with a
        // positive hourly rate, raised by the user's gain for that resource.
        if (Properties.GoldPerHour > 0)
        {
            type = AwardsType.Gold;
            perHour = Properties.GoldPerHour * (1 + user.GetGoldGain());
            stored = user.UserBase.Gold;
            capacity = user.UserBase.GoldCapacity;
        }
        else if (Properties.WoodPerHour > 0)
        {
            type = AwardsType.Wood;
            perHour = Properties.WoodPerHour * (1 + user.GetWoodGain());
            stored = user.UserBase.Wood;
            capacity = user.UserBase.WoodCapacity;
        }
        else if (Properties.StonePerHour > 0)
        {
            type = AwardsType.Stone;
            perHour = Properties.StonePerHour * (1 + user.GetStoneGain());
            stored = user.UserBase.Stone;
            capacity = user.UserBase.StoneCapacity;
        }
        else if (Properties.IronPerHour > 0)
        {
            type = AwardsType.Iron;
            perHour = Properties.IronPerHour * (1 + user.GetIronGain());
            stored = user.UserBase.Iron;
            capacity = user.UserBase.IronCapacity;
        }
        else
        {
            // Not a producer: nothing is gathered and both times stay 0.
            return ResourceExpress.Zero;
        }

        FacilityJson json = Properties.CoreJson;
        int now = GlobalContext.ServerTime.UtcTimestamp;
        // Example: 120 per hour and 1800 s since the last collection give 60; with only 40 of room
        // the amount is 40, overflow is set and the collect time moves on by 40 * 3600 / 120 =
        // 1200 s, so the other 600 s of production stay to be gathered later.
        int produced = (int)(perHour * (now - json.LastCollectTime) / 3600f);
        // Clamped at 0 when the storage already holds more than its capacity.
        int amount = Math.Max(0, Math.Min(produced, capacity - stored));
        capacityoverflow = amount < produced;
        resourceTime = capacityoverflow ? (int)(amount * 3600f / perHour) : now - json.LastCollectTime;
        json.LastCollectTime += resourceTime;
        collectTime = json.LastCollectTime;
        AddCollected(type, amount);
        return ResourceOf(type, amount);
    }

    /// <summary>
    /// Collects what the resource bases produced since the boat was last emptied.
    /// </summary>
    void CollectBoat()
    {
        UserAllInfo user = NetworkDataAcquisition.LogonUserJson;
        UserBase userBase = user.UserBase;
        int now = GlobalContext.ServerTime.UtcTimestamp;
        AwardsType type;
        float perHour;
        int last;
        int room;
        // Every boat type other than gold, wood and stone is treated as iron.
        switch (Properties.Type)
        {
            case TypeManager.GoldResourceBoat:
                type = AwardsType.Gold;
                // The rate comes from the islands the user holds, raised by the idol technology
                // gain for that resource.
                perHour = userBase.GoldPerHourFromFreeIslands * (1 + user.GetIdolTechnologyGain(TypeManager.ProductionGold));
                last = userBase.LastCollectGoldBoatTime;
                room = userBase.GoldCapacity - userBase.Gold;
                break;
            case TypeManager.WoodResourceBoat:
                type = AwardsType.Wood;
                perHour = userBase.WoodPerHourFromResourceIslands * (1 + user.GetIdolTechnologyGain(TypeManager.ProductionWood));
                last = userBase.LastCollectWoodBoatTime;
                room = userBase.WoodCapacity - userBase.Wood;
                break;
            case TypeManager.StoneResourceBoat:
                type = AwardsType.Stone;
                perHour = userBase.StonePerHourFromResourceIslands * (1 + user.GetIdolTechnologyGain(TypeManager.ProductionStone));
                last = userBase.LastCollectStoneBoatTime;
                room = userBase.StoneCapacity - userBase.Stone;
                break;
            default:
                type = AwardsType.Iron;
                perHour = userBase.IronPerHourFromResourceIslands * (1 + user.GetIdolTechnologyGain(TypeManager.ProductionIron));
                last = userBase.LastCollectIronBoatTime;
                room = userBase.IronCapacity - userBase.Iron;
                break;
        }

        int produced = (int)(perHour * (now - last) / 3600f);
        int amount = Math.Max(0, Math.Min(produced, room));
        capacityoverflow = amount < produced;
        // As with buildings, a full storage moves the collect time only as far as the amount
        // covers: 60 per hour from time 1000 with room for 30 gives 1000 + 1800 = 2800.
        int collected = capacityoverflow ? last + (int)(amount * 3600f / perHour) : now;
        switch (Properties.Type)
        {
            case TypeManager.GoldResourceBoat:
                userBase.LastCollectGoldBoatTime = collected;
                break;
            case TypeManager.WoodResourceBoat:
                userBase.LastCollectWoodBoatTime = collected;
                break;
            case TypeManager.StoneResourceBoat:
                userBase.LastCollectStoneBoatTime = collected;
                break;
            default:
                userBase.LastCollectIronBoatTime = collected;
                break;
        }
        // The boat times are saved for the user before the amount is added and sent.
        userBase.SaveBoatTimes(user.UserId);
        lastcollectTime = now;
        AddCollected(type, amount);
        OnlineActionHelper.CollectResource(ResourceOf(type, amount), new Action<string>(ActionCallback));
    }

    void AddCollected(AwardsType type, int amount)
    {
        // Awards fly only for a positive amount; the storage warning follows capacityoverflow,
        // which the caller has just set.
        if (amount > 0)
        {
            Menu.AddRecource(type, amount, ScreenPosition, true);
            Menu.Refresh();
        }
        if (capacityoverflow)
        {
            GlobalContext.WaringMessager.NewMessage(DDayLocalization.GetString(string.Format("Upgrade your {0} Storages!", type)), false);
        }
    }

    static ResourceExpress ResourceOf(AwardsType type, int amount)
    {
        // A resource set with the amount in the slot of its type, zero in the others and 0 as the
        // last value.
        return ResourceExpress.From(type == AwardsType.Gold ? amount : 0, type == AwardsType.Wood ? amount : 0,
            type == AwardsType.Stone ? amount : 0, type == AwardsType.Iron ? amount : 0, 0);
    }

    /// <summary>
    /// Removes the tree or stone for gold and gains its wood or stone.
    /// </summary>
    void RemoveNaturalProduct()
    {
        // The headquarters level of the first level entry is required for the removal.
        int required = NetworkDataAcquisition.BuildingsConfigs[Properties.Type].Levels[0].Headquarters;
        if (required > NetworkDataAcquisition.LogonUserJson.Headquarters)
        {
            GlobalContext.WaringMessager.NewMessage(string.Format(DDayLocalization.GetString("Level {0} Headquarters Required"), required), false);
            return;
        }

        FacilityJson json = Properties.CoreJson;
        ResourceExpress oldExpress = ResourceExpress.CurrentResourceExpress;
        ToggleActionCanvas(false);
        ConfirmCanvasController.Confirm(ConfirmAction.RemoveNaturalProducts, Properties.Type, 1, delegate(string result)
        {
            if (!result.StartsWith("1"))
            {
                ToggleActionCanvas(true);
                return;
            }

            // The answer's third and fourth fields are the wood and stone gained.
            string[] values = result.Split('_');
            Menu.AddRecource(AwardsType.Wood, int.Parse(values[2]), ScreenPosition, true);
            Menu.AddRecource(AwardsType.Stone, int.Parse(values[3]), ScreenPosition, true);
            Menu.Refresh();
            // On a resource island the object belongs to the shown user's data and the server gets
            // the gain (current minus old); at home it belongs to the player and the server gets
            // the cost (old minus current) and the number after '#' in the id, so "tree#12" sends
            // 12.
            if (Islands.CurrentLanding == LandingType.Resource)
            {
                NetworkDataAcquisition.ShowUserJson.Buildings.Remove(json);
                OnlineActionHelper.RemoveNaturalResourceFromResourceIsland(ResourceExpress.CurrentResourceExpress - oldExpress);
            }
            else
            {
                NetworkDataAcquisition.LogonUserJson.Buildings.Remove(json);
                OnlineActionHelper.RemoveNaturalResource(int.Parse(json.Id.Substring(json.Id.IndexOf('#') + 1)), oldExpress - ResourceExpress.CurrentResourceExpress, new Action<string>(ActionCallback));
            }
            // The object leaves the island in both cases, after the data and the server were
            // updated.
            _islands.RemoveBuilding(this);
        });
    }

    #endregion

    #region 运兵

    /// <summary>
    /// Opens the troop panels of this landing craft: change or add troops, or choose troops for an empty craft.
    /// </summary>
    public void Reinforce()
    {
        UserTroops troops = NetworkDataAcquisition.LogonUserJson.Troops;
        int index = Properties.LandingCraftIndex;
        // Resources are noted now; ApplyReinforce sends their drop as the cost.
        _reinforceExpress = ResourceExpress.CurrentResourceExpress;
        // A craft with troops ready opens the change panel, an empty one the training panel.
        if (troops.AvailableTroops.ContainsKey(index) && troops.AvailableTroops[index].Amount > 0)
        {
            ShowPanel(ChangeTroopPanel.Instance, "ChangeTroopPanel");
            ChangeTroopPanel.Instance.Load(Properties, ApplyReinforce, ToggleActionCanvas);
        }
        else
        {
            ShowPanel(TrainningTroopPanel.Instance, "TrainningTroopPanel");
            TrainningTroopPanel.Instance.Load(Properties, ToggleActionCanvas, ApplyReinforce);
            if (GlobalContext.Current.ShowLeaderType == LeaderType.BuildArmy || GlobalContext.Current.ShowLeaderType == LeaderType.LoadArmy)
            {
                ActionPanel.Instance.SetActive(true);
                GlobalContext.Current.GoonLeader();
            }
        }
    }

    /// <summary>
    /// Loads the chosen troops, paid in the confirmation, and orders them from the server.
    /// </summary>
    void ApplyReinforce(int type)
    {
        OneKeyApplyReinfoce(Properties, type);
        // The amount sent is read from the training data after OneKeyApplyReinfoce has filled the
        // craft.
        TroopsData training = NetworkDataAcquisition.LogonUserJson.Troops.TrainingTroops[Properties.LandingCraftIndex];
        OnlineActionHelper.CreateForce(new[] { Properties.CoreJson.Id }, new[] { TypeManager.TroopName[type] }, new[] { training.Amount },
            _reinforceExpress - ResourceExpress.CurrentResourceExpress, false, new Action<string>(ActionCallback));
        GlobalContext.Current.UploadDataImmediately(null);
        Menu.Refresh();
        // Turns back on the island gestures that ShowPanel turned off.
        Islands.IslandsGestureDisabled = false;
        ToggleActionCanvas(true);
    }

    /// <summary>
    /// Fills the landing craft with troops of the type (the order is sent by the caller).
    /// </summary>
    public void OneKeyApplyReinfoce(ItemProperties properties, int type)
    {
        // Uses the index and level of the given properties, not necessarily those of this object.
        NetworkDataAcquisition.LogonUserJson.Troops.Reinforce(properties.LandingCraftIndex, properties.Level, type);
        StateChanged(false);
    }

    /// <summary>
    /// All troops in training are ready at once (the order is sent by the caller).
    /// </summary>
    public void OneKeyCompleteAllReinforce(int type)
    {
        NetworkDataAcquisition.LogonUserJson.Troops.CompleteAll(Properties.LandingCraftIndex, Properties.Level);
        NetworkDataAcquisition.LogonUserJson.Version++;
        HideProgress();
        StateChanged(false);
    }

    #endregion

    /// <summary>
    /// Reply of an action sent to the server: an error reloads the game.
    /// </summary>
    internal static void ActionCallback(string content)
    {
        // The reply is handled on the main thread; any ErrorCode other than "0", including a
        // missing one, calls DelayTimeOut.
        Loom.QueueOnMainThread(delegate
        {
            JObject jObject = JObject.Parse(content);
            if ((string)jObject["ErrorCode"] != "0")
            {
                GlobalContext.Current.DelayTimeOut();
            }
        });
    }
}
