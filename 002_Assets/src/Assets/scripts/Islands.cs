using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The island on the main camera of the home and battle scenes: one object with its InteractController for each
/// building, natural resource and ship of the shown user, the grid they stand on, new buildings being placed,
/// the selection and the landing crafts.
/// </summary>
public class Islands : MonoBehaviour
{
    /// <summary>
    /// Cells per side of the island grid.
    /// </summary>
    public const int TableSize = 50;

    public static LandingType CurrentLanding = LandingType.Home;

    /// <summary>
    /// Set while a panel or dialog is open: taps and drags on the island are ignored.
    /// </summary>
    public static bool IslandsGestureDisabled;

    /// <summary>
    /// Whether the island of the current scene has been drawn.
    /// </summary>
    public static bool IsLoad;

    /// <summary>
    /// The attacker's landing crafts and gunboat of the replay to show.
    /// </summary>
    public static List<FacilityJson> ReplayBuildings;

    public static List<InteractController> buildingList = new List<InteractController>();

    /// <summary>
    /// Buildings under construction or being upgraded.
    /// </summary>
    public static List<InteractController> BuildOrUpgradeList = new List<InteractController>();

    public GameObject BuildingLayer;

    public UserAllInfo _logonUser;

    /// <summary>
    /// The grid, TableSize x TableSize cells (x + y * TableSize); 1 where something stands.
    /// </summary>
    public int[] _islandTable;

    /// <summary>
    /// The landing crafts, in the order of their index.
    /// </summary>
    public List<InteractController> LandingCraftList;

    public Dictionary<InteractController, int> TreesShouldHide;

    public List<InteractController> TreesToRevert;

    public InteractController OnSelectedBuilding;

    /// <summary>
    /// A new building being placed, not yet built.
    /// </summary>
    public InteractController OnPendingBuilding;

    /// <summary>
    /// How far, in pixels, a finger may slide from its press and still tap.
    /// </summary>
    const float TapRadius = 10f;

    InteractController _pressed;
    InteractController _dailyRewardBoat;
    Point _grab;
    Vector2 _pressPosition;
    bool _moved;
    bool _gestures;

    public static bool HaveVault
    {
        get { return NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.Any(f => f.Type == TypeManager.Vault && !f.IsBuilding); }
    }

    /// <summary>
    /// The building under construction or upgrade that finishes first.
    /// </summary>
    public InteractController OnBuilding
    {
        get
        {
            InteractController first = null;
            int least = int.MaxValue;
            foreach (InteractController item in BuildOrUpgradeList)
            {
                if (item != null && item.RemainingTime < least)
                {
                    least = item.RemainingTime;
                    first = item;
                }
            }
            return first;
        }
    }

    /// <summary>
    /// Whether some landing craft has room for more of its troops.
    /// </summary>
    public bool CanReinforce
    {
        get
        {
            RemoveNullLanding();
            foreach (InteractController craft in LandingCraftList)
            {
                if (craft.Properties.CoreJson.IsBuilding || craft.Properties.CoreJson.IsUpgrading)
                {
                    continue;
                }
                int index = craft.Properties.LandingCraftIndex;
                if (!_logonUser.Troops.AvailableTroops.ContainsKey(index))
                {
                    continue;
                }
                TroopsData troops = _logonUser.Troops.AvailableTroops[index];
                int own = troops.Amount + (_logonUser.Troops.TrainingTroops.ContainsKey(index) ? _logonUser.Troops.TrainingTroops[index].Amount : 0);
                if (own < _logonUser.Troops.GetCurrentMax(craft.Properties.Level, troops.Type))
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Whether some landing craft is being loaded with troops.
    /// </summary>
    public bool CanReinforceComplete
    {
        get
        {
            RemoveNullLanding();
            return LandingCraftList.Any(craft => !craft.Properties.CoreJson.IsUpgrading && craft.IsReinforce);
        }
    }

    void Awake()
    {
        buildingList = new List<InteractController>();
        BuildOrUpgradeList = new List<InteractController>();
        LandingCraftList = new List<InteractController>();
        TreesShouldHide = new Dictionary<InteractController, int>();
        TreesToRevert = new List<InteractController>();
        _islandTable = new int[TableSize * TableSize];
        _logonUser = NetworkDataAcquisition.LogonUserJson;
        if (BuildingLayer == null)
        {
            BuildingLayer = new GameObject("BuildingLayer");
        }
    }

    void Start()
    {
        IsLoad = false;
        switch (CurrentLanding)
        {
            case LandingType.Home:
                CreateBuildings(_logonUser.Buildings.Facilitys, false);
                CreateBoats();
                break;
            case LandingType.Attack:
            case LandingType.Revenge:
                CreateBuildings(NetworkDataAcquisition.ShowUserJson.Buildings.Facilitys, true);
                CreateShips(_logonUser.Buildings.Facilitys, false);
                break;
            case LandingType.Replay:
                CreateBuildings(NetworkDataAcquisition.ShowUserJson.Buildings.Facilitys, true);
                CreateShips(ReplayBuildings, false);
                break;
            default:
                CreateBuildings(NetworkDataAcquisition.ShowUserJson.Buildings.Facilitys, false);
                break;
        }
        IsLoad = true;

        if (CurrentLanding == LandingType.Home || CurrentLanding == LandingType.Resource || CurrentLanding == LandingType.Detect || CurrentLanding == LandingType.VisitPlayer)
        {
            FingerGestures.OnFingerDown += FingerGestures_OnFingerDown;
            FingerGestures.OnFingerTap += FingerGestures_OnFingerTap;
            _gestures = true;
        }

        if (CurrentLanding == LandingType.Home)
        {
            NetworkDataAcquisition.Progress = 1;
        }
        if (LoadingCloud.Instance != null)
        {
            LoadingCloud.Instance.OpenCloud();
        }
    }

    void OnDestroy()
    {
        if (_gestures)
        {
            FingerGestures.OnFingerDown -= FingerGestures_OnFingerDown;
            FingerGestures.OnFingerTap -= FingerGestures_OnFingerTap;
        }
    }

    void Update()
    {
        if (CurrentLanding == LandingType.Home)
        {
            CreateDailyRewardBoat();
        }
        foreach (InteractController tree in TreesShouldHide.Keys)
        {
            SetAlpha(tree, 0.5f);
        }
        foreach (InteractController tree in TreesToRevert)
        {
            SetAlpha(tree, 1f);
        }

        if (_pressed == null)
        {
            return;
        }
        if (Input.GetMouseButton(0) && !IslandsGestureDisabled)
        {
            Drag();
        }
        else
        {
            EndDrag();
        }
    }

    #region 建筑生成

    /// <summary>
    /// Creates the objects of a building list; the ships, stored without a position, anchor at the free spots nearest to
    /// the shore once the buildings stand. In battle the defender's own ships are left out.
    /// </summary>
    void CreateBuildings(List<FacilityJson> facilitys, bool withoutShips)
    {
        foreach (FacilityJson json in facilitys)
        {
            if (!IsShip(json.Type))
            {
                CreateController(json, 0, false);
            }
        }
        if (!withoutShips)
        {
            CreateShips(facilitys, true);
        }
    }

    /// <summary>
    /// Creates the landing crafts and the gunboat of a building list (in battle, the attacker's, which the battle places).
    /// </summary>
    void CreateShips(List<FacilityJson> facilitys, bool anchor)
    {
        int craftIndex = 0;
        foreach (FacilityJson json in facilitys)
        {
            if (anchor && IsShip(json.Type))
            {
                json.Position = GetRandomPosition(json.Type, Shore);
            }
            if (json.Type == TypeManager.LandingCraft)
            {
                CreateController(json, craftIndex++, false);
            }
            else if (json.Type == TypeManager.Gunboat)
            {
                CreateController(json, 0, false);
            }
        }
    }

    /// <summary>
    /// The landing crafts and the gunboat.
    /// </summary>
    internal static bool IsShip(int type)
    {
        return type == TypeManager.LandingCraft || type == TypeManager.Gunboat;
    }

    /// <summary>
    /// The middle of the west shore, where the ships anchor.
    /// </summary>
    static Point Shore
    {
        get { return new Point(0, TableSize / 2); }
    }

    /// <summary>
    /// The resource boats bring what the resource bases produce; the daily boat brings the VP reward.
    /// </summary>
    void CreateBoats()
    {
        UserBase userBase = _logonUser.UserBase;
        int[] perHour = { userBase.GoldPerHourFromFreeIslands, userBase.WoodPerHourFromResourceIslands, userBase.StonePerHourFromResourceIslands, userBase.IronPerHourFromResourceIslands };
        for (int i = 0; i < perHour.Length; i++)
        {
            if (perHour[i] > 0)
            {
                CreateBoat(TypeManager.BoatList[i], i);
            }
        }
    }

    /// <summary>
    /// The daily boat brings the VP reward once the server has offered it (its dynamic info may come after the island is drawn).
    /// </summary>
    void CreateDailyRewardBoat()
    {
        UserBase userBase = _logonUser.UserBase;
        if (_dailyRewardBoat == null && !userBase.DailyRewardHasGot && userBase.DaliyRewardItemList != null && userBase.DaliyRewardItemList.Count > 0)
        {
            _dailyRewardBoat = CreateBoat(TypeManager.DailyRewardBoat, 4);
        }
    }

    InteractController CreateBoat(int type, int berth)
    {
        var json = new FacilityJson { Id = type.ToString(), Type = type, Level = 1, Position = new Point(berth * 4, -4) };
        return CreateController(json, 0, false);
    }

    InteractController CreateController(FacilityJson json, int landingCraftIndex, bool pending)
    {
        var go = new GameObject(json.Id);
        go.layer = BuildingLayer.layer;
        go.transform.parent = BuildingLayer.transform;
        var controller = go.AddComponent<InteractController>();
        controller.Init(this, json, landingCraftIndex, pending);
        if (!pending)
        {
            Place(controller);
            if (CurrentLanding == LandingType.Home && (json.IsBuilding || json.IsUpgrading))
            {
                BuildOrUpgradeList.Add(controller);
            }
        }
        return controller;
    }

    /// <summary>
    /// A building takes its place on the island.
    /// </summary>
    internal void Place(InteractController controller)
    {
        if (OnPendingBuilding == controller)
        {
            OnPendingBuilding = null;
        }
        Occupy(controller.Properties.CoreJson.Position, controller.Properties.Size, 1);
        buildingList.Add(controller);
        if (controller.Properties.Type == TypeManager.LandingCraft)
        {
            LandingCraftList.Add(controller);
            LandingCraftList.Sort((a, b) => a.Properties.LandingCraftIndex.CompareTo(b.Properties.LandingCraftIndex));
        }
    }

    /// <summary>
    /// A building, resource or pending building leaves the island.
    /// </summary>
    internal void RemoveBuilding(InteractController controller)
    {
        if (OnSelectedBuilding == controller)
        {
            Deselect();
        }
        if (OnPendingBuilding == controller)
        {
            OnPendingBuilding = null;
        }
        else
        {
            Occupy(controller.Properties.CoreJson.Position, controller.Properties.Size, 0);
        }
        if (_pressed == controller)
        {
            _pressed = null;
        }
        buildingList.Remove(controller);
        BuildOrUpgradeList.Remove(controller);
        LandingCraftList.Remove(controller);
        TreesShouldHide.Remove(controller);
        TreesToRevert.Remove(controller);
        Destroy(controller.gameObject);
    }

    /// <summary>
    /// Starts placing a new building of the given type.
    /// </summary>
    public void CreateBuilding(int type)
    {
        CancelBuilding();
        var json = new FacilityJson
        {
            Id = NewObjectId(type),
            Type = type,
            Level = 1,
            Position = GetRandomPosition(type, IsShip(type) ? Shore : new Point(TableSize / 2, TableSize / 2))
        };
        int landingCraftIndex = _logonUser.Buildings.Facilitys.Count(f => f.Type == TypeManager.LandingCraft);
        OnPendingBuilding = CreateController(json, type == TypeManager.LandingCraft ? landingCraftIndex : 0, true);
        OnSelectedBuilding = OnPendingBuilding;
        OnPendingBuilding.ToggleActionCanvas(true);
    }

    string NewObjectId(int type)
    {
        string name = TypeManager.TypeToServerName[type];
        int index = 1;
        while (_logonUser.Buildings.Facilitys.Any(f => f.Id == name + "#" + index))
        {
            index++;
        }
        return name + "#" + index;
    }

    /// <summary>
    /// Gives up the building being placed and the selection.
    /// </summary>
    public void CancelBuilding()
    {
        if (OnPendingBuilding != null)
        {
            OnPendingBuilding.CancelBuild(false);
        }
        Deselect();
    }

    /// <summary>
    /// A building left the construction or upgrade, completed or cancelled.
    /// </summary>
    public static void Cancle_Complete(InteractController item)
    {
        BuildOrUpgradeList.Remove(item);
        item.StateChanged(true);
    }

    #endregion

    #region 网格

    /// <summary>
    /// The free spot nearest to the center where a building of this type fits.
    /// </summary>
    public Point GetRandomPosition(int type, Point center)
    {
        int size = NetworkDataAcquisition.BuildingsConfigs[type].Size;
        for (int radius = 0; radius < TableSize; radius++)
        {
            for (int y = center.Y - radius; y <= center.Y + radius; y++)
            {
                for (int x = center.X - radius; x <= center.X + radius; x++)
                {
                    if (Math.Max(Math.Abs(x - center.X), Math.Abs(y - center.Y)) != radius)
                    {
                        continue;
                    }
                    var point = new Point(x, y);
                    if (CanPlace(point, size))
                    {
                        return point;
                    }
                }
            }
        }
        return center;
    }

    /// <summary>
    /// Whether a building of this size fits on the grid at the point.
    /// </summary>
    public bool CanPlace(Point point, int size)
    {
        for (int y = point.Y; y < point.Y + size; y++)
        {
            for (int x = point.X; x < point.X + size; x++)
            {
                if (x < 0 || y < 0 || x >= TableSize || y >= TableSize || _islandTable[x + y * TableSize] != 0)
                {
                    return false;
                }
            }
        }
        return true;
    }

    void Occupy(Point point, int size, int value)
    {
        for (int y = point.Y; y < point.Y + size; y++)
        {
            for (int x = point.X; x < point.X + size; x++)
            {
                if (x >= 0 && y >= 0 && x < TableSize && y < TableSize)
                {
                    _islandTable[x + y * TableSize] = value;
                }
            }
        }
    }

    #endregion

    #region 选择

    internal void SetSelected(InteractController controller)
    {
        if (OnSelectedBuilding != null && OnSelectedBuilding != controller)
        {
            OnSelectedBuilding.Unselect();
        }
        OnSelectedBuilding = controller;
    }

    void Deselect()
    {
        if (OnSelectedBuilding != null)
        {
            OnSelectedBuilding.Unselect();
            OnSelectedBuilding = null;
        }
        if (ActionPanel.Instance != null)
        {
            ActionPanel.Instance.SetActive(false);
        }
    }

    /// <summary>
    /// Shows or hides the action panel of the selected building.
    /// </summary>
    public void ShowActionCanvas(bool show)
    {
        if (OnSelectedBuilding != null)
        {
            OnSelectedBuilding.ToggleActionCanvas(show);
        }
        else if (!show && ActionPanel.Instance != null)
        {
            ActionPanel.Instance.SetActive(false);
        }
    }

    /// <summary>
    /// Marks the buildings that can be upgraded with what the player has now.
    /// </summary>
    public static void ShowUpgrade()
    {
        foreach (InteractController building in buildingList)
        {
            if (building != null)
            {
                building.ShowUpgradeTip();
            }
        }
    }

    public void RemoveNullLanding()
    {
        LandingCraftList.RemoveAll(craft => craft == null);
    }

    InteractController Pick(Vector2 screenPosition)
    {
        foreach (RaycastHit hit in Physics.RaycastAll(Camera.main.ScreenPointToRay(screenPosition)))
        {
            InteractController controller = hit.collider.GetComponentInParent<InteractController>();
            if (controller != null && (controller == OnPendingBuilding || buildingList.Contains(controller)))
            {
                return controller;
            }
        }
        return null;
    }

    void FingerGestures_OnFingerTap(int fingerIndex, Vector2 fingerPos)
    {
        if (IslandsGestureDisabled || _moved)
        {
            return;
        }

        if (OnPendingBuilding != null)
        {
            return;
        }
        InteractController controller = Pick(fingerPos);
        if (controller == null)
        {
            Deselect();
        }
        else
        {
            controller.Select(false, true);
        }
    }

    #endregion

    #region 移动

    void FingerGestures_OnFingerDown(int fingerIndex, Vector2 fingerPos)
    {
        _moved = false;
        if (IslandsGestureDisabled || CurrentLanding != LandingType.Home)
        {
            return;
        }
        InteractController controller = Pick(fingerPos);
        if (controller != null && controller.Properties.Moveable && (controller == OnPendingBuilding || controller == OnSelectedBuilding))
        {
            _pressed = controller;
            _pressPosition = fingerPos;
            CellUnder(fingerPos, out _grab);
            _grab = new Point(_grab.X - controller.GridPoint.X, _grab.Y - controller.GridPoint.Y);
        }
    }

    /// <summary>
    /// The cell under the screen position on the ground of the pressed building; false when the ray misses the ground.
    /// </summary>
    bool CellUnder(Vector3 screenPosition, out Point cell)
    {
        var ray = Camera.main.ScreenPointToRay(screenPosition);
        var ground = new Plane(Vector3.up, _pressed.transform.position);
        float distance;
        cell = new Point();
        if (!ground.Raycast(ray, out distance))
        {
            return false;
        }
        cell = Helper.ConvertPositionToPoint(ray.GetPoint(distance));
        return true;
    }

    /// <summary>
    /// Moves the pressed building with the finger, keeping the cell it was taken by under the finger, once the finger
    /// has gone past the tap radius.
    /// </summary>
    void Drag()
    {
        Point cell;
        if ((!_moved && Vector2.Distance(_pressPosition, Input.mousePosition) <= TapRadius) || !CellUnder(Input.mousePosition, out cell))
        {
            return;
        }
        Point point = new Point(cell.X - _grab.X, cell.Y - _grab.Y);
        if (point == _pressed.GridPoint)
        {
            return;
        }
        if (!_moved)
        {
            _moved = true;
            if (_pressed != OnPendingBuilding)
            {
                Occupy(_pressed.Properties.CoreJson.Position, _pressed.Properties.Size, 0);
                _pressed.ToggleActionCanvas(false);
            }
        }
        _pressed.MoveTo(point);
    }

    void EndDrag()
    {
        InteractController controller = _pressed;
        _pressed = null;
        if (!_moved || controller == OnPendingBuilding)
        {
            return;
        }

        FacilityJson json = controller.Properties.CoreJson;
        if (controller.ValidPostion)
        {
            json.Position = controller.GridPoint;
            _logonUser.Buildings.Move();
            OnlineActionHelper.Move(json.Id, json.Position, new Action<string>(InteractController.ActionCallback));
        }
        else
        {
            controller.MoveTo(json.Position);
        }
        Occupy(json.Position, controller.Properties.Size, 1);
        controller.ToggleActionCanvas(true);
    }

    #endregion

    static void SetAlpha(InteractController tree, float alpha)
    {
        if (tree == null)
        {
            return;
        }
        foreach (SpriteRenderer sprite in tree.GetComponentsInChildren<SpriteRenderer>())
        {
            Color color = sprite.color;
            color.a = alpha;
            sprite.color = color;
        }
    }
}
