/*
 * Runs the world-map scene. On start it tops up diamond points, then draws every island from the
 * logged-in user's MapIslandsInfos records; each owner and base type gets its own Draw method,
 * which switches child art on or off and places an IslandsUI label. FingerGestures callbacks pan
 * and zoom the orthographic main camera within fixed bounds. A tap raycasts to an island, and
 * CheckSelection opens the matching WorldMapUIPanel popup. Button handlers scout, attack, land or
 * swap opponents through OnlineActionHelper and NetworkDataAcquisition; their callbacks run on the
 * main thread via Loom, update the shared island records and the static LoadingCloud, AttackScene
 * and Islands fields, then load the LoadingCloud scene. State shared across calls lives in
 * GlobalContext.Current and in the _islandIds queue of islands waiting for a server refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using VelveNo.DDay.DataModels;
using GameServer;
using GameServer.DataObjects;
using GameServer.Network;
using GameServer.Requests;
using GameServer.Responses;

/// <summary>
/// 用于控制世界地图场景的控制器
/// </summary>
public partial class WorldSceneController : MonoBehaviour
{
    /// <summary>
    /// 摄像机移动速度
    /// </summary>
    public float tempOceanMove = 20f;
    /// <summary>
    /// 触控板放缩灵敏度
    /// </summary>
    private float FovSensitivity = 0.01f;
    /// <summary>
    /// 触控板摄像机惯性移动灵敏度（越大越小）
    /// </summary>
    private float InertiaSensitivity = 12f;
    /// <summary>
    /// 触控板移动灵敏度
    /// </summary>
    private float CameraSensitivity = -0.008f;
    /// <summary>
    /// 摄像机最小X偏移
    /// </summary>
    private float CameraMinX = -10f;
    /// <summary>
    /// 摄像机最大X偏移
    /// </summary>
    private float CameraMaxX = 10f;
    /// <summary>
    /// 摄像机最小Y偏移
    /// </summary>
    private float CameraMinY = -7.5f;
    /// <summary>
    /// 摄像机最大Y偏移
    /// </summary>
    private float CameraMaxY = 9.7f;
    /// <summary>
    /// 摄像机最小视野
    /// </summary>
    private float MinFieldOfView = 0.8f;
    /// <summary>
    /// 摄像机最大视野
    /// </summary>
    private float MaxFieldOfView = 2f;
    /// <summary>
    /// 摄像机焦点移动速度
    /// </summary>
    private float CameraMove = 12f;
    /// <summary>
    /// 地图是否可以移动
    /// </summary>
    private bool _moveMap;
    private Vector3 _deltaPos;
    /// <summary>
    /// Start copies the main camera's local position here, forces z to -1 and writes it back.
    /// </summary>
    private Vector3 _excamPos;

    /// <summary>
    /// Radar level copied from the logged-in user when the scene starts. The drawing and selection
    /// code reads NetworkDataAcquisition.LogonUserJson.Radar directly each time.
    /// </summary>
    private int _radarLevel;

    public Sprite BaseBoss;
    public Sprite BaseDoctor;
    public Sprite BaseFree;
    public Sprite BaseIron;
    public Sprite BaseMine;
    public Sprite BaseOthers;
    public Sprite BaseStone;
    public Sprite BaseWood;
    public Sprite LogBaseSucess;
    public Sprite LogBaseFail;
    public Sprite LogResourceSucess;
    public Sprite LogResourceFail;

    /// <summary>
    /// ManulDrawMap destroys every child of this layer before it calls DrawMap again.
    /// </summary>
    public GameObject IslandsLayer;

    public GameObject PopupBoss;
    public GameObject PopupEnemyNoScout;
    public GameObject PopupEnemyOtherPlayer;
    public GameObject PopupEnemyOtherPlayerNoScout;
    public GameObject PopupEnemyScout;
    public GameObject PopupResource;
    public GameObject PopupResourceIsland;
    public GameObject PopupUnlock;
    /// <summary>
    /// 右键菜单
    /// </summary>
    public GameObject PopupBase;
    public GameObject PopupFree;

    public GameObject ButtonLog;
    public GameObject LogCanvas;
    public GameObject LogBoxBg;
    public Transform LogBox;
    /// <summary>
    /// ShowLog picks one of these log objects by type index and places it at a fixed world point
    /// converted to screen space.
    /// </summary>
    public GameObject DailyLog;
    public GameObject LostVillage;
    public GameObject LostVillageOther;
    public GameObject AttackLog;
    public GameObject AttackLogNoArmy;
    public GameObject AttackGotRewardLog;
    public GameObject DefenseLog;
    public GameObject DefenseLogNoArmy;
    public GameObject DefenseGotRewardLog;

    public Sprite ResourceNPC;
    public Sprite ResourceUser;
    public Sprite ResourceSteel;
    public Sprite ResourceStone;
    public Sprite ResourceWood;
    public Sprite ResourceGold;

    /// <summary>
    /// Holds the first diamond point collected in this scene. CheckSelection compares a newly
    /// tapped diamond point against it to decide whether to play the flying-diamond effect.
    /// </summary>
    private GameObject _lastDiamondPoint;
    /// <summary>
    /// 地图中被选中的物体
    /// </summary>
    public GameObject Selection;
    /// <summary>
    /// 主UI
    /// </summary>
    public GameObject UICanvas;
    /// <summary>
    /// 刷新状态
    /// </summary>
    public GameObject RefreshStatusNoScout;
    public GameObject RefreshStatus;
    private Text refreshStatus_Diamond;
    private Text refreshStatus_Time;
    /// <summary>
    /// The island record most recently passed to WorldMapUIPanel.ShowOtherNoScout for an unscouted
    /// other-player island.
    /// </summary>
    private MapIslandsInfo baseOnIslandUser;

    /// <summary>
    /// Start maps six troop type ids onto indices 0 to 5 of this array. It must therefore hold at
    /// least six sprites, or Start throws before the map is drawn.
    /// </summary>
    public Sprite[] ArmyIcon;
    /// <summary>
    /// _lastDelta holds the most recent drag delta and is reset to zero on every finger down.
    /// OnFingerDragEnd copies it into _delta, so a drag with no movement leaves _delta at zero.
    /// </summary>
    private Vector2 _lastDelta;
    private Vector2 _delta;
    /// <summary>
    /// 兵种缩略图
    /// </summary>
    private Dictionary<int, Sprite> ArmySprites;
    /// <summary>
    /// Ids of diamond-point islands already collected in this scene. A second tap on the same id
    /// returns early, so the reward is never claimed twice before the map is redrawn.
    /// </summary>
    private List<string> DimaondList = new List<string>();
    /// <summary>
    /// Set by OnReplay and cleared by ReplayCallback, so only one replay download runs at a time.
    /// </summary>
    private bool isDownloadReplay = false;

    /// <summary>
    /// DrawMap replaces this with a new empty dictionary each time it runs.
    /// </summary>
    private Dictionary<Vector3, string> _islandPositions;
    private GameObject _targetisland;
    /// <summary>
    /// Lazily built list of every DiamondPoint record. AddDiamondToChest builds it once and reuses
    /// it for the rest of the controller's life, so records added later are not picked up.
    /// </summary>
    private List<MapIslandsInfo> _allDiamondPoint;
    /// <summary>
    /// FIFO of island ids waiting for a server refresh. ChangePlayer and RefreshResourceIsland
    /// append to it; the response handlers remove either index 0 or the matching id. While the last
    /// selected island is in this list, CheckSelection passes change = false to the popups.
    /// </summary>
    private List<string> _islandIds;
    /// <summary>
    /// ShowLog cases 1 and 6 read this island's local position, so it must be assigned before
    /// either log type is shown.
    /// </summary>
    private GameObject _currentIsland;
    private GameObject _currentLog;
    private int DrawLevel = 20;

    private void Start()
    {
        // Troop type ids map to ArmyIcon by position. GetArmySpace uses the same six ids to give
        // each troop's capacity.
        ArmySprites = new Dictionary<int, Sprite>()
        {
                {2000001,ArmyIcon[0] },
                {2000002,ArmyIcon[1] },
                {2000003,ArmyIcon[2] },
                {2000004,ArmyIcon[3] },
                {2000005,ArmyIcon[4] },
                {2000006,ArmyIcon[5] }
        };
        // The map can move by default. The guide checks further down may turn this off, and the
        // drag and pinch handlers then return without moving the camera.
        _moveMap = true;

        _radarLevel = NetworkDataAcquisition.LogonUserJson.Radar;

        // Runs before DrawMap so that any DiamondReward values it assigns are already set when
        // DrawIslandInfo decides whether each diamond point is visible.
        RefreshDiamondChest();
        DrawMap();

        _excamPos = Camera.main.transform.localPosition;
        _excamPos.z = -1f;
        Camera.main.transform.localPosition = _excamPos;

        // The home island is found by hierarchy path rather than from a record, so its
        // IslandInfoModel gets a null islandsInfo. OnButtonAttackClick handles that case by
        // looking the record up by object name. If the path is missing, Find returns null and
        // Start throws here.
        Transform target = GameObject.Find("AllBaseID/PlayerBase/Island_1").transform;
        IslandInfoModel isim = target.gameObject.AddComponent<IslandInfoModel>();
        isim.islandsInfo = null;
        isim.Init();

        // The island's world position goes to screen space through the main camera, then back to
        // world space through the UI camera with z zeroed. This keeps the label over the island on
        // the UI layer. Every Draw method below uses the same conversion.
        Vector3 uiposition = Camera.main.WorldToScreenPoint(target.position);
        uiposition.z = 0f;
        uiposition = UICamera.mainCamera.ScreenToWorldPoint(uiposition);
        GameObject ui = Instantiate(Resources.Load<GameObject>("Prefabs/IslandsUI/UserUI"), uiposition, Quaternion.identity) as GameObject;
        ui.name = "Island_1_UI";
        ui.transform.parent = IslandRoot.Instance.transform;
        ui.transform.localScale = Vector3.one;
        ui.transform.position = uiposition;
        IslandsUI itim = ui.GetComponent<IslandsUI>();
        itim.Init(target, DDayLocalization.GetString("YOU"), NetworkDataAcquisition.LogonUserJson.UserBase.Level);
        itim.worldSceneController = this;
        isim.islandsUi = itim;

        // LastSelectIsland stores a GameObject name, so the camera refocuses only if an object
        // with that name still exists in the scene.
        GameObject lastisland = GameObject.Find(GlobalContext.LastSelectIsland);
        if (lastisland != null)
        {
            CameraOperation.Instance.FocusObject(lastisland);
        }

        // The flag is cleared before the coroutine starts, so the fireworks play only once per
        // conquest. The rate prompt appears only for players who have not rated yet, and only when
        // the conquered island is a resource type.
        if (GlobalContext.Current.CurrentSelectedBaseUser != null && GlobalContext.Current.showFairworks)
        {
            GlobalContext.Current.showFairworks = false;
            StartCoroutine(IslandLiberation());

            if (!NetworkDataAcquisition.LogonUserJson.UserBase.RateUs)
            {
                if (GlobalContext.IslandIsResource(GlobalContext.Current.CurrentSelectedBaseUser.BaseType))
                {
                    Instantiate(Resources.Load("Prefabs/New/RateCanvas"));
                    RatePanel.Instance.SetDisPanel(true);
                }
            }
        }

        // The guide display is reset to None before the CheckBattleGuide calls below.
        GlobalContext.Current.ShowLeaderType = LeaderType.None;

        if (AttackScene.UpdateStringList != null)
        {
            AttackScene.UpdateStringList.Clear();
        }

        if (WorldMapUIPanel.Instance != null)
        {
            WorldMapUIPanel.Instance.ClearUI();
        }

        // During LeadWar step 2 or LeadBackIsland step 0 the map is locked. Taps are still
        // filtered separately by ShowLeaderType in FingerGestures_OnFingerTap.
        if (GlobalContext.Current.CheckBattleGuide(LeaderType.LeadWar, 2))
        {
            _moveMap = false;
        }
        if (GlobalContext.Current.CheckBattleGuide(LeaderType.LeadBackIsland, 0))
        {
            _moveMap = false;
        }

        // Puts the selection ring on the last selected island, or on Island_1 if that object is
        // gone.
        SetCircelToIsland();
        AudioManager.Current.PlayMusic("Audio/home_music", 0.3f, true);

        isDownloadReplay = false;

        // Opens the loading cloud only after drawing, camera placement and label creation are
        // done.
        LoadingCloud.Instance.OpenCloud();
    }

    private void CheckActiveLogBox()
    {
        

    }

    /// <summary>
    /// Creates WorldUIPanel through DynamicPanelController if it does not exist, then asks it to
    /// check for new messages. OnButtonCloseLogClick calls this after clearing the isNew flags, so
    /// any badge reflects the logs just read.
    /// </summary>
    private void CheckNewMessage()
    {

        if (WorldUIPanel.Instance == null)
        {
            DynamicPanelController.Instance.CreatePanel("WorldUIPanel", CommonRoot.Instance.transform);
        }

        WorldUIPanel.Instance.CheckNewMessage();
    }

    private IEnumerator IslandLiberation()
    {
        // Waits 1.5 seconds, then starts five bursts at 0, 0.5, 1.0, 1.5 and 2.0 seconds. Nothing
        // plays when _targetisland is null.
        yield return new UnityEngine.WaitForSeconds(1.5f);
        if (_targetisland != null)
        {
            for (int mm = 0; mm < 5; mm ++)
            {
                StartCoroutine(IslandLiberationEffect(0.5f * mm));
            }
        }
    }

    private IEnumerator IslandLiberationEffect(float delaytime)
    {
        // Each burst plays firework sound 1, 2 or 3 (the integer Random.Range excludes its upper
        // bound). It spawns the effect as a child of the target island at local (0, 0.5, -20),
        // scaled by 1.5, and destroys it after one second.
        yield return new UnityEngine.WaitForSeconds(delaytime);
        int index = UnityEngine.Random.Range(1, 4);
        AudioManager.Current.PlaySound("Audio/WorldMapScene/firework_0" + index);
        GameObject _fireEffect = Instantiate(Resources.Load<GameObject>("Prefabs/Effects/shengliyanhua"), Vector3.zero, Quaternion.identity) as GameObject;
        _fireEffect.transform.parent = _targetisland.transform;
        _fireEffect.transform.localPosition = new Vector3(0, 0.5f, -20);
        _fireEffect.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        Destroy(_fireEffect, 1);
    }

    private void SetTextOutline(Transform transform, float move, float depth = 0.1f)
    {
    }

    private void Update()
    {
        // Escape does exactly one thing per press: it closes the DiamondWorkerCanvas if that is
        // open, otherwise it calls the menu's map-button handler. It does nothing when no Menu
        // exists.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Menu menu = FindObjectOfType<Menu>();
            if (menu != null)
            {
                if (menu.DiamondWorkerCanvas.activeSelf == true)
                {
                    menu.DiamondWorkerCanvas.SetActive(false);
                }
                else
                {
                    menu.OnButtonMapClick();
                }
            }
        }
        UpgradeTime();
    }

    private void UpgradeTime()
    {
    }

    public void CreateDiamodFly(int count, Vector3 position, int metal, GameObject target)
    {
        // The position argument is in screen coordinates; callers pass
        // Camera.main.WorldToScreenPoint of the island. The label is spawned there and then moved
        // to the matching world point.
        GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/worldmapisland/DiamondCount"),
            (position), Quaternion.identity);
        (go.transform.GetComponent<TextMesh>()).text = string.Format(DDayLocalization.GetString("{0} Diamonds!"), count);
        go.transform.localScale = Vector3.one;
        // Converts back to world space and pulls the label one unit toward the camera on z so it
        // draws in front of the island.
        go.transform.position = Camera.main.ScreenToWorldPoint(position) + new Vector3(0, 0, -1);
        go.transform.localRotation = Quaternion.identity;


        SetTextOutline(go.transform, 0.1f, 1f);

        // This table travels to DestroyObj on the GlobalContext object when the tween completes,
        // carrying the label and both reward counts.
        Hashtable ht = new Hashtable();
        ht.Add("gameObject", go);
        ht.Add("metalcount", metal);
        ht.Add("diamondcount", count);

        // The label rises 0.2 world units over two seconds before DestroyObj runs.
        iTween.MoveTo(go, iTween.Hash("position", go.transform.position + new Vector3(0, 0.2f, 0),
                                      "time", 2f,
                                      "oncomplete", "DestroyObj",
                                      "oncompletetarget", GameObject.Find("GlobalContext"),
                                      "oncompleteparams", ht));



        // Reports the collected diamonds to tracking as a negative cost, then lets UserInfoPanel
        // animate the diamonds and medals toward the target.
        TrackingHelper.DiamondCost("23", -count);
        UserInfoPanel.Instance.DiamondFly(position, count, metal, target);
    }
    /// <summary>
    /// 射线拣选
    /// </summary>
    private GameObject PickObject(Vector2 screenPos)
    {
        // Returns the first collider hit by a 3D physics ray through the screen point, or null
        // when nothing is hit.
        Ray ray = Camera.main.ScreenPointToRay(screenPos);
        RaycastHit hitInfo;
        if (Physics.Raycast(ray, out hitInfo))
            return hitInfo.collider.gameObject;
        return null;
    }
    /// <summary>
    /// 清空Popup
    /// </summary>
    public void ClearUI()
    {
        if (WorldMapUIPanel.Instance != null)
        {
            WorldMapUIPanel.Instance.ClearUI();
        }
    }
    /// <summary>
    /// 添加选中海岛的圆环
    /// </summary>
    public void SetCircelToIsland()
    {
        // First hides the ring on the current Selection, then shows Body/Icon_Ring on the last
        // selected island, falling back to Island_1. At least one of those objects must exist. A
        // missing ring child is ignored.
        CancelCircelToIsland();
        GameObject target = GameObject.Find(GlobalContext.LastSelectIsland);
        if (target == null)
        {
            target = GameObject.Find("Island_1");
        }
        Transform ring1 = target.transform.Find("Body/Icon_Ring");
        if (ring1 != null)
        {
            ring1.gameObject.SetActive(true);
        }
    }

    public void CancelLastCircelToIsland()
    {
        // Hides the ring on the island named by LastSelectIsland. It does nothing for an empty
        // name or a missing object. SetSelection calls this because CancelCircelToIsland only
        // clears the ring on Selection, which may be a different object.
        if (string.IsNullOrEmpty(GlobalContext.LastSelectIsland))
            return;

        GameObject target = GameObject.Find(GlobalContext.LastSelectIsland);
        if (target == null)
            return;

        Transform ring1 = target.transform.Find("Body/Icon_Ring");
        if (ring1 != null)
        {
            ring1.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// 取消选中海岛的圆环
    /// </summary>
    public void CancelCircelToIsland()
    {
        // Does nothing while nothing is selected.
        if (Selection == null)
            return;
        Transform ring1 = Selection.transform.Find("Body/Icon_Ring");
        if (ring1)
        {
            ring1.gameObject.SetActive(false);
        }
    }


    void OnEnable()
    {
    }

    void OnDisable()
    {
        // Releases assets no longer referenced and forces a garbage collection when the controller
        // is disabled, which happens as the scene unloads.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    #region FingerGesturesEvent
    /// <summary>
    /// 触控事件，注册于FingerGestures的Finger_Down事件
    /// </summary>
    private void OnFingerDown(int fingerIndex, Vector2 fingerPos)
    {
        // Clearing here means a touch that ends without any drag movement leaves no stale delta
        // for OnFingerDragEnd to copy.
        _lastDelta = Vector2.zero;
    }

    /// <summary>
    /// 抬起事件，注册于FingerGestures的Finger_Up事件
    /// </summary>
    private void OnFingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown)
    {
    }

    /// <summary>
    /// 拖拽开始
    /// </summary>
    private void OnFingerDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos)
    {
        // A drag that starts over UI with a selected UI object is ignored. _dragging then stays
        // false, so OnFingerDragMove ignores the rest of that drag.
        if (EventSystem.current.IsPointerOverGameObject() && EventSystem.current.currentSelectedGameObject)
        {
            return;
        }
        // Any open popup closes as soon as panning starts.
        _dragging = true;
        ClearUI();
    }
    /// <summary>
    /// 拖拽结束
    /// </summary>
    private void OnFingerDragEnd(int fingerIndex, Vector2 fingerPos)
    {
        // Keeps the last move delta of the finished drag and ends the drag state, so later move
        // events do nothing until the next drag begins.
        _delta = _lastDelta;
        _dragging = false;
    }
    /// <summary>
    /// 摄像机移动
    /// </summary>
    public void MapMove(Vector2 delta)
    {
        // The pan step scales with zoom: the factor is orthographicSize / MaxFieldOfView, from 0.4
        // fully zoomed in to 1 fully out. Because the sensitivity is negative, the camera moves
        // against the finger and the map follows it. Example: at size 1, delta.x = 100 gives 100 *
        // -0.008 * 0.5 = -0.4. x is clamped to -10..10, y to -7.5..9.7, and z is always set to
        // -20.
        var tempPos = Camera.main.transform.localPosition;

        //缩放移动倍率(值越大，移动的越多(像素平均加的越多))
        var value = Camera.main.orthographicSize / MaxFieldOfView;
        //向左右移動 x+ delta.x * 比率 * 倍率
        float x = Mathf.Clamp(Camera.main.transform.localPosition.x + delta.x * CameraSensitivity * value, CameraMinX, CameraMaxX);
        //向上下移動 z+ delta.y * 比率 * 倍率
        float y = Mathf.Clamp(Camera.main.transform.localPosition.y + delta.y * CameraSensitivity * value, CameraMinY, CameraMaxY);
        Camera.main.transform.localPosition = new Vector3(x, y, -20);
        if (tempPos != new Vector3(x, y, -20))
        {
        }
    }

    /// <summary>
    /// 拖拽触发，非绝对移动的敏感度需要乘以触发时移动大小
    /// </summary>
    private void OnFingerDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)
    {
        // Panning needs both an unlocked map and a drag that began outside the blocked UI case.
        if (!_moveMap)
            return;
        if (!_dragging)
            return;

        MapMove(delta);
        _lastDelta = delta;
    }
    /// <summary>
    /// 双指同时下压
    /// </summary>
    private void FingerGestures_OnPinchBegin(Vector2 fingerPos1, Vector2 fingerPos2)
    {
        // Sets the pinch state and closes popups. The pinch move handler only zooms while this
        // state is set.
        _pinching = true;
        ClearUI();
    }

    /// <summary>
    /// 双指同时抬起或一指抬起
    /// </summary>
    private void FingerGestures_OnPinchEnd(Vector2 fingerPos1, Vector2 fingerPos2)
    {
        // Clears the pinch state, so later pinch move events stop zooming.
        if (_pinching == true)
        {
            _pinching = false;
        }
    }
    /// <summary>
    /// 移动距离大于0且为双指操作则放大或缩小
    /// </summary>
    private void FingerGestures_OnPinchMove(Vector2 fingerPos1, Vector2 fingerPos2, float delta)
    {
        // A positive delta from spreading the fingers shrinks orthographicSize, which zooms in.
        // The result is clamped to 0.8..2. Example: size 1.5 and delta 20 give 1.5 - 0.2 = 1.3.
        if (!_moveMap)
            return;
        if (_pinching)
        {
            Camera.main.orthographicSize = Mathf.Clamp(Camera.main.orthographicSize - delta * FovSensitivity, MinFieldOfView, MaxFieldOfView);
        }
    }
    #endregion

    private bool _dragging;
    private bool _pinching = false;
    private bool _cantTap;
    private bool _isZoomIn = false;
    /// <summary>
    /// 筛选UI触发
    /// </summary>
    public virtual void FingerGestures_OnFingerTap(int fingerIndex, Vector2 fingerPos)
    {
        // The filters run in this order. During LeadBackIsland every tap is ignored. Outside
        // LeadWar, a tap is ignored when the EventSystem is missing or disabled, when the pointer
        // is over UI, or when a UI object is selected. During LeadWar these UI checks are skipped.
        if (GlobalContext.Current.ShowLeaderType == LeaderType.LeadBackIsland)
        {
            return;
        }

        if (GlobalContext.Current.ShowLeaderType != LeaderType.LeadWar)
        {
            if (EventSystem.current == null || !EventSystem.current.enabled || EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }
        }

        if (GlobalContext.Current.ShowLeaderType != LeaderType.LeadWar && (EventSystem.current != null) && EventSystem.current.currentSelectedGameObject != null)
        {
            return;
        }

        //ToNextIsland接口推手机冲击摄像机使地图大小变化导致射线丢失问题
        if (_cantTap)
        {
            return;
        }

        ClearUI();
        // The raycast may hit a child object named "collider" (any letter case). The loop climbs
        // the parent chain until it reaches the first ancestor with another name, and that
        // ancestor becomes the selection.
        Selection = PickObject(fingerPos);
        if (Selection)
        {
            while (Selection.name.ToLower() == "collider")
                Selection = Selection.transform.parent.gameObject;
        }
        else
        {
            return;
        }

        // In the LeadWar guide only a hit whose parent name contains Island_124 counts. It
        // advances the guide, glides the camera to the parent over one second, records the island
        // as NPC target and selected base, and loads AttackScene through the cloud. Any other tap
        // does nothing.
        if (GlobalContext.Current.ShowLeaderType == LeaderType.LeadWar)
        {
            if (Selection.transform.parent && Selection.transform.parent.name.Contains("Island_124"))
            {
                GlobalContext.Current.GoonLeader();
                ClearUI();
                GlobalContext.Current.WorldMapCameraPosition = new Vector3(Selection.transform.parent.localPosition.x, Selection.transform.parent.localPosition.y, -20);
                iTween.MoveTo(Camera.main.gameObject, GlobalContext.Current.WorldMapCameraPosition, 1f);
                ZoomIn();
                IslandInfoModel currentIsland = Selection.GetComponent<IslandInfoModel>();
                AttackScene.NPCID = currentIsland.JsonFilename;
                GlobalContext.Current.CurrentSelectedBaseUser = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.FirstOrDefault(c => c.IslandId == currentIsland.islandsInfo.IslandId);
                GlobalContext.Current.IsIsland = false;
                WaitLoadingCloud("AttackScene");
                return;
            }
            else
            {
                return;
            }
        }

        // Every accepted tap also closes the log box and turns map movement back on.
        OnButtonCloseLogClick();

        // A tapped cloud fades to a light blue tint over half a second.
        if (Selection && Selection.name.Contains("cloud"))
        {
            iTween.ColorTo(Selection, new Color32(206, 238, 255, 255), 0.5f);
        }

        AudioManager.Current.PlayButtonClickSound();

        CheckSelection();
    }

    public void SetSelection(GameObject selection)
    {
        CancelLastCircelToIsland();
        Selection = selection;
        CheckSelection();
    }

    public void CheckSelection()
    {
        // Here the LeadWar guide checks the selection's own name, not its parent's. It starts the
        // guided combat through the server with zero cost and isnpc = true, and that call loads
        // AttackScene when it succeeds.
        if (GlobalContext.Current.ShowLeaderType == LeaderType.LeadWar)
        {
            if (!Selection.transform.name.Contains("Island_124"))
            {
                return;
            }
            GlobalContext.Current.GoonLeader();
            ClearUI();
            GlobalContext.Current.WorldMapCameraPosition = new Vector3(Selection.transform.parent.localPosition.x, Selection.transform.parent.localPosition.y, -20);
            iTween.MoveTo(Camera.main.gameObject, GlobalContext.Current.WorldMapCameraPosition, 1f);
            ZoomIn();
            IslandInfoModel currentIsland = Selection.GetComponent<IslandInfoModel>();
            AttackScene.NPCID = currentIsland.JsonFilename;
            GlobalContext.Current.CurrentSelectedBaseUser = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.FirstOrDefault(c => c.IslandId == "Island_124");
            GlobalContext.Current.IsIsland = false;
            BeginIslandCombatAction(currentIsland.islandsInfo, ResourceExpress.Zero, true);
            return;
        }
        else if (GlobalContext.Current.ShowLeaderType == LeaderType.LeadBackIsland)
        {
            return;
        }



        // The home island shows the user base panel and moves the ring.
        if (Selection.name == "Island_1")
        {
            GlobalContext.LastSelectIsland = Selection.name;
            SetCircelToIsland();
            WorldMapUIPanel.Instance.ShowUserIslandBase(Selection, true);
        }
        else if (Selection.name.Contains("Island_"))
        {
            IslandInfoModel currentIsland = Selection.GetComponent<IslandInfoModel>();
            if (currentIsland == null)
            {
                return;
            }

            // Popups receive change = false when the last selected island is still waiting in
            // _islandIds, or while other-player invasions are queued in GlobalContext. Otherwise
            // they receive true.
            bool change = true;
            if (_islandIds != null && _islandIds.Contains(GlobalContext.LastSelectIsland))
            {
                change = false;
            }

            if (GlobalContext.Current.WaitOtherPlayerInvade != null && GlobalContext.Current.WaitOtherPlayerInvade.Count > 0)
            {
                change = false;
            }

            switch (currentIsland.islandsInfo.OwnerType)
            {
                case OwnerType.User:
                    switch (currentIsland.islandsInfo.BaseType)
                    {
                        // For the player's own resource islands the ring moves and the popup shows
                        // the hourly output.
                        case BaseType.Gold:
                        case BaseType.Wood:
                        case BaseType.Stone:
                        case BaseType.Iron:
                            GlobalContext.LastSelectIsland = Selection.name;
                            SetCircelToIsland();
                            WorldMapUIPanel.Instance.ShowUserResource(Selection, currentIsland.islandsInfo.ResourcePerHour, change);
                            break;
                        case BaseType.FreeIsland:
                            {

                            }
                            break;
                        // A diamond point is hidden on its first tap; an inactive one is ignored.
                        // An id already in DimaondList returns early, so a repeat tap claims
                        // nothing. The fly effect plays for the first point collected, or for any
                        // point other than the remembered one. The id is recorded before the
                        // server call, and the local counts are then zeroed so a redraw keeps the
                        // point hidden.
                        case BaseType.DiamondPoint:
                            if (!Selection.activeSelf)
                                return;
                            Selection.SetActive(false);
                            if (DimaondList.Contains(currentIsland.islandsInfo.IslandId))
                                return;
                            if (_lastDiamondPoint == null)
                            {
                                _lastDiamondPoint = Selection;
                                CreateDiamodFly(currentIsland.Diamond, Camera.main.WorldToScreenPoint(Selection.transform.position), currentIsland.Medal, Selection);
                            }
                            else if (_lastDiamondPoint != Selection)
                            {
                                CreateDiamodFly(currentIsland.Diamond, Camera.main.WorldToScreenPoint(Selection.transform.position), currentIsland.Medal, Selection);
                            }
                            DimaondList.Add(currentIsland.islandsInfo.IslandId);
                            OnlineActionHelper.CollectIslandDiamond(currentIsland.islandsInfo.IslandId, currentIsland.Diamond);
                            currentIsland.Diamond = 0;
                            currentIsland.Medal = 0;
                            currentIsland.islandsInfo.DiamondReward = 0;
                            UserInfoPanel.Instance.Refresh();
                            break;
                    }
                    break;
                // A scouted island (CurrentLoot set) opens the scouted-player popup. Otherwise the
                // record is kept in baseOnIslandUser and the unscouted popup opens.
                case OwnerType.OtherPlayer:
                    GlobalContext.LastSelectIsland = Selection.name;
                    SetCircelToIsland();
                    if (currentIsland.CurrentLoot != null)
                    {
                        WorldMapUIPanel.Instance.ShowOtherScout(Selection, currentIsland, change);
                    }
                    else
                    {
                        baseOnIslandUser = currentIsland.islandsInfo;
                        WorldMapUIPanel.Instance.ShowOtherNoScout(Selection, currentIsland, baseOnIslandUser, change);
                    }
                    break;
                // Covers NormalAI, BossAI and any other owner. Resource islands and boss islands
                // need Radar at least LimitLevel. NormalAI islands also need the user's level at
                // least LimitLevel, so a NormalAI resource island must pass both checks. Example:
                // LimitLevel 5 and radar 4 show "Radar Lv5 needed" and open no popup.
                default:
                    GlobalContext.LastSelectIsland = Selection.name;
                    SetCircelToIsland();
                    if (GlobalContext.IslandIsResource(currentIsland.islandsInfo.BaseType) || currentIsland.islandsInfo.OwnerType == OwnerType.BossAI)
                    {
                        if (currentIsland.islandsInfo.LimitLevel > NetworkDataAcquisition.LogonUserJson.Radar)
                        {
                            GlobalContext.WaringMessager.NewMessage(string.Format(DDayLocalization.GetString("Radar Lv{0} needed"), currentIsland.islandsInfo.LimitLevel));
                            return;
                        }
                    }
                    if (currentIsland.islandsInfo.OwnerType == OwnerType.NormalAI && currentIsland.islandsInfo.LimitLevel > NetworkDataAcquisition.LogonUserJson.UserBase.Level)
                    {
                        GlobalContext.WaringMessager.NewMessage(string.Format(DDayLocalization.GetString("You need to reach Experience Level {0}!"), currentIsland.islandsInfo.LimitLevel));
                        return;
                    }
                    if (currentIsland.CurrentLoot != null)
                    {
                        WorldMapUIPanel.Instance.ShowNpcScout(Selection, currentIsland, change);
                    }
                    else
                    {
                        WorldMapUIPanel.Instance.ShowNPCNoScout(Selection, change);
                    }
                    break;
            }

        }
        else if (Selection.name.Contains("cloud"))
        {
            GlobalContext.Current.WorldMapCameraPosition = new Vector3(Selection.transform.localPosition.x, Selection.transform.localPosition.y, -20);
            WorldMapUIPanel.Instance.ShowExploreUnLock(Selection);
        }
        else if (Selection.name.Contains("Outpo"))
        {
            GlobalContext.Current.WorldMapCameraPosition = new Vector3(Selection.transform.parent.localPosition.x, Selection.transform.parent.localPosition.y, -20);
            WorldMapUIPanel.Instance.ShowUnLockResource(Selection);
        }
        else if (Selection.name.Contains("Hellf"))
        {
            GlobalContext.Current.WorldMapCameraPosition = new Vector3(Selection.transform.parent.localPosition.x, Selection.transform.parent.localPosition.y, -20);
            WorldMapUIPanel.Instance.ShowUnLockBoss(Selection);
        }
    }


    private void MoveCamraForClick(GameObject obj)
    {
        // Moves obj to the selected island's screen position. This suits objects laid out in
        // screen space.
        if (obj != null && Selection != null)
        {
            obj.SetActive(true);
            obj.transform.position = Camera.main.WorldToScreenPoint(Selection.transform.position);
        }
    }

    private void MoveCameraForUIClick(GameObject obj)
    {
        // Same placement for objects under the UI camera: the island's screen point is turned into
        // UI-camera world space and written as a local position with z = 0.
        if (obj != null && Selection != null)
        {
            Vector3 temppsition = Camera.main.WorldToScreenPoint(Selection.transform.position);
            Vector3 key = UICamera.mainCamera.ScreenToWorldPoint(temppsition);
            key.z = 0;
            obj.transform.localPosition = key;
        }
    }

    private void WaitLoadingCloud(string scene)
    {
        // Only these three scenes go through LoadSceneCheck, which swaps in the real base scene
        // name and sets landing state. Any other name, such as HomeIslands, is loaded as given. An
        // empty result loads nothing.
        if (scene == "AttackScene" || scene == "DetectScene" || scene == "ResourceIslandScene")
        {
            scene = LoadSceneCheck(scene);
        }

        if (string.IsNullOrEmpty(scene) == false)
        {
            LoadingCloud.NextScene = scene;
            Application.LoadLevelAsync("LoadingCloud");
        }
    }

    public static string LoadSceneCheck(string scene)
    {
        // Sets the landing type and scene statics for the requested scene, then picks the scene
        // from the owner of GlobalContext.Current.CurrentSelectedBaseUser, which must not be null.
        // Example: an OtherPlayer Gold island gives "newnpcbase", while an OtherPlayer FreeIsland
        // base gives "newplayerbase".
        string sceneName = string.Empty;

        // The default branch below writes into ShowUserJson, so an instance is created first if
        // needed.
        if (NetworkDataAcquisition.ShowUserJson == null)
        {
            NetworkDataAcquisition.ShowUserJson = new UserAllInfo();
        }

        switch (scene)
        {
            case "AttackScene":
                Islands.CurrentLanding = LandingType.Attack;
                AttackScene.IsVisitOtherUser = false;
                LoadingCloud.callback = AttackScene.LoadingCompleteCallBack;
                break;
            case "DetectScene":
                Islands.CurrentLanding = LandingType.Detect;
                break;
            case "ResourceIslandScene":
                Islands.CurrentLanding = LandingType.Resource;
                AttackScene.IsVisitOtherUser = false;
                break;
        }

        switch (GlobalContext.Current.CurrentSelectedBaseUser.OwnerType)
        {
            case OwnerType.User:
                Debug.Log("ResourceScene: SceneName = " + GlobalContext.Current.CurrentSelectedBaseUser.IslandSkin.ToLower());
                sceneName = GlobalContext.Current.CurrentSelectedBaseUser.IslandSkin.ToLower();
                break;
            case OwnerType.OtherPlayer:
                Debug.Log("AttackScene: UserID = " + AttackScene.NPCID);
                if (!GlobalContext.IslandIsResource(GlobalContext.Current.CurrentSelectedBaseUser.BaseType))
                {
                    sceneName = "newplayerbase";
                }
                else
                {
                    sceneName = "newnpcbase";
                }
                break;
            default:
                // Owners other than User and OtherPlayer load their base layout from
                // Resources/Data/Maps/{NPCID}. If that asset is missing or does not parse, the
                // error is logged and sceneName stays empty.
                try
                {
                    TextAsset text = Resources.Load<TextAsset>("Data/Maps/" + AttackScene.NPCID);
                    NetworkDataAcquisition.ShowUserJson.UserId = AttackScene.NPCID;
                    NetworkDataAcquisition.ShowUserJson.Buildings = JsonHelper.ToObjects<UserBuildings>(text.text);
                    sceneName = "newnpcbase";
                }
                catch (Exception)
                {
                    Debug.LogError("AttackScene: Error: NPCID = " + AttackScene.NPCID);
                }
                break;
        }

        // Any value other than "newplayerbase" becomes "newnpcbase". That includes User island
        // skins and the empty name left by a failed map load.
        sceneName = sceneName == "newplayerbase" ? "newplayerbase" : "newnpcbase";
        return sceneName;
    }

    #region OnButtonClickEvent
    private void ZoomIn()
    {
        // Only raises the _isZoomIn flag; nothing here moves the camera.
        _isZoomIn = true;
    }

    /// <summary>
    /// 左下 - 侦察按钮
    /// </summary>
    public void OnButtonScoutClick()
    {
        // Resolves the selected island's record by id from the logged-in user's list, so
        // CurrentSelectedBaseUser refers to that shared entry. Other-player islands are scouted as
        // players (isnpc = false); every other owner is scouted as an NPC.
        AttackScene.IsVisitOtherUser = false;
        ZoomIn();
        GlobalContext.Current.LoadName = "Scout";
        GlobalContext.Current.IsIsland = false;

        IslandInfoModel currentIsland = Selection.GetComponent<IslandInfoModel>();
        GlobalContext.Current.CurrentSelectedBaseUser = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.FirstOrDefault(c => c.IslandId == currentIsland.islandsInfo.IslandId);
        AttackScene.NPCID = currentIsland.JsonFilename;
        if (GlobalContext.Current.CurrentSelectedBaseUser.OwnerType == OwnerType.OtherPlayer)
        {
            Debug.Log("UserID = " + GlobalContext.Current.CurrentSelectedBaseUser.InvadePlayerId);
            DetectIslandAction(GlobalContext.Current.CurrentSelectedBaseUser, false);

        }
        else
        {
            DetectIslandAction(GlobalContext.Current.CurrentSelectedBaseUser, true);
        }
        ClearUI();
    }

    /// <summary>
    /// 左下 - Resource按钮
    /// </summary>
    public void OnButtonResourceClick()
    {
        // Starts loading the cloud scene right away with canCloseCloud = false. For resource
        // islands, GetResourceIslandData's callback then sets canOpenCloud and NextScene.
        ClearUI();
        ZoomIn();
        GlobalContext.Current.LoadName = "Resource";
        GlobalContext.Current.IsIsland = false;

        IslandInfoModel currentIsland = Selection.GetComponent<IslandInfoModel>();
        GlobalContext.Current.CurrentSelectedBaseUser = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.FirstOrDefault(c => c.IslandId == currentIsland.islandsInfo.IslandId);
        AttackScene.NPCID = currentIsland.JsonFilename;
        LoadingCloud.canCloseCloud = false;
        Application.LoadLevelAsync("LoadingCloud");
        if (GlobalContext.IslandIsResource(GlobalContext.Current.CurrentSelectedBaseUser.BaseType))
        {
            GetResourceIslandData(currentIsland.islandsInfo.IslandId);
        }
    }

    private void GetResourceIslandData(string islandId)
    {
        // Result 0 means stored island data exists, so the resource island scene is chosen. Result
        // 1 means there is no stored layout, so a file is created for the island through
        // MakefileResourceIsland. Any other result sends the cloud back to WorldMap2D.
        NetworkDataAcquisition.GetUserResourceData(islandId, result =>
        {
            LoadingCloud.canOpenCloud = true;
            if (result == 0)
            {
                LoadingCloud.NextScene = LoadSceneCheck("ResourceIslandScene");
            }
            else if (result == 1)
            {
                // no data
                MakefileResourceIsland(islandId);
            }
            else
            {
                LoadingCloud.NextScene = "WorldMap2D";
            }
        });
    }
    /// <summary>
    /// 左下 - Log按钮点击
    /// </summary>
    public void OnButtonLogClick()
    {
        // Locks map movement while the log is open and slides the log background to the origin
        // over half a second.
        ClearUI();
        _moveMap = false;
        LogCanvas.SetActive(true);
        iTween.MoveTo(LogBoxBg, Vector3.zero, 0.5f);
    }

    public void OnButtonCloseLogClick()
    {
        ClearUI();
        _moveMap = true;
        // Every active log entry is marked read, with each level of the chain null-checked, before
        // the message check runs.
        if (NetworkDataAcquisition.LogonUserJson != null
            && NetworkDataAcquisition.LogonUserJson.UserBase != null
            && NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox != null)
        {
            foreach (var item in NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox)
            {
                item.isNew = false;
            }
        }
        CheckNewMessage();
        // Slides the log back to x = -500 over half a second. iTween then calls CloseLogBox on
        // this object, so the canvas is hidden only after the slide finishes.
        iTween.MoveTo(LogBoxBg, iTween.Hash("position", new Vector3(-500, 0, 0), "time", 0.5f, "oncomplete", "CloseLogBox", "oncompletetarget", gameObject));
    }

    public void CloseLogBox()
    {
        // Hides each entry's "New" marker, if it has one, before deactivating the canvas.
        for (int i = 0; i < LogBox.childCount; i++)
        {
            if (LogBox.GetChild(i).FindChild("New"))
            {
                LogBox.GetChild(i).FindChild("New").gameObject.SetActive(false);
            }
        }
        LogCanvas.SetActive(false);
    }

    /// <summary>
    /// 左下 - 攻击按钮
    /// </summary>
    public void OnButtonAttackClick()
    {
        // The attack is refused when the available troop amounts sum to zero.
        ClearUI();
        // no troop
        if (NetworkDataAcquisition.LogonUserJson.Troops.AvailableTroops.Sum(x => x.Value.Amount) == 0)
        {
            GlobalContext.WaringMessager.NewMessage(DDayLocalization.GetString("You need to train some troops first."));
            return;
        }

        IslandInfoModel currentIsland = Selection.GetComponent<IslandInfoModel>();
        AttackScene.NPCID = currentIsland.JsonFilename;
        // The home island's model has no record, so the record is looked up by the GameObject's
        // name instead.
        if (currentIsland.islandsInfo == null)
        {
            GlobalContext.Current.CurrentSelectedBaseUser = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.FirstOrDefault(c => c.IslandId == currentIsland.name);
        }
        else
        {
            GlobalContext.Current.CurrentSelectedBaseUser = currentIsland.islandsInfo;
        }
        // The attack cost comes from the experience table at Level - 1, so level 1 reads entry 0.
        // The resource snapshot taken next is compared after any purchase, giving the cost the
        // server is told about.
        int cost = NetworkDataAcquisition.VariableConfigs.ExpLevels[NetworkDataAcquisition.LogonUserJson.UserBase.Level - 1].AttackCost;
        var oldResourceExpress = ResourceExpress.CurrentResourceExpress;
        // Against other players, NPCID is cleared and combat starts with isnpc = false. If gold is
        // short, a confirm dialog offers the missing amount at a diamond rate. Example: cost 500
        // and gold 300 give value 200 and rate GoldExchangeDiamonds(200). Confirming with "1"
        // starts combat with the snapshot difference as the cost.
        if (GlobalContext.Current.CurrentSelectedBaseUser.OwnerType == OwnerType.OtherPlayer)
        {
            AttackScene.NPCID = null;
            if (NetworkDataAcquisition.LogonUserJson.UserBase.Gold < cost)
            {
                string title = DDayLocalization.GetString("Spend Diamonds");
                string content = DDayLocalization.GetString("Buy the missing resources:");
                int value = cost - NetworkDataAcquisition.LogonUserJson.UserBase.Gold;
                int rate = Expression.GoldExchangeDiamonds(value);
                if (WorldUIPanel.Instance != null)
                {
                    WorldUIPanel.Instance.SetClose(true);
                }
                ConfirmCanvasController.Confirm(ConfirmAction.GoldLack, title, content, value, rate, result =>
                {
                    if (WorldUIPanel.Instance != null)
                    {
                        WorldUIPanel.Instance.SetClose(false);
                    }
                    if (result == "1")
                        BeginIslandCombatAction(GlobalContext.Current.CurrentSelectedBaseUser, oldResourceExpress - ResourceExpress.CurrentResourceExpress, false);
                }
                );
            }
            else
            {
                // With enough gold, the cost is deducted locally before the request and passed as
                // the cost, so the server-refusal branches of BeginIslandCombatAction can refund
                // it.
                NetworkDataAcquisition.LogonUserJson.UserBase.Gold -= cost;
                BeginIslandCombatAction(GlobalContext.Current.CurrentSelectedBaseUser, new ResourceExpress() { Gold = cost }, false);
            }
        }
        else
        {
            // Non-player islands follow the same gold check and confirm flow but start combat with
            // isnpc = true.
            if (NetworkDataAcquisition.LogonUserJson.UserBase.Gold < cost)
            {

                string title = DDayLocalization.GetString("Spend Diamonds");
                string content = DDayLocalization.GetString("Buy the missing resources:");
                int value = cost - NetworkDataAcquisition.LogonUserJson.UserBase.Gold;
                int rate = Expression.GoldExchangeDiamonds(value);
                if (WorldUIPanel.Instance != null)
                {
                    WorldUIPanel.Instance.SetClose(true);
                }
                ConfirmCanvasController.Confirm(ConfirmAction.GoldLack, title, content, value, rate, result =>
                {
                    if (WorldUIPanel.Instance != null)
                    {
                        WorldUIPanel.Instance.SetClose(false);
                    }
                    if (result == "1")
                        BeginIslandCombatAction(GlobalContext.Current.CurrentSelectedBaseUser, oldResourceExpress - ResourceExpress.CurrentResourceExpress, true);
                }
                );
            }
            else
            {
                NetworkDataAcquisition.LogonUserJson.UserBase.Gold -= cost;
                BeginIslandCombatAction(GlobalContext.Current.CurrentSelectedBaseUser, new ResourceExpress() { Gold = cost }, true);
            }
        }
        ClearUI();
    }
    #endregion

    /// <summary>
    /// 攻击其他玩家数据
    /// </summary>
    /// <param name="userId">玩家ID</param>
    private void AttackOtherPlayer(int userId)
    {
        // Fetches the other player's data. On success the cloud goes to the attack base scene; on
        // failure it returns to WorldMap2D. canOpenCloud is set first in both cases.
        NetworkDataAcquisition.GetOtherUserInfo(userId, result1 =>
        {
            LoadingCloud.canOpenCloud = true;
            if(result1){
                LoadingCloud.NextScene = LoadSceneCheck("AttackScene");
            }else{
                LoadingCloud.NextScene = "WorldMap2D";
            }

        });

    }

    /// <summary>
    /// 攻击其他玩家资源岛
    /// </summary>
    /// <param name="userId">玩家ID</param>
    /// <param name="islandId">资源岛ID</param>
    private void AttackOtherPlayerResourceIsland(string userId, string islandId)
    {
        // Result 0 means stored layout data exists, and the attack starts. Result 1 means none is
        // stored: ShowUserJson is rebuilt with the id "{userId}_{islandId}", and a zero
        // ResourceStep is replaced by the smallest step of the config matching base type and
        // ResourceLevel. The default map "resource{type}_{step}" is then loaded (for example type
        // 2, step 3 gives Data/Maps/resource2_3), uploaded as the island's data, and attacked. Any
        // other result returns to WorldMap2D.
        NetworkDataAcquisition.GetResourceData(islandId, userId, result1 =>
        {
            LoadingCloud.canOpenCloud = true;
            if (result1 == 0)
            {
                LoadingCloud.NextScene = LoadSceneCheck("AttackScene");
            }
            else if (result1 == 1)
            {
                // no data
                NetworkDataAcquisition.ShowUserJson = new UserAllInfo();
                NetworkDataAcquisition.ShowUserJson.UserId = userId.Trim() + "_" + islandId.Trim();
                if (GlobalContext.Current.CurrentSelectedBaseUser.ResourceStep == 0)
                {
                    ResourcesIslandLevelConfig resourceconfig =
                        NetworkDataAcquisition.ResourcesIslandLevelConfigs.FirstOrDefault(c =>
                            c.BaseType == (int)GlobalContext.Current.CurrentSelectedBaseUser.BaseType && c.Level == GlobalContext.Current.CurrentSelectedBaseUser.ResourceLevel);
                    if (resourceconfig != null && resourceconfig.Steps != null)
                    {
                        GlobalContext.Current.CurrentSelectedBaseUser.ResourceStep = resourceconfig.Steps.Min();
                    }
                }
                TextAsset text = Resources.Load<TextAsset>("Data/Maps/resource" + (int)GlobalContext.Current.CurrentSelectedBaseUser.BaseType + "_" + GlobalContext.Current.CurrentSelectedBaseUser.ResourceStep);
                NetworkDataAcquisition.ShowUserJson.Buildings = JsonHelper.ToObjects<UserBuildings>(text.text);
                NetworkDataAcquisition.UploadResourceData(islandId, text.text);
                LoadingCloud.NextScene = LoadSceneCheck("AttackScene");
            }
            else
            {
                LoadingCloud.NextScene = "WorldMap2D";
            }

        });

    }
    #region 着陆
    /// <summary>
    /// 着陆
    /// </summary>
    public void OnButtonLandClick()
    {
        // Landing uses the Home landing type and loads HomeIslands directly, without
        // LoadSceneCheck.
        ClearUI();
        ZoomIn();
        Islands.CurrentLanding = LandingType.Home;
        WaitLoadingCloud("HomeIslands");
        GlobalContext.Current.IsIsland = false;
    }
    #endregion
    #region 转换玩家
    /// <summary>
    /// Diamonds paid for the latest opponent change. RefreshOtherPlayerInfo adds them back when no
    /// opponent is found and then resets this to zero.
    /// </summary>
    private int changeplayerdiamond = 0;
    /// <summary>
    /// 转换玩家
    /// </summary>
    public void OnButtonChangePlayer()
    {
        // The swap window is 30 hours for Free bases and 70 hours otherwise. time is the number of
        // seconds left in that window after InvadedTime, and the price is one diamond per started
        // 18000 seconds (5 hours). Example: a 70-hour island invaded 10 hours ago has 216000 s
        // left, so the price is 12 diamonds. Once the window has passed the price is zero or less,
        // and the free confirm is used instead.
        changeplayerdiamond = 0;
        IslandInfoModel currentModel = Selection.GetComponent<IslandInfoModel>();
        var oldResourceExpress = ResourceExpress.CurrentResourceExpress;
        var d = currentModel.islandsInfo.BaseType == BaseType.Free ? 30 : 70;
        var time = d * 60 * 60 - GlobalContext.ServerTime.UtcTimestamp + currentModel.islandsInfo.InvadedTime;
        var blodToBuy = (int)Math.Ceiling(time / 18000f);
        if (blodToBuy > 0)
        {
            if (WorldUIPanel.Instance != null)
            {
                WorldUIPanel.Instance.SetClose(true);
            }
            ConfirmCanvasController.Confirm(ConfirmAction.FindOtherPlayerByDiamond, DDayLocalization.GetString("Change"), DDayLocalization.GetString("Are you sure you want to find a new opponent?"), 0, blodToBuy, result =>
            {
                changeplayerdiamond = blodToBuy;
                if (WorldUIPanel.Instance != null)
                {
                    WorldUIPanel.Instance.SetClose(false);
                }
                if (result == "1")
                {
                    ChangePlayer(currentModel, oldResourceExpress - ResourceExpress.CurrentResourceExpress);
                }
            }
            );
        }
        else
        {
            string title = DDayLocalization.GetString("Change");
            string content = DDayLocalization.GetString("Are you sure you want to find a new opponent?");
            if (WorldUIPanel.Instance != null)
            {
                WorldUIPanel.Instance.SetClose(true);
            }
            ConfirmCanvasController.Confirm(ConfirmAction.FindNewOtherPlayer, title, content, result =>
            {
                if (WorldUIPanel.Instance != null)
                {
                    WorldUIPanel.Instance.SetClose(false);
                }
                if (result == "1")
                {
                    ChangePlayer(currentModel, oldResourceExpress - ResourceExpress.CurrentResourceExpress);
                }
            }
            );
        }

        ClearUI();
    }

    private void ChangePlayer(IslandInfoModel currentModel, ResourceExpress cost)
    {
        // The island id is queued in _islandIds, which makes CheckSelection pass change = false
        // while it waits. RefreshEnemyPlayerAction's callback removes the id and hides the wait
        // panel. Version is bumped to mark the local data as changed.
        if (_islandIds == null)
        {
            _islandIds = new List<string>();
        }
        _islandIds.Add(currentModel.islandsInfo.IslandId);
        RefreshEnemyPlayerAction(currentModel.islandsInfo.IslandId, cost);
        NetworkDataAcquisition.LogonUserJson.Version++;
        if (WaitPanel.Instance == null)
        {
            DynamicPanelController.Instance.CreatePanel("WaitPanel", CommonRoot.Instance.transform);
        }
        WaitPanel.Instance.Load();
    }
    #endregion

    public void DrawMap()
    {
        // Draws one island per record in the logged-in user's list. The scene must hold a
        // GameObject named after each IslandId, and records without one are skipped.
        List<MapIslandsInfo> config = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos;

        _islandPositions = new Dictionary<Vector3, string>();
        if (config != null)
        {
            foreach (var item in config)
            {
                DrawIslandInfo(item);
            }
        }
        else
        {
            Debug.Log("Null Mapzone");
        }
    }

    private void DrawIslandInfo(MapIslandsInfo config)
    {
        GameObject island = null;

        // A record whose IslandId matches no scene object is skipped.
        island = GameObject.Find(config.IslandId);
        if (island == null)
        {
            return;
        }

        // Unowned Free islands are hidden and get no model.
        if(config.BaseType == BaseType.Free && config.OwnerType == OwnerType.None){
            island.SetActive(false);
            return;
        }

        // Each drawn island gets a new IslandInfoModel filled from its record. The JsonFilename
        // taken from InvadePlayerId later becomes AttackScene.NPCID.
        IslandInfoModel isim = island.AddComponent<IslandInfoModel>();
        isim.islandsInfo = config;
        isim.CurrentLoot = config.CurrentLoot;
        isim.JsonFilename = config.InvadePlayerId;
        isim.CurrentLevel = config.ResourceLevel;
        isim.Init();

        // Dispatch: own resource islands use the resource drawing; own diamond points are visible
        // only while DiamondReward is above zero; other own types are hidden. Other-player
        // resource islands use the resource drawing and FreeIsland bases the player-base drawing.
        // NormalAI resource islands use the resource drawing and other NormalAI islands the NPC
        // drawing. BossAI and DrAI have their own drawings, and every other owner is hidden.
        switch (config.OwnerType)
        {
            case OwnerType.User:
                switch (config.BaseType)
                {
                    case BaseType.Gold:
                    case BaseType.Wood:
                    case BaseType.Stone:
                    case BaseType.Iron:
                        // A resource island without InvadePlayerId gets the default map name
                        // "resource{type}_{step}". It is written back into the shared record as
                        // well as the model.
                        if (string.IsNullOrEmpty(config.InvadePlayerId))
                        {
                            config.InvadePlayerId = "resource" + (int)config.BaseType + "_" + config.ResourceStep;
                            isim.JsonFilename = config.InvadePlayerId;
                        }
                        DrawResourceIslandInfo(island.transform, config, isim);
                        break;
                    case BaseType.DiamondPoint:
                        if (config.DiamondReward > 0)
                        {
                            isim.Diamond = config.DiamondReward;
                            island.SetActive(true);
                        }
                        else
                        {
                            island.SetActive(false);
                        }
                        break;
                    default:
                        island.SetActive(false);
                        break;

                }
                break;
            case OwnerType.OtherPlayer:
                switch (config.BaseType)
                {
                    case BaseType.Gold:
                    case BaseType.Wood:
                    case BaseType.Stone:
                    case BaseType.Iron:
                        if (string.IsNullOrEmpty(config.InvadePlayerId))
                        {
                            config.InvadePlayerId = "resource" + (int)config.BaseType + "_" + config.ResourceStep;
                            isim.JsonFilename = config.InvadePlayerId;
                        }
                        DrawResourceIslandInfo(island.transform, config, isim);
                        break;
                    case BaseType.FreeIsland:
                        DrawOtherPlayerInfo(island.transform, config, isim);
                        break;
                    default:
                        island.SetActive(false);
                        break;
                }
                break;
            case OwnerType.NormalAI:
                switch (config.BaseType)
                {
                    case BaseType.Gold:
                    case BaseType.Wood:
                    case BaseType.Stone:
                    case BaseType.Iron:
                        if (string.IsNullOrEmpty(config.InvadePlayerId))
                        {
                            config.InvadePlayerId = "resource" + (int)config.BaseType + "_" + config.ResourceStep;
                            isim.JsonFilename = config.InvadePlayerId;
                        }
                        DrawResourceIslandInfo(island.transform, config, isim);
                        break;
                    default:
                        DrawNPCInfo(island.transform, config, isim);
                        break;
                }
                break;
            case OwnerType.BossAI:
                DrawBossIslandInfo(island.transform, config, isim);
                break;
            case OwnerType.DrAI:
                DrawDoctorIslandInfo(island.transform, config, isim);
                break;
            default:
                island.SetActive(false);
                break;
        }
    }

    private void DrawOtherPlayerInfo(Transform mTransform, MapIslandsInfo config, IslandInfoModel islandInfo, bool change = false)
    {
        // Islands without an invading level (InvadeLevel of zero or less) are hidden. Otherwise
        // all child art is hidden and only EnemyBase is shown.
        if (mTransform == null)
        {
            return;
        }
        if (config == null || config.InvadeLevel <= 0)
        {
            mTransform.gameObject.SetActive(false);
            return;
        }
        IslandReset(mTransform);

        mTransform.Find("EnemyBase").gameObject.SetActive(true);

        GameObject ui = null;
        IslandsUI ituio;
        // With change false a new EnemyUI label named "{IslandId}_UI" is created under IslandRoot.
        // With change true the existing label with that name is reused and its text updated, so
        // the label must already exist.
        if (!change)
        {
            Vector3 uiposition = Camera.main.WorldToScreenPoint(mTransform.position);
            uiposition.z = 0f;
            uiposition = UICamera.mainCamera.ScreenToWorldPoint(uiposition);
            ui = Instantiate(Resources.Load<GameObject>("Prefabs/IslandsUI/EnemyUI"), uiposition, Quaternion.identity) as GameObject;
            ui.name = config.IslandId + "_UI";
            ui.transform.parent = IslandRoot.Instance.transform;
            ui.transform.localScale = Vector3.one;
            ui.transform.position = uiposition;
            ituio = ui.GetComponent<IslandsUI>();
            ituio.Init(mTransform, config.InvadeName, config.InvadeLevel);
            ituio.worldSceneController = this;
        }
        else
        {
            ui = IslandRoot.Instance.transform.FindChild(config.IslandId + "_UI").gameObject;
            if (ui == null)
            {
                return;
            }
            ituio = ui.GetComponent<IslandsUI>();
            ituio.worldSceneController = this;
            ituio.ChangeInfo(config.InvadeName, config.InvadeLevel);
        }

        // The out-of-date marker shows once at least 30 hours (3600 seconds each) have passed
        // since InvadedTime.
        if ((GlobalContext.ServerTime.UtcTimestamp - config.InvadedTime) / 3600 >= 30)
        {
            ituio.outOfDateSprite.gameObject.SetActive(true);
        }
        else
        {
            ituio.outOfDateSprite.gameObject.SetActive(false);
        }

        islandInfo.islandsUi = ituio;
    }

    private void DrawOtherPlayerInfo(Transform mTransform, string islandId)
    {
        // Refresh path for an island that was already drawn. It reuses the IslandInfoModel that
        // DrawIslandInfo added, refills it from the current record and redraws in change mode. A
        // missing record hides the island.
        MapIslandsInfo config = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.FirstOrDefault(c => c.IslandId == islandId);
        if (config == null)
        {
            mTransform.gameObject.SetActive(false);
            return;
        }
        IslandInfoModel isim = mTransform.gameObject.GetComponent<IslandInfoModel>();
        isim.islandsInfo = config;
        isim.CurrentLoot = config.CurrentLoot;
        isim.JsonFilename = config.InvadePlayerId;
        isim.CurrentLevel = config.ResourceLevel;
        DrawOtherPlayerInfo(mTransform, config, isim, true);
    }

    private void DrawOtherPlayerInfo(string islandId)
    {
        // Name-based entry used after an opponent swap; it does nothing when no object has that
        // name.
        GameObject island = GameObject.Find(islandId);
        if (island == null)
        {
            return;
        }
        DrawOtherPlayerInfo(island.transform, islandId);
    }

    private void DrawNPCInfo(Transform mTransform, MapIslandsInfo config, IslandInfoModel islandInfo)
    {
        // Shows only the NpcBase art and always creates a new EnemyUI label with a localised name.
        // The label background turns black while the user's level is below LimitLevel, the same
        // condition under which CheckSelection refuses NormalAI islands.
        if (mTransform == null)
        {
            return;
        }
        if (config == null)
        {
            mTransform.gameObject.SetActive(false);
            return;
        }
        IslandReset(mTransform);
        mTransform.Find("NpcBase").gameObject.SetActive(true);

        Vector3 uiposition = Camera.main.WorldToScreenPoint(mTransform.position);
        uiposition.z = 0f;
        uiposition = UICamera.mainCamera.ScreenToWorldPoint(uiposition);
        GameObject ui = Instantiate(Resources.Load<GameObject>("Prefabs/IslandsUI/EnemyUI"), uiposition, Quaternion.identity) as GameObject;
        ui.name = config.IslandId + "_UI";
        ui.transform.parent = IslandRoot.Instance.transform;
        ui.transform.localScale = Vector3.one;
        ui.transform.position = uiposition;
        IslandsUI ituio = ui.GetComponent<IslandsUI>();
        ituio.worldSceneController = this;
        ituio.outOfDateSprite.gameObject.SetActive(false);
        if (NetworkDataAcquisition.LogonUserJson.UserBase.Level < config.LimitLevel)
        {
            ituio.bgSprite.color = Color.black;
        }
        ituio.Init(mTransform, DDayLocalization.GetString(config.InvadeName), config.InvadeLevel);
        islandInfo.islandsUi = ituio;
    }

    private void DrawResourceIslandInfo(Transform mTransform, MapIslandsInfo config, IslandInfoModel islandInfo, bool change = false)
    {
        // Shows only ResourceBase and then draws by owner. Owners other than User, OtherPlayer and
        // NormalAI keep the base art but get no label.
        if (mTransform == null)
        {
            return;
        }
        if (config == null)
        {
            mTransform.gameObject.SetActive(false);
            return;
        }
        IslandReset(mTransform);
        mTransform.Find("ResourceBase").gameObject.SetActive(true);

        switch (config.OwnerType)
        {
            case OwnerType.User:
                DrawUserIslandInfo(mTransform, config, islandInfo);
                break;
            case OwnerType.OtherPlayer:
                DrawOtherIslandInfo(mTransform, config, islandInfo, change);
                break;
            case OwnerType.NormalAI:
                DrawNpcIslandInfo(mTransform, config, islandInfo, change);
                break;
            default:
                break;
        }
    }

    private void DrawUserIslandInfo(Transform mTransform, MapIslandsInfo config, IslandInfoModel islandInfo)
    {
        // For any type other than Stone, the "{BaseType}Resource" child is shown and StoneResource
        // is hidden. For Stone neither line runs. IslandReset only hides direct children, so these
        // grandchildren keep whatever state they already had. The icon sprite name follows the
        // pattern Icon_{BaseType}_1.
        mTransform.Find("ResourceBase/User").gameObject.SetActive(true);
        if (config.BaseType != BaseType.Stone)
        {
            mTransform.Find("ResourceBase/User/" + config.BaseType + "Resource").gameObject.SetActive(true);
            mTransform.Find("ResourceBase/User/StoneResource").gameObject.SetActive(false);
        }

        Vector3 uiposition = Camera.main.WorldToScreenPoint(mTransform.position);
        uiposition.z = 0f;
        uiposition = UICamera.mainCamera.ScreenToWorldPoint(uiposition);
        GameObject ui = Instantiate(Resources.Load<GameObject>("Prefabs/IslandsUI/ResourceUI"), uiposition, Quaternion.identity) as GameObject;
        ui.name = config.IslandId + "_UI";
        ui.transform.parent = IslandRoot.Instance.transform;
        ui.transform.localScale = Vector3.one;
        ui.transform.position = uiposition;
        IslandsUI ituio = ui.GetComponent<IslandsUI>();
        ituio.worldSceneController = this;
        ituio.iconSprite.spriteName = "Icon_" + config.BaseType.ToString() + "_1";
        ituio.outOfDateSprite.gameObject.SetActive(false);
        ituio.Init(mTransform, DDayLocalization.GetString("Your Resource base"), config.ResourceLevel);
        islandInfo.islandsUi = ituio;
    }

    private void DrawOtherIslandInfo(Transform mTransform, MapIslandsInfo config, IslandInfoModel islandInfo, bool change = false)
    {
        // The enemy art uses the "{BaseType}Resource2" child.
        mTransform.Find("ResourceBase/Enemy").gameObject.SetActive(true);
        mTransform.Find("ResourceBase/Enemy/" + config.BaseType + "Resource2").gameObject.SetActive(true);
        mTransform.Find("ResourceBase/User/StoneResource").gameObject.SetActive(false);

        GameObject ui = null;
        IslandsUI ituio = null;
        // A new label shows the owner's name and "Resource base" on two lines over the PlayerBg
        // background. In change mode the existing label is reused, and the localised "<name>'s
        // Resource base" text has its placeholder replaced by the owner's name.
        if (!change)
        {
            Vector3 uiposition = Camera.main.WorldToScreenPoint(mTransform.position);
            uiposition.z = 0f;
            uiposition = UICamera.mainCamera.ScreenToWorldPoint(uiposition);
            ui = Instantiate(Resources.Load<GameObject>("Prefabs/IslandsUI/ResourceUI"), uiposition, Quaternion.identity) as GameObject;
            ui.name = config.IslandId + "_UI";
            ui.transform.parent = IslandRoot.Instance.transform;
            ui.transform.localScale = Vector3.one;
            ui.transform.position = uiposition;
            ituio = ui.GetComponent<IslandsUI>();
            ituio.worldSceneController = this;
            ituio.bgSprite.spriteName = "PlayerBg";
            ituio.iconSprite.spriteName = "Icon_" + config.BaseType.ToString() + "_1";
            ituio.Init(mTransform, config.InvadeName + "\n" + DDayLocalization.GetString("Resource base"), config.ResourceLevel);
        }
        else
        {
            ui = IslandRoot.Instance.transform.FindChild(config.IslandId + "_UI").gameObject;
            if (ui == null)
            {
                return;
            }
            ituio = ui.GetComponent<IslandsUI>();
            ituio.worldSceneController = this;
            ituio.ChangeInfo(DDayLocalization.GetString("<name>'s Resource base").Replace("<name>", config.InvadeName), config.ResourceLevel);
        }

        // For other players' resource islands the out-of-date marker waits 70 hours instead of 30.
        if ((GlobalContext.ServerTime.UtcTimestamp - config.InvadedTime) / 3600 >= 70)
        {
            ituio.outOfDateSprite.gameObject.SetActive(true);
        }
        else
        {
            ituio.outOfDateSprite.gameObject.SetActive(false);
        }

        islandInfo.islandsUi = ituio;
    }

    private void DrawNpcIslandInfo(Transform mTransform, MapIslandsInfo config, IslandInfoModel islandInfo, bool change = false)
    {
        // Three visibility tiers by radar level. Radar at or above LimitLevel gives a normal
        // label. Radar exactly one below gives the same art with a black background. Anything
        // lower hides the island. Example: with LimitLevel 5, radar 5 is normal, radar 4 is dark,
        // and radar 3 is hidden.
        var mradar = NetworkDataAcquisition.LogonUserJson.Radar;
        if (mradar >= config.LimitLevel)
        {
            mTransform.Find("ResourceBase/Enemy").gameObject.SetActive(true);
            mTransform.Find("ResourceBase/Enemy/" + config.BaseType + "Resource2").gameObject.SetActive(true);
            mTransform.Find("ResourceBase/User/StoneResource").gameObject.SetActive(false);

            IslandsUI ituio = null;
            GameObject ui;
            if (!change)
            {
                Vector3 uiposition = Camera.main.WorldToScreenPoint(mTransform.position);
                uiposition.z = 0f;
                uiposition = UICamera.mainCamera.ScreenToWorldPoint(uiposition);
                ui = Instantiate(Resources.Load<GameObject>("Prefabs/IslandsUI/ResourceUI"), uiposition, Quaternion.identity) as GameObject;
                ui.name = config.IslandId + "_UI";
                ui.transform.parent = IslandRoot.Instance.transform;
                ui.transform.localScale = Vector3.one;
                ui.transform.position = uiposition;
                ituio = ui.GetComponent<IslandsUI>();
                ituio.worldSceneController = this;
                ituio.bgSprite.spriteName = "PlayerBg";
                ituio.iconSprite.spriteName = "Icon_" + config.BaseType.ToString() + "_1";
                ituio.outOfDateSprite.gameObject.SetActive(false);
                ituio.Init(mTransform, DDayLocalization.GetString("Resource base"), config.ResourceLevel);
            }
            else
            {
                ui = IslandRoot.Instance.transform.FindChild(config.IslandId + "_UI").gameObject;
                if (ui == null)
                {
                    return;
                }
                ituio = ui.GetComponent<IslandsUI>();
                ituio.worldSceneController = this;
                ituio.outOfDateSprite.gameObject.SetActive(false);
                ituio.ChangeInfo(DDayLocalization.GetString("Resource base"), config.ResourceLevel);
            }
            islandInfo.islandsUi = ituio;
        }
        else if ((1 + mradar) == config.LimitLevel)
        {
            mTransform.Find("ResourceBase/Enemy").gameObject.SetActive(true);
            mTransform.Find("ResourceBase/Enemy/" + config.BaseType + "Resource2").gameObject.SetActive(true);
            mTransform.Find("ResourceBase/User/StoneResource").gameObject.SetActive(false);

            IslandsUI ituio = null;
            GameObject ui;
            if (!change)
            {
                Vector3 uiposition = Camera.main.WorldToScreenPoint(mTransform.position);
                uiposition.z = 0f;
                uiposition = UICamera.mainCamera.ScreenToWorldPoint(uiposition);
                ui = Instantiate(Resources.Load<GameObject>("Prefabs/IslandsUI/ResourceUI"), uiposition, Quaternion.identity) as GameObject;
                ui.name = config.IslandId + "_UI";
                ui.transform.parent = IslandRoot.Instance.transform;
                ui.transform.localScale = Vector3.one;
                ui.transform.position = uiposition;
                ituio = ui.GetComponent<IslandsUI>();
                ituio.worldSceneController = this;
                ituio.bgSprite.spriteName = "PlayerBg";
                ituio.bgSprite.color = Color.black;
                ituio.iconSprite.spriteName = "Icon_" + config.BaseType.ToString() + "_1";
                ituio.outOfDateSprite.gameObject.SetActive(false);
                ituio.Init(mTransform, DDayLocalization.GetString("Resource base"), config.ResourceLevel);
            }
            else
            {
                ui = IslandRoot.Instance.transform.FindChild(config.IslandId + "_UI").gameObject;
                if (ui == null)
                {
                    return;
                }
                ituio = ui.GetComponent<IslandsUI>();
                ituio.bgSprite.spriteName = "PlayerBg";
                ituio.bgSprite.color = Color.black;
                ituio.iconSprite.spriteName = "Icon_" + config.BaseType.ToString() + "_1";
                ituio.outOfDateSprite.gameObject.SetActive(false);
                ituio.ChangeInfo(DDayLocalization.GetString("Resource base"), config.ResourceLevel);
            }
            islandInfo.islandsUi = ituio;
        }
        else
        {
            mTransform.gameObject.SetActive(false);
        }
    }

    private void DrawResourceIslandInfo(string islandId)
    {
        // Refresh path for a resource island after its owner changed: it finds the object and
        // record by id, refills the existing IslandInfoModel and redraws in change mode. A missing
        // record hides the island.
        GameObject island = GameObject.Find(islandId);
        if (island == null)
        {
            return;
        }

        MapIslandsInfo config = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.FirstOrDefault(c => c.IslandId == islandId);
        if (config == null)
        {
            island.SetActive(false);
            return;
        }
        IslandInfoModel isim = island.GetComponent<IslandInfoModel>();
        isim.islandsInfo = config;
        isim.CurrentLoot = config.CurrentLoot;
        isim.JsonFilename = config.InvadePlayerId;
        isim.CurrentLevel = config.ResourceLevel;
        DrawResourceIslandInfo(island.transform, config, isim, true);
    }

    private void DrawDoctorIslandInfo(Transform mTransform, MapIslandsInfo config, IslandInfoModel islandInfo)
    {
        // Doctor islands reuse the BossBase art with a DrUI label. The label's outDate is
        // ConvertHelper.ToZeroTimestamp(InvadedTime) plus 86400 seconds, one day.
        if (mTransform == null)
        {
            return;
        }

        if (config == null)
        {
            mTransform.gameObject.SetActive(false);
            return;
        }
        IslandReset(mTransform);
        mTransform.Find("BossBase").gameObject.SetActive(true);

        Vector3 uiposition = Camera.main.WorldToScreenPoint(mTransform.position);
        uiposition.z = 0f;
        uiposition = UICamera.mainCamera.ScreenToWorldPoint(uiposition);
        GameObject ui = Instantiate(Resources.Load<GameObject>("Prefabs/IslandsUI/DrUI"), uiposition, Quaternion.identity) as GameObject;
        ui.name = config.IslandId + "_UI";
        ui.transform.parent = IslandRoot.Instance.transform;
        ui.transform.localScale = Vector3.one;
        ui.transform.position = uiposition;
        DoctorIslandsUI ituio = ui.GetComponent<DoctorIslandsUI>();
        ituio.worldSceneController = this;
        ituio.outDate = ConvertHelper.ToZeroTimestamp(config.InvadedTime) + 86400;
        ituio.Init(mTransform, DDayLocalization.GetString(config.InvadeName), config.InvadeLevel);
        islandInfo.islandsUi = ituio;
    }

    private void DrawBossIslandInfo(Transform mTransform, MapIslandsInfo config, IslandInfoModel islandInfo)
    {
        // Boss islands use the same radar tiers as NPC resource islands: shown normally at or
        // above LimitLevel, shown with a black background one level below, hidden otherwise.
        if (mTransform == null)
        {
            return;
        }
        if (config == null)
        {
            mTransform.gameObject.SetActive(false);
            return;
        }
        IslandReset(mTransform);
        var mradar = NetworkDataAcquisition.LogonUserJson.Radar;
        if (mradar >= config.LimitLevel)
        {
            mTransform.Find("BossBase").gameObject.SetActive(true);

            Vector3 uiposition = Camera.main.WorldToScreenPoint(mTransform.position);
            uiposition.z = 0f;
            uiposition = UICamera.mainCamera.ScreenToWorldPoint(uiposition);
            GameObject ui = Instantiate(Resources.Load<GameObject>("Prefabs/IslandsUI/BossUI"), uiposition, Quaternion.identity) as GameObject;
            ui.name = config.IslandId + "_UI";
            ui.transform.parent = IslandRoot.Instance.transform;
            ui.transform.localScale = Vector3.one;
            ui.transform.position = uiposition;
            IslandsUI ituio = ui.GetComponent<IslandsUI>();
            ituio.worldSceneController = this;
            ituio.Init(mTransform, DDayLocalization.GetString(config.InvadeName), config.InvadeLevel);
            islandInfo.islandsUi = ituio;
        }
        else if ((1 + mradar) == config.LimitLevel)
        {
            mTransform.Find("BossBase").gameObject.SetActive(true);

            Vector3 uiposition = Camera.main.WorldToScreenPoint(mTransform.position);
            uiposition.z = 0f;
            uiposition = UICamera.mainCamera.ScreenToWorldPoint(uiposition);
            GameObject ui = Instantiate(Resources.Load<GameObject>("Prefabs/IslandsUI/BossUI"), uiposition, Quaternion.identity) as GameObject;
            ui.name = config.IslandId + "_UI";
            ui.transform.parent = IslandRoot.Instance.transform;
            ui.transform.localScale = Vector3.one;
            ui.transform.position = uiposition;
            IslandsUI ituio = ui.GetComponent<IslandsUI>();
            ituio.worldSceneController = this;
            ituio.bgSprite.color = Color.black;
            ituio.Init(mTransform, DDayLocalization.GetString(config.InvadeName), config.InvadeLevel);
            islandInfo.islandsUi = ituio;
        }
        else
        {
            mTransform.gameObject.SetActive(false);
        }
    }

    private void IslandReset(Transform mTransform)
    {
        // Hides only direct children; deeper objects keep their own active state.
        for (int mm = 0; mm < mTransform.childCount; mm++)
        {
            mTransform.GetChild(mm).gameObject.SetActive(false);
        }
    }

    public void RefreshDiamondChest()
    {
        // On the first run the last refresh time is set to now, so nothing is added until six
        // hours have passed.
        if (NetworkDataAcquisition.LogonUserJson.UserBase.RefreshDiamondLastTime == 0)
        {
            NetworkDataAcquisition.LogonUserJson.UserBase.RefreshDiamondLastTime = GlobalContext.ServerTime.UtcTimestamp;
        }
        // Returns when RefreshDiamondCount is above 3 or when fewer than six hours (21600 s) have
        // passed since the last refresh.
        if (NetworkDataAcquisition.LogonUserJson.UserBase.RefreshDiamondCount > 3 || (float)(GlobalContext.ServerTime.UtcTimestamp - NetworkDataAcquisition.LogonUserJson.UserBase.RefreshDiamondLastTime) / 3600 < 6)
        {
            return;
        }
        // One refill per whole six-hour period. Example: 13 hours elapsed gives count 2, the last
        // time moves forward 12 hours, and the remaining hour carries over to the next check.
        var count = (int)((GlobalContext.ServerTime.UtcTimestamp - NetworkDataAcquisition.LogonUserJson.UserBase.RefreshDiamondLastTime) / 21600f);
        for (int mm = 0; mm < count; mm++)
        {
            NetworkDataAcquisition.LogonUserJson.UserBase.RefreshDiamondLastTime += 21600;
            // A reward is added only while fewer than three diamond points hold one. The roll
            // 0..99 chooses the size: 0–1 gives 11..20 diamonds, 2–3 gives 4..10, and anything
            // higher gives 2..3, because the integer Random.Range excludes its upper bound.
            if (GetAllMapDiamond() < 3)
            {
                int tempDiamond = 0;
                var randomNumber = UnityEngine.Random.Range(0, 100);
                if (randomNumber < 2)
                {
                    tempDiamond = UnityEngine.Random.Range(11, 21);
                }
                else if (randomNumber < 4 && randomNumber >= 2)
                {
                    tempDiamond = UnityEngine.Random.Range(4, 11);
                }
                else if (randomNumber >= 4)
                {
                    tempDiamond = UnityEngine.Random.Range(2, 4);
                }

                AddDiamondToChest(tempDiamond);
            }
        }
        // Marks the user data as changed after any refill pass.
        NetworkDataAcquisition.LogonUserJson.Version++;
    }

    private void AddDiamondToChest(int count)
    {
        if (_allDiamondPoint == null)
        {
            _allDiamondPoint = new List<MapIslandsInfo>();
            for (int mm = 0; mm < NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.Count; mm++)
            {
                if (NetworkDataAcquisition.LogonUserJson.MapIslandsInfos[mm].BaseType == BaseType.DiamondPoint)
                {
                    _allDiamondPoint.Add(NetworkDataAcquisition.LogonUserJson.MapIslandsInfos[mm]);
                }
            }
        }

        // With no diamond points on the map, nothing is added.
        if (_allDiamondPoint.Count == 0)
        {
            return;
        }

        // Tries random diamond points until it finds one with no reward, and gives up silently
        // after 1000 tries when every point is full.
        var time = 0;
        while (true)
        {
            time++;
            if (time > 1000)
            {
                break;
            }
            var data = UnityEngine.Random.Range(0, _allDiamondPoint.Count);
            var mapisland = _allDiamondPoint[data];
            if (mapisland == null)
            {
                continue;
            }
            if (mapisland.DiamondReward == 0)
            {
                mapisland.DiamondReward = count;
                break;
            }
        }
    }

    private int GetAllMapDiamond()
    {
        var count = 0;
        // Counts diamond points that currently hold a reward; RefreshDiamondChest stops adding at
        // three.
        count = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.Count(c => c.BaseType == BaseType.DiamondPoint && c.DiamondReward > 0);
        return count;
    }

    private List<BaseOnIslandUser> GetFreeIsland()
    {
        // Collects the island data of unowned islands in unlocked zones whose configured base type
        // is Free. Each unlocked zone and island must also exist in MapzoneConfigs, because the
        // FirstOrDefault results are used without a null check.
        List<BaseOnIslandUser> user = new List<BaseOnIslandUser>();
        foreach (var mzu in NetworkDataAcquisition.LogonUserJson.UserMap.MapZoneUserInfos)
        {
            if (mzu.isUnlocked)
            {
                foreach (var ui in mzu.MapIslands)
                {
                    if (ui.BaseOnIsland.OwnerType == OwnerType.None && NetworkDataAcquisition.MapzoneConfigs.MapZoneJsons.FirstOrDefault(a => a.Id == mzu.id).ZoneIslands.FirstOrDefault(a => a.Id == ui.id).BaseOnIsland.BaseType == BaseType.Free)
                    {
                        user.Add(ui.BaseOnIsland);
                    }
                }
            }
        }

        return user;
    }

    private NPC GetRandomNPC(string preview)
    {
        // Two preview names are folded into the layout names used by the NPC configs.
        if (preview == "small_b_2")
        {
            preview = "small_b";
        }
        if (preview == "mainland_a_b")
        {
            preview = "mainland_b";
        }
        var listNPC = new List<NPC>();
        //在公式使用的时候，你可以默认为房屋等级达到30以后或者是玩家岛屿战斗胜利系数在30以后，玩家就可以不通过逐级打败不通系数的NPC来提升自己的岛屿战斗胜利系数。
        int userVictoryLevel = NetworkDataAcquisition.LogonUserJson.UserBase.VictoryLevel;
        // A headquarters level of 0 is treated as 10. The victory level is capped by the
        // headquarters level times a multiplier that rises by band. Example: level 8 gives a cap
        // of ceil(8 * 2) = 16, so a victory level of 20 becomes 16.
        int landlv = NetworkDataAcquisition.LogonUserJson.Headquarters;
        landlv = landlv == 0 ? 10 : landlv;
        int maxVictoryLevel = 0;
        if (landlv <= 8)
        {
            maxVictoryLevel = (int)Math.Ceiling(landlv * 2f);
        }
        else if (landlv <= 13)
        {
            maxVictoryLevel = (int)Math.Ceiling(landlv * 2.2f);
        }
        else if (landlv <= 15)
        {
            maxVictoryLevel = (int)Math.Ceiling(landlv * 2.5f);
        }
        else if (landlv <= 18)
        {
            maxVictoryLevel = (int)Math.Ceiling(landlv * 2.7f);
        }
        else
        {
            maxVictoryLevel = (int)Math.Ceiling(landlv * 3f);
        }
        userVictoryLevel = Math.Min(userVictoryLevel, maxVictoryLevel);
        // The search window is ±2 levels, widened to ±3 above 30 and ±5 above 40. Example: a
        // victory level of 16 accepts NPCs with ExpLevel 14 to 18.
        int checkLevel = 2;
        if (userVictoryLevel > 30)
        {
            //玩家岛屿战斗胜利系数＞30则目标玩家岛屿战斗胜利系数可为玩家岛屿战斗胜利系数+3个随机数进行挑选，进行匹配即可
            checkLevel = 3;
        }
        if (userVictoryLevel > 40)
        {
            //玩家岛屿战斗胜利系数＞40则目标玩家岛屿战斗胜利系数可为玩家岛屿战斗胜利系数+5个随机数进行挑选，进行匹配即可
            checkLevel = 5;
        }
        if (NetworkDataAcquisition.NPCConfigs != null)
        {
            foreach (var npcconfig in NetworkDataAcquisition.NPCConfigs)
            {
                if (npcconfig.BaseLevelFile == preview)
                {
                    // Configs with ExpLevel 0 or named "Resource base" are skipped. Each match is
                    // added once and one match is picked at random.
                    for (int mm = -checkLevel; mm <= checkLevel; mm++)
                    {
                        if (npcconfig.ExpLevel == 0 || npcconfig.Taskname == "Resource base")
                        {
                            continue;
                        }
                        if (npcconfig.ExpLevel == userVictoryLevel + mm)
                        {
                            listNPC.Add(npcconfig);
                        }
                    }
                }
            }
        }
        if (listNPC.Count != 0)
        {
            NPC temp = listNPC[UnityEngine.Random.Range(0, listNPC.Count)];
            return temp;
        }

        // Fallback when nothing fell in the window: the first config in list order with a matching
        // layout and an ExpLevel from 5 to 60. Returns null if there is none.
        foreach (var config in NetworkDataAcquisition.NPCConfigs)
        {
            if (config.BaseLevelFile == preview)
            {
                for (int mm = 60; mm >= 5; mm--)
                {
                    if (config.ExpLevel == 0 || config.Taskname == "Resource base")
                    {
                        continue;
                    }
                    if (config.ExpLevel == mm)
                    {
                        return config;
                    }
                }
            }
        }
        return null;
    }

    private void GetOtherPlayerInvade()
    {
        // Asks the server for a new enemy player, excluding players already on the map. The reply
        // arrives in RefreshOtherPlayerInfo.
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.RefreshEnemyPlayer, new RefreshEnemyPlayerRequest
        {
            ExcludePlayerIds = GlobalContext.Current.GetAllOtherPlayers()
        }, new Action<RefreshEnemyPlayerResponse, Exception>(RefreshOtherPlayerInfo));
    }

    private void RefreshOtherPlayerInfo(RefreshEnemyPlayerResponse x, Exception e)
    {
        // Runs on the main thread. WaitOtherPlayerInvade and WaitOtherPlayerInvadeObject are
        // parallel queues, and index 0 of each is the record and object being filled. Destroyed
        // objects are pruned first; when none remain the method returns without a refund or hiding
        // the wait panel.
        Loom.QueueOnMainThread(() =>
        {
            if (GlobalContext.Current.WaitOtherPlayerInvadeObject == null)
            {
                return;
            }
            for (int i = 0; i < GlobalContext.Current.WaitOtherPlayerInvadeObject.Count; i++)
            {
                if (GlobalContext.Current.WaitOtherPlayerInvadeObject[i] == null)
                {
                    GlobalContext.Current.WaitOtherPlayerInvadeObject.RemoveAt(i);
                    i--;
                }
            }
            if (GlobalContext.Current.WaitOtherPlayerInvadeObject.Count <= 0)
            {
                return;
            }
            // On success the front record becomes an OtherPlayer island with the server's player
            // data and InvadedTime set to now. It is redrawn, and both queues drop their front
            // entry.
            if (e == null)
            {
                DDayError errorCode = x.ErrorCode;
                if (errorCode == DDayError.None)
                {
                    if (GlobalContext.Current.WaitOtherPlayerInvade != null && GlobalContext.Current.WaitOtherPlayerInvade.Count > 0)
                    {
                        GlobalContext.Current.WaitOtherPlayerInvade[0].OwnerType = OwnerType.OtherPlayer;
                        GlobalContext.Current.WaitOtherPlayerInvade[0].InvadeId = x.Data.Id;
                        GlobalContext.Current.WaitOtherPlayerInvade[0].InvadePlayerId = x.Data.PlayerId.Trim();
                        GlobalContext.Current.WaitOtherPlayerInvade[0].CurrentLoot = null;
                        GlobalContext.Current.WaitOtherPlayerInvade[0].InvadeLevel = x.Data.Level;
                        GlobalContext.Current.WaitOtherPlayerInvade[0].InvadeName = x.Data.Name;
                        GlobalContext.Current.WaitOtherPlayerInvade[0].InvadedTime = GlobalContext.ServerTime.UtcTimestamp;
                        DrawOtherPlayerInfo(GlobalContext.Current.WaitOtherPlayerInvadeObject[0].transform, GlobalContext.Current.WaitOtherPlayerInvade[0].IslandId);
                        GlobalContext.Current.WaitOtherPlayerInvade.RemoveAt(0);
                        GlobalContext.Current.WaitOtherPlayerInvadeObject.RemoveAt(0);
                        NetworkDataAcquisition.LogonUserJson.Version++;
                    }
                }
                else if (errorCode != DDayError.None)
                {
                    GlobalContext.WaringMessager.NewMessage(DDayLocalization.GetString("no player is available,diamonds have been returned"));
                    NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds += changeplayerdiamond;
                    GlobalContext.Current.WaitOtherPlayerInvade.RemoveAt(0);
                    GlobalContext.Current.WaitOtherPlayerInvadeObject.RemoveAt(0);
                    AEDebugger.Info("刷新玩家数据 - 未知错误！");
                }
            }
            else
            {
                NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds += changeplayerdiamond;
                GlobalContext.WaringMessager.NewMessage(DDayLocalization.GetString("no player is available,diamonds have been returned"));
                GlobalContext.Current.WaitOtherPlayerInvade.RemoveAt(0);
                GlobalContext.Current.WaitOtherPlayerInvadeObject.RemoveAt(0);
                AEDebugger.Info("刷新玩家数据错误 " + e.Message);
            }
            // The swap price is cleared and the wait panel hidden in every case that reaches this
            // point.
            changeplayerdiamond = 0;
            if (WaitPanel.Instance != null)
            {
                WaitPanel.Instance.SetActive(false);
            }
        });
    }

    private void RefreshOtherPlayerBase(GameObject _base, string _islandID)
    {
        // When no object is given, the island's Body1 child is used.
        if (_base == null)
        {
            GameObject islandobject = GameObject.Find(_islandID);
            if (islandobject == null)
            {
                return;
            }
            _base = islandobject.transform.FindChild("Body1").gameObject;
            if (_base == null)
            {
                return;
            }
        }
        MapIslandsInfo bf = GlobalContext.Current.GetUserBase(_islandID);
        // Shows the enemy avatar with the invader's level and name. The "tanhao" marker appears
        // after 30 hours for Free bases and 70 hours otherwise. The record is then copied into the
        // IslandInfoModel on that object.
        _base.transform.GetComponent<SpriteRenderer>().sprite = BaseOthers;
        _base.transform.FindChild("EnemyAvatar").gameObject.SetActive(true);
        _base.transform.FindChild("EnemyAvatar").transform.FindChild("Level").GetComponent<TextMesh>().text = bf.InvadeLevel.ToString();
        _base.transform.FindChild("EnemyAvatar").transform.FindChild("Name").GetComponent<TextMesh>().text = bf.InvadeName;
        var d = bf.BaseType == BaseType.Free ? 30 : 70;
        if ((GlobalContext.ServerTime.UtcTimestamp - bf.InvadedTime) / 3600 >= d)
        {
            _base.transform.FindChild("EnemyAvatar").transform.FindChild("tanhao").gameObject.SetActive(true);
        }
        else
        {
            _base.transform.FindChild("EnemyAvatar").transform.FindChild("tanhao").gameObject.SetActive(false);
        }
        IslandInfoModel iim = _base.GetComponent<IslandInfoModel>();
        iim.JsonFilename = bf.InvadePlayerId;
        iim.islandsInfo = bf;
        iim.CurrentLoot = bf.CurrentLoot;
        iim.Diamond = bf.DiamondReward;
    }

    private void RefreshResourceBase(GameObject _base, string _islandID)
    {
        // Same lookup as RefreshOtherPlayerBase, but fills the ResourceAvatar child and the
        // IslandInfoModel without any age marker.
        if (_base == null)
        {
            GameObject islandobject = GameObject.Find(_islandID);
            if (islandobject == null)
            {
                return;
            }
            _base = islandobject.transform.FindChild("Body1").gameObject;
            if (_base == null)
            {
                return;
            }
        }
        MapIslandsInfo bf = GlobalContext.Current.GetUserBase(_islandID);
        _base.transform.FindChild("ResourceAvatar").gameObject.SetActive(true);
        _base.transform.FindChild("ResourceAvatar").transform.FindChild("Level").GetComponent<TextMesh>().text = bf.InvadeLevel.ToString();
        _base.transform.FindChild("ResourceAvatar").transform.FindChild("Name").GetComponent<TextMesh>().text = bf.InvadeName;
        var d = bf.BaseType == BaseType.Free ? 30 : 70;
        IslandInfoModel iim = _base.GetComponent<IslandInfoModel>();
        iim.JsonFilename = bf.InvadePlayerId;
        iim.islandsInfo = bf;
        iim.CurrentLoot = bf.CurrentLoot;
        iim.Diamond = bf.DiamondReward;
    }

    private void MakefileResourceIsland(string islandId)
    {
        // Asks the storage client to create a data file for this user and island.
        // UploadRefourceIsland receives the outcome.
        AEStorageClientManager.MakeFile(NetworkDataAcquisition.LogonUserJson.UserId, islandId, UploadRefourceIsland);
    }


    private void UploadRefourceIsland(bool success, string islandId)
    {
        // On success it uploads the default layout chosen by the selected base's type and
        // ResourceStep as the island's data.
        if (success && !string.IsNullOrEmpty(islandId))
        {
            TextAsset text = Resources.Load<TextAsset>("Data/Maps/resource" + (int)GlobalContext.Current.CurrentSelectedBaseUser.BaseType + "_" + GlobalContext.Current.CurrentSelectedBaseUser.ResourceStep);
            NetworkDataAcquisition.UploadResourceData(islandId, text.text);
        }
    }

    private void UploadRefourceIsland(UpdateResourceIslandResponse x, Exception e)
    {
        // Server-response variant: on success it uploads the default layout for the island at the
        // front of _islandIds, using the selected base's type and step. It stops if that island
        // has no record and does not remove the id from the queue.
        Loom.QueueOnMainThread(() =>
        {
            if (e == null)
            {
                DDayError errorCode = x.ErrorCode;
                if (errorCode == DDayError.None)
                {
                    if (_islandIds != null && _islandIds.Count > 0)
                    {
                        MapIslandsInfo islandinfo = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.FirstOrDefault(c => c.IslandId == _islandIds[0]);
                        if (islandinfo == null)
                        {
                            return;
                        }
                        TextAsset text = Resources.Load<TextAsset>("Data/Maps/resource" + (int)GlobalContext.Current.CurrentSelectedBaseUser.BaseType + "_" + GlobalContext.Current.CurrentSelectedBaseUser.ResourceStep);
                        NetworkDataAcquisition.UploadResourceData(_islandIds[0], text.text);
                    }
                }
                else if (errorCode != DDayError.None)
                {
                }
            }
            else
            {
            }
        });
    }

    private void RefreshResourceIsland(string _islandId)
    {
        // Queues the island id and asks the server for the island's current owner.
        // GetOtherPlayerIslandInfo handles the reply against the front of the queue.
        if (_islandIds == null)
        {
            _islandIds = new List<string>();
        }
        _islandIds.Add(_islandId);
        GlobalContext.DDayNetClient.SendCommand(DDayCommand.RefreshResourceIsland, new RefreshResourceIslandRequest
        {
            IslandId = _islandId
        }, new Action<RefreshResourceIslandResponse, Exception>(GetOtherPlayerIslandInfo));
    }

    private void GetOtherPlayerIslandInfo(RefreshResourceIslandResponse x, Exception e)
    {
        // Runs on the main thread. A reply with a player makes the front island an OtherPlayer
        // island. A reply with no data or Id 0, a server error, or an exception falls back to an
        // NPC owner through RefreshResourceNpcInvade. Each of these paths removes the front id.
        Loom.QueueOnMainThread(() =>
        {
            if (e == null)
            {
                DDayError errorCode = x.ErrorCode;
                if (errorCode == DDayError.None)
                {
                    if (_islandIds != null && _islandIds.Count > 0)
                    {
                        if (x.Data == null || x.Data.Id == 0)
                        {
                            RefreshResourceNpcInvade(_islandIds[0]);
                        }
                        else
                        {
                            MapIslandsInfo islandinfo = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.FirstOrDefault(c => c.IslandId == _islandIds[0]);
                            if (islandinfo == null)
                            {
                                return;
                            }
                            islandinfo.UnLock = true;
                            islandinfo.OwnerType = OwnerType.OtherPlayer;
                            islandinfo.InvadeId = x.Data.Id;
                            islandinfo.InvadePlayerId = x.Data.Owner.Trim();
                            islandinfo.CurrentLoot = null;
                            // The server level becomes ResourceStep, clamped to 1..180. The config
                            // whose Level equals that step then sets both ResourceLevel and
                            // InvadeLevel.
                            islandinfo.ResourceStep = x.Data.Level;
                            islandinfo.ResourceStep = Mathf.Clamp(islandinfo.ResourceStep, 1, 180);
                            ResourcesIslandLevelConfig resourceconfig =
                                NetworkDataAcquisition.ResourcesIslandLevelConfigs.FirstOrDefault(
                                    c =>
                                        c.BaseType == (int)islandinfo.BaseType && c.Level == islandinfo.ResourceStep);
                            if (resourceconfig != null && resourceconfig.Steps != null)
                            {
                                islandinfo.ResourceLevel = islandinfo.InvadeLevel = resourceconfig.Level;
                            }
                            islandinfo.InvadeName = x.Data.OwnerName;
                            islandinfo.InvadedTime = GlobalContext.ServerTime.UtcTimestamp;
                        }
                        DrawResourceIslandInfo(_islandIds[0]);
                        _islandIds.RemoveAt(0);
                        NetworkDataAcquisition.LogonUserJson.Version++;
                    }
                }
                else if (errorCode != DDayError.None)
                {
                    if (_islandIds != null && _islandIds.Count > 0)
                    {
                        RefreshResourceNpcInvade(_islandIds[0]);
                        _islandIds.RemoveAt(0);
                    }
                }
            }
            else if (_islandIds != null && _islandIds.Count > 0)
            {
                RefreshResourceNpcInvade(_islandIds[0]);
                _islandIds.RemoveAt(0);
            }
            // The wait panel is hidden after every path, except when the front island had no
            // record.
            if (WaitPanel.Instance != null)
            {
                WaitPanel.Instance.SetActive(false);
            }
        });
    }

    private void RefreshResourceNpcInvade(string island)
    {
        // Turns the record into a NormalAI resource island: InvadeId 0, ResourceStep clamped to
        // 1..180, and the level taken from the config whose Level matches the step. It also gets
        // the default map name "resource{type}_{step}", no loot, the name "Resource base" and
        // InvadedTime set to now. The island is then redrawn and Version bumped.
        MapIslandsInfo islandinfo = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.FirstOrDefault(c => c.IslandId == island);
        if (islandinfo == null)
        {
            return;
        }
        islandinfo.OwnerType = OwnerType.NormalAI;
        islandinfo.InvadeId = 0;
        islandinfo.ResourceStep = Mathf.Clamp(islandinfo.ResourceStep, 1, 180);
        ResourcesIslandLevelConfig resourceconfig =
                                NetworkDataAcquisition.ResourcesIslandLevelConfigs.FirstOrDefault(
                                    c =>
                                        c.BaseType == (int)islandinfo.BaseType && c.Level == islandinfo.ResourceStep);
        if (resourceconfig != null && resourceconfig.Steps != null)
        {
            islandinfo.ResourceLevel = resourceconfig.Level;
        }
        islandinfo.InvadePlayerId = "resource" + (int)islandinfo.BaseType + "_" + islandinfo.ResourceStep;
        islandinfo.CurrentLoot = null;
        islandinfo.InvadeLevel = islandinfo.ResourceLevel;

        islandinfo.InvadeName = "Resource base";
        islandinfo.InvadedTime = GlobalContext.ServerTime.UtcTimestamp;
        DrawResourceIslandInfo(island);
        NetworkDataAcquisition.LogonUserJson.Version++;
    }

    /// <summary>
    /// 地图测试
    /// </summary>
    public void TestInvade()
    {
    }

    public void ManulDrawMap()
    {
        // Destroys every child of IslandsLayer, then draws the map again from the current records.
        foreach (Transform child in IslandsLayer.transform)
        {
            Destroy(child.gameObject);
        }
        DrawMap();
    }
    /// <summary>
    /// 获取指定兵种占用容量
    /// </summary>
    public int GetArmySpace(int troopType)
    {
        // Capacity each troop type takes up. Unknown types count as 0.
        switch (troopType)
        {
            case 2000001:
                return 1;
            case 2000002:
                return 4;
            case 2000003:
                return 2;
            case 2000004:
                return 3;
            case 2000006:
                return 5;
            case 2000005:
                return 8;
            default:
                return 0;
        }
    }

    public int GetActiveReward(int count)
    {
        // Reward tier for an activity count: 0–9 gives 0, 10–24 gives 1, 25–44 gives 2, 45–69
        // gives 3, 70–99 gives 4, 100–134 gives 5, 135–174 gives 6, and 175 or more gives 7.
        // Example: 30 gives tier 2.
        if (count <= 9)
        {
            return 0;
        }
        else if (count <= 24)
        {
            return 1;
        }
        else if (count <= 44)
        {
            return 2;
        }
        else if (count <= 69)
        {
            return 3;
        }
        else if (count <= 99)
        {
            return 4;
        }
        else if (count <= 134)
        {
            return 5;
        }
        else if (count <= 174)
        {
            return 6;
        }
        return 7;
    }

    /// <summary>
    /// Combat record chosen from the log. The revenge and visit handlers read it.
    /// </summary>
    private CombatData currentCombatData;

    public void OnSetRevengeClick(CombatData data)
    {
        // Stores the combat record and then runs the revenge handler, which reads it.
        currentCombatData = data;
        OnRevengeClick();
    }

    public void OnSetVisitClick(CombatData data)
    {
        // Stores the combat record before running the visit handler, which reads it.
        currentCombatData = data;
        OnVisitClick();
    }
    /// <summary>
    /// 访问
    /// </summary>
    public void OnVisitClick()
    {
        // Visits the attacker from the stored combat. The Attacker string must be numeric, since
        // Convert.ToInt32 throws otherwise.
        if (currentCombatData == null)
        {
            return;
        }
        if (!canclick)
        {
            return;
        }
        string _userid = currentCombatData.Attacker;
        if (string.IsNullOrEmpty(_userid))
        {
            return;
        }
        int id = Convert.ToInt32(_userid);
        AEDebugger.Info("访问玩家:" + id);
        // Blocks repeat taps while the request runs. The flag is restored only on failure; on
        // success the scene changes to newplayerbase with visit state set.
        canclick = false;
        NetworkDataAcquisition.GetOtherUserInfo(id, result =>
        {
            if (result)
            {
                GlobalContext.Current.IsIsland = true;
                GlobalContext.Current.LoadName = "Scout";
                AttackScene.IsVisitOtherUser = true;
                Islands.CurrentLanding = LandingType.VisitPlayer;
                LoadingCloud.NextScene = "newplayerbase";
                Application.LoadLevelAsync("LoadingCloud");
            }
            else
            {
                canclick = true;
            }
        }
        );
    }

    private bool canclick = true;

    public void OnReplay(string replayId)
    {
        // A second request while a download is running is ignored. The wait panel is created if
        // needed and shown until ReplayCallback runs.
        if (isDownloadReplay)
        {
            return;
        }
        isDownloadReplay = true;
        if (WaitPanel.Instance == null)
        {
            DynamicPanelController.Instance.CreatePanel("WaitPanel", CommonRoot.Instance.transform);
        }
        WaitPanel.Instance.Load();
        Action<string> callback = str => ReplayCallback(str);
        NetworkDataAcquisition.DownloadReplaysData(replayId, callback);
    }

    public void ReplayCallback(string compressData)
    {
        // Clears the busy flag and the wait panel first, so a failed download can be retried.
        isDownloadReplay = false;
        if (WaitPanel.Instance != null)
        {
            WaitPanel.Instance.SetActive(false);
        }
        if (string.IsNullOrEmpty(compressData))
        {
            GlobalContext.WaringMessager.NewMessage(DDayLocalization.GetString("View battle not available"));
        }
        else
        {
            // The payload is gzip-decompressed and parsed as SaveReplayData, and its data field is
            // deserialised as BattleReplayData. The attacker's buildings go to
            // Islands.ReplayBuildings and the defender's id, level, name and buildings go to
            // ShowUserJson. The raw JSON and the message go to AttackScene, and the cloud loads
            // the scene named in the replay.
            var unzipData = GZipHelper.Decompress(compressData);
            var str = JsonHelper.ToObjects<Messages.SaveReplayData>(unzipData);
            var message = Messages.BattleReplayData.Deserialize(str.data);
            Islands.CurrentLanding = LandingType.Replay;
            Islands.ReplayBuildings = message.battleData.attackerData.buildings;
            if (NetworkDataAcquisition.ShowUserJson == null)
            {
                NetworkDataAcquisition.ShowUserJson = new UserAllInfo();
            }
            if (NetworkDataAcquisition.ShowUserJson.UserBase == null)
            {
                NetworkDataAcquisition.ShowUserJson.UserBase = new UserBase();
            }
            NetworkDataAcquisition.ShowUserJson.Buildings = message.battleData.defencerData.buildings;
            NetworkDataAcquisition.ShowUserJson.UserId = message.battleData.defencerData.id;
            NetworkDataAcquisition.ShowUserJson.UserBase.Level = message.battleData.defencerData.level;
            NetworkDataAcquisition.ShowUserJson.UserBase.UserName = message.battleData.defencerData.name;
            AttackScene.battledatastring = unzipData;
            LoadingCloud.callback = AttackScene.LoadingCompleteCallBack;
            AttackScene.battleReplayData = message;
            LoadingCloud.NextScene = message.battleData.sceneName;
            Application.LoadLevelAsync("LoadingCloud");
        }
    }
    /// <summary>
    /// 日志
    /// </summary>
    public void ShowLog(int type)
    {
        // Picks a log object by type and places it at a fixed world point converted to screen
        // space. Types 1 and 6 use _currentIsland's position, and unknown types do nothing.
        switch (type)
        {
            case 0:
                DailyLog.transform.position = Camera.main.WorldToScreenPoint(new Vector3(0.3f, 0.49f, -20));
                DailyLog.SetActive(true);
                break;
            case 1:
                LostVillage.transform.position = Camera.main.WorldToScreenPoint(_currentIsland.transform.localPosition);
                LostVillage.SetActive(true);
                break;
            case 2:
                AttackLog.transform.position = Camera.main.WorldToScreenPoint(new Vector3(0.2f, 0, -20));
                AttackLog.SetActive(true);
                break;
            case 3:
                DefenseGotRewardLog.transform.position = Camera.main.WorldToScreenPoint(new Vector3(0.2f, 0, -20));
                DefenseGotRewardLog.SetActive(true);
                break;
            case 4:
                DefenseLog.transform.position = Camera.main.WorldToScreenPoint(new Vector3(0.17f, 0.2f, -20));
                DefenseLog.SetActive(true);
                break;
            case 5:
                AttackGotRewardLog.transform.position = Camera.main.WorldToScreenPoint(new Vector3(0.2f, 0, -20));
                AttackGotRewardLog.SetActive(true);
                break;
            case 6:
                LostVillageOther.transform.position = Camera.main.WorldToScreenPoint(_currentIsland.transform.localPosition);
                LostVillageOther.SetActive(true);
                break;
            case 7:
                AttackLogNoArmy.transform.position = Camera.main.WorldToScreenPoint(new Vector3(0.2f, 0.45f, -20));
                AttackLogNoArmy.SetActive(true);
                break;
            case 8:
                DefenseLogNoArmy.transform.position = Camera.main.WorldToScreenPoint(new Vector3(0.17f, 0.45f, -20));
                DefenseLogNoArmy.SetActive(true);
                break;
            default:
                break;
        }
    }

    public void RefreshEnemyPlayerAction(string islandId, ResourceExpress cost)
    {
        // On the main thread the island id is taken out of _islandIds before the result is
        // handled. _islandIds must already exist; ChangePlayer creates it before calling this.
        OnlineActionHelper.RefreshEnemyPlayer(islandId, cost, content => Loom.QueueOnMainThread(() =>
        {
            if (_islandIds.Contains(islandId))
            {
                _islandIds.Remove(islandId);
            }
            RefreshEnemyPlayerActionCallback(content, islandId);
        }));
    }

    private void RefreshEnemyPlayerActionCallback(string content, string islandId)
    {
        // The result's ErrorCode is a string where "0" means success. Result.Item1 is the island
        // id and Item2 the new owner data.
        if (WaitPanel.Instance != null)
        {
            WaitPanel.Instance.SetActive(false);
        }
        var enemyResult = JsonHelper.ToObjects<RefreshEnemyResult>(content);
        if (enemyResult.ErrorCode != "0")
        {
            GlobalContext.WaringMessager.NewMessage(DDayLocalization.GetString("no player is available,diamonds have been returned"));
            return;
        }
        if (enemyResult.Result == null)
        {
            return;
        }
        MapIslandsInfo island = NetworkDataAcquisition.LogonUserJson.MapIslandsInfos.FirstOrDefault(c => c.IslandId == enemyResult.Result.Item1);
        if (island == null)
        {
            return;
        }

        bool isResource = GlobalContext.IslandIsResource(island.BaseType);

        island.CurrentLoot = null;
        //ownertype = -1
        if (enemyResult.Result.Item2.Owner == -1)
        {
            island.OwnerType = OwnerType.NormalAI;
        }
        else
        {
            island.OwnerType = OwnerType.OtherPlayer;
        }
        island.InvadeId = enemyResult.Result.Item2.Owner;
        island.InvadePlayerId = enemyResult.Result.Item2.Owner.ToString();
        island.InvadeName = enemyResult.Result.Item2.OwnerName.Trim();
        island.InvadeLevel = enemyResult.Result.Item2.InvadeLevel;
        island.InvadedTime = Convert.ToInt32(enemyResult.Result.Item2.InvadeTime);
        // For resource islands the level comes from the config whose Steps list contains the new
        // step, and an NPC owner gets the default map name "resource{type}_{step}". Non-resource
        // islands are redrawn as player bases instead.
        if (isResource)
        {
            island.ResourceStep = enemyResult.Result.Item2.ResourceStep;
            ResourcesIslandLevelConfig resourceconfig = NetworkDataAcquisition.ResourcesIslandLevelConfigs.FirstOrDefault(c => c.BaseType == (int)island.BaseType && c.Steps.Contains(island.ResourceStep));
            if (resourceconfig != null && resourceconfig.Steps != null)
            {
                island.ResourceLevel = resourceconfig.Level;
            }
            if (island.OwnerType == OwnerType.NormalAI)
            {
                island.InvadePlayerId = "resource" + (int)island.BaseType + "_" + island.ResourceStep;
            }
            DrawResourceIslandInfo(enemyResult.Result.Item1);
        }
        else
        {
            DrawOtherPlayerInfo(enemyResult.Result.Item1);
        }
    }

    private void BeginIslandCombatAction(MapIslandsInfo islandInfo, ResourceExpress cost, bool isnpc)
    {
        // Creates the wait panel if needed and shows it. The request carries the island id, the
        // cost already taken, and the troops from GetTroopInfo.
        if(WaitPanel.Instance == null)
        {
            DynamicPanelController.Instance.CreatePanel("WaitPanel", CommonRoot.Instance.transform);
        }
        WaitPanel.Instance.Load();
        OnlineActionHelper.BeginIslandCombat(islandInfo.IslandId, cost, GetTroopInfo(), content =>
        {
            Loom.QueueOnMainThread(() =>
            {
                var common = JsonHelper.ToObjects<BeginIslandCombatResult>(content);
                if (common.ErrorCode == 0)
                {
                    // On success the combat id is stored. The loot array holds gold, wood, stone,
                    // steel and medals in its first five slots and zeros in the remaining five.
                    AttackScene.CombatID = common.Result.CurrentCombat.Id;
                    islandInfo.CurrentLoot = new int[]{ (int)common.Result.CurrentCombat.Plunder.Resource.Gold,
                                                        (int)common.Result.CurrentCombat.Plunder.Resource.Wood,
                                                        (int)common.Result.CurrentCombat.Plunder.Resource.Stone,
                                                        (int)common.Result.CurrentCombat.Plunder.Resource.Steel,
                                                        common.Result.CurrentCombat.Plunder.Medal,
                                                        0,0,0,0,0};
                    GlobalContext.Current.Plunder = common.Result.CurrentCombat.Plunder;
                    GlobalContext.Current.IdolTechnologyInfos = common.Result.TargetTechnology;
                    // NPC attacks skip recording and load AttackScene through WaitLoadingCloud.
                    if (isnpc)
                    {
                        AttackScene.NeedRecord = false;
                        ZoomIn();
                        GlobalContext.Current.IsIsland = false;
                        WaitLoadingCloud("AttackScene");
                    }
                    else
                    {
                        // Player attacks are recorded. For resource islands the number after the
                        // first '_' in IslandId selects the resource-island path; for example
                        // "Island_12" gives 12. _user is the owner's id while the selected record
                        // has no loot, and the logged-in user's id otherwise. Any other island
                        // keeps -1 and is attacked as a player base by InvadeId.
                        AttackScene.NeedRecord = true;
                        string _user = string.Empty;
                        int _isIsland = -1;
                        if (GlobalContext.IslandIsResource(GlobalContext.Current.CurrentSelectedBaseUser.BaseType))
                        {
                            string[] _iInfo = GlobalContext.Current.CurrentSelectedBaseUser.IslandId.Split('_');
                            int.TryParse(_iInfo[1], out _isIsland);
                            if (GlobalContext.Current.CurrentSelectedBaseUser.CurrentLoot == null)
                            {
                                _user = GlobalContext.Current.CurrentSelectedBaseUser.InvadePlayerId;
                            }
                            else
                            {
                                _user = NetworkDataAcquisition.LogonUserJson.UserId;
                            }
                        }
                        ZoomIn();
                        LoadingCloud.canCloseCloud = true;
                        Application.LoadLevelAsync("LoadingCloud");
                        if (_isIsland == -1)
                        {
                            AttackOtherPlayer(GlobalContext.Current.CurrentSelectedBaseUser.InvadeId);
                        }
                        else
                        {
                            AttackOtherPlayerResourceIsland(_user, islandInfo.IslandId);
                        }
                        ClearUI();
                    }
                }
                else if (common.ErrorCode == -100006)
                {
                    // This refusal shows the "Base owner is online" message and refunds the gold
                    // and diamonds taken as the cost.
                    GlobalContext.WaringMessager.NewMessage(DDayLocalization.GetString("Can't attack! Base owner is online."));
                    NetworkDataAcquisition.LogonUserJson.UserBase.Gold += (int)cost.Gold;
                    NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds += (int)cost.Diamond;
                    UserInfoPanel.Instance.Refresh();
                    if (WaitPanel.Instance != null)
                    {
                        WaitPanel.Instance.SetActive(false);
                    }
                }
                else if (common.ErrorCode == -100007)
                {
                    // The "Being Attacked!" refusal refunds the same way.
                    GlobalContext.WaringMessager.NewMessage(DDayLocalization.GetString("Being Attacked!"));
                    NetworkDataAcquisition.LogonUserJson.UserBase.Gold += (int)cost.Gold;
                    NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds += (int)cost.Diamond;
                    UserInfoPanel.Instance.Refresh();
                    if (WaitPanel.Instance != null)
                    {
                        WaitPanel.Instance.SetActive(false);
                    }
                }
                else
                {
                    // Any other error shows a retry message and hides the wait panel without a
                    // refund.
                    GlobalContext.WaringMessager.NewMessage(DDayLocalization.GetString("No response from server,please try again"));
                    if (WaitPanel.Instance != null)
                    {
                        WaitPanel.Instance.SetActive(false);
                    }
                }
            });
        });
    }

    private Dictionary<string, int> GetTroopInfo()
    {
        // Returns null when there is no user or troop data. Otherwise the keys are "LandingCraft#"
        // plus the troop key plus one, so key 0 becomes "LandingCraft#1", and the values are the
        // available amounts.
        if (NetworkDataAcquisition.LogonUserJson == null || NetworkDataAcquisition.LogonUserJson.Troops == null)
        {
            return null;
        }
        var data = new Dictionary<string, int>();
        foreach (var item in NetworkDataAcquisition.LogonUserJson.Troops.AvailableTroops)
        {
            data.Add("LandingCraft#" + (item.Key + 1), item.Value.Amount);
        }

        return data;
    }

    private void DetectIslandAction(MapIslandsInfo islandInfo, bool isnpc)
    {
        OnlineActionHelper.DetectIsland(islandInfo.IslandId, content => Loom.QueueOnMainThread(() =>
        {
            // A missing reply or a non-zero ErrorCode shows a retry message and stops. Otherwise
            // the plunder preview is stored globally.
            var common = JsonHelper.ToObjects<DetectIslandResult>(content);
            if (common == null || common.ErrorCode != 0)
            {
                GlobalContext.WaringMessager.NewMessage(DDayLocalization.GetString("No response from server,please try again"));
                return;
            }
            GlobalContext.Current.Plunder = common.Result.Plunder;
            // NPC islands store the loot preview and go to DetectScene through WaitLoadingCloud.
            if (isnpc)
            {
                islandInfo.CurrentLoot = new int[]{ (int)common.Result.Plunder.Resource.Gold,
                                                    (int)common.Result.Plunder.Resource.Wood,
                                                    (int)common.Result.Plunder.Resource.Stone,
                                                    (int)common.Result.Plunder.Resource.Steel,
                                                    common.Result.Plunder.Medal,
                                                    0,0,0,0,0};

                WaitLoadingCloud("DetectScene");
            }
            else
            {
                // For player targets the cloud scene starts loading at once with canCloseCloud =
                // false. The callbacks then set canOpenCloud and NextScene.
                AttackScene.NPCID = null;
                LoadingCloud.canCloseCloud = false;
                Application.LoadLevelAsync("LoadingCloud");
                if (GlobalContext.IslandIsResource(GlobalContext.Current.CurrentSelectedBaseUser.BaseType))
                {
                    // The layout owner is TargetDataId, falling back to InvadePlayerId, while the
                    // selected record has no loot. Once loot is present, the logged-in user's id
                    // is used.
                    string userid = string.Empty;
                    if (GlobalContext.Current.CurrentSelectedBaseUser.CurrentLoot == null)
                    {
                        userid = string.IsNullOrEmpty(common.Result.TargetDataId) ? islandInfo.InvadePlayerId : common.Result.TargetDataId;
                    }
                    else
                    {
                        userid = NetworkDataAcquisition.LogonUserJson.UserId;
                    }
                    islandInfo.CurrentLoot = new int[]{ (int)common.Result.Plunder.Resource.Gold,
                                                        (int)common.Result.Plunder.Resource.Wood,
                                                        (int)common.Result.Plunder.Resource.Stone,
                                                        (int)common.Result.Plunder.Resource.Steel,
                                                        common.Result.Plunder.Medal,
                                                        0,0,0,0,0};
                    NetworkDataAcquisition.GetResourceData(islandInfo.IslandId, userid, result =>
                    {
                        LoadingCloud.canOpenCloud = true;
                        // Result 0 means stored data exists. When it came from the island owner's
                        // id, the fetched buildings are uploaded again as this island's data.
                        // Result 1 means there is no stored data, so a default layout is built
                        // locally and a data file is created through MakefileResourceIsland. Any
                        // other result returns to WorldMap2D.
                        if (result == 0)
                        {
                            if (userid == islandInfo.InvadePlayerId)
                            {
                                NetworkDataAcquisition.UploadResourceData(islandInfo.IslandId, JsonHelper.ToString(NetworkDataAcquisition.ShowUserJson.Buildings));
                            }
                            LoadingCloud.NextScene = LoadSceneCheck("DetectScene");
                        }
                        else if (result == 1)
                        {
                            // no data
                            NetworkDataAcquisition.ShowUserJson = new UserAllInfo();
                            NetworkDataAcquisition.ShowUserJson.UserId = userid.Trim() + "_" + islandInfo.IslandId.Trim();
                            TextAsset text = Resources.Load<TextAsset>("Data/Maps/resource" + (int)GlobalContext.Current.CurrentSelectedBaseUser.BaseType + "_" + GlobalContext.Current.CurrentSelectedBaseUser.ResourceStep);
                            NetworkDataAcquisition.ShowUserJson.Buildings = JsonHelper.ToObjects<UserBuildings>(text.text);
                            MakefileResourceIsland(islandInfo.IslandId);
                            LoadingCloud.NextScene = LoadSceneCheck("DetectScene");
                        }
                        else
                        {
                            LoadingCloud.NextScene = "WorldMap2D";
                        }
                    });
                }
                else
                {
                    islandInfo.CurrentLoot = new int[]{ (int)common.Result.Plunder.Resource.Gold,
                                                            (int)common.Result.Plunder.Resource.Wood,
                                                            (int)common.Result.Plunder.Resource.Stone,
                                                            (int)common.Result.Plunder.Resource.Steel,
                                                            common.Result.Plunder.Medal,
                                                            0,0,0,0,0};
                    // Player bases fetch the other user's data. On success the selected record
                    // takes that player's current level and name before DetectScene loads.
                    NetworkDataAcquisition.GetOtherUserInfo(islandInfo.InvadeId, result =>
                    {
                        LoadingCloud.canOpenCloud = true;
                        if (result)
                        {
                            GlobalContext.Current.CurrentSelectedBaseUser.InvadeLevel = NetworkDataAcquisition.ShowUserJson.UserBase.Level;
                            GlobalContext.Current.CurrentSelectedBaseUser.InvadeName = NetworkDataAcquisition.ShowUserJson.UserBase.UserName;
                            LoadingCloud.NextScene = LoadSceneCheck("DetectScene");
                        }
                        else
                        {
                            LoadingCloud.NextScene = "WorldMap2D";
                        }
                        Debug.Log("Result = " + result);
                    });
                }
            }
            // Runs right after the requests are sent, before any of the callbacks above.
            ClearUI();
        }));
    }
}
