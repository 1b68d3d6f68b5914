/*
 * Runs one island battle scene. Start picks a battle mode from Islands.CurrentLanding and gets
 * BattleData from the static replay data or from BattleManager. Update then waits until the island
 * root object can be found by name, and builds facilities, landing craft, weapon and troop
 * buttons, labels and the landing component in that fixed order. Taps go through
 * FingerGestures_OnFingerTap to Check, which either spends energy to fire a weapon at the island
 * or launches the selected landing craft at a shore start point. Death handlers, the timer and
 * retreat can all end the fight through GameOver, which settles rewards, updates the logged-on
 * user's data and sends the end-of-combat request. Static fields carry the target, combat id and
 * replay inputs between scene loads, and Current points at the running instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GameServer.Network;
public class AttackScene : MonoBehaviour
{
	/// <summary>
	/// Backing field for EnemyUserID; it and _npcID are kept mutually exclusive by the two setters
	/// below.
	/// </summary>
	private static string _enemyUserID;

	private static string _npcID = string.Empty;

	/// <summary>
	/// Loot for this battle. AddFacility builds it only for real attacks that are not visits,
	/// resource or replay landings and not the attack animation; otherwise it stays null, which
	/// GameOver checks before adding plunder.
	/// </summary>
	protected Reward _rewards {
		get;
		set;
	}
	
	/// <summary>
	/// Setting an enemy user clears NPCID, and the NPCID setter clears this one, so after any
	/// setter runs only the target set last is non-empty.
	/// </summary>
	public static string EnemyUserID {
		get {
			return _enemyUserID;
		}
		set {
			_enemyUserID = value;
			_npcID = string.Empty;
		}
	}

	public static string NPCID {
		get {
			return _npcID;
		}
		set {
			_npcID = value;
			_enemyUserID = string.Empty;
		}
	}

	public bool IsGameOver {
		get;
		set;
	}

	/// <summary>
	/// Set by ReplayStart. Update's replay timer stops once the game is over only if this is still
	/// false.
	/// </summary>
	public bool IsReplayStart{get;set;}
	
	public Canvas RootCanvas;
	public Canvas AttackLayer;
	public Canvas GameOverLayer;
	public Transform NPCNameLayer;
	public Transform EnemyNameLayer;
	public Text LevelText;
	public Text NPCName;
	public Text UserName;
	public Text UserMedal;
	public Text TipText;
	public Text TipTime;
	public Button BtnRetreat;
	public List<Button> ArmyButtons;
	public List<Button> WeaponButtons;
	public RectTransform EnemyInfoLayer;
	public List<Image> TotalEnergyBackground;
	public GameObject EnergyIcon;
	/// <summary>
	/// Static combat id, logged in Start and sent with the end-of-combat request in
	/// SendEndCombatCommit.
	/// </summary>
	public static string CombatID
	{
		get;
		set;
	}

	public List<Sprite> ArmyIcons;
	public Sprite ArmyBackground;
	public Sprite ArmySelectedBackground;
	public Sprite ItemBackground;
	public Sprite ItemSelectedBackground;
	/// <summary>
	/// When true, AddFacility builds no loot and AddLabel shows the visited user's level, name and
	/// medal count from ShowUserJson.
	/// </summary>
	public static bool IsVisitOtherUser
	{
		get;
		set;
	}

	[HideInInspector]
	public LandingBehavior LandingBehavior;
	[HideInInspector]
	public Camera MainCamera;
	[HideInInspector]
	public GameObject MainBody;
	private Islands _islands;
	public GameObject EffectRipple;
	public GameObject BB_BattleShip_1;
	public Sprite HPBackground;
	public Sprite HPGreen;
	public Sprite HPPurple;
	public Sprite HPRed;
	public Sprite HPYellow;
	public Sprite CircleRed;
	public Sprite CircleWhite;
	public Sprite CircleBlue;
	public Sprite CircleYellow;
	public Sprite Flag;
	public Sprite FootPrintLeft;
	public Sprite FootPrintRight;
	public Sprite BulletMissile;
	public Sprite BulletMultiBarrelRocketGun;
	public Sprite BulletMortar;
	public Sprite BulletHit;
	public Image TimeProgress;
	public Image BgTimeProgress;
	
	/// <summary>
	/// The setter first restores the old button's normal background, then gives the new one the
	/// selected background. A name starting with "ArmyButton" picks the army sprites and any other
	/// name picks the item sprites. Assigning null only deselects.
	/// </summary>
	public GameObject CurrentButton {
		get {
			return _currentButton;
		}
		set {
			if (_currentButton != null) {
				if (_currentButton.name.StartsWith("ArmyButton")) {
					_currentButton.GetComponent<Image>().sprite = ArmyBackground;
				} else {
					_currentButton.GetComponent<Image>().sprite = ItemBackground;
				}
			}
			_currentButton = value;
			if (_currentButton != null) {
				if (_currentButton.name.StartsWith("ArmyButton")) {
					_currentButton.GetComponent<Image>().sprite = ArmySelectedBackground;
				} else {
					_currentButton.GetComponent<Image>().sprite = ItemSelectedBackground;
				}
			}
		}
	}
	private GameObject _currentButton;

	protected WarShipBehavior _warShipBehavior;

	private int _totalEnergy;

	/// <summary>
	/// The setter writes the value to _lblEnergy except in replay. On the replay path AddLabel
	/// picks no energy label, so writing to it there is skipped.
	/// </summary>
	public int TotalEnergy {
		get {
			return _totalEnergy;
		}
		set {
			_totalEnergy = value;
			if (Islands.CurrentLanding != LandingType.Replay) {
				_lblEnergy.text = _totalEnergy.ToString();
			}
		}
	}

	/// <summary>
	/// Troops not yet dead. AddArmy sets it from the deploy amounts, each death handler decrements
	/// it, and reaching zero ends the battle as a failure.
	/// </summary>
	[HideInInspector]
	public int TotalArmyCount;
	
	/// <summary>
	/// Deaths per army type. AddArmy seeds six types with zero, and the death handlers increment by
	/// type, so every type that can die must be seeded there first.
	/// </summary>
	public Dictionary<int, byte> ArmyDeadCount = new Dictionary<int, byte> ();

	/// <summary>
	/// Deaths keyed "LandingCraft#n", where n is the one-based landing craft index.
	/// Troop_DeadEventHandler fills it and SendEndCombatCommit sends it.
	/// </summary>
	private Dictionary<string, int> ArmyDeadByLandcraft = new Dictionary<string, int>();
	
	/// <summary>
	/// Troops launched per army type. After a retreat the death handlers compare it with
	/// ArmyDeadCount to tell whether every launched troop is dead.
	/// </summary>
	public Dictionary<int, byte> ArmyDeployedCount = new Dictionary<int, byte> ();

	protected int _facilityCount;

	/// <summary>
	/// Weapon-button lookups filled by CreateWeaponButton and AddButtons: the current energy cost,
	/// the cost label, the energy logo image and the army type id passed to DeploySkill.
	/// </summary>
	private Dictionary<GameObject, int> _differentButtonEnergyCost;
	private Dictionary<GameObject, Text> _differentButtonEnergyCostLabel;
	private Dictionary<GameObject, Image> _differentButtonEnergyLogo;
	private Dictionary<GameObject, int> _differentButtonArmyType;
	/// <summary>
	/// Icon image per button, shared by weapon and army buttons. UpdateEnergyInfo darkens weapon
	/// icons whose cost exceeds TotalEnergy.
	/// </summary>
	public Dictionary<GameObject, Image> DifferentButtonIcon;
	/// <summary>
	/// Troop-count labels keyed by landing craft index, rewritten whenever a troop from that craft
	/// dies.
	/// </summary>
	private Dictionary<int, Text> _differentArmyCountLabel;
	/// <summary>
	/// Amount added to a weapon's cost after each use, keyed by the weapon's type id from
	/// _armyTypes. A weapon costing 3 whose id maps to 2 costs 5 on its next use, then 7.
	/// </summary>
	private Dictionary<int, int> _differentButtonEnergyIncrease = new Dictionary<int, int> { { 3000001, 2 }, { 3000002, 1 }, { 3000003, 3 }, { 3000004, 5 }, { 3000005, 6 } , { 3000006, 1 } };

	
	/// <summary>
	/// Per-weapon maps from aid behaviours to position lists, pre-created for four of the weapon
	/// type ids.
	/// </summary>
	public Dictionary<int, Dictionary<WarShipAidArmyBehavior, List<Vector3>>> WarShipWeaponInUse = new Dictionary<int, Dictionary<WarShipAidArmyBehavior, List<Vector3>>>{
		{3000003,new Dictionary<WarShipAidArmyBehavior, List<Vector3>>()},
		{3000002,new Dictionary<WarShipAidArmyBehavior, List<Vector3>>()},
		{3000006,new Dictionary<WarShipAidArmyBehavior, List<Vector3>>()},
		{3000004,new Dictionary<WarShipAidArmyBehavior, List<Vector3>>()}};

	/// <summary>
	/// Landing craft that carry troops, in building-layer order. AddFacility fills it, AddArmy
	/// attaches buttons and troop types, and Check launches from it.
	/// </summary>
	protected List<LandingBehavior.BattleShip> _battleShips = new List<LandingBehavior.BattleShip>();

	public List<LandingBehavior.BattleShip> BattleShips {
		get {
			return _battleShips;
		}
		set {
			_battleShips = value;
		}
	}

	protected bool IsReplay = false;
	/// <summary>
	/// Both tree lists pass straight through to the Islands component that AddFacility finds. They
	/// return null until it is found.
	/// </summary>
	public Dictionary<InteractController,int> TreesShouldHide{get{
        if(_islands!=null){
            return _islands.TreesShouldHide;
        }
        return null;
    }}
    [HideInInspector]
    public List<InteractController> TreesToRevert{get{
        if(_islands!=null){
            return _islands.TreesToRevert;
        }
        return null;
        }}
	[HideInInspector]
	public GameObject RootLayer;
	/// <summary>
	/// Children of the island's StartPoint node, collected once in Update. The attack animation
	/// launches at the first one.
	/// </summary>
	private List<GameObject> _startPoints;
	/// <summary>
	/// First-child sprite of each start point; these shore markers pulse in Update while no launch
	/// has emptied the craft list.
	/// </summary>
	private List<SpriteRenderer> _sandEdgeRenderer;
	private bool _isSandEdgeIncrease;

	/// <summary>
	/// False while a weapon is selected, which stops the marker pulsing and hides the markers in
	/// ChangeCurrentButton.
	/// </summary>
	private bool _isShowSandEdge = true;

	/// <summary>
	/// Island collider whose renderer is shown only while a weapon button is selected, marking
	/// where weapons may land.
	/// </summary>
	private GameObject _islandCollider;
	
	protected Text _lblEnergy;

	protected WarningMessage _warningMessage;
	
	/// <summary>
	/// Seconds of pre-battle countdown. Start adds it to _totalWarTime (240 + 40 = 280), and Update
	/// recomputes it each frame as 40 minus the time elapsed since BaseTime.
	/// </summary>
	private float _waitTime = 40f;
	private float _totalWarTime = 240f;
	protected bool isStart;
	/// <summary>
	/// HP taken from the headquarters each time another facility dies, computed once in
	/// AddFacility.
	/// </summary>
	private float _baseHPBeSubtractPerFacility;
	public FacilityBehavior _baseBahavior;

	/// <summary>
	/// The running scene instance, set in Start so other components can reach it.
	/// </summary>
	[HideInInspector]
	public static AttackScene Current;
	public Messages.BattleData BattleData;
	[HideInInspector]
	public List<MineBehavior> Mines;
	/// <summary>
	/// Weapon type ids in slot order; AddButtons pairs weapon button i with entry i.
	/// </summary>
	private List<int> _armyTypes;

	/// <summary>
	/// Static replay inputs: replay data, and the raw string handed to the replay panel.
	/// </summary>
	public static bool NeedRecord;
	public Sprite UI_Target;
	public static Messages.BattleReplayData battleReplayData;

	public static string battledatastring = string.Empty;

	public Dictionary<int, ArmySprite> TroopInstance;

	/// <summary>
	/// All facilities with MaxHp above zero; the win check and the end-of-battle explosions read
	/// it.
	/// </summary>
	private List<FacilityBehavior> _allFacilities;
	/// <summary>
	/// Facilities still standing when a won battle ends. Each Wait coroutine pops the first entry.
	/// </summary>
	private List<FacilityBehavior> _facilityAlive;
	private NcSpriteAnimation _effectRippleAnimation;
	/// <summary>
	/// Last whole-second value shown during the final minute, so the warning colour toggles once
	/// per change of second rather than every frame.
	/// </summary>
	private float _remainningSeconds;
	/// <summary>
	/// Delay for the next Wait coroutine. GameOver sets it just before each StartCoroutine, and the
	/// coroutine reads it at once because StartCoroutine runs the body up to the first yield
	/// immediately.
	/// </summary>
	private float _facilityBombWaitTime;
	private GameServer.DDayCombatResult _result;
	/// <summary>
	/// Resource amounts recorded when a resource island is won.
	/// </summary>
	private int _lostGold;
	private int _lostWood;
	private int _lostStone;
	private int _lostIron;
	private bool _isAttackOtherPlayer;
	/// <summary>
	/// Messages about new or upgraded defences, rebuilt by CompareBuilding.
	/// </summary>
	public static List<string> UpdateStringList;
	/// <summary>
	/// Set once every landing craft has launched; it stops the shore marker pulsing.
	/// </summary>
	private bool _isLaunchShip;
	/// <summary>
	/// Set by a retreat. It pins the timer to the end, blocks further launches and makes the death
	/// handlers check for a full wipe.
	/// </summary>
	private bool _isBtnRetreatClicked;
	/// <summary>
	/// Facilities destroyed since the last energy award. UpdateEnergy grants 3 energy for each and
	/// resets the count.
	/// </summary>
	private int deadfacility;

	private void Awake()
	{
	}

	/// <summary>
	/// Prepares shared state before the island exists; the heavy setup waits until Update finds the
	/// island root. Adding _waitTime to _totalWarTime makes the first 40 s a countdown within the
	/// total.
	/// </summary>
	public virtual void Start()
	{
			GlobalContext.Current.ShowLeaderType = LeaderType.None;

			TroopInstance = new Dictionary<int, ArmySprite>();
			IsReplayStart = false;
			_totalWarTime += _waitTime;
			
			// The detect and resource-island subclasses need their own UI panels, created first if
			// absent so Init has an instance to work on.
			if(this is DetectScene)
			{
				//加载UserInfo&DetectUI面板
				if(UserInfoPanel.Instance == null)
				{
					DynamicPanelController.Instance.CreatePanel("UserInfo",CommonRoot.Instance.transform);
				}
				UserInfoPanel.Instance.Init();
				if(DetectUIPanel.Instance == null)
				{
					DynamicPanelController.Instance.CreatePanel("DetectUIPanel",CommonRoot.Instance.transform);
				}
				DetectUIPanel.Instance.Init();
			}
			
			if(this is ResourceIslandScene)
			{
				if(UserInfoPanel.Instance == null)
				{
					DynamicPanelController.Instance.CreatePanel("UserInfo",CommonRoot.Instance.transform);
				}
				UserInfoPanel.Instance.Init();
				if(ResourceIslandUIPanel.Instance == null)
				{
					DynamicPanelController.Instance.CreatePanel("ResourceIslandUIPanel",CommonRoot.Instance.transform);
				}
				ResourceIslandUIPanel.Instance.Init();
			}

			Debug.Log("CombatID:" + CombatID);
			Current = this;
			_differentButtonEnergyCost = new Dictionary<GameObject, int>();
			_differentButtonEnergyCostLabel = new Dictionary<GameObject, Text>();
			_differentButtonEnergyLogo = new Dictionary<GameObject, Image>();
			_differentButtonArmyType = new Dictionary<GameObject, int>();
			DifferentButtonIcon = new Dictionary<GameObject, Image>();
			_differentArmyCountLabel = new Dictionary<int, Text>();
			_warningMessage = GlobalContext.WaringMessager;
			_startPoints = new List<GameObject>();
			_sandEdgeRenderer = new List<SpriteRenderer>();
			
			_armyTypes = new List<int> { 3000001, 3000002, 3000003, 3000004,3000005 ,3000006};
			Mines = new List<MineBehavior>();
			if(!(this is DetectScene) && !(this is ResourceIslandScene)) {
				
				AudioManager.Current.PlayMusic("Audio/AttackScene/BackgroundMusic", false); }
			
			// In replay the existing battle log and object lists are kept. Any other mode starts
			// fresh lists for this battle.
			if (!IsReplay)
			{
				PublicData.BattleLogs = new BattleJason();
				PublicData.Facilitys = new List<FacilityBehavior>();
				PublicData.Armys = new List<ArmyBehavior>();
			}
			PublicData.WarTime = 0;
			PublicData.IsReplay = IsReplay;
			GlobalContext.Current.CheckBattleGuide(LeaderType.LeadWar, 4);
			// BattleReady stays false until LoadingCompleteCallBack runs, so Update's timing and
			// Check's deployment do nothing before then.
			BattleReady = false;

			// Replay takes its BattleData from the static battleReplayData. Attack and revenge,
			// and detect and visit, each ask BattleManager to build it in a matching mode. Other
			// landing types leave BattleData as it was.
			if(Islands.CurrentLanding==LandingType.Replay)
			{
				BattleManager.Instance.mode = LandingType.Replay;
				BattleData = battleReplayData.battleData;
				NeedRecord = false;
				BattleManager.Instance.replayData = battleReplayData;
				BattleManager.Instance.battleData = battleReplayData.battleData;
				AddReplayUI();
			}
			
			else if(Islands.CurrentLanding==LandingType.Attack || Islands.CurrentLanding==LandingType.Revenge)
			{
				BattleManager.Instance.mode = LandingType.Attack;
				BattleManager.Instance.InitializeBattleData();
				BattleData = BattleManager.Instance.battleData;
			}
			else if(Islands.CurrentLanding==LandingType.Detect || Islands.CurrentLanding==LandingType.VisitPlayer)
			{
				BattleManager.Instance.mode = LandingType.Detect;
				BattleManager.Instance.InitializeBattleData();
				BattleData = BattleManager.Instance.battleData;
			}
			if(BattleData==null){
				AEDebugger.Error("BattleData is null");
			}
			else
			{
				// Missing idol technology tables are filled with level 0 for every configured gem
				// technology key, so the later lookups by key in AddFacility and AddLabel find an
				// entry.
				if(BattleManager.Instance.battleData.defencerData.IdolTechnologyInfos==null)
				{
					BattleManager.Instance.battleData.defencerData.IdolTechnologyInfos = new Dictionary<int, int>();
					foreach(var item in NetworkDataAcquisition.GemTechnologyConfigs)
						BattleManager.Instance.battleData.defencerData.IdolTechnologyInfos.Add(item.Key, 0);
				}
				if(BattleManager.Instance.battleData.attackerData.IdolTechnologyInfos==null)
				{
					BattleManager.Instance.battleData.attackerData.IdolTechnologyInfos = new Dictionary<int, int>();
					
					foreach(var item in NetworkDataAcquisition.GemTechnologyConfigs)
						BattleManager.Instance.battleData.attackerData.IdolTechnologyInfos.Add(item.Key, 0);
				}
			}
			PathMatrixGenerator.Instance.Init();
		
	}

	/// <summary>
	/// Hides the normal battle canvas and spawns the replay panel. If the prefab does not
	/// instantiate, it returns before hiding the tip, energy and retreat widgets.
	/// </summary>
	private void AddReplayUI()
	{
		RootCanvas.gameObject.SetActive(false);

		var replay = Instantiate(Resources.Load("Prefabs/Panel/ReplayUI")) as GameObject;
		if (replay == null) return;

		var rpl = replay.GetComponent<UGUIReplayPanel>();

		rpl.Load(battleReplayData, battledatastring);
		
		TipText.gameObject.SetActive(false);
		for (int iNode = 0; iNode < TotalEnergyBackground.Count; iNode++)
		{
			var item = TotalEnergyBackground[iNode];
			item.gameObject.SetActive(false);
		}
		BtnRetreat.gameObject.SetActive(false);
	}

	/// <summary>
	/// Static, and reset in Start, so a newly loaded scene waits again for the loading callback.
	/// </summary>
	private static bool BattleReady = false;
	
	/// <summary>
	/// Static entry point called when loading completes. It resets war time and records BaseTime,
	/// which all later elapsed-time calculations subtract. It then sets BattleReady so Update
	/// starts timing, and starts BattleManager.
	/// </summary>
	public static void LoadingCompleteCallBack()
	{
		PublicData.WarTime = 0;
		PublicData.BaseTime = FrameManager.Instance.TimeSinceBattleStartUp;
		BattleReady = true;
		BattleManager.Instance.StartBattle();
		
	}

	/// <summary>
	/// 添加基础设施
	/// </summary>
	protected virtual void AddFacility()
	{

		// Visits each child of the island building layer once and attaches a behaviour by item
		// type: the warship gets WarShipBehavior, loaded landing craft become BattleShips,
		// buildings get facility behaviours and natural products get DecorationProperties. It then
		// derives the headquarters drain and the loot. It must run before AddArmy and AddLabel,
		// which read _battleShips and _warShipBehavior.
		_allFacilities = new List<FacilityBehavior>();
		_facilityAlive = new List<FacilityBehavior>();
		// Islands is looked for on MainCamera first, then on any camera. If none has it, the scene
		// goes back to the world map through the loading scene and setup stops here.
		_islands = MainCamera.GetComponent<Islands>();
		if (_islands == null)
		{
			foreach (Camera camera in Camera.allCameras)
			{
				_islands = camera.GetComponent<Islands>();
				if (_islands!=null)
				{
					break;
				}
			}
			if(_islands == null)
			{
				LoadingCloud.NextScene = "WorldMap2D";
				Application.LoadLevelAsync("LoadingCloud");
				return;
			}
		}
		
		if (GlobalContext.Current.ShowLeaderType == LeaderType.AttackAnimation)
		{
			Islands.IslandsGestureDisabled = true;
		}

		// totalHP stays 0 unless a headquarters is found, which makes the per-facility
		// headquarters drain 0.
		float totalHP = 0;
		float attackPercent = 1;
		float totalATK = 1;
		// The defender's gem technology levels select config gains. The gain for key 5000005 is
		// added to attackPercent, which multiplies every facility's MaxHp. The gain for key
		// 5000006 is added to totalATK, which multiplies defensive damage. A gain of 0.1 turns a
		// 1000 HP building into 1100 HP.
		if(BattleData.defencerData.IdolTechnologyInfos!=null)
		{
			int atkTecnologyLV = BattleData.defencerData.IdolTechnologyInfos[5000005];
			GemTechnologyConfig getem = NetworkDataAcquisition.GemTechnologyConfigs[5000005][atkTecnologyLV];
			if(getem!=null)
			{
				attackPercent += getem.Gain;
			}
			int hpTecnologyLV = BattleData.defencerData.IdolTechnologyInfos[5000006];
			getem = null;
			getem = NetworkDataAcquisition.GemTechnologyConfigs[5000006][hpTecnologyLV];
			if(getem!=null)
			{
				totalATK += getem.Gain;
			}
		}
		
		foreach (Transform node in _islands.BuildingLayer.transform)
		{
			var controller = node.gameObject.GetComponent<InteractController>();
			if (controller == null)
			{
				
				continue;
			}
			var properties = controller.Properties;
			// The warship is only set up in attack, revenge and replay. It is moved to a player or
			// NPC ship point, mirrored by negating its body's X scale, and subscribed to land
			// shaking.
			if (properties.Type == (int) TypeManager.ItemPlayer.WarShip) //军舰
			{
				if (Islands.CurrentLanding == LandingType.Attack || Islands.CurrentLanding == LandingType.Revenge||Islands.CurrentLanding == LandingType.Replay)
				{
					var o = MainBody.transform.FindChild("BuildingLayer/ShipPoint/WarPlayerShipPoint");
					// In a live attack the NPC ship point is used when the selected base is not a
					// player base or is owned by an AI. In replay the choice rests on whether the
					// island root's name contains "npc".
					if (Islands.CurrentLanding == LandingType.Attack)
					{
                        if((GlobalContext.Current.CurrentSelectedBaseUser!=null && GlobalContext.Current.CurrentSelectedBaseUser.BaseType!=BaseType.Player)||GlobalContext.Current.CurrentSelectedBaseUser.OwnerType == OwnerType.BossAI||GlobalContext.Current.CurrentSelectedBaseUser.OwnerType == OwnerType.DrAI||GlobalContext.Current.CurrentSelectedBaseUser.OwnerType == OwnerType.NormalAI)
						    o = MainBody.transform.FindChild("BuildingLayer/ShipPoint/WarNpcShipPoint");
					}
					else if (Islands.CurrentLanding == LandingType.Replay)
					{
						if (MainBody.name.ToLower().Contains("npc"))
							o = MainBody.transform.FindChild("BuildingLayer/ShipPoint/WarNpcShipPoint");
					}
					

					if(o!=null)
						node.position = o.position;

					Vector3 v3 = node.FindChild ("model/body").localScale;
					node.FindChild("model/body").localScale = new Vector3 (-v3.x, v3.y, v3.z);
				
				
					var warShipBehavior = node.gameObject.AddComponent<WarShipBehavior>();
					_warShipBehavior = warShipBehavior;
					warShipBehavior.Controller = controller;
					warShipBehavior.IsLandShakingEvent += IsLandShakingEvent;
					warShipBehavior.Initialize();
				}
			}
			else if (properties.Type==(int)TypeManager.ItemPlayer.LandingCraft)//登陆艇
			{
				if (Islands.CurrentLanding == LandingType.Attack || Islands.CurrentLanding == LandingType.Revenge||Islands.CurrentLanding == LandingType.Replay)
				{
	                var boat = new LandingBehavior.BattleShip
	                {
	                    Ship = controller,
	                    CoreData = properties.CoreJson
	                };

	                // Every landing craft is raised 3 units and hidden. Only craft whose
	                // LandingCraftIndex has a deploy entry with a positive Amount join
	                // _battleShips, so the list follows building-layer order rather than index
	                // order.
	                boat.Ship.transform.localPosition += new Vector3(0f, 3f, 0f);
	                boat.Ship.gameObject.SetActive(false);

	                try
	                {
	                    // Any exception here is logged with the whole battle data and craft index,
	                    // so one bad craft does not stop the rest of the setup.
	                    if(BattleData.attackerData.deployTroops!=null&&BattleData.attackerData.deployTroops.ContainsKey(properties.LandingCraftIndex)&&BattleData.attackerData.deployTroops[properties.LandingCraftIndex].Amount>0)
	                        _battleShips.Add(new LandingBehavior.BattleShip
	                        {
	                            Ship = controller,
	                            CoreData = properties.CoreJson
	                        });

	                    controller.gameObject.AddComponent<LandingCraftProperties>().Initialize();
	                }
	                catch
	                {
	                    AEDebugger.Error("data:"+JsonHelper.ToString(BattleData)+",index:"+properties.LandingCraftIndex);
	                }
				}
			}
			else
			{
				FacilityBehavior facilityBehavior = null;
				switch (TypeManager.GetGroup(properties.Type))
				{
					case TypeManager.ItemGroup.EconomyBuilding:
					case TypeManager.ItemGroup.SupportBuilding:
					case TypeManager.ItemGroup.DecorativeBuilding:
						// Either headquarters type gets HeadquartersFacilityBehavior, is kept in
						// _baseBahavior and sets totalHP. Other economy, support and decorative
						// buildings get NormalFacilityBehavior.
						if (properties.Type==(int)TypeManager.FacilityType.Headquarters||properties.Type==(int)BuildingType.HeadquarterMobile)
						{
							facilityBehavior = node.gameObject.AddComponent<HeadquartersFacilityBehavior>();
							_baseBahavior = facilityBehavior;
							totalHP = controller.Properties.MaxHp*attackPercent;
						}
						else
							facilityBehavior = node.gameObject.AddComponent<NormalFacilityBehavior>();
						break;

					case TypeManager.ItemGroup.DefensiveBuilding:
						
						// Defensive buildings get the subtype chosen by AddDefenseBehavior, with
						// per-shot and afterburn damage scaled by totalATK. Mines are also listed
						// in Mines.
						facilityBehavior=AddDefenseBehavior(node.gameObject,properties.Type);
						var facilityBehaviorTmp = (DefenseFacilityBehavior)facilityBehavior;
						facilityBehaviorTmp.DamagePerShoot = properties.DamagePerShoot*totalATK;
						facilityBehaviorTmp.SecondDamage = properties.TotalAfterBurnDamage*totalATK;
						if(facilityBehavior is MineBehavior)
						{
							Mines.Add((MineBehavior)facilityBehavior);
						}
						break;
					case TypeManager.ItemGroup.NaturalProducts:

						var decoration = node.gameObject.GetComponent<DecorationProperties>();
						if (decoration==null)
						{
							decoration = node.gameObject.AddComponent<DecorationProperties>();
						}
						// Natural products can be crossed except the two dead-tree types. They get
						// no facility behaviour, so the check below skips the rest for them.
						if(properties.Type!=(int)POIType.TreeBlackDead && properties.Type!=(int)POIType.TreeWhiteDead)
						{
							decoration.CanBeCrossed = true;
						}else
						{
							decoration.CanBeCrossed = false;
						}
						decoration.Initialize();
						break;
					default:
						break;
				}

				// The death handler is attached only in attack, revenge and replay. Only
				// facilities with MaxHp above 0 join _allFacilities and PublicData.Facilitys, so
				// zero-HP objects never block the all-destroyed win check.
				if (facilityBehavior == null) continue;
				facilityBehavior.CoreData = properties;
				if (Islands.CurrentLanding == LandingType.Attack || Islands.CurrentLanding == LandingType.Revenge || Islands.CurrentLanding == LandingType.Replay)
					facilityBehavior.DeadEvent += Facility_DeadEventHandler;
				facilityBehavior.Controller = controller;
				facilityBehavior.TotalHP = properties.MaxHp*attackPercent;
				facilityBehavior.Initialize();
				
				if (properties.MaxHp > 0)
				{
					facilityBehavior.IsLandShakingEvent += IsLandShakingEvent;
					_allFacilities.Add(facilityBehavior);
					PublicData.Facilitys.Add(facilityBehavior);
				}
			}
		}

		_facilityCount = PublicData.Facilitys.Count;
		// The headquarters drain shares 70% of headquarters HP among the other facilities, clamped
		// to between 0 and 20% of headquarters HP. HQ 1000 HP with 11 facilities gives 700 / 10 =
		// 70. With 3 facilities, 700 / 2 = 350 is clamped to 200. With one facility the divisor is
		// zero, and a positive totalHP gives infinity, which the clamp turns into the 20% cap.
		_baseHPBeSubtractPerFacility = Mathf.Clamp(totalHP*0.7f/(_facilityCount-1),0, totalHP*0.2f);//计算其它建筑影响的基地血量
		// Loot is made only for real attacks. Revenge always rolls new loot. Other attacks reuse
		// the loot cached on the selected base, rolling and caching it the first time, so the same
		// base keeps offering the same reward.
		if (!IsVisitOtherUser&&Islands.CurrentLanding != LandingType.Resource && Islands.CurrentLanding != LandingType.Replay)
		{
			if (GlobalContext.Current.ShowLeaderType != LeaderType.AttackAnimation&&Islands.CurrentLanding != LandingType.Replay)
			{
				var loots = new int[10];
				if (Islands.CurrentLanding == LandingType.Revenge)
				{
					loots = LootGen.LootResource(_facilityCount);
				}
				else
				{
					if (GlobalContext.Current.CurrentSelectedBaseUser.CurrentLoot == null)
					{
						loots = LootGen.LootResource(_facilityCount);
						GlobalContext.Current.CurrentSelectedBaseUser.CurrentLoot = loots;
					}
					else
					{
						loots = GlobalContext.Current.CurrentSelectedBaseUser.CurrentLoot;
					}
				}
				
				// The loot array is read by position: 0 to 3 gold, wood, stone, iron; 4 medal; 5
				// fragment type; 6 to 8 the three fragment sizes; 9 bonus medal.
				_rewards = new Reward
				{
					Gold = loots[0],
					Wood = loots[1],
					Stone = loots[2],
					Iron = loots[3],
					Medal = loots[4],
					FragmentType = (FragmentType)loots[5],
					FragmentCount = new Dictionary<FragmentSize, int>
					{
						{FragmentSize.Fragment, loots[6]},
						{FragmentSize.Shard, loots[7]},
						{FragmentSize.Crystal, loots[8]}
					},
					BonusMedal = loots[9],
				};
			}

			NetworkDataAcquisition.LogonUserJson.Version++;
		}
	}
	
	/// <summary>
	/// Adds the defense behavior.
	/// </summary>
	/// <returns>The defense behavior.</returns>
	/// <param name="obj">Object.</param>
	/// <param name="type">Type.</param>
	private DefenseFacilityBehavior AddDefenseBehavior(GameObject obj,int type)
	{
		// Maps a facility type to its defence component, with paired types sharing one component.
		// Any type not listed gets the base DefenseFacilityBehavior, so the cast to
		// DefenseFacilityBehavior in AddFacility always holds.
		switch (type)
		{
		case (int)TypeManager.FacilityType.Sniper:
			return obj.AddComponent<SniperTowerBehavior>();
			
		case (int)TypeManager.FacilityType.DirectFire:
			return obj.AddComponent<CannonBehavior>();
			
		case (int)TypeManager.FacilityType.AIT_Cannon2:
			return obj.AddComponent<MegaCannonBehavior>();
			
		case (int)TypeManager.FacilityType.Mortar:
		case (int)TypeManager.FacilityType.AIT_Mortar2:
			return obj.AddComponent<MortarBehavior>();
			
		case (int)TypeManager.FacilityType.Bunker:
		case (int)TypeManager.FacilityType.AIT_MachineGun2:
			return obj.AddComponent<HeavyMachineGunBehavior>();
			
		case (int)TypeManager.FacilityType.Flamer:
			return obj.AddComponent<FlamethrowerBehavior>();
			
		case (int)TypeManager.FacilityType.RocketLauncher:
			return obj.AddComponent<RocketLauncherBehavior>();
			
		case (int)TypeManager.FacilityType.DefenseMissile:
			return obj.AddComponent<BlastRocketBehavior>();
			
		case (int)POIType.C4_Shard_POI:
		case (int)POIType.Magic_Hole_POI:
			return obj.AddComponent<MineBehavior>();
		default:
			return obj.AddComponent<DefenseFacilityBehavior>();
		}
	}
	
	/// <summary>
	/// Seeds the per-type death and deploy counters, collects troop types and amounts, then gives
	/// the i-th collected entry to the i-th landing craft in _battleShips along with its button.
	/// Pairing stops at the shorter of the two lists.
	/// </summary>
	protected virtual void AddArmy()
	{
		ArmyDeadCount.Add((int)TypeManager.Army.RifleSoldier, 0);
		ArmyDeadCount.Add((int)TypeManager.Army.MachinegunSoldier, 0);
		ArmyDeadCount.Add((int)TypeManager.Army.ShotgunSoldier, 0);
		ArmyDeadCount.Add((int)TypeManager.Army.Hammerman, 0);
		ArmyDeadCount.Add((int)TypeManager.Army.HoverBoard, 0);
		ArmyDeadCount.Add((int)TypeManager.Army.TacticalCopter, 0);

		ArmyDeployedCount.Add((int)TypeManager.Army.RifleSoldier, 0);
		ArmyDeployedCount.Add((int)TypeManager.Army.MachinegunSoldier, 0);
		ArmyDeployedCount.Add((int)TypeManager.Army.ShotgunSoldier, 0);
		ArmyDeployedCount.Add((int)TypeManager.Army.Hammerman, 0);
		ArmyDeployedCount.Add((int)TypeManager.Army.HoverBoard, 0);
		ArmyDeployedCount.Add((int)TypeManager.Army.TacticalCopter, 0);

		var armyTypes = new List<int>();
		var armyCounts = new List<int>();
		// The attack animation uses a fixed 3 rifle soldiers on a newly spawned level-1 landing
		// craft. That replaces whatever craft AddFacility found.
		if (GlobalContext.Current.ShowLeaderType == LeaderType.AttackAnimation)
		{
			armyTypes.Add((int)TypeManager.Army.RifleSoldier);
			armyCounts.Add(3);
			TotalArmyCount = 3;
			var battleShip = Instantiate(BB_BattleShip_1,this.gameObject.transform.position, Quaternion.identity) as GameObject;
			var controller = battleShip.AddComponent<InteractController>();
            controller.Prefab = battleShip;
			controller.Properties = new ItemProperties { Level = 1, Type = (int)TypeManager.ItemPlayer.LandingCraft, CoreJson = new FacilityJson{Type= (int)TypeManager.ItemPlayer.LandingCraft,Level=1}};
			_battleShips = new List<LandingBehavior.BattleShip>();
			
			_battleShips.Add(new LandingBehavior.BattleShip{Ship=controller,CoreData=controller.Properties.CoreJson});
		}
		else
		{
			// Deploy slots are taken in ascending key order. Entries with Amount 0 are skipped and
			// add nothing to TotalArmyCount.
			var keys = BattleData.attackerData.deployTroops.Keys.ToList();
			keys.Sort();
			foreach(var i in keys)
			{
				if(BattleData.attackerData.deployTroops[i].Amount>0)
				{
					armyTypes.Add(BattleData.attackerData.deployTroops[i].Type);
					armyCounts.Add(BattleData.attackerData.deployTroops[i].Amount);
					TotalArmyCount +=  BattleData.attackerData.deployTroops[i].Amount;
				}
			}

		}
		for (int i = 0; i < armyCounts.Count&&i<_battleShips.Count; i++)
		{
			var curShip = _battleShips[i];
			curShip.Button = CreateArmyButton(i, armyTypes[i], armyCounts[i],curShip.Ship.Properties.LandingCraftIndex);
			curShip.ArmyType=armyTypes[i];
			curShip.ArmyCount=armyCounts[i];
			BattleManager.Instance.AllTroopsCount += armyCounts[i];
		}
		// The first craft is preselected, except in the LeadWar guide, where the player must pick
		// one.
		if (_battleShips.Count > 0)
		{
			CurrentButton = _battleShips[0].Button;
		}
		if (GlobalContext.Current.ShowLeaderType == LeaderType.LeadWar)
		{
			CurrentButton = null;
		}
		// Buttons past the used count are hidden. The attack animation also hides the first
		// button, and replay hides all of them.
		for (int i = armyCounts.Count;i<ArmyButtons.Count;i++)
			ArmyButtons[i].gameObject.SetActive(false);
		if(GlobalContext.Current.ShowLeaderType == LeaderType.AttackAnimation)
			ArmyButtons[0].gameObject.SetActive(false);
		if(Islands.CurrentLanding==LandingType.Replay)
		{
			for(int i = 0;i<ArmyButtons.Count;i++)
				ArmyButtons[i].gameObject.SetActive(false);
		}

        // One ArmySprite per distinct troop type is created hidden under troopRoot and cached in
        // TroopInstance.
        for (int iNode = 0; iNode < armyTypes.Count; iNode++)
        {
            var key = armyTypes[iNode];
            if (TroopInstance.Keys.Contains(key))
                continue;
            var item = Sprite3DFactory.CreateArmySprite(SpecialGameObjects.Instance.troopRoot, key);
            TroopInstance.Add(key, item);
            item.gameObject.SetActive(false);
        }

	}

	/// <summary>
	/// Updates the army.
	/// </summary>
	/// <param name="ship">Ship.</param>
	/// <param name="type">Type.</param>
	/// <param name="amount">Amount.</param>
	internal void UpdateArmys(LandingBehavior.BattleShip ship, int type, int amount, float bonusAtkRatio, float bonusHPRatio)
	{
		// Lays out amount troop positions on a landing craft by troop type, count and craft level.
		// It then raises BattleManager's AllTroopsCount once per position, which equals amount. A
		// zero amount returns at once.
		var i = 0;
		var count = amount;
		if (count == 0) return;

		var armyType = type;

		var armyPosX = -.8f;
		var armyPosZ = .7f;
		var marginX = -1.4f;
		var marginZ = 0.5f;
		var offsetZ = 1f;
		var boatOffset = 0f;

		// arrangement is the number of troops placed side by side at each step along the deck.
		// Each new step moves X by marginZ, and each extra troop at a step moves Z by offsetZ.
		var arrangement = 2;

        switch (armyType)
		{
			case (int)TypeManager.Army.RifleSoldier: //步兵排布
				// Rifle soldiers switch to three across with tighter 0.8 side spacing when there
				// are more than 16.
				if (count > 16)
				{
					offsetZ = 0.8f;
					arrangement = 3;
				}

				if (ship.Ship.Properties.Level <= 4)
				{
					marginX = -0.4f;
					armyPosX = -1f;
					marginZ *= 1.2f;
				}
				else if (ship.Ship.Properties.Level > 4 && ship.Ship.Properties.Level <= 8)
				{
					marginX = -0.4f;
					armyPosX = -1f;
					marginZ *= 1f;
				}
				else if (ship.Ship.Properties.Level > 8 && ship.Ship.Properties.Level <= 12)
				{
					marginX = -0.4f;
					armyPosX = -1f;
					marginZ *= 1f;
				}
				else if (ship.Ship.Properties.Level > 12 && ship.Ship.Properties.Level <= 16)
				{
					marginX = -0.8f;
					armyPosX = -1f;
					marginZ *= 1f;
				}
				else if (ship.Ship.Properties.Level > 16 && ship.Ship.Properties.Level <= 20)
				{
					marginX = -0.8f;
					armyPosX = -1f;
					marginZ *= 1f;
				}
				break;
			case (int)TypeManager.Army.MachinegunSoldier: //重步兵2人一組排布
				arrangement = 2;
				marginZ *= 2.3f;
				if (count <= 3)
				{
					arrangement = 1;
				}
				if (ship.Ship.Properties.Level <= 4)
				{
					armyPosX = -.8f;
					marginX = -0f;
				}
				else if (ship.Ship.Properties.Level > 4 && ship.Ship.Properties.Level <= 8)
				{
					armyPosX = -.8f;
					marginX = -.5f;
				}
				else if (ship.Ship.Properties.Level > 8 && ship.Ship.Properties.Level <= 12)
				{
					armyPosX = -.8f;
					marginX = -.5f;
				}
				else if (ship.Ship.Properties.Level > 12 && ship.Ship.Properties.Level <= 16)
				{
					armyPosX = -.8f;
					marginX = -.5f;
				}
				else if (ship.Ship.Properties.Level > 16 && ship.Ship.Properties.Level <= 20)
				{
					armyPosX = -.8f;
					marginX = -.5f;
				}
				break;
			case (int)TypeManager.Army.ShotgunSoldier: //轻步兵2人一排
				arrangement = 2;
				if (count <= 2)
				{
					arrangement = 1;
					armyPosX = -1f;
					marginX = -0f;
					marginZ *= 2f;
				}
				else if (count <= 5)
				{
					armyPosX = -1f;
					marginX = -.5f;
					marginZ *= 1.6f;
				}
				else if (count <= 7)
				{
					marginZ *= 1.6f;
					armyPosX = -1f;
					marginX = -.5f;
				}
				else if (count <= 9)
				{
					marginZ *= 1.8f;
					armyPosX = -1f;
					marginX = -.5f;
				}
				else
				{
					marginZ *= 1.6f;
					armyPosX = -1f;
					marginX = -.5f;
				}
			break;
			case (int)TypeManager.Army.Hammerman:
				arrangement = 2;
				if (count <= 3)
				{
					arrangement = 1;
					armyPosX = -1f;
					marginX = -0.2f;
					marginZ *= 1.8f;
				}
				else if (count <= 4)
				{
					armyPosX = -1f;
					marginX = -.6f;
					marginZ *= 2.8f;
				}
				else if (count <= 6)
				{
					marginZ *= 2.2f;
					armyPosX = -1f;
					marginX = -.6f;
				}
				else
				{
					marginZ *= 1.8f;
					armyPosX = -1f;
					marginX = -.6f;
				}
			break;
			case (int)TypeManager.Army.TacticalCopter:
				arrangement = 1;
				marginZ *= 1.8f;
				armyPosX = -1;
				marginX = -0;
				break;
			case (int)TypeManager.Army.HoverBoard:
				arrangement = 1;
				marginX = -0f;
				if (count == 1)
				{
					marginZ *= 2.8f;
					armyPosX = 0.5f;
				}
				else if (count == 2)
				{
					armyPosX = -0.5f;
					marginZ *= 3.2f;
				}
				else
				{
					marginZ *= 2.8f;
					armyPosX = -0.8f;
				}
				break;
		}
		var armyList = new List<Vector3>();
		var v = Vector3.zero;
		// One troop per step. With armyPosX -1 and marginZ 0.9, troops land at X -1, -0.1, 0.8 and
		// so on, all at Z marginX.
		if (arrangement == 1)
		{
			for (int j = 0; j < count; j++)
			{
				v = new Vector3(armyPosX + i * marginZ, armyPosZ,  marginX );
				armyList.Add(v);
				i++;
			}
		}
		else if (arrangement == 2)
		{
			// Pairs per step: even positions start a new step and odd ones share it offset by
			// offsetZ. With armyPosX -1, marginZ 0.8, marginX -0.5 and offsetZ 1, troops go to
			// (-1, -0.5), (-1, 0.5), (-0.2, -0.5) and so on.
			for (int j = 0; j < count; j++)
			{
				if (i % 2 == 0)
				{
					boatOffset = armyPosX + i / 2 * marginZ;
					v = new Vector3(boatOffset, armyPosZ,  marginX);
				}
				else
				{
					v = new Vector3(boatOffset, armyPosZ,  marginX + offsetZ);
				}
				armyList.Add(v);
				i++;
			}
		}
		else if (arrangement == 3)
		{
			// Three per step: positions divisible by 3 start a step, positions in this list take
			// the middle column, and the rest take the far column. For example, position 3 starts
			// step 1, 4 goes to the middle and 5 to the far side.
			var indexs = new List<int>();
			indexs.Add(1);
			indexs.Add(4);
			indexs.Add(7);
			indexs.Add(10);
			indexs.Add(13);
			indexs.Add(16);
			indexs.Add(19);
			indexs.Add(22);
			for (int j = 0; j < count; j++)
			{
				if (i % 3 == 0)
				{
					boatOffset = armyPosX + i / 3 * marginZ;
					v = new Vector3(boatOffset, armyPosZ,  marginX);
				}else if (indexs.Contains(i))
				{
					v = new Vector3(boatOffset, armyPosZ,  marginX + offsetZ);
				}else
				{
					v = new Vector3(boatOffset, armyPosZ,  marginX + offsetZ * 2);
				}
				armyList.Add(v);
				i++;
			}
		}
		
		// Keeps this object's first three children and destroys any others.
		int childCount = transform.childCount;
		if(childCount > 3)
		{
			for(int childIndex= 3;childIndex < childCount;childIndex ++)
			{
				Destroy(transform.GetChild(childIndex).gameObject);
			}
		}

		for (int j = 0; j < armyList.Count; j++)
		{
			BattleManager.Instance.AllTroopsCount++;
		}
	}

	/// <summary>
	/// Hammermen get HammerArmyBehavior; every other troop type gets the base ArmyBehavior.
	/// </summary>
	private ArmyBehavior AddArmyBehavior(ArmySprite armysprite,int type)
	{
		switch (type)
		{
			case (int)TypeManager.Army.Hammerman:
				return armysprite.gameObject.AddComponent<HammerArmyBehavior>();
			default:
				return armysprite.gameObject.AddComponent<ArmyBehavior>();
		}
	}

	/// <summary>
	/// Hooks up retreat, except in the LeadWar guide where the button is hidden. It then unlocks
	/// weapon slots by the attacker's headquarters level and records each unlocked slot's starting
	/// cost and type.
	/// </summary>
	protected virtual void AddButtons()
	{
		if (GlobalContext.Current.ShowLeaderType == LeaderType.LeadWar)
		{
			BtnRetreat.gameObject.SetActive(false);
		}
		else
		{
			BtnRetreat.onClick.AddListener(Btn_Retreat_ClickHandler);
		}

		// Starting energy cost for each of the six weapon slots, in slot order.
		int[] weaponCounts = { 3, 2, 6, 7, 10, 2 };
		int WeaponCount = 1;
		int headquarterLevel = BattleData.attackerData.HeadquartersLevel;
        // Headquarters level sets the unlocked weapon count: below 3 gives 1, exactly 3 gives 2, 4
        // to 6 give 3, 7 to 9 give 4, 10 to 13 give 5, and 14 or more give 6. Level 8 therefore
        // unlocks 4 weapons.
        if (headquarterLevel < 3)
        {
            WeaponCount = 1;
        }
        else if (headquarterLevel == 3)
        {
            WeaponCount = 2;
			
        }
		else if (headquarterLevel < 7)
		{
			WeaponCount = 3;
		}
		else if (headquarterLevel < 10)
		{
			WeaponCount = 4;
		}
		else if (headquarterLevel < 14)
		{
			WeaponCount = 5;
		}
		else
		{
			WeaponCount = 6;
		}

		if (GlobalContext.Current.ShowLeaderType == LeaderType.AttackAnimation)
		{
			WeaponCount = 0;
			BtnRetreat.gameObject.SetActive(false);
		}

		// For each unlocked slot, the cost label already registered by CreateWeaponButton shows
		// the starting cost, and the cost and type id are keyed by the button object.
		for (int i = 0; i < 6; i++)
		{
			if (i < WeaponCount)
			{
				GameObject button = CreateWeaponButton(i);
                _differentButtonEnergyCostLabel[button].text = weaponCounts[i].ToString();
				_differentButtonEnergyCost.Add(button, weaponCounts[i]);
				_differentButtonArmyType.Add(button, _armyTypes[i]);
			}
			else
				WeaponButtons[i].gameObject.SetActive(false);
		}

		// Replay hides every weapon button, including ones unlocked above.
		if(Islands.CurrentLanding==LandingType.Replay)
		{
			for (int i = 0; i < 6; i++)
			{
				WeaponButtons[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// 添加玩家信息
	/// </summary>
	protected virtual void AddLabel()
	{
		// Fills the enemy header for each case: visiting a user, the LeadWar guide, the attack
		// animation, or otherwise by owner type. For attack and revenge it then sets up the
		// countdown text and starting energy. It runs after AddButtons because the energy panel
		// choice counts active weapon buttons.
		if (IsVisitOtherUser)
		{
			NPCNameLayer.gameObject.SetActive(false);
			EnemyNameLayer.gameObject.SetActive(true);
			LevelText.text = NetworkDataAcquisition.ShowUserJson.UserBase.Level.ToString();
			UserName.text = NetworkDataAcquisition.ShowUserJson.UserBase.UserName;
			UserMedal.text = NetworkDataAcquisition.ShowUserJson.UserBase.Medal.ToString();
		}
		else if (GlobalContext.Current.ShowLeaderType == LeaderType.LeadWar)
		{
			NPCNameLayer.gameObject.SetActive(true);
			EnemyNameLayer.gameObject.SetActive(false);
			TipText.gameObject.SetActive(false);
			TipTime.gameObject.SetActive(false);
			TotalEnergyBackground[1].gameObject.SetActive(false);
			_lblEnergy = TotalEnergyBackground[0].GetComponentInChildren<Text>();
			// The LeadWar guide uses the left energy panel with a fixed 4 energy.
			TotalEnergy = 4;
			LevelText.text = GlobalContext.Current.CurrentSelectedNPC.ExpLevel.ToString();
			NPCName.text = DDayLocalization.GetString(GlobalContext.Current.CurrentSelectedNPC.Taskname);
		}
		else if (GlobalContext.Current.ShowLeaderType == LeaderType.AttackAnimation)
		{
			NPCNameLayer.gameObject.SetActive(false);
			EnemyNameLayer.gameObject.SetActive(false);
			TipText.gameObject.SetActive(false);
			TipTime.gameObject.SetActive(false);
			TotalEnergyBackground[0].gameObject.SetActive(false);
			TotalEnergyBackground[1].gameObject.SetActive(false);
			LevelText.transform.parent.gameObject.SetActive(false);
			NPCNameLayer.gameObject.SetActive(false);
			EnemyNameLayer.gameObject.SetActive(false);
		}
		else
		{
			// Revenge and replay skip the owner-type switch and show the other player's details
			// from ShowUserJson.
			if (Islands.CurrentLanding != LandingType.Revenge && Islands.CurrentLanding != LandingType.Replay)
			{
				switch (GlobalContext.Current.CurrentSelectedBaseUser.OwnerType)
				{
					case OwnerType.User://自己的资源岛
						NPCNameLayer.gameObject.SetActive(false);
						EnemyNameLayer.gameObject.SetActive(true);
						LevelText.text = GlobalContext.Current.CurrentSelectedBaseUser.ResourceLevel.ToString();
						UserName.text = DDayLocalization.GetString("Your Resource base");
						UserMedal.text = NetworkDataAcquisition.LogonUserJson.UserBase.Medal.ToString();
						break;
					case OwnerType.OtherPlayer://被人侵占的资源岛
						if (!GlobalContext.IslandIsResource(GlobalContext.Current.CurrentSelectedBaseUser.BaseType))
						{
							NPCNameLayer.gameObject.SetActive(false);
							EnemyNameLayer.gameObject.SetActive(true);
							LevelText.text = NetworkDataAcquisition.ShowUserJson.UserBase.Level.ToString();
							UserName.text = NetworkDataAcquisition.ShowUserJson.UserBase.UserName;
							UserMedal.text = NetworkDataAcquisition.ShowUserJson.UserBase.Medal.ToString();
						}
						else
						{
							NPCNameLayer.gameObject.SetActive(false);
							EnemyNameLayer.gameObject.SetActive(true);
							EnemyNameLayer.Find("ImageMedal").gameObject.SetActive(false);
							LevelText.text = GlobalContext.Current.CurrentSelectedBaseUser.ResourceLevel.ToString();
							UserName.text = DDayLocalization.GetString(GlobalContext.Current.CurrentSelectedBaseUser.InvadeName + "'s Resource base");
							UserMedal.gameObject.SetActive(false);
						}
						break;
					case OwnerType.DrAI:
						NPCNameLayer.gameObject.SetActive(true);
						EnemyNameLayer.gameObject.SetActive(false);
						LevelText.text = GlobalContext.Current.CurrentSelectedBaseUser.InvadeLevel.ToString ();
						// Dr AI islands append the user's boss level out of 12 to the name.
						NPCName.text = DDayLocalization.GetString(GlobalContext.Current.CurrentSelectedBaseUser.InvadeName)+" "+NetworkDataAcquisition.LogonUserJson.UserBase.BossLevel+"/"+12;
						break;
					default:
						NPCNameLayer.gameObject.SetActive(true);
						EnemyNameLayer.gameObject.SetActive(false);
						if (GlobalContext.Current.CurrentSelectedNPC != null)//NPC岛攻打
						{
							LevelText.text = GlobalContext.Current.CurrentSelectedNPC.ExpLevel.ToString();
							NPCName.text = DDayLocalization.GetString(GlobalContext.Current.CurrentSelectedNPC.Taskname);
						}
						else
						{
							LevelText.text = GlobalContext.Current.CurrentSelectedBaseUser.ResourceLevel.ToString();
							
							var name = string.IsNullOrEmpty(GlobalContext.Current.CurrentSelectedBaseUser.InvadeName) 
								? "Resource base" 
								: GlobalContext.Current.CurrentSelectedBaseUser.InvadeName;
							
							NPCName.text = DDayLocalization.GetString(name);
						}
						break;
				}
			}
			else
			{
				NPCNameLayer.gameObject.SetActive(false);
				EnemyNameLayer.gameObject.SetActive(true);
				LevelText.text = NetworkDataAcquisition.ShowUserJson.UserBase.Level.ToString();
				UserName.text = NetworkDataAcquisition.ShowUserJson.UserBase.UserName;
				UserMedal.text = NetworkDataAcquisition.ShowUserJson.UserBase.Medal.ToString();
			}
			if (Islands.CurrentLanding == LandingType.Attack || Islands.CurrentLanding == LandingType.Revenge)
			{
				TipText.text = DDayLocalization.GetString("Battle starts in:");
				TipText.color = _tipTextColor;
				TipTime.text = "40"+DDayLocalization.GetString("s");
				// Four or fewer visible weapon buttons use the first energy panel, and more use
				// the second. _lblEnergy must be picked before TotalEnergy is assigned, since its
				// setter writes to the label.
				if (WeaponButtons.Where(btn => btn.gameObject.activeSelf).Count() <= 4)
				{
					TotalEnergyBackground[1].gameObject.SetActive(false);
					_lblEnergy = TotalEnergyBackground[0].GetComponentInChildren<Text>();
				}
				else
				{
					TotalEnergyBackground[0].gameObject.SetActive(false);
					_lblEnergy = TotalEnergyBackground[1].GetComponentInChildren<Text>();
				}
				// Starting energy is the warship's EnergyCapacity, raised by the gain of the
				// attacker's gem technology key 5000009 and truncated to an int: a capacity of 20
				// with a gain of 0.25 gives 25.
				int warShipEnergyCapacity = _warShipBehavior.GetComponent<InteractController>().Properties.EnergyCapacity;
				int armyEnergyConsuming = 0;
				if(Islands.CurrentLanding == LandingType.Replay)
				{
					TotalEnergyBackground[0].gameObject.SetActive(false);
					TotalEnergyBackground[1].gameObject.SetActive(false);
				}
				TotalEnergy = armyEnergyConsuming + warShipEnergyCapacity;
				if(BattleData.attackerData.IdolTechnologyInfos!=null)
				{
					var electricity = BattleData.attackerData.IdolTechnologyInfos[5000009];
					TotalEnergy += (int)(TotalEnergy*NetworkDataAcquisition.GemTechnologyConfigs[5000009][electricity].Gain);
				}
			}
		}
	}

	/// <summary>
	/// 添加其它两个组件
	/// </summary>
	private void AddOther()
	{
		// In attack, revenge and replay, adds the LandingBehavior linked back to this scene. It
		// creates the tap ripple 4 units from this object along the direction Helper gives toward
		// the camera, parented under RootLayer and hidden until a tap. The attack animation starts
		// the fight at once and launches at the first start point.
		if (Islands.CurrentLanding == LandingType.Attack || Islands.CurrentLanding == LandingType.Revenge || Islands.CurrentLanding == LandingType.Replay)
		{
			LandingBehavior = gameObject.AddComponent<LandingBehavior>();
            LandingBehavior.AttackScene = this;
			EffectRipple = (GameObject)Instantiate(EffectRipple, transform.position + Helper.GetTwoPositionDirection(transform.position, Camera.main.transform.position) * 4f, Quaternion.LookRotation(new Vector3(0, 1, 0)));

			EffectRipple.layer = RootLayer.gameObject.layer;
			EffectRipple.transform.parent = RootLayer.transform;
			_effectRippleAnimation = EffectRipple.GetComponent<NcSpriteAnimation>();
			EffectRipple.gameObject.SetActive(false);
		}

		if (Islands.CurrentLanding != LandingType.Resource) NetworkDataAcquisition.LogonUserJson.Version++;
		if (GlobalContext.Current.ShowLeaderType == LeaderType.AttackAnimation)
		{
			fight();
            this.LandingBehavior.Launch(_startPoints[0], _startPoints[0].transform.position,-1);
		}
		
	}

	/// <summary>
	/// Handles Escape and guide steps, lazily builds the island once its root is found, and after
	/// BattleReady runs the countdown or battle timer for the current landing type.
	/// </summary>
	public virtual void Update()
	{
        // Escape returns to the map in detect, resource and visit views, or presses the return
        // button on the game-over panel.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (Islands.CurrentLanding == LandingType.Detect || Islands.CurrentLanding == LandingType.Resource || Islands.CurrentLanding == LandingType.VisitPlayer)
            {
                Menu menu = FindObjectOfType<Menu>();
                if (menu != null)
                {
                    menu.OnButtonMapClick();
                }
            }
            else if (IsGameOver)
            {
                GameOverScene gameover = FindObjectOfType<GameOverScene>();
                if (gameover != null)
                {
                    gameover.OnBtnReturn_Click();
                }
            }
        }
        
		// LeadWar guide: step 11 unlocks the army buttons and moves to 12. At step 15, once every
		// craft has launched, it moves to 16 and continues the guide.
		if (GlobalContext.Current.ShowLeaderType == LeaderType.LeadWar && GlobalContext.Current.LeaderStep == 11)
		{
			GlobalContext.Current.LeaderStep = 12;
			foreach (var btn in ArmyButtons)
			{
				btn.interactable = true;
			}
		}
		if(GlobalContext.Current.ShowLeaderType == LeaderType.LeadWar && GlobalContext.Current.LeaderStep == 15)
		{
			if(_battleShips.All(ship => ship.IsLanched))
			{
				GlobalContext.Current.LeaderStep = 16;
				GlobalContext.Current.GoonLeader();
			}
		}
		
		if (IsGameOver) return;
		
		// MainBody is looked up by name each frame until found, so the setup below runs once. The
		// order matters: AddFacility fills _battleShips and _warShipBehavior, AddArmy needs the
		// craft, AddButtons sets the weapon visibility that AddLabel counts, and AddOther uses
		// _startPoints.
		if (MainBody == null)
		{
			if (IsVisitOtherUser || Islands.CurrentLanding == LandingType.Revenge || GlobalContext.Current.ShowLeaderType==LeaderType.AttackAnimation)
			{
				MainBody = GameObject.Find("newplayerbase");
			}
			else if (Islands.CurrentLanding == LandingType.Replay)
			{
				MainBody = GameObject.Find(BattleData.sceneName);
			}
			else
			{
				MainBody = GameObject.Find("newplayerbase");
				if (MainBody == null)
				{
					MainBody = GameObject.Find("newnpcbase");
				}
			}

			if (MainBody != null)
			{
				MainCamera = Camera.main.camera;
				RootLayer = MainCamera.GetComponent<Islands>().BuildingLayer;

				Transform startPoint = MainBody.transform.FindChild("StartPoint");
				// Each start point's first child sprite becomes a shore marker at 30% alpha drawn
				// behind other sprites.
				foreach (Transform t in startPoint)
				{
					_startPoints.Add(t.gameObject);
					SpriteRenderer sr = t.GetChild(0).GetComponent<SpriteRenderer>();
					sr.color = new Color(1, 1, 1, 0.3f);
					sr.sortingOrder = -1;
					_sandEdgeRenderer.Add(sr);
					_isSandEdgeIncrease = true;
				}

				if (Islands.CurrentLanding == LandingType.Detect || Islands.CurrentLanding == LandingType.VisitPlayer)
				{
					foreach (SpriteRenderer sr in _sandEdgeRenderer)
					{
						sr.gameObject.SetActive(false);
					}
				}

				// The island collider starts hidden; ChangeCurrentButton shows it while a weapon
				// is selected.
				_islandCollider = MainBody.transform.FindChild("IslandCollider").gameObject;
				if (_islandCollider.renderer != null)
				{
					_islandCollider.renderer.enabled = false;
				}

				AddFacility();
				AddArmy();
				AddButtons();
				AddLabel();
				AddOther();
				if (BattleManager.Instance != null)
				{
					// In attack, the island root's name is stored in BattleData.sceneName so a
					// replay can find the same root by name in this Update.
					if (BattleManager.Instance.mode == LandingType.Attack)
					{
						BattleData.sceneName=MainBody.name;
					}
					BuildingManager.Instance.SampleBuildings();
					TerrainGenerator.Instance.GenerateTerrain();
				}
			}
		}

		// Nothing below runs until LoadingCompleteCallBack has set BattleReady.
		if(!BattleReady)return;

        float totalSeconds = 0;
        float min = 0;
        float seconds = 0;

        switch (Islands.CurrentLanding)
		{
			case LandingType.Replay:
				// Replay counts down from _totalWarTime as set by ReplayStart. Ceil can produce
				// 60, which is rolled into the minute: 119.5 s left gives floor 1 and ceil 60,
				// shown as 2m0s.
				if (IsGameOver&&!IsReplayStart) return;
				
				PublicData.WarTime = FrameManager.Instance.TimeSinceBattleStartUp - PublicData.BaseTime;
                totalSeconds = _totalWarTime - PublicData.WarTime;
                min = Mathf.Floor(totalSeconds / 60);
                seconds = Mathf.Ceil(totalSeconds % 60);
				if(seconds == 60)
				{
					min++;
					seconds = 0;
				}
                TipText.text = DDayLocalization.GetString("Battle ends in:");
				if(TipTime!=null)
					TipTime.text = (min>0?min+DDayLocalization.GetString("m"):string.Empty) + seconds + DDayLocalization.GetString("s");
                if (totalSeconds <= 0.0f)
                {
                    GameOver();
                }
				break;
			case LandingType.Attack:
			case LandingType.Revenge:
				// Once the fight has started the countdown bar is hidden. A retreat pins war time
				// to the end, and war time is capped at _totalWarTime so the remaining time never
				// goes negative.
				if (isStart)
				{
					BgTimeProgress.gameObject.SetActive(false);
					TimeProgress.gameObject.SetActive(false);
					
					if(_isBtnRetreatClicked)
					{
						PublicData.WarTime = _totalWarTime;
					}else
					{
						PublicData.WarTime = FrameManager.Instance.TimeSinceBattleStartUp - PublicData.BaseTime;
					}
					
					if (PublicData.WarTime >= _totalWarTime)
					{
						PublicData.WarTime = _totalWarTime;
					}

					totalSeconds = _totalWarTime - PublicData.WarTime;
					min = Mathf.Floor(totalSeconds / 60);
					seconds = Mathf.Ceil(totalSeconds % 60);
					if(seconds == 60)
					{
						min++;
						seconds = 0;
					}
					TipTime.text = (min>0?min+DDayLocalization.GetString("m"):string.Empty) + seconds + DDayLocalization.GetString("s");
					// In the final minute, each new displayed second at or below 30 toggles the
					// tip colours, so the timer blinks once per second.
					if (min == 0 && _remainningSeconds != seconds)
					{
						_remainningSeconds = seconds;
						if (_remainningSeconds <= 30)
						{
							ChangeTipTimeColor();
						}
					}
					// Running out of time ends the battle as a failure, except in the LeadWar
					// guide. After a retreat the timer does not end it; the retreat path does.
					if(!_isBtnRetreatClicked){
						if (totalSeconds <= 0.0f && GlobalContext.Current.ShowLeaderType != LeaderType.LeadWar)
						{
							GameOver();
						}
					}
				
				}
				else
				{
					// Before the fight the 40 s countdown fills the bar, then fight() starts
					// automatically once it drops below zero. With 12.3 s elapsed it shows 28s and
					// fills 0.69 of the bar.
					BgTimeProgress.gameObject.SetActive(true);
					TimeProgress.gameObject.SetActive(true);
					_waitTime = 40 - (FrameManager.Instance.TimeSinceBattleStartUp - PublicData.BaseTime);
					TimeProgress.fillAmount = _waitTime / 40;

					if(TipTime!=null)
						TipTime.text = Mathf.Ceil(_waitTime)+DDayLocalization.GetString("s");
					if (_waitTime < 0.0f)
					{
						fight();
					}
				}
				// Until all craft have launched, and while no weapon is selected, the shore
				// markers' alpha moves 0.001 per frame between about 0.3 and 1. The direction
				// flips when any marker crosses a bound.
				if (!_isLaunchShip && _sandEdgeRenderer != null && _isShowSandEdge)
				{
					if (_isSandEdgeIncrease)
					{
						foreach (SpriteRenderer sr in _sandEdgeRenderer)
						{
							sr.color = new Color(1, 1, 1, sr.color.a + 0.001f);
							if (sr.color.a > 1f)
							{
								_isSandEdgeIncrease = false;
							}
						}
					}
					else
					{
						foreach (SpriteRenderer sr in _sandEdgeRenderer)
						{
							sr.color = new Color(1, 1, 1, sr.color.a - 0.001f);
							if (sr.color.a < 0.3f)
							{
								_isSandEdgeIncrease = true;
							}
						}
					}
				}
				break;

			case LandingType.Resource:
			case LandingType.Detect:
			case LandingType.VisitPlayer:
				break;
		}
	}

	/// <summary>
	/// After its delay, calls Dead on the first entry of _facilityAlive and removes it. Delays grow
	/// with each facility's position in _allFacilities, so the standing ones explode one after
	/// another. When the list empties in an attack, the bonus music plays and then the success
	/// panel opens.
	/// </summary>
	private System.Collections.IEnumerator Wait()
	{
		yield return new WaitForSeconds(_facilityBombWaitTime);
		_facilityAlive[0].Dead();
		_facilityAlive.RemoveAt(0);
		if (_facilityAlive.Count == 0 && BattleManager.Instance.mode == LandingType.Attack)
		{
				AudioManager.Current.PlayMusic("Audio/AttackScene/ResourceBonusShow", () =>
				{
					GameOverLayer.gameObject.SetActive(true);
					GameOverLayer.gameObject.GetComponent<GameOverScene>().SetInfo(RootCanvas.gameObject, GameOverScene.ResultType.Success,_rewards,ArmyDeadCount);
                },false,false);
		}
	}

	/// <summary>
	/// Starts the battle timer at most once, since later calls return at once. Outside replay the
	/// total is 240 s counted from now relative to BaseTime: after a full 40 s countdown the total
	/// becomes 280. Replay keeps the total set by ReplayStart.
	/// </summary>
	private void fight()
	{
		if (isStart) return;
		isStart = true;
        if (Islands.CurrentLanding != LandingType.Replay)
        {
            _totalWarTime = 240 + FrameManager.Instance.TimeSinceBattleStartUp - PublicData.BaseTime;
        }
		if(!_isBtnRetreatClicked){
			BtnRetreat.transform.GetChild(0).GetComponent<Text>().text = DDayLocalization.GetString("Retreat");
		}
		TipText.text = DDayLocalization.GetString("Battle ends in:");
	}

	/// <summary>
	/// 创建战术武器
	/// </summary>
	/// <param name="index">Index.</param>
	private GameObject CreateWeaponButton(int index)
	{
		// Relies on child order: child 0 is the icon, 1 the energy logo, 2 the cost label. Each is
		// registered under the button object, and clicking the button selects it.
		GameObject btn = WeaponButtons[index].gameObject;
		WeaponButtons[index].onClick.AddListener(() => ChangeCurrentButton(btn));

		int i = 0;
		foreach (Transform node in btn.transform)
		{
			switch (i)
			{
				case 0:
					DifferentButtonIcon.Add(btn, node.GetComponent<Image>());
					break;
				case 1:
					_differentButtonEnergyLogo.Add(btn, node.GetComponent<Image>());
					break;
				case 2:
					_differentButtonEnergyCostLabel.Add(btn, node.GetComponent<Text>());
					break;
			}
			i++;
		}

		return btn;
	}

	/// <summary>
	/// 创建兵种按钮
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="type">Type.</param>
	/// <param name="armyCount">Army count.</param>
	private GameObject CreateArmyButton(int index, int type, int armyCount, int landingcraftindex)
	{
		// Child 0 shows the icon at index type minus 2000001, so type 2000001 uses ArmyIcons[0].
		// Child 1 shows "x" plus the count and is registered under the landing craft index.
		// Children 2 and 3 appear only for hoverboards, showing the energy cost of count times 2
		// (4 hoverboards show 8), which matches what Check charges. In the LeadWar guide the
		// button stays disabled until Update reaches step 11.
		GameObject btn = ArmyButtons[index].gameObject;
		ArmyButtons[index].onClick.AddListener(() => ChangeCurrentButton(btn));
		if(GlobalContext.Current.ShowLeaderType == LeaderType.LeadWar)
			ArmyButtons[index].interactable = false;
		var hoverBoard = type == (int)TypeManager.Army.HoverBoard;
		var count = 0;
		foreach (Transform node in btn.transform)
		{
			switch (count)
			{
				case 0:
					Image img = node.GetComponent<Image>();
					// 0-5 这几个是对应军队
					img.sprite = ArmyIcons[type - 2000001];
					DifferentButtonIcon.Add(btn, img);
					break;
				case 1:
					Text txt = node.GetComponent<Text>();
					txt.text = "x" + armyCount;
					_differentArmyCountLabel.Add(landingcraftindex, txt);
					break;
				case 2:
					if(hoverBoard)node.gameObject.SetActive(true);
					break;
				case 3:
					if (hoverBoard)
					{
						node.gameObject.SetActive(true);
						Text txt2 = node.GetComponent<Text>();
						txt2.text = "" + armyCount * 2;
					}
					break;
			}
			count++;
		}

		return btn;
	}
	/// <summary>
	/// Audio stops on every call, but the body runs once because IsGameOver is set on the first
	/// pass. Flow: mark the LeadWar guide done, add plunder to rewards, queue explosions on a win,
	/// end the battle in BattleManager, then either return home for the attack animation or settle
	/// the result and send the commit.
	/// </summary>
	public virtual void GameOver(bool isSuccess = false)
	{
		AudioManager.Current.StopAudio("Fire_HeavyGunSoldier");
		AudioManager.Current.StopAudio("BackgroundMusic");
        AudioManager.Current.StopAudio("Retreat");
		if (!IsGameOver)
		{
			bool needRefreshIslands = false;
			PublicData.WarTime = _totalWarTime;
			IsGameOver = true;

			if (!NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.LeadWar)
			{
				NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.LeadWar = true;
				OnlineActionHelper.Leader("LeadWar");
			}

			// Plundered resources from the global context are added to the loot; steel goes into
			// Iron.
			if (BattleManager.Instance.mode != LandingType.Replay && _rewards != null)//回放没有奖励
			{
				_rewards.Gold += (int)GlobalContext.Current.Plunder.GainResource.Gold;
				_rewards.Wood += (int)GlobalContext.Current.Plunder.GainResource.Wood;
				_rewards.Stone += (int)GlobalContext.Current.Plunder.GainResource.Stone;
				_rewards.Iron += (int)GlobalContext.Current.Plunder.GainResource.Steel;
			}
			int facilityAliveCount = 0;
			// On a win, each standing facility that can be attacked is queued with a Wait delay of
			// 0.3 s times its index. The count also sets EndBattle's delay: 4 standing facilities
			// give 1.2 s.
			if (isSuccess)
			{
				for (int index = 0; index < _allFacilities.Count; index++)
				{
					FacilityBehavior behavior = _allFacilities[index];

					if (!behavior.IsDead && behavior.CanBeAttacked)
					{
						_facilityAlive.Add(behavior);
						_facilityBombWaitTime = 0.3f * index;
						StartCoroutine(Wait());
						facilityAliveCount++;
					}
				}
			}
			// Replay ends here, with no settlement and no server call.
			if (BattleManager.Instance.mode == LandingType.Replay)
			{
				BattleManager.Instance.EndBattle(0f);
				return;
			}
			else if (BattleManager.Instance.mode == LandingType.Attack)
			{
				BattleManager.Instance.EndBattle(facilityAliveCount*0.3f);
			}

			if (GlobalContext.Current.ShowLeaderType == LeaderType.AttackAnimation)
			{
				GlobalContext.Current.LeaderStep = 5;
				
				Islands.CurrentLanding = LandingType.Home;
				LoadingCloud.NextScene = "HomeIslands";
				Application.LoadLevelAsync("LoadingCloud");
			}
			else
			{
				PublicData.LogBattlePlayer(PlayerActionType.GameOver, "GameOver");
				AttackLayer.gameObject.SetActive(false);
				LandingBehavior.GameOver();

				ArmyAnimation.GameOver();

				// The result defaults to failure. Revenge always counts as attacking another
				// player.
				_result = GameServer.DDayCombatResult.Fail;
				if (Islands.CurrentLanding == LandingType.Revenge)
				{
					_isAttackOtherPlayer = true;
				}
				else
				{
					_isAttackOtherPlayer = GlobalContext.Current.CurrentSelectedBaseUser.OwnerType == OwnerType.OtherPlayer;
				}
				if (isSuccess)
				{
					var HQLevel = BattleData.attackerData.HeadquartersLevel;

					int roundingUp;
					// Headquarters level below 6 drops the stone and iron loot, 6 to 8 drops iron,
					// and 9 or more keeps everything. roundingUp records the tier, so balances and
					// achievements count only the resources that tier allows.
					if (HQLevel < 6)
					{
						roundingUp = 2;
						_rewards.Stone = 0;
						_rewards.Iron = 0;
					}
					else if (HQLevel < 9)
					{
						roundingUp = 3;
						_rewards.Iron = 0;
					}
					else
					{
						roundingUp = 4;
					}
					if (Islands.CurrentLanding != LandingType.Revenge)
					{
						GlobalContext.Current.showFairworks = true;
					}
					_result = GameServer.DDayCombatResult.Success;
					
					// If nothing is left to explode, the success panel opens after the bonus
					// music. Otherwise the explosion sound plays, and the last Wait coroutine
					// opens the panel.
					if (_facilityAlive.Count == 0)
					{
							AudioManager.Current.PlayMusic("Audio/AttackScene/ResourceBonusShow", () =>
							{
								GameOverLayer.gameObject.SetActive(true);
								GameOverLayer.gameObject.GetComponent<GameOverScene>().SetInfo(RootCanvas.gameObject, GameOverScene.ResultType.Success,_rewards,ArmyDeadCount);
			                },false,false);
					}
					else
					{
						AudioManager.Current.PlaySound("Audio/AttackScene/FacilityBomb_BattleOver", false,false);
					}
					
					if (_isAttackOtherPlayer)
					{
						if (Islands.CurrentLanding == LandingType.Revenge || !GlobalContext.IslandIsResource(GlobalContext.Current.CurrentSelectedBaseUser.BaseType))
						{
							try
							{
								NetworkDataAcquisition.LogonUserJson.UserAchievement.AddAchievement(AchieveType.DestroyBase, 1);
							}
							catch
							{

							}
						}
					}
					// The user gains gold, wood, the stone and iron allowed by the tier, and
					// medals plus bonus medals.
					UserBase userBase = NetworkDataAcquisition.LogonUserJson.UserBase;
					userBase.Gold = userBase.Gold + _rewards.Gold;
					userBase.Wood = userBase.Wood + _rewards.Wood;
					userBase.Stone = userBase.Stone + (roundingUp < 3 ? 0 : _rewards.Stone);
					userBase.Iron = userBase.Iron + (roundingUp < 4 ? 0 : _rewards.Iron);
					userBase.Medal = userBase.Medal + _rewards.Medal + _rewards.BonusMedal;
				
					NetworkDataAcquisition.LogonUserJson.UserAchievement.SetAchievement(AchieveType.GetVictoryPoint, userBase.Medal, false);
					NetworkDataAcquisition.LogonUserJson.UserAchievement.AddAchievement(AchieveType.RobGold, _rewards.Gold, false);
					NetworkDataAcquisition.LogonUserJson.UserAchievement.AddAchievement(AchieveType.RobWood, _rewards.Wood, false);
					NetworkDataAcquisition.LogonUserJson.UserAchievement.AddAchievement(AchieveType.RobStone, roundingUp < 3 ? 0 : _rewards.Stone, false);
					NetworkDataAcquisition.LogonUserJson.UserAchievement.AddAchievement(AchieveType.RobSteel, roundingUp < 4 ? 0 : _rewards.Iron, false);

					// Plundered gems are added only for gem keys the user already holds.
					if (GlobalContext.Current.Plunder.Gems != null && GlobalContext.Current.Plunder.Gems.Count > 0)
					{
						foreach (var item in GlobalContext.Current.Plunder.Gems)
						{
							if(NetworkDataAcquisition.LogonUserJson.GemstoneInfos.ContainsKey(item.Key))
							{
								NetworkDataAcquisition.LogonUserJson.GemstoneInfos[item.Key] += item.Value;
							}
						}
					}

					// A win with no deaths at all records the no-loss victory with the enemy's
					// level: the shown user's level for revenge, or the base's invade level
					// otherwise.
					int total = 0;
					foreach (int item in ArmyDeadCount.Values)
					{
						total += item;
					}
					if (total == 0)
					{
						if (Islands.CurrentLanding == LandingType.Revenge)
						{
							NetworkDataAcquisition.LogonUserJson.UserAchievement.SetVictoryNoLost(NetworkDataAcquisition.ShowUserJson.UserBase.Level);
						}
						else
						{
							NetworkDataAcquisition.LogonUserJson.UserAchievement.SetVictoryNoLost(GlobalContext.Current.CurrentSelectedBaseUser.InvadeLevel);
						}
					}
					if (Islands.CurrentLanding != LandingType.Revenge)
					{
						if (GlobalContext.Current.CurrentSelectedBaseUser.OwnerType == OwnerType.BossAI)
						{
							GlobalContext.Current.CheckLeader(LeaderType.FirstBeatHellFire);
							NetworkDataAcquisition.LogonUserJson.UserAchievement.AddAchievement(AchieveType.KillHammerman, 1, false);
						}
						// Winning a resource island records the loot as lost amounts. If the user
						// held no island of this resource type, it also resets that resource's
						// boat collection time and saves it.
						if (GlobalContext.IslandIsResource(GlobalContext.Current.CurrentSelectedBaseUser.BaseType))
						{
							_lostGold = _rewards.Gold;
							_lostWood = _rewards.Wood;
							_lostStone = _rewards.Stone;
							_lostIron = _rewards.Iron;
							if (GlobalContext.Current.GetUserResourceIsland(GlobalContext.Current.CurrentSelectedBaseUser.BaseType).Count == 0)
							{
								if (GlobalContext.Current.CurrentSelectedBaseUser.BaseType == BaseType.Gold)
								{
									NetworkDataAcquisition.LogonUserJson.UserBase.LastCollectGoldBoatTime = GlobalContext.ServerTime.UtcTimestamp;
								}
								else if (GlobalContext.Current.CurrentSelectedBaseUser.BaseType == BaseType.Wood)
								{
									NetworkDataAcquisition.LogonUserJson.UserBase.LastCollectWoodBoatTime = GlobalContext.ServerTime.UtcTimestamp;
								}
								else if (GlobalContext.Current.CurrentSelectedBaseUser.BaseType == BaseType.Stone)
								{
									NetworkDataAcquisition.LogonUserJson.UserBase.LastCollectStoneBoatTime = GlobalContext.ServerTime.UtcTimestamp;
								}
								else // Iron
								{
									NetworkDataAcquisition.LogonUserJson.UserBase.LastCollectIronBoatTime = GlobalContext.ServerTime.UtcTimestamp;
								}
								NetworkDataAcquisition.LogonUserJson.UserBase.SaveBoatTimes(NetworkDataAcquisition.LogonUserJson.UserId);
							}
							// Islands not owned by NormalAI advance one step, clamped to 1 to 180.
							// They take the level of the config whose steps include the new step,
							// and merge in the defences of that step's map via CompareBuilding.
							if (GlobalContext.Current.CurrentSelectedBaseUser.OwnerType != OwnerType.NormalAI)
							{
								GlobalContext.Current.CurrentSelectedBaseUser.ResourceStep++;
								GlobalContext.Current.CurrentSelectedBaseUser.ResourceStep = Mathf.Clamp(GlobalContext.Current.CurrentSelectedBaseUser.ResourceStep, 1, 180);
								var config = NetworkDataAcquisition.ResourcesIslandLevelConfigs.FirstOrDefault(c => c.BaseType == (int)GlobalContext.Current.CurrentSelectedBaseUser.BaseType && c.Steps.Contains(GlobalContext.Current.CurrentSelectedBaseUser.ResourceStep));
								if (config != null)
								{
									GlobalContext.Current.CurrentSelectedBaseUser.ResourceLevel = config.Level;
								}
                                // The map asset path is built from the base type number and the
                                // step, for example Data/Maps/resource2_15.
                                TextAsset sd = Resources.Load<TextAsset>("Data/Maps/resource" + (int)GlobalContext.Current.CurrentSelectedBaseUser.BaseType + "_" + GlobalContext.Current.CurrentSelectedBaseUser.ResourceStep);
								UserBuildings updateBuildings = JsonHelper.ToObjects<UserBuildings>(sd.text);
								CompareBuilding(NetworkDataAcquisition.ShowUserJson.Buildings, updateBuildings);
							}

							// RefreshIslandCommit runs up to its first yield right here, so it
							// reads the previous owner before the next line makes the user the
							// owner.
							if (GlobalContext.Current.CurrentSelectedBaseUser.CanAttack)
							{
								StartCoroutine(RefreshIslandCommit());	// 更新位置
							}
							GlobalContext.Current.CurrentSelectedBaseUser.OwnerType = OwnerType.User;
							GlobalContext.Current.CurrentSelectedBaseUser.CurrentLoot = null;//领取完就会变化
							GlobalContext.Current.CurrentSelectedBaseUser.LastCollectTime = GlobalContext.ServerTime.UtcTimestamp;
							NetworkDataAcquisition.LogonUserJson.UserAchievement.SetAchievement(AchieveType.ControllResourceLand, GlobalContext.Current.GetUserResourceIsland().Count, true);
						}
						else
						{
							// Winning a Dr AI base only flags an island refresh after the commit.
							// Other bases clear the invader's details and become the user's.
							if (GlobalContext.Current.CurrentSelectedBaseUser.BaseType == BaseType.DoctorAI)
							{
								needRefreshIslands = true;
							}
							else
							{
								GlobalContext.Current.CurrentSelectedBaseUser.OwnerType = OwnerType.User;
								GlobalContext.Current.CurrentSelectedBaseUser.InvadePlayerId = string.Empty;
								GlobalContext.Current.CurrentSelectedBaseUser.InvadeName = string.Empty;
								GlobalContext.Current.CurrentSelectedBaseUser.InvadeLevel = 0;
								GlobalContext.Current.CurrentSelectedBaseUser.CurrentLoot = null;//领取完就会变化
								GlobalContext.Current.CurrentSelectedBaseUser.LastCollectTime = GlobalContext.ServerTime.UtcTimestamp;
							}
							
						}
					}

					// Tracking reports the outcome: resource islands held by another player report
					// the resource level, other player bases report their headquarters level, and
					// all other owners report as "computer".
					if (GlobalContext.Current.CurrentSelectedBaseUser != null)
					{
						if (GlobalContext.Current.CurrentSelectedBaseUser.OwnerType == OwnerType.OtherPlayer)
						{
							if (GlobalContext.IslandIsResource(GlobalContext.Current.CurrentSelectedBaseUser.BaseType))
							{
								TrackingHelper.BattleInfo(true, NetworkDataAcquisition.ShowUserJson.UserId, GlobalContext.Current.CurrentSelectedBaseUser.InvadeName, GlobalContext.Current.CurrentSelectedBaseUser.InvadeLevel, GlobalContext.Current.CurrentSelectedBaseUser.ResourceLevel);
							}
							else
							{
								var Tracking_Level1 = NetworkDataAcquisition.ShowUserJson.Buildings.Facilitys.FirstOrDefault(f => f.Type == (int)TypeManager.FacilityType.Headquarters);
								//基地只有一个 
								var Tracking_Level2 = Tracking_Level1 == null ? 0 : Tracking_Level1.Level;
								TrackingHelper.BattleInfo(true, NetworkDataAcquisition.ShowUserJson.UserId, GlobalContext.Current.CurrentSelectedBaseUser.InvadeName, GlobalContext.Current.CurrentSelectedBaseUser.InvadeLevel, Tracking_Level2);
							}
						}
						else
						{
							var Tracking_Level1 = NetworkDataAcquisition.ShowUserJson.Buildings.Facilitys.Where(item => item.Type == (int)TypeManager.FacilityType.Headquarters || item.Type == (int)BuildingType.HeadquarterMobile).FirstOrDefault();
							//基地只有一个 
							var Tracking_Level2 = Tracking_Level1 == null ? 0 : Tracking_Level1.Level;
							TrackingHelper.BattleInfo(true, "1", "computer", GlobalContext.Current.CurrentSelectedBaseUser.InvadeLevel, Tracking_Level2);
						}
					}
				}
				else
				{
					// A loss opens the failure panel at once.
					GameOverLayer.gameObject.SetActive(true);
					GameOverLayer.gameObject.GetComponent<GameOverScene>().SetInfo(RootCanvas.gameObject, GameOverScene.ResultType.Failure,_rewards,ArmyDeadCount);
					if (GlobalContext.Current.CurrentSelectedBaseUser != null)
					{
						if (GlobalContext.Current.CurrentSelectedBaseUser.OwnerType == OwnerType.OtherPlayer)
						{
							if (GlobalContext.IslandIsResource(GlobalContext.Current.CurrentSelectedBaseUser.BaseType))
							{
								TrackingHelper.BattleInfo(false, NetworkDataAcquisition.ShowUserJson.UserId, GlobalContext.Current.CurrentSelectedBaseUser.InvadeName, GlobalContext.Current.CurrentSelectedBaseUser.InvadeLevel, GlobalContext.Current.CurrentSelectedBaseUser.ResourceLevel);
							}
							else
							{
								var Tracking_Level1 = NetworkDataAcquisition.ShowUserJson.Buildings.Facilitys.FirstOrDefault(f => f.Type == (int)TypeManager.FacilityType.Headquarters);
								//基地只有一个 
								var Tracking_Level2 = Tracking_Level1 == null ? 0 : Tracking_Level1.Level;
								TrackingHelper.BattleInfo(false, NetworkDataAcquisition.ShowUserJson.UserId, GlobalContext.Current.CurrentSelectedBaseUser.InvadeName, GlobalContext.Current.CurrentSelectedBaseUser.InvadeLevel, Tracking_Level2);
							}
						}
						else
						{
							var Tracking_Level1 = NetworkDataAcquisition.ShowUserJson.Buildings.Facilitys.Where(item => item.Type == (int)TypeManager.FacilityType.Headquarters || item.Type == (int)BuildingType.HeadquarterMobile).FirstOrDefault();
							//基地只有一个 
							var Tracking_Level2 = Tracking_Level1 == null ? 0 : Tracking_Level1.Level;
							TrackingHelper.BattleInfo(false, "1", "computer", GlobalContext.Current.CurrentSelectedBaseUser.InvadeLevel, Tracking_Level2);
						}
					}
				}

 				// The end-of-combat request goes out for both wins and losses outside replay and
 				// the attack animation. The Dr AI refresh follows it.
 				SendEndCombatCommit();
				if (needRefreshIslands) GlobalContext.Current.RefreshDrIsland();
			}
		}
	}

	/// <summary>
	/// Sends UpdateResourceIsland with the island id, the previous owner (empty when NormalAI owned
	/// it), the step as Level, the base type and CanAttack. The response goes to
	/// UpdateIslandsBuilding. Without a net client nothing is sent. It yields once.
	/// </summary>
	public IEnumerator RefreshIslandCommit()
	{
		if (GlobalContext.DDayNetClient != null)
		{
			Debug.Log("战斗结束：更新资源岛信息");
			GlobalContext.DDayNetClient.SendCommand(GameServer.DDayCommand.UpdateResourceIsland,
				new GameServer.Requests.UpdateResourceIslandRequest
				{
					IslandId = GlobalContext.Current.CurrentSelectedBaseUser.IslandId,
					PreOwner = GlobalContext.Current.CurrentSelectedBaseUser.OwnerType == OwnerType.NormalAI
						? string.Empty
						: GlobalContext.Current.CurrentSelectedBaseUser.InvadePlayerId,
					Level = GlobalContext.Current.CurrentSelectedBaseUser.ResourceStep,
					Type = (int)GlobalContext.Current.CurrentSelectedBaseUser.BaseType,
					CanAttack = GlobalContext.Current.CurrentSelectedBaseUser.CanAttack,
				}, new Action<GameServer.Responses.UpdatePlayerInfoResponse, Exception>(UpdateIslandsBuilding));
		}
		yield return 0;
	}

	/// <summary>
	/// The callback is queued through Loom onto the main thread. On success it uploads the merged
	/// building JSON for the island; on error nothing is uploaded.
	/// </summary>
	private void UpdateIslandsBuilding(GameServer.Responses.UpdatePlayerInfoResponse reponse, Exception e)
	{
		Loom.QueueOnMainThread(() =>
		{
			if (e == null)
			{
				NetworkDataAcquisition.UploadResourceData(GlobalContext.Current.CurrentSelectedBaseUser.IslandId, JsonHelper.ToString(NetworkDataAcquisition.ShowUserJson.Buildings), null);
			}
		});
	}

	/// <summary>
	/// For each mobile headquarters or defensive building in the new map: if no building with that
	/// id exists, it is added at a position from GetRandomPosition and its cells are marked. If it
	/// exists at a lower level, its level is raised. Each change adds a message. Other buildings
	/// are ignored, and any null input returns without touching UpdateStringList.
	/// </summary>
	private void CompareBuilding(UserBuildings baseBuildings, UserBuildings updateBuildings)
	{
		if (baseBuildings == null || baseBuildings.Facilitys == null || updateBuildings == null || updateBuildings.Facilitys == null)
		{
			return;
		}
		UpdateStringList = new List<string>();
		
		for (int index = 0; index < updateBuildings.Facilitys.Count; index++)
		{
			var build = updateBuildings.Facilitys[index];
			TypeManager.ItemGroup itemgroup = TypeManager.GetGroup(build.Type);
			if (build.Type == (int)BuildingType.HeadquarterMobile ||
				itemgroup == TypeManager.ItemGroup.DefensiveBuilding)
			{
				var loadBuilding = baseBuildings.Facilitys.FirstOrDefault(c => c.Id == build.Id);
				if (loadBuilding == null)
				{
					build.Position = _islands.GetRandomPosition(build.Type, new Point(25, 25));
					baseBuildings.Facilitys.Add(build);
					var size = NetworkDataAcquisition.BuildingsConfigs[build.Type].Size;
					for (var y = 0; y < size; y++)
					{
						for (var x = 0; x < size; x++)
						{
							try
							{
								// The island table is 50 cells wide, row-major. A size-2 building
								// at (10, 4) marks cells 210, 211, 260 and 261. Writes that fail
								// are dropped by the empty catch.
								_islands._islandTable[build.Position.X + x + build.Position.Y * 50 + y * 50] = 1;
							}
							catch
							{
							}

						}
					}
					UpdateStringList.Add(string.Format(DDayLocalization.GetString("New defenses: {0}!"), DDayLocalization.GetString(NetworkDataAcquisition.BuildingsConfigs[build.Type].Name)));
				}
				else if (build.Level > loadBuilding.Level)
				{
					loadBuilding.Level = build.Level;
					UpdateStringList.Add(string.Format(DDayLocalization.GetString("{0} upgraded to level {1}"), DDayLocalization.GetString(NetworkDataAcquisition.BuildingsConfigs[build.Type].Name), build.Level));
				}

			}
		}

		NetworkDataAcquisition.ShowUserJson.Buildings = baseBuildings;
	}

	/// <summary>
	/// Sends the combat id, deaths per landing craft, the win flag and plunder, then clears the
	/// cached gem technology info.
	/// </summary>
	public void SendEndCombatCommit()
	{
		OnlineActionHelper.EndIslandCombatRequest(CombatID, ArmyDeadByLandcraft, _result == GameServer.DDayCombatResult.Success, GlobalContext.Current.Plunder, null);
		GlobalContext.Current.IdolTechnologyInfos = null;
	}

	/// <summary>
	/// Started by a retreat: 20 s later it ends the battle as a failure if it has not already
	/// ended.
	/// </summary>
	IEnumerator ForceGameOver()
	{
		yield return new WaitForSeconds(20);
		if (!IsGameOver)
		{
			GameOver(false);
		}
	}

	IEnumerator YieldGameOver()
	{
		yield return new WaitForSeconds(1f);
		GameOver(false);
	}

    /// <summary>
    /// Makes ArmyGameOver act only on its first call.
    /// </summary>
    private bool _hasGameOver;
	/// <summary>
	/// The first call schedules a failure 1 s later through YieldGameOver; later calls do nothing.
	/// </summary>
	public void ArmyGameOver()
	{
        if (_hasGameOver) return;
        _hasGameOver = true;
		StartCoroutine(YieldGameOver());
	}

	/// <summary>
	/// Handles a tap after the battle is ready and before it ends. It raycasts everything under the
	/// finger. With a weapon selected, a valid island hit spends energy on a skill. With a craft
	/// selected, a start-point hit launches that craft. Other cases show a warning.
	/// </summary>
	private void Check(Vector3 fingerPos)
	{
		if(!BattleReady)
		{
			return;	
		}
		if (IsGameOver)
		{
			return;
		}
		RaycastHit[] hits;
		var ray = MainCamera.ScreenPointToRay(fingerPos);
		hits = Physics.RaycastAll(ray);
		if (hits != null && hits.Length > 0)
		{
			if (!IsArmyButton())
			{
				// With no matching hit, p is the default struct with a null collider, which the
				// next condition rejects. A CutCollider anywhere under the finger or an invalid
				// grid cell also rejects the tap.
				var p = hits.FirstOrDefault(h => h.collider.gameObject.name == "IslandCollider" || h.collider.gameObject.name.StartsWith("StartPoint"));
				var v3Height = GridCoordinate.Instance.GetGrid4World(p.point);
				if (p.collider != null && !hits.Any(array => array.collider.gameObject.name == "CutCollider") && GridCoordinate.Instance.ValidPoint(new Vector2(v3Height.x, v3Height.z)))
				{
					// A weapon fires only when its current cost fits TotalEnergy. Order: show the
					// ripple, deploy the skill, pay, raise the cost (3 with an increase of 2
					// becomes 5), update the label and the darkening, then start the fight.
					if (CurrentButton != null && TotalEnergy >= _differentButtonEnergyCost[CurrentButton])
					{
						if (GlobalContext.Current.ShowLeaderType == LeaderType.LeadWar)
						{
							// In the LeadWar guide the tap must also hit the object named
							// "1000022=1", or the tap is ignored.
							if(!hits.Any(array => array.collider.gameObject.name == "1000022=1"))
							{
								return;
							}
							GlobalContext.Current.GoonLeader();
						}
						
						EffectRipple.gameObject.SetActive(true);
						_effectRippleAnimation.ResetAnimation();
						EffectRipple.transform.parent = RootLayer.transform;
						EffectRipple.transform.position = p.point;
                        Debug.DrawLine(Camera.main.transform.position, p.point, Color.red,30.0f);
						BattleManager.Instance.DeploySkill(p.point, _differentButtonArmyType[CurrentButton]);

						TotalEnergy -= _differentButtonEnergyCost[CurrentButton];
						_differentButtonEnergyCost[CurrentButton] += _differentButtonEnergyIncrease[_differentButtonArmyType[CurrentButton]];

						_differentButtonEnergyCostLabel[CurrentButton].text = "" + _differentButtonEnergyCost[CurrentButton];
						UpdateEnergyInfo();
						fight();

					}
					else if (CurrentButton != null)
					{
						EnemyNotEnoughEffect();
					}
				}
				else if (CurrentButton != null)
				{
					if(GlobalContext.Current.LeaderStep==10 && GlobalContext.Current.currentLeader==LeaderType.LeadWar){
						// LeaderStep10 无视警告
					}else
					_warningMessage.NewMessage(DDayLocalization.GetString("Invalid location for weapon!"), false);
				}
			}
			else
			{
				// After a retreat no craft can be launched.
				if (_isBtnRetreatClicked) return;
				var p = hits.FirstOrDefault(h => h.collider.gameObject.name.StartsWith("StartPoint"));
				if (p.collider != null)
				{
					if (!hits.Any(array => array.collider.gameObject.name == "CutCollider"))
					{
						// Hoverboards cost 2 energy per troop, checked and paid before launch.
						// Other troops launch for free.
						var s = _battleShips.First(item => item.Button == CurrentButton);
						int cost = 0;
						if (s.ArmyType == (int)TypeManager.Army.HoverBoard)
						{
							cost = s.ArmyCount*2;
							if(cost>TotalEnergy)
							{
								EnemyNotEnoughEffect();
								return;
							}
							TotalEnergy -= cost;
							UpdateEnergyInfo();
						}
						
						//出动部队＋1
						ArmyDeployedCount[s.ArmyType] += Convert.ToByte(s.ArmyCount);
						// Records the whole craft's load as launched for its type. The death
						// handlers compare this count after a retreat.
						EffectRipple.gameObject.SetActive(true);
						_effectRippleAnimation.ResetAnimation();
	                  EffectRipple.transform.parent = p.collider.gameObject.transform;
	                  EffectRipple.transform.position = p.point;
	                  fight();
						// The craft's position in _battleShips is what DeployTroop receives.
						var index = -1;
						var battleship = _battleShips.First(ship => ship.Button == CurrentButton);
	                  for (int i = 0; i < _battleShips.Count; i++)
	                  {
	                      if (battleship == _battleShips[i])
	                      {
							  index = i;
							  break;	  
	                      }
	                  }
						BattleManager.Instance.DeployTroop(p.collider.gameObject.transform.name, p.point, index);
						
						// Once every craft has launched, the shore markers become transparent and
						// stop pulsing.
						if (_battleShips.All(ship => ship.IsLanched))
						{
							_isLaunchShip = true;
							foreach (SpriteRenderer sr in _sandEdgeRenderer)
							{
								sr.color = new Color(1, 1, 1, 0);
							}
						}

						
						return;
					}
				}
				
				// Reached when no start point was hit or a CutCollider covered it. Guide step 15
				// suppresses the warning.
				if (CurrentButton != null)
				{
					if (GlobalContext.Current.LeaderStep == 15 && GlobalContext.Current.currentLeader == LeaderType.LeadWar)
					{
						// LeaderStep15 无视警告
					}else
					 _warningMessage.NewMessage(DDayLocalization.GetString("Invalid location! Tap on the shore"), false);
				}	
			}
		}
		else if (CurrentButton != null)//非法位置提示
		{
            // Nothing was hit at all: the warning depends on whether a weapon or a craft is
            // selected.
            if (!IsArmyButton())
            {
                _warningMessage.NewMessage(DDayLocalization.GetString("Invalid location for weapon!"), false);
            }
            else
            {
				if (GlobalContext.Current.LeaderStep == 15 && GlobalContext.Current.currentLeader == LeaderType.LeadWar)
				{
					// LeaderStep15 无视警告
					
				}else
                _warningMessage.NewMessage(DDayLocalization.GetString("Invalid location! Tap on the shore"), false);
            }
		}
	}

	/// <summary>
	/// Pulses whichever energy panel is visible from 1.2 scale back down, and plays the warning
	/// sound.
	/// </summary>
	private void EnemyNotEnoughEffect()
	{
		if(TotalEnergyBackground[0].gameObject.activeSelf)
			iTween.ScaleFrom(TotalEnergyBackground[0].gameObject, Vector3.one * 1.2f, 0.2f);
		else
			iTween.ScaleFrom(TotalEnergyBackground[1].gameObject, Vector3.one * 1.2f, 0.2f);
		AudioManager.Current.PlaySound("Audio/AttackScene/WarningTip",false, true);
	}

	/// <summary>
	/// Weapons costing more than TotalEnergy turn black, and affordable ones turn white. Unlaunched
	/// hoverboard craft whose cost of 2 per troop exceeds the energy darken their background, icon
	/// and child 2. Other craft cost nothing and are left alone.
	/// </summary>
	private void UpdateEnergyInfo()
	{
		foreach (var item in _differentButtonEnergyCost)
		{
			if (item.Value > TotalEnergy)
			{
				DifferentButtonIcon[item.Key].color = Color.black;
				_differentButtonEnergyLogo[item.Key].color = Color.black;
			}
			else
			{
				DifferentButtonIcon[item.Key].color = Color.white;
				_differentButtonEnergyLogo[item.Key].color = Color.white;
			}
		}

		foreach (var ship in _battleShips)
		{
			if (ship.IsLanched) continue;
			if (ship.ArmyType == (int)TypeManager.Army.HoverBoard)
			{
				if ( ship.ArmyCount * 2 > TotalEnergy)
				{
					ship.Button.GetComponent<Image>().color = Color.black;
					ship.Button.transform.GetChild(0).GetComponent<Image>().color = Color.black;
					ship.Button.transform.GetChild(2).GetComponent<Image>().color = Color.black;
				}
				else
				{
					ship.Button.GetComponent<Image>().color = Color.white;
					ship.Button.transform.GetChild(0).GetComponent<Image>().color = Color.white;
					ship.Button.transform.GetChild(2).GetComponent<Image>().color = Color.white;
				}
			}
		}
	}

	/// <summary>
	/// True when the selected button belongs to a landing craft; a weapon button gives false.
	/// </summary>
	private bool IsArmyButton()
	{
		foreach (var ship in _battleShips)
		{
			if (ship.Button == CurrentButton)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Subscribes to taps; OnDisable removes the subscription.
	/// </summary>
	private void OnEnable()
	{
		FingerGestures.OnFingerTap += FingerGestures_OnFingerTap;
	}

	/// <summary>
	/// Taps are ignored in replay, after the game ends, in the detect and resource subclasses,
	/// before the camera exists and during the attack animation. In the LeadWar guide the UI check
	/// is skipped, so taps over guide UI still reach Check. Otherwise taps over the attack UI are
	/// dropped.
	/// </summary>
	private void FingerGestures_OnFingerTap(int fingerIndex, Vector2 fingerPos)
	{
		if (Islands.CurrentLanding == LandingType.Replay) return;
		if (IsGameOver) return;
		if (this is DetectScene || this is ResourceIslandScene || MainCamera == null || IsGameOver || GlobalContext.Current.ShowLeaderType == LeaderType.AttackAnimation) return;
		if (GlobalContext.Current.ShowLeaderType == LeaderType.LeadWar)
		{
			if (_leaderCanvas == null)
			{
				_leaderCanvas = GameObject.Find("LeaderCanvas(Clone)").GetComponent<Canvas>();
			}
		}
		else
		{
			if (IsPointerOverUIObject(AttackLayer, fingerPos))
			{
				return;
			}
		}
		
		Check(fingerPos);
	}

	/// <summary>
	/// Guide canvas, found by name on the first guide tap and cached.
	/// </summary>
	private Canvas _leaderCanvas;
	

	/// <summary>
	/// Unsubscribes events, then destroys trees, facilities, the headquarters, troops and army
	/// buttons, unloads the army icons and nulls the shared lists. Each loop steps its index back
	/// after RemoveAt so the next element is not skipped. Null entries are stepped over and left in
	/// the list.
	/// </summary>
	private void OnDisable()
	{
		FingerGestures.OnFingerTap -= FingerGestures_OnFingerTap;
		if (_warShipBehavior != null)
		{
			if (_warShipBehavior.IsLandShakingEvent != null)
			{
				_warShipBehavior.IsLandShakingEvent -= IsLandShakingEvent;
			}
		}
		
		for (int index = 0; TreesToRevert!=null && index < TreesToRevert.Count; index++)
		{
			if(TreesToRevert[index]!=null)
			{
				Destroy(TreesToRevert[index].gameObject);
				TreesToRevert[index] = null;
				TreesToRevert.RemoveAt(index);
				index--;
			}
		}
		for (int index = 0; _allFacilities!=null && index < _allFacilities.Count; index++)
		{
			if (_allFacilities[index] != null)
			{
				Destroy(_allFacilities[index].gameObject);
				_allFacilities[index] = null;
				_allFacilities.RemoveAt(index);
				index--;
			}
		}

		if (_baseBahavior != null)
		{
			Destroy(_baseBahavior.gameObject);
		}
		_baseBahavior = null;
		for (int index = 0;PublicData.Armys!=null && index < PublicData.Armys.Count; index++)
		{
			if (PublicData.Armys[index] != null)
			{
				Destroy(PublicData.Armys[index].gameObject);
				PublicData.Armys[index] = null;
				PublicData.Armys.RemoveAt(index);
				index--;
			}
		}

		PublicData.Armys = null;
		for (int index = 0; PublicData.Facilitys!=null && index < PublicData.Facilitys.Count; index++)
		{
			if (PublicData.Facilitys[index] != null) {
				Destroy(PublicData.Facilitys[index].gameObject);
				PublicData.Facilitys[index] = null;
				PublicData.Facilitys.RemoveAt(index);
				index--;
			}
		}
		PublicData.Facilitys = null;
		for (int index = 0; ArmyButtons!=null && index < ArmyButtons.Count; index++)
		{
			if (ArmyButtons[index] != null)
			{
				Destroy(ArmyButtons[index].gameObject);
				ArmyButtons[index] = null;
				ArmyButtons.RemoveAt(index);
				index--;
			}
		}
		ArmyButtons = null;

		for (int index = 0; ArmyIcons!=null && index < ArmyIcons.Count; index++)
		{
			if (ArmyIcons[index] != null)
			{
				Resources.UnloadAsset(ArmyIcons[index]);
				ArmyIcons[index] = null;
				ArmyIcons.RemoveAt(index);
				index--;
			}
		}
		ArmyIcons = null;

		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Raycasts the canvas's GraphicRaycaster at the tap point. Any UI hit counts as over UI unless
	/// one of the hits is the timer or a name text, so taps over those labels still reach the
	/// island.
	/// </summary>
	private bool IsPointerOverUIObject(Canvas canvas, Vector2 screenPosition)
	{
		PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
		eventDataCurrentPosition.position = screenPosition;
		GraphicRaycaster uiRaycaster = canvas.gameObject.GetComponent<GraphicRaycaster>();
		List<RaycastResult> results = new List<RaycastResult>();
		uiRaycaster.Raycast(eventDataCurrentPosition, results);
		
		if (results.Any(r => r.gameObject == TipTime.gameObject || r.gameObject == TipText.gameObject || r.gameObject == LevelText.gameObject || r.gameObject == NPCName.gameObject || r.gameObject == UserName.gameObject))
		{
			return false;
		}

		return results.Count > 0;
	}

	/// <summary>
	/// Normal tip text colour, restored when the warning blink turns off.
	/// </summary>
	private Color _tipTextColor = new Color(245 / 255.0f, 188 / 255.0f, 242 / 255.0f);
	private int _tipTimeColorIndex;
	/// <summary>
	/// Toggles the tip and timer between red and their normal colours on each call.
	/// </summary>
	private void ChangeTipTimeColor()
	{
		if (_tipTimeColorIndex == 0)
		{
			TipText.color = Color.red;
			TipTime.color = Color.red;
			_tipTimeColorIndex = 1;
		}
		else
		{
			TipText.color = _tipTextColor;
			TipTime.color = Color.white;
			_tipTimeColorIndex = 0;
		}
	}

	/// <summary>
	/// 改变当前选中按钮
	/// </summary>
	/// <param name="o">Game Object.</param>
	private void ChangeCurrentButton(GameObject o)
	{
		// Selecting a craft button works only while that craft has not launched: it hides the
		// island collider and shows the shore markers. Guide step 6 continues even for a launched
		// craft. Any other button is a weapon: it shows the island collider as the target area and
		// hides the markers, and guide step 4 continues.
		foreach (var ship in _battleShips)
		{
			if (ship.Button == o)
			{
				if (!ship.IsLanched)
				{
					CurrentButton = o;
					if (_islandCollider.renderer != null)
					{
						_islandCollider.renderer.enabled = false;
					}
					_isShowSandEdge = true;
					foreach (SpriteRenderer sr in _sandEdgeRenderer)
					{
						sr.enabled = true;
					}
				}
				if (GlobalContext.Current.ShowLeaderType == LeaderType.LeadWar && GlobalContext.Current.GetLeaderStep() == 6)
				{
					GlobalContext.Current.GoonLeader();
				}
				return;
			}
		}
		CurrentButton = o;

		if (_islandCollider.renderer != null)
		{
			_islandCollider.renderer.enabled = true;
		}
		_isShowSandEdge = false;
		foreach (SpriteRenderer sr in _sandEdgeRenderer)
		{
			sr.enabled = false;
		}

		if (GlobalContext.Current.ShowLeaderType == LeaderType.LeadWar && GlobalContext.Current.GetLeaderStep() == 4)
		{
			GlobalContext.Current.GoonLeader();
		}
	}

	/// <summary>
	/// Records the retreat command at the current frame so a replay repeats it, flags
	/// BattleManager, then runs the shared retreat.
	/// </summary>
	private void Btn_Retreat_ClickHandler()
	{
		ReplayRecord.Instance.RecordAndApply(new BattleCommond.BattleRetreat(), FrameManager.Instance.FrameSinceBattleStartUp);
		BattleManager.Instance.isRetreat = true;
		
		OnBtnBattleRetreat();
		
	}
	
	/// <summary>
	/// Disables the button, flags the retreat, starts the fight if needed and pins war time to the
	/// end. With no live troops the retreat sound plays and then the battle ends. Otherwise troops
	/// retreat and the death handlers end the battle once all launched troops are dead.
	/// ForceGameOver ends it after 20 s regardless.
	/// </summary>
	public void OnBtnBattleRetreat()
	{
		AudioManager.Current.StopAudio("BackgroundMusic");
		AudioManager.Current.StopAudio("Fire_HeavyGunSoldier");
		
		BtnRetreat.interactable = false;
		_isBtnRetreatClicked = true;
		fight();
		PublicData.WarTime = _totalWarTime;
		if (BattleManager.Instance.DeployTroops.Where(c => !c.IsDead).Count() <= 0)
		{
			AudioManager.Current.PlaySound("Audio/AttackScene/Retreat", () =>
				{
					GameOver(false);
				},false,false);
		}
		else
		{
			AudioManager.Current.PlayMusic("Audio/AttackScene/Retreat",false);
			BattleManager.Instance.TroopRetreat();
		}
		StartCoroutine(ForceGameOver());
	}

	/// <summary>
	/// Unsubscribes from the dead facility. In an attack, the first death since the last award
	/// flies the energy icon to the visible panel. Every death is counted for UpdateEnergy. A
	/// headquarters death, or all facilities dead, wins the battle. Otherwise the headquarters
	/// loses the per-facility drain.
	/// </summary>
	protected void Facility_DeadEventHandler(object sender, EventArgs e)
	{
		var facilityBehavior = sender as FacilityBehavior;
		facilityBehavior.DeadEvent -= Facility_DeadEventHandler;
		if (deadfacility == 0 && BattleManager.Instance.mode == LandingType.Attack)
		{
			AudioManager.Current.PlaySound("Audio/AttackScene/EnergyCollected",false,true);
			if (TotalEnergyBackground[0].gameObject.activeSelf)
				UpdateEnergyEffect(Camera.main.WorldToScreenPoint(facilityBehavior.transform.position), TotalEnergyBackground[0].transform.position);
			else
				UpdateEnergyEffect(Camera.main.WorldToScreenPoint(facilityBehavior.transform.position), TotalEnergyBackground[1].transform.position);
		}
		deadfacility++;
		
		if (facilityBehavior.CoreData.Type == (int)TypeManager.FacilityType.Headquarters ||facilityBehavior.CoreData.Type ==(int)BuildingType.HeadquarterMobile || _allFacilities.All(f => f.IsDead))//allDestroyed
		{
			GameOver(true);
		}
		else if (_baseBahavior != null)
		{
			_baseBahavior.Hurt(_baseHPBeSubtractPerFacility);

			//sub headquarter 's hp 
		}

		if (facilityBehavior.IsLandShakingEvent != null)
		{
            facilityBehavior.IsLandShakingEvent -= IsLandShakingEvent;
		}
	}
	/// <summary>
	/// iTween moves the icon over 0.7 s and then calls UpdateEnergy by name on this object.
	/// </summary>
	private void UpdateEnergyEffect(Vector3 baseposition, Vector3 targetposition)
	{
		EnergyIcon.transform.position = baseposition;
		EnergyIcon.SetActive(true);
		iTween.MoveTo(EnergyIcon, iTween.Hash("position", targetposition, "time", 0.7f, "easetype", iTween.EaseType.linear, "oncomplete", "UpdateEnergy", "oncompletetarget", gameObject));
	}

	private void UpdateEnergy()
	{
		// Every facility destroyed during the flight counts: 2 deaths give 6 energy.
		TotalEnergy += 3 * deadfacility;
		
		UpdateEnergyInfo();
		EnergyIcon.SetActive(false);
		deadfacility = 0;
	}

	//ArmyDead -> Army_DeadEventHandler
	public void Army_DeadEventHandler(object sender, ArmyDeadEventArgs args)
	{
		// Outside the attack animation and replay, it lowers the stored troops for the craft and
		// refreshes its label. It then counts the death by type.
		var armyBehavior = args.ArmyBehavior;
		armyBehavior.ArmyDeadEvent -= Army_DeadEventHandler;
		
		if(GlobalContext.Current.ShowLeaderType != LeaderType.AttackAnimation && Islands.CurrentLanding!=LandingType.Replay)
		{
			var index = args.ArmyBehavior.BattleShip.Ship.Properties.LandingCraftIndex;
            NetworkDataAcquisition.LogonUserJson.Troops.Reduce(index, 1);
			var landingcraftCountLabel = _differentArmyCountLabel[index];
			landingcraftCountLabel.text = "x" +  NetworkDataAcquisition.LogonUserJson.Troops.AvailableTroops[index].Amount;
		}
		ArmyDeadCount[armyBehavior.ArmyType]++;
		
		//当前点击了撤退，检查是否全灭
		if (_isBtnRetreatClicked)
		{
			// After a retreat, the battle ends once every type with launched troops has at least
			// as many deaths as launches. A second GameOver call afterwards only stops audio.
			bool flag = true;

			foreach (var key in ArmyDeployedCount.Keys)
			{
				if (ArmyDeployedCount[key] > 0 && ArmyDeadCount[key] < ArmyDeployedCount[key])
				{
					flag = false;
					break;
				}

			}

			if (flag)
			{
				GameOver(false);
			}
		}

		// The last troop dying also ends the battle as a failure.
		TotalArmyCount--;
		if (TotalArmyCount == 0)
		{
			GameOver(false);
		}
	}
	
	/// <summary>
	/// Same bookkeeping as Army_DeadEventHandler, with a per-craft death counter added. The retreat
	/// wipe check is skipped in replay.
	/// </summary>
	public void Troop_DeadEventHandler(object sender, TroopDeadEventArgs args)
	{
		var troop = args.TroopProperties;
		
		if(GlobalContext.Current.ShowLeaderType != LeaderType.AttackAnimation && Islands.CurrentLanding!=LandingType.Replay)
		{
			NetworkDataAcquisition.LogonUserJson.Troops.Reduce(troop.landingIndex, 1);
			var landingcraftCountLabel = _differentArmyCountLabel[troop.landingIndex];
			landingcraftCountLabel.text = "x" +  NetworkDataAcquisition.LogonUserJson.Troops.AvailableTroops[troop.landingIndex].Amount;
		}
		ArmyDeadCount[troop.Type]++;

		// The key uses the one-based index: landingIndex 0 gives "LandingCraft#1".
		var indexKey = "LandingCraft#" + (troop.landingIndex + 1);
		if(ArmyDeadByLandcraft.ContainsKey(indexKey))
		{
			ArmyDeadByLandcraft[indexKey]++;
		}
		else
			ArmyDeadByLandcraft.Add(indexKey, 1);
		
		//当前点击了撤退，检查是否全灭
		if (_isBtnRetreatClicked&& BattleManager.Instance.mode!=LandingType.Replay)
		{
			var flag = true;
			
			foreach (var key in ArmyDeployedCount.Keys)
			{
				if (ArmyDeployedCount[key] > 0 && ArmyDeadCount[key] < ArmyDeployedCount[key])
				{
					flag = false;
					break;
				}
				
			}
			if (flag)
			{
				GameOver(false);
			}
		}
		
		TotalArmyCount--;
		if (TotalArmyCount == 0)
		{
			GameOver(false);
		}
	}

	/// <summary>
	/// Adds a CamerShaking component to the island root on first use, then turns shaking on.
	/// </summary>
	public void IsLandShakingEvent(object sender, EventArgs e)
	{
		if (MainBody == null) return;
		if (MainBody.GetComponent<CamerShaking>() == null)
		{
			var shaking = MainBody.AddComponent<CamerShaking>();
			shaking.Shaking = true;
		}
		else
		{
			MainBody.GetComponent<CamerShaking>().Shaking = true;
		}
	}
	/// <summary>
	/// Restarts timing for a replay. The total is the recorded end minus start plus the facility
	/// explosion time: 100 s to 250 s plus 2 s gives 152 s. It records the begin command with the
	/// seed at frame -1.
	/// </summary>
	public void ReplayStart(int randSeed)
	{
		IsReplayStart = true;
		PublicData.BaseTime = FrameManager.Instance.TimeSinceBattleStartUp;
		_totalWarTime = BattleManager.Instance.replayData.endTime - BattleManager.Instance.replayData.startTime + BattleManager.Instance.replayData.facilityBombTime;
		FrameManager.Instance.StartBattle();
		ReplayRecord.Instance.RecordAndApply(new BattleCommond.BeginBattle() {randSeed = randSeed}, -1);
	}

	/// <summary>
	/// Forwards a craft launch to LandingBehavior.
	/// </summary>
	public void DeployTroop(GameObject obj, Vector3 point, int index)
	{
		LandingBehavior.Launch(obj, point, index);
	}

    /// <summary>
    /// Forwards a weapon launch to the warship behaviour.
    /// </summary>
    public void DeploySkill(Vector3 point, int index)
    {
        _warShipBehavior.Launch(point, index);
    }

	/// <summary>
	/// Loot totals. AddFacility builds them from the loot array, GameOver adds plunder, and they
	/// are passed to the game-over panel.
	/// </summary>
	public class Reward
	{
		public int Medal { get; set; }
		public int Gold { get; set; }
		public int Wood { get; set; }
		public int Stone { get; set; }
		public int Iron { get; set; }
		public int BonusGold { get; set; }
		public int BonusWood { get; set; }
		public int BonusStone { get; set; }
		public int BonusIron { get; set; }
		public int BonusMedal { get; set; }
		public FragmentType FragmentType { get; set; }
		public Dictionary<FragmentSize, int> FragmentCount { get; set; }
	}

}
