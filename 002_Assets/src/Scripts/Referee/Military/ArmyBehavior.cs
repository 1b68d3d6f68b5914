/*
 * Simulates one soldier that lands from a battle ship and fights on the island. Load must run once
 * AttackScene and BattleShip are set, and in live play once TroopsConfig, TotalHP and level are
 * set too, because it builds the stats, a round-robin bullet pool and a disabled NavMeshAgent from
 * them. StartLanding then walks the soldier from the ship toward the flag or an active flare.
 * FrameUpdate advances each tick through tree fading, heal and smoke zones, burning, stun,
 * walking, medic following, firing and, in replay, recorded actions. Two static lists shared by
 * every instance pair medics with injured soldiers through DeployMedic.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System;


/// <summary>
/// Every time step below uses FrameManager.Instance.DeltaTime inside the FrameUpdate override, so
/// the soldier advances on the frame manager's clock. In replay mode the soldier's own decisions
/// are replaced by actions read from recorded data, while live mode logs init info, hurts and
/// deaths so a replay can rebuild them.
/// </summary>
public class ArmyBehavior : FrameBehaviour
{
    #region Const

    /// <summary>
    /// Keys the replay lookups and log entries. In live play Load overwrites it with the
    /// GameObject's name, so in replay it must already hold the recorded name before Load runs.
    /// </summary>
    [HideInInspector]
    public string ID;
    /// <summary>
    /// Compared against ArmyEnum values throughout to pick the bullet type, pool size and landing
    /// audio, and to choose whole behaviour branches such as Medic and Aborigines. It also indexes
    /// the logged-in user's ArmoryTechnologies when Load records the level.
    /// </summary>
    [HideInInspector]
    public int ArmyType;
    /// <summary>
    /// Read only in live play: Load takes movement speed, attack speed and attack range from it,
    /// and GetArmoryTech indexes its Levels list.
    /// </summary>
    [HideInInspector]
    public TroopsConfig TroopsConfig;
    /// <summary>
    /// Set by Dead; most entry points return at once when it is true.
    /// </summary>
    public bool IsDead;

    /// <summary>
    /// Numeric id used with BattleManager.SetArmyReachFlag and, joined to ArmyType as "type_id", as
    /// the key of every replay path record.
    /// </summary>
    public int id;

    /// <summary>
    /// Maximum HP. Live play must set it before Load, which copies it into the current HP and the
    /// logged init info; replay overwrites it from the record. AddHP clamps healing to it, and a
    /// soldier counts as injured while below it.
    /// </summary>
    public float TotalHP;
    /// <summary>
    /// Damage handed to each live bullet. Attack passes it negated for medics, and replay bullets
    /// are fired without it.
    /// </summary>
    public float DamagePerShoot;

    #endregion

    #region Replay

    /// <summary>
    /// In replay Load fetches it by ID; in live play Load builds it from this soldier's stats and
    /// logs it through PublicData.
    /// </summary>
    [HideInInspector]
    public ArmyBattleInitInfoJason ReplayInitInfoData;
    /// <summary>
    /// Recorded actions ordered by time; FrameUpdate applies and removes at most the front one per
    /// tick once PublicData.WarTime reaches its time.
    /// </summary>
    [HideInInspector]
    public ArmyBattleProcessJason ReplayProcessData;

    #endregion

    /// <summary>
    /// When the landing type is Replay and the flag has not been reached yet, each path decision
    /// first snaps the soldier to this position.
    /// </summary>
    public Vector3 reachFlagPosition;
    /// <summary>
    /// Raised from Dead with this soldier as the argument, once per call.
    /// </summary>
    public event EventHandler<ArmyDeadEventArgs> ArmyDeadEvent;

    #region Move
    /// <summary>
    /// Replay-only path cache: FindPath clears it and fills it either with the single recorded
    /// target or with a path from FishPathFinder.
    /// </summary>
    private List<Vector3> _targetPositions;
    /// <summary>
    /// Current waypoint. While the agent is enabled and the soldier is not retreating, FrameUpdate
    /// resets the agent's destination to it whenever they differ, so assigning it is enough to
    /// redirect movement.
    /// </summary>
    public Vector3 _next = new Vector3();
    private Vector3 lastNext;
    /// <summary>
    /// Walk direction, normally normalized. A zero vector means the soldier has no route:
    /// AtDestination sets it on arrival, and the Walk branch of FrameUpdate answers it by calling
    /// FindPath.
    /// </summary>
    public Vector3 _dir = new Vector3();
    /// <summary>
    /// Becomes true once the soldier is put ashore; Move and Continue2Move act fully only after it,
    /// and the hit logic ignores soldiers still on board.
    /// </summary>
    private bool _isLandBoat;
    /// <summary>
    /// Starts true; while it is true, FindPath aims _next at the chosen open spot and turns the
    /// walk animation toward it.
    /// </summary>
    private bool landingStep = true;
    /// <summary>
    /// Guards the one-time report to BattleManager.SetArmyReachFlag: each path decision reports the
    /// current position only while this is false, then sets it true.
    /// </summary>
    public bool IsReachFlag;
    /// <summary>
    /// Waypoint queue whose head is the current _next. AtDestination and the stall handler in
    /// FrameUpdate drop the head and move on while more than one entry remains; CalcPath and the
    /// approach detour refill it.
    /// </summary>
    private List<Vector3> _positions = new List<Vector3>();
    #endregion

    #region Attack

    /// <summary>
    /// True while the soldier is on board: initially and again after RetreatOver. StartLanding
    /// clears it. Dead and RetreatOver end the army's game only when every soldier is dead or back
    /// in position.
    /// </summary>
    private bool _inPosition = true;
    /// <summary>
    /// A soldier is a valid target only after its ship is launched, while off the ship, alive and
    /// outside every smoke screen.
    /// </summary>
    public bool CanBeAttack
    {
        get
        {
            return BattleShip.IsLanched && !_inPosition && !IsDead && !IsInSmoke;
        }
    }
    /// <summary>
    /// Recomputed each FrameUpdate from the active SmokeScreen weapons; while true, CanBeAttack is
    /// false and this soldier's own fire timer is held.
    /// </summary>
    public bool IsInSmoke
    {
        get;
        set;
    }
    /// <summary>
    /// Seconds accumulated toward the next shot; firing subtracts the interval, so any leftover
    /// carries into the next cycle.
    /// </summary>
    private float _fireTime;
    /// <summary>
    /// Seconds between shots, copied from TroopsConfig.AttackSpeed in live play.
    /// </summary>
    private float _fireInterval;
    /// <summary>
    /// Index of the next pooled bullet; Attack wraps it to zero after the last one.
    /// </summary>
    private int _bulletIndex;
    /// <summary>
    /// Bullet pool built by Load and reused round-robin by Attack.
    /// </summary>
    private List<ArmyBulletBehavior> _bullets;
    /// <summary>
    /// Facility this soldier walks to or shoots at. Move(Vector3) and Retreat clear it, and the
    /// non-medic attack code reads it without a null check.
    /// </summary>
    protected FacilityBehavior _targetObject;
    /// <summary>
    /// For a medic, the soldier it heals or follows; DeployMedic, FollowNearestArmy and the Medic
    /// AI block in FrameUpdate set and clear it.
    /// </summary>
    private ArmyBehavior _targetArmy = null;
    protected Vector3 _targetPosition;
    /// <summary>
    /// True until the first shot at the current target; it lets rocket gunners and Shermans open
    /// fire after one second instead of the full interval. Picking a new target or losing the old
    /// one sets it again.
    /// </summary>
    private bool _isFirstShoot = true;

    #endregion

    #region  Property

    /// <summary>
    /// Current HP. Hurt lowers it, AddHP raises it up to TotalHP, and the medic code compares it
    /// against TotalHP to decide who still needs healing.
    /// </summary>
    private float _currentHP;
    /// <summary>
    /// Live play scales TroopsConfig.MovementSpeed by 0.01, so 150 becomes 1.5 units per second;
    /// Retreat raises it to 3.2. It is also the speed restored to the agent when a stun ends.
    /// </summary>
    private float _moveSpeed;
    /// <summary>
    /// Live play scales TroopsConfig.AttackRange by 0.01, so 250 gives a reach of 2.5 units, which
    /// the hit logic adds to half the building size.
    /// </summary>
    private float _attackRange;
    /// <summary>
    /// HP an Aborigines soldier heals on each of its own shots, taken from the current tech level.
    /// </summary>
    private float _hpRecovery;
    /// <summary>
    /// One-based tech level: GetArmoryTech reads TroopsConfig.Levels at level - 1, so it must lie
    /// between 1 and the number of levels.
    /// </summary>
    public int level;

    #endregion

    /// <summary>
    /// True while the soldier walks toward a flare or toward a ground point from Move(Vector3). The
    /// hit logic is skipped while it is set, and FrameUpdate clears it and calls FindPath once no
    /// flare flash is in use.
    /// </summary>
    private bool _isGuiding;

    #region InitInformation

    private Vector3 _initPositionInAttackScene;
    /// <summary>
    /// Local position of the ship's spot, recorded at landing; Retreat and the retreat stall
    /// handler send the agent back here.
    /// </summary>
    private Vector3 _initPositionInBoat;
    private Vector3 _initPositionOfLandingPoint;

    #endregion

    /// <summary>
    /// Sprite component fetched in Load; every facing and state change goes through its
    /// ArmyAnimation.
    /// </summary>
    public ArmySprite _armySprite;

    #region Path

    /// <summary>
    /// Added in Load with radius 0.1 and rotation updates off, since facing is drawn by the sprite
    /// animation; path code enables it and sets its destination.
    /// </summary>
    private NavMeshAgent _agent;
    private NavMeshObstacle _ob;

    #endregion

    #region Shaders
    /// <summary>
    /// Movement state. The FrameUpdate switch acts on Walk only; Attack is handled in the Soldier
    /// AI and hit blocks, and Stand leaves the soldier idle.
    /// </summary>
    private ArmyAnimation.State _state;
    #endregion

    /// <summary>
    /// Scene this soldier belongs to; Load and StartLanding parent the soldier and its bullets
    /// under its RootLayer, so it must be assigned before Load.
    /// </summary>
    public AttackScene AttackScene
    {
        get;
        set;
    }
    /// <summary>
    /// Ship that carries this soldier. Load and StartLanding read its Ship and Flag transforms,
    /// CanBeAttack reads its launch state, and crowd counting compares its ArmyType.
    /// </summary>
    public LandingBehavior.BattleShip BattleShip
    {
        get;
        set;
    }
    /// <summary>
    /// Trees this soldier counted as hiding on its last raycast; each entry holds one increment in
    /// AttackScene.TreesShouldHide that the next check takes back.
    /// </summary>
    private List<InteractController> _trees;
    /// <summary>
    /// Landing clips keyed by ArmyType; StartLanding plays one at random when sound is on. Types
    /// missing from this table land silently.
    /// </summary>
    private static Dictionary<int, List<string>> _landingAudios = new Dictionary<int, List<string>>
    {
        //Army
        {2000001,new List<string> { "Audio/AttackScene/Army/Landing/FootSoldier1",
                                    "Audio/AttackScene/Army/Landing/FootSoldier2",
                                    "Audio/AttackScene/Army/Landing/FootSoldier3",
                                    "Audio/AttackScene/Army/Landing/FootSoldier4" }},

        {2000002,new List<string> { "Audio/AttackScene/Army/Landing/HeavyGunSoldier1",
                                    "Audio/AttackScene/Army/Landing/HeavyGunSoldier2",
                                    "Audio/AttackScene/Army/Landing/HeavyGunSoldier3",
                                    "Audio/AttackScene/Army/Landing/HeavyGunSoldier4" }},

        {2000003,new List<string> { "Audio/AttackScene/Army/Landing/RocketGunSoldier1",
                                    "Audio/AttackScene/Army/Landing/RocketGunSoldier2",
                                    "Audio/AttackScene/Army/Landing/RocketGunSoldier3",
                                    "Audio/AttackScene/Army/Landing/RocketGunSoldier4" }},

        {2000004,new List<string> { "Audio/AttackScene/Army/Landing/AboriginesSoldier1",
                                    "Audio/AttackScene/Army/Landing/AboriginesSoldier2",
                                    "Audio/AttackScene/Army/Landing/AboriginesSoldier3",
                                    "Audio/AttackScene/Army/Landing/AboriginesSoldier4" }},

        {2000006,new List<string> { "Audio/AttackScene/Army/Landing/FootSoldier1",
                                    "Audio/AttackScene/Army/Landing/FootSoldier2",
                                    "Audio/AttackScene/Army/Landing/FootSoldier3",
                                    "Audio/AttackScene/Army/Landing/FootSoldier4" }},
    };
    #region Medic
    private bool _isBesideTarget;
    /// <summary>
    /// Spot this Aborigines soldier claimed around its building; other soldiers skip any ring point
    /// within 0.1 units of a spot claimed by a soldier already beside the target.
    /// </summary>
    private Vector3 _besidePosition;
    /// <summary>
    /// Distance at which a walking medic stops near its target: a random 2 to 3 units when
    /// following, and 3 when DeployMedic assigns a patient.
    /// </summary>
    private float _medicRemainningDistance;
    /// <summary>
    /// Medics assigned to this soldier. DeployMedic trims it to one entry, and it is cleared when
    /// the soldier is fully healed or dies.
    /// </summary>
    private List<ArmyBehavior> _medicSoldiersWhoIsCuringMe;
    /// <summary>
    /// Shared by every instance: StartLanding adds each landing medic, Hurt removes a medic once it
    /// dies, and GameOver empties it.
    /// </summary>
    public static List<ArmyBehavior> _allMedicSoldiers = new List<ArmyBehavior>();
    /// <summary>
    /// Shared by every instance: Hurt adds a soldier when it drops below TotalHP, and the soldier
    /// is removed on full heal or death; DeployMedic orders it by current HP.
    /// </summary>
    public static List<ArmyBehavior> _injuredSoldiers = new List<ArmyBehavior>();
    #endregion
    #region Hurt
    /// <summary>
    /// Transform cached in Load; everything after Load reads it.
    /// </summary>
    public Transform mTransform;
    /// <summary>
    /// Tower whose fire keeps burning this soldier. When it dies or the soldier leaves its
    /// RangeEnd, FrameUpdate re-burns with no immediate damage and no tower, which restarts the
    /// five-second timer and drops the link.
    /// </summary>
    private DefenseFacilityBehavior _facilityBehavior;
    /// <summary>
    /// While true, FrameUpdate counts _burningTime down from 5 seconds and applies _subDamage over
    /// that span.
    /// </summary>
    private bool _isBurning;
    private float _burningTime;
    private float _subDamage;
    private GameObject _fireeffect;
    #endregion

    #region pathfinding
    /// <summary>
    /// Consecutive ticks the agent moved slower than 0.1 units per second; at 5 the stall handler
    /// shifts the waypoint.
    /// </summary>
    private int _agentZeroVelocityCount = 0;

    #endregion
    /// <summary>
    /// Either 0 or 1 and subtracted from the attack reach, so when more than 24 soldiers of one
    /// type crowd a target, some stop a unit further out.
    /// </summary>
    private int _attackRangeOffset = 0;
    /// <summary>
    /// Set once the approach detour for the current target has been planned, so it is not planned
    /// again until a new target or a Move call clears it.
    /// </summary>
    private bool _isSetAttackAngle;
    /// <summary>
    /// Last _next written to the replay path record; a new record is written only when _next
    /// changes.
    /// </summary>
    private Vector3 _prenext;
    private bool _isRetreat;
    private bool _isGameOver;
    /// <summary>
    /// Seconds until the next tree raycast; it resets to 1 after each check.
    /// </summary>
    private float checktreefade = 1f;
    /// <summary>
    /// Remaining re-path attempts toward the boat during retreat. It starts at 2 and is decremented
    /// before the test, so the third stalled attempt (value -1) disables the agent, as does any
    /// failed SetDestination.
    /// </summary>
    private int _checkstand = 2;
    /// <summary>
    /// Delay in seconds before the retreat stall checks begin, counted down once by FrameUpdate.
    /// </summary>
    private float _retreatchecktime = 1f;
    #region Invalid
    /// <summary>
    /// Stun state: while set, FrameUpdate only counts _invalidTime down and skips all later
    /// movement, AI, attack and replay handling.
    /// </summary>
    private bool _isInvalid;
    private float _invalidTime;
    private GameObject _blasteffect;
    /// <summary>
    /// Position saved when the stun effect starts; the shake coroutine jitters around it and
    /// Invalid(false) moves the soldier back to it.
    /// </summary>
    private Vector3 _originPosition;
    /// <summary>
    /// Pass counter of the shake coroutine, wrapped after 100.
    /// </summary>
    private int _repeatcount;
    #endregion

    #region Life Cycle

    /// <summary>
    /// Must run before StartLanding and FrameUpdate, which use the bullets, agent and sprite it
    /// sets up. In replay the HP and speed come from the record for ID; in live play it derives all
    /// stats from TroopsConfig and logs the init info.
    /// </summary>
    public void Load()
    {
        mTransform = transform;

        _targetPositions = new List<Vector3>();
        _armySprite = this.gameObject.GetComponent<ArmySprite>();
        _medicSoldiersWhoIsCuringMe = new List<ArmyBehavior>();

        // Only HP and speed are read from the record here; the fire interval, range, recovery and
        // initial state are set in the live branch only.
        if (PublicData.IsReplay)
        {
            ReplayInitInfoData = PublicData.GetArmyBattleInitInfoJason(ID);
            ReplayProcessData = PublicData.GetArmyBattleProcessJason(ID);

            TotalHP = _currentHP = ReplayInitInfoData.HP;
            _moveSpeed = ReplayInitInfoData.Speed;
        }
        else
        {

            ID = this.gameObject.name;
            ReplayInitInfoData = new ArmyBattleInitInfoJason();

            ReplayInitInfoData.HP = TotalHP;
            ReplayInitInfoData.ID = ID;
            // The recorded level is the logged-in user's armory level for this ArmyType, not the
            // level field that GetArmoryTech uses.
            ReplayInitInfoData.Level = NetworkDataAcquisition.LogonUserJson.ArmoryTechnologies[ArmyType].Level;
            ReplayInitInfoData.Speed = TroopsConfig.MovementSpeed;
            ReplayInitInfoData.Type = ArmyType;
          
            PublicData.LogBattleArmyInitInfo(ID, ReplayInitInfoData);
            
            _currentHP = TotalHP;
            _moveSpeed = TroopsConfig.MovementSpeed * 0.01f;
            _fireInterval = TroopsConfig.AttackSpeed;
            _attackRange = TroopsConfig.AttackRange * 0.01f;
            _hpRecovery = GetArmoryTech().HpHealedPerAttack;
            _state = ArmyAnimation.State.Stand;
        }

        _bullets = new List<ArmyBulletBehavior>();
        // Pool size is 3 bullets, or 20 for heavy gunners; Attack cycles through the pool, so each
        // bullet object is fired again after that many shots.
        int bulletCount = 3;
        if (ArmyType == (int)ArmyEnum.HeavyGunner)
        {
            bulletCount = 20;
        }
        for (int i = 0; i < bulletCount; i++)
        {
            string bulletPath = "Prefabs/Bullet/Bullet";

            // Rocket gunners and Shermans load the mortar prefab; every other type uses the plain
            // bullet.
            if (ArmyType == (int)ArmyEnum.RocketGunner || ArmyType == (int)ArmyEnum.Sherman)
            {
                bulletPath = "Prefabs/Bullet/BulletMortar";
            }

            GameObject bulletPref = (GameObject)Resources.Load(bulletPath);
            GameObject bullet = Instantiate(bulletPref, mTransform.localPosition, Quaternion.identity) as GameObject;
            // Bullets live under the scene's RootLayer, not under the soldier, so they do not move
            // with the soldier once fired.
            bullet.transform.parent = AttackScene.RootLayer.transform;
            bullet.name = gameObject.name + "_Bullet_" + i.ToString();
            //更改所有子对象的层级
            GameObject[] bulletAllChildrenObjs = GameObjectHelper.getChildAll(bullet);
            // Every child of the bullet takes the soldier's layer, so bullet and soldier share the
            // same layer.
            foreach (var childObj in bulletAllChildrenObjs)
            {
                childObj.gameObject.layer = gameObject.layer;
            }
            ArmyBulletBehavior armyBulletBehavior = AddBulletBehavior(bullet);
            if (ArmyType == (int)ArmyEnum.Medic)
            {
                armyBulletBehavior.Range = 2f;
            }
            _bullets.Add(armyBulletBehavior);
        }


        _agent = this.gameObject.AddComponent<NavMeshAgent>();
        _agent.radius = 0.1f;
        _agent.acceleration = 10;
        _agent.speed = _moveSpeed;
        // Left disabled until a path is first chosen; while disabled, the Walk branch of
        // FrameUpdate moves the transform directly along _dir.
        _agent.enabled = false;
        _agent.updateRotation = false;
        _ob = this.gameObject.AddComponent<NavMeshObstacle>();
        _ob.radius = 0.3f;
        _ob.height = 1;
        _ob.enabled = false;
        _trees = new List<InteractController>();
        _dir = new Vector3(0, 0, 1);
        // Initial facing is the ship's negative right axis, turned from world space into RootLayer
        // space before the stand animation uses it.
        Vector3 worldForward = BattleShip.Ship.transform.TransformDirection(-Vector3.right);
        Vector3 localForward = AttackScene.RootLayer.transform.InverseTransformDirection(worldForward);
        _armySprite.ArmyAnimation.Stand(localForward);
    }
    /// <summary>
    /// Chooses the bullet component by type: riflemen and heavy gunners get ShieldBulletBehavior,
    /// rocket gunners and Shermans ShermanBulletBehavior, medics MedicBulletBehavior, and any other
    /// type the base ArmyBulletBehavior.
    /// </summary>
    private ArmyBulletBehavior AddBulletBehavior(GameObject obj)
    {
        switch (ArmyType)
        {
            case (int)ArmyEnum.Rifleman:
            case (int)ArmyEnum.HeavyGunner:
                return obj.AddComponent<ShieldBulletBehavior>();
            case (int)ArmyEnum.RocketGunner:
            case (int)ArmyEnum.Sherman:
                return obj.AddComponent<ShermanBulletBehavior>();
            case (int)ArmyEnum.Medic:
                return obj.AddComponent<MedicBulletBehavior>();
            default:
                return obj.AddComponent<ArmyBulletBehavior>();
        }
    }

    /// <summary>
    /// Puts the soldier ashore at the ship's x and z, records that spot as the retreat target and
    /// starts it walking: toward the flag, or, for non-medics while a flare flash is in use, toward
    /// the flare. A soldier that is already retreating is left untouched.
    /// </summary>
    public void StartLanding()
    {
        float pauseTime = 0.3f;

        if (ArmyType == (int)ArmyEnum.Sherman)
        {
            pauseTime = 0.9f;
        }

        if (!_isRetreat)
        {
            this.gameObject.SetActive(true);
            // Stored in RootLayer space while the soldier is still parented to the ship, before
            // the reparenting below changes its frame.
            _initPositionInAttackScene = AttackScene.RootLayer.transform.InverseTransformPoint(mTransform.position);
            if (Persistence.Get<bool>("IsPlaySound") && _landingAudios.ContainsKey(ArmyType))
            {
                // The clip index is drawn with BattleManager.Instance.RandomInt over 0 up to the
                // number of clips for this type.
                var audioNumber = BattleManager.Instance.RandomInt(0, _landingAudios[ArmyType].Count, "armybehavior", 417);
                AudioManager.Current.PlaySound(_landingAudios[ArmyType][audioNumber], false);
            }
            mTransform.parent = AttackScene.RootLayer.transform;
            // y is forced to 0 so the soldier stands on the ground plane under the ship.
            mTransform.position = new Vector3(BattleShip.Ship.transform.position.x, 0, BattleShip.Ship.transform.position.z);
            _initPositionInBoat = mTransform.localPosition;
            // Marked as landed at once, so AtDestination below and both Move overloads treat the
            // soldier as ashore.
            _isLandBoat = true;
            _next = new Vector3(this.BattleShip.Flag.Image.transform.position.x, mTransform.position.y, this.BattleShip.Flag.Image.transform.position.z);
            _dir = _next - mTransform.position;
            _dir.Normalize();
            // If the soldier already counts as arrived, AtDestination applies its arrival rules
            // before walking starts.
            AtDestination();
            _inPosition = false;

            if (ArmyType == (int)ArmyEnum.Medic)
            {
                _allMedicSoldiers.Add(this);
            }

            // While a flare flash is in use, non-medics skip the flag and head straight for the
            // flare or for the building it marks.
            if (AttackScene.Current.WarShipWeaponInUse[(int)WarShipWeaponEnum.FlareFlash].Count > 0 && ArmyType != (int)ArmyEnum.Medic)
            {
                if (Islands.CurrentLanding == LandingType.Replay && !IsReachFlag)
                {
                    mTransform.position = reachFlagPosition;
                }
                // 引导目标
                if (((GuideBulletBehavior)AttackScene.Current.WarShipWeaponInUse[(int)WarShipWeaponEnum.FlareFlash].First().Key).IsGuide2Object)
                {
                    var openPositions = PublicData.FishPathFinder.GetBuildingAroundOpenPositions(_targetObject.mTransform.position,
                                                                        _targetObject.Controller.Properties.Size, mTransform.position);
                    _next = openPositions[BattleManager.Instance.RandomInt(0, openPositions.Count, "armybehavior", 447)];
                    _isGuiding = false;
                }
                else
                {
                    // Otherwise the target is the flare's first point with x shifted up to 10
                    // units toward the soldier's side: a flare at x = 20 and a soldier at x = 5
                    // give an x between 10 and 20.
                    _next = AttackScene.Current.WarShipWeaponInUse[(int)WarShipWeaponEnum.FlareFlash].First().Value[0];

                    //兵还会再往中间汇集，甚至近灯区
                    if (mTransform.position.x < _next.x)
                    {
                        _next = new Vector3(BattleManager.Instance.RandomFloat(_next.x - 10f, _next.x, 10000f, "armybehavior", 455), _next.y, _next.z);
                    }
                    else
                    {
                        _next = new Vector3(BattleManager.Instance.RandomFloat(_next.x, _next.x + 10f, 10000f, "armybehavior", 457), _next.y, _next.z);
                    }
                    _isGuiding = true;
                }
                _dir = Vector3Minus(_next, mTransform.position);
                _dir.Normalize();
                if (!IsReachFlag)
                {
                    BattleManager.Instance.SetArmyReachFlag(id, mTransform.position);
                }
                IsReachFlag = true;
                // The destination is only set when the agent is switched on here, so an agent that
                // is already pathing keeps its current destination.
                if (!_agent.enabled)
                {
                    _agent.enabled = true;
                    _agent.destination = _next;
                }
            }
            _state = ArmyAnimation.State.Walk;

            // _dir is taken through the ship's TransformDirection and then back out of RootLayer
            // space before it drives the walk animation.
            Vector3 worldDir = BattleShip.Ship.transform.TransformDirection(_dir);
            Vector3 localDir = AttackScene.RootLayer.transform.InverseTransformDirection(worldDir);
            _armySprite.ArmyAnimation.Walk(localDir);
            // Logs the landing leg to the replay path record with no path corners; the last two
            // arguments are passed as 1 and 0.
            ReplayRecord.Instance.RecordTroopPath(ArmyType + "_" + id, mTransform.position, _next, new List<Vector3>(), 1, 0);
        }
    }

    /// <summary>
    /// Chooses the nearest attackable facility and walks to a random open spot around it, or in
    /// replay reproduces the recorded choice from replayTag. Live callers pass an empty tag; replay
    /// tags come from recorded Move and GuideMove actions.
    /// </summary>
    private void FindPath(string replayTag)
    {
        // Nothing happens when no facilities are left, or while the soldier is retreating or dead.
        if (PublicData.Facilitys.Count <= 0 || _isRetreat || IsDead)
        {
            return;
        }

        // Resets the waypoint to the current spot, clears both waypoint lists and re-arms the
        // first-shot delay before a new target is chosen.
        _next = mTransform.localPosition;
        _targetPositions.Clear();
        _positions.Clear();
        _isFirstShoot = true;

        if (PublicData.IsReplay)
        {
            // Replay tags have at least three parts split on '=': part 1 is the position to snap
            // to and part 2 the target; a part 0 of "A" means go straight to the target, anything
            // else asks FishPathFinder for a path.
            string[] tag = replayTag.Split('=');
            mTransform.localPosition = Helper.Vector3FromString(tag[1]);
            if (tag[0] == "A")
            {
                _targetPositions.Add(Helper.Vector3FromString(tag[2]));
            }
            else
            {
                _targetPositions = PublicData.FishPathFinder.FindPath(mTransform.localPosition, Helper.Vector3FromString(tag[2]));
            }
        }
        else
        {
            if (_isGameOver)
            {
                return;
            }
            if (!IsReachFlag && Islands.CurrentLanding == LandingType.Replay)
            {
                mTransform.position = reachFlagPosition;
            }
            // Linear scan from a large starting distance; because the test is >=, a tie goes to
            // the later facility in the list.
            float shortestDistance = 9.999999e+6f;
            for (int i = 0; i < PublicData.Facilitys.Count; i++)
            {
                if (PublicData.Facilitys[i].CanBeAttacked)
                {
                    float distance = Helper.GetTwoPositionDistance(mTransform.localPosition, PublicData.Facilitys[i].mTransform.localPosition);
                    if (shortestDistance >= distance)
                    {
                        shortestDistance = distance;
                        _targetObject = PublicData.Facilitys[i];
                    }
                }
            }

            string tag = string.Empty;

            // Open spots come from FishPathFinder around the chosen building, given its size and
            // the soldier's position; one of them is picked at random.
            var openPositions = PublicData.FishPathFinder.GetBuildingAroundOpenPositions(_targetObject.mTransform.localPosition,
                                                                _targetObject.CoreData.Size, mTransform.localPosition);

            Vector3 target = openPositions[BattleManager.Instance.RandomInt(0, openPositions.Count, "armybehavior", 531)];

            if (landingStep)
            {
                tag = "A";
                _next = new Vector3(target.x, mTransform.localPosition.y, target.z);
                _dir = _next - mTransform.localPosition;
                this._dir.Normalize();
                _armySprite.ArmyAnimation.Walk(_dir);
            }

            if (!IsReachFlag)
            {
                BattleManager.Instance.SetArmyReachFlag(id, mTransform.position);
            }
            IsReachFlag = true;
            // From here the agent drives movement toward _next.
            _agent.enabled = true;
            _agent.destination = _next;
            _ob.enabled = false;

        }
    }

    /// <summary>
    /// Builds one waypoint toward target with y set to 0 and returns it. Along the dominant axis,
    /// when the smaller offset exceeds 3 units, a 45-degree leg of length √2·x, where x is that
    /// offset plus a random -1.5 to 1, supplies the minor coordinate while the target supplies the
    /// major one. From (0,0,0) to (10,0,40) with x = 10, the leg is (10,0,10) and the waypoint
    /// (10,0,40).
    /// </summary>
    private Vector3 CalcPath(Vector3 target)
    {
        _positions.Clear();
        Vector3 vector3 = target - mTransform.position;

        if (Mathf.Abs(vector3.z) > Mathf.Abs(vector3.x))
        {
            if (Mathf.Abs(vector3.x) > 3)
            {
                Vector3 xz = new Vector3(1, 0, 1);
                float x = Mathf.Abs(vector3.x) + BattleManager.Instance.RandomFloat(-1.5f, 1f, 10000f, "armybehavior", 587);
                float hyp = Mathf.Sqrt(x * x * 2);

                if (vector3.z > 0)
                {
                    if (vector3.x > 0)
                    {
                        xz = new Vector3(1, 0, 1);
                    }
                    else
                    {
                        xz = new Vector3(-1, 0, 1);
                    }
                }
                else
                {
                    if (vector3.x > 0)
                    {
                        xz = new Vector3(1, 0, -1);
                    }
                    else
                    {
                        xz = new Vector3(-1, 0, -1);
                    }
                }
                xz.Normalize();
                xz *= hyp;
                Vector3 corner = mTransform.position + xz;
                Vector3 temp = new Vector3(corner.x, 0, target.z);
                _positions.Add(temp);
            }
            else
            {
                // With a small minor offset the waypoint is simply the target pulled back by up to
                // 2 units on both x and z.
                _positions.Add(new Vector3(
                    target.x + BattleManager.Instance.RandomFloat(-2, 0, 10000f, "armybehavior", 616),
                    0,
                    target.z + BattleManager.Instance.RandomFloat(-2, 0, 10000f, "armybehavior", 616)));
            }
        }
        else if (Mathf.Abs(vector3.x) > Mathf.Abs(vector3.z))
        {
            if (Mathf.Abs(vector3.z) > 3)
            {
                Vector3 xz = new Vector3(1, 0, 1);
                float z = Mathf.Abs(vector3.z) + BattleManager.Instance.RandomFloat(-1.5f, 1f, 10000f, "armybehavior", 626);
                float hyp = Mathf.Sqrt(z * z * 2);

                if (vector3.x > 0)
                {
                    if (vector3.z > 0)
                    {
                        xz = new Vector3(1, 0, 1);
                    }
                    else
                    {
                        xz = new Vector3(1, 0, -1);
                    }
                }
                else
                {
                    if (vector3.z > 0)
                    {
                        xz = new Vector3(-1, 0, 1);
                    }
                    else
                    {
                        xz = new Vector3(-1, 0, -1);
                    }
                }
                xz.Normalize();
                xz *= hyp;
                Vector3 corner = mTransform.position + xz;
                Vector3 temp = new Vector3(target.x, 0, corner.z);
                _positions.Add(temp);
            }
            else
            {
                _positions.Add(new Vector3(
                    target.x + BattleManager.Instance.RandomFloat(-2, 0, 10000f, "armybehavior", 653),
                    0,
                    target.z + BattleManager.Instance.RandomFloat(-2, 0, 10000f, "armybehavior", 653)));
            }
        }
        return _positions[0];
    }

    //is at the destination
    bool AtDestination()
    {
        bool isAtDestination = false;
        if (_isRetreat)
        {
            isAtDestination = Vector3Minus(mTransform.localPosition, _next).sqrMagnitude <= 9;
        }
        else if (_agent.enabled)
        {
            // On a multi-point agent path, coming within 1 unit of a waypoint pops it, points the
            // agent and walk animation at the next one, and still reports not arrived.
            if (_positions.Count > 1)
            {
                if(Vector3Minus(mTransform.position,_next).sqrMagnitude <= 1)
                {
                    _positions.RemoveAt(0);
                    _next = _positions[0];
                    _agent.destination = _next;
                    _dir = _next - mTransform.position;
                    _armySprite.ArmyAnimation.Walk(_dir);
                }

            }
            else
            {
                isAtDestination = Vector3Minus(mTransform.position, _next).sqrMagnitude <= 1;
            }
        }
        else
        {
            isAtDestination = Vector3Minus(mTransform.localPosition, _next).sqrMagnitude <= 1.5;
        }

        if (isAtDestination)
        {
            // A landed soldier that has reached the flag stops with a zero _dir, unless a flare is
            // guiding it to a building; either way it is no longer guiding. The zero _dir makes
            // the Walk branch call FindPath on the next tick.
            if (_isLandBoat && IsReachFlag)
            {
                if (AttackScene.Current.WarShipWeaponInUse[(int)WarShipWeaponEnum.FlareFlash].Count == 0
                    || (AttackScene.Current.WarShipWeaponInUse[(int)WarShipWeaponEnum.FlareFlash].Count > 0 && !((GuideBulletBehavior)AttackScene.Current.WarShipWeaponInUse[(int)WarShipWeaponEnum.FlareFlash].First().Key).IsGuide2Object))
                {
                    _dir = Vector3.zero;
                }
                _isGuiding = false;
            }
            else
            {
                if (_isLandBoat && !IsReachFlag)
                {
                    _dir = Vector3.zero;
                }
                //如果登上岸边
                if (!_isLandBoat)
                {
                    // First arrival before landing marks the soldier as landed and sends it on: to
                    // the flare as StartLanding does when one is in use, otherwise to the flag if
                    // it has not been reached, else nowhere.
                    _isLandBoat = true;
                    if (AttackScene.Current.WarShipWeaponInUse[(int)WarShipWeaponEnum.FlareFlash].Count > 0 && ArmyType != (int)ArmyEnum.Medic)
                    {
                        if (Islands.CurrentLanding == LandingType.Replay && !IsReachFlag)
                        {
                            mTransform.position = reachFlagPosition;
                        }
                        if (((GuideBulletBehavior)AttackScene.Current.WarShipWeaponInUse[(int)WarShipWeaponEnum.FlareFlash].First().Key).IsGuide2Object)
                        {
                            var openPositions = PublicData.FishPathFinder.GetBuildingAroundOpenPositions(_targetObject.mTransform.position, 
                                                                    _targetObject.Controller.Properties.Size, mTransform.position);

                            _next = openPositions[BattleManager.Instance.RandomInt(0, openPositions.Count, "armybehavior", 765)];
                            _isGuiding = false;
                        }
                        else
                        {
                            _next = AttackScene.Current.WarShipWeaponInUse[(int)WarShipWeaponEnum.FlareFlash].First().Value[0];
                            //兵还会再往中间汇集，甚至近灯区
                            if (mTransform.position.x < _next.x)
                            {
                                _next = new Vector3(BattleManager.Instance.RandomFloat(_next.x - 10f, _next.x, 10000f, "armybehavior", 773), _next.y, _next.z);
                            }
                            else
                            {
                                _next = new Vector3(BattleManager.Instance.RandomFloat(_next.x, _next.x + 10f, 10000f, "armybehavior", 775), _next.y, _next.z);
                            }
                            _isGuiding = true;
                        }
                        _dir = Vector3Minus(_next, mTransform.position);
                        _dir.Normalize();
                        if (!IsReachFlag)
                        {
                            BattleManager.Instance.SetArmyReachFlag(id, mTransform.position);
                        }
                        IsReachFlag = true;
                        if (!_agent.enabled)
                        {
                            _agent.enabled = true;
                            _agent.destination = _next;
                        }
                    }
                    else if (!IsReachFlag)
                    {

                        if (Islands.CurrentLanding == LandingType.Replay)
                        {
                            mTransform.position = reachFlagPosition;
                        }

                        // The flag target gets x shifted up to 3 units toward the soldier's side
                        // and z anywhere within 3 units either way, so arrivals spread around the
                        // flag.
                        _next = this.BattleShip.Flag.Image.transform.position;
                        float arrivalX = 3f;
                        //兵还会再往中间汇集，甚至近灯区
                        if (mTransform.position.x < _next.x)
                        {
                            _next = new Vector3(BattleManager.Instance.RandomFloat(_next.x - arrivalX, _next.x, 10000f, "armybehavior", 800), _next.y, BattleManager.Instance.RandomFloat(_next.z - arrivalX, _next.z + arrivalX, 10000f, "armybehavior", 800));
                        }
                        else
                        {
                            _next = new Vector3(BattleManager.Instance.RandomFloat(_next.x, _next.x + arrivalX, 10000f, "armybehavior", 802), _next.y, BattleManager.Instance.RandomFloat(_next.z - arrivalX, _next.z + arrivalX, 10000f, "armybehavior", 802));
                        }
                        
                        _dir = Vector3Minus(_next, mTransform.position);
                        _dir.Normalize();
                        if (!IsReachFlag)
                        {
                            BattleManager.Instance.SetArmyReachFlag(id, mTransform.position);
                        }
                        IsReachFlag = true;
                        _agent.enabled = true;
                        _agent.destination = _next;
                    }
                    else
                    {
                        _dir = Vector3.zero;
                    }
                    _armySprite.ArmyAnimation.Walk(_dir);
                }
            }
        }

        return isAtDestination;
    }

    #endregion

    #region Health Points And Attack

    #region Hurt And Dead

    /// <summary>
    /// Heals only a soldier below TotalHP and clamps at it: 95 of 100 healed by 10 ends at 100.
    /// Reaching exactly full takes the soldier off the shared injured list and frees its medics.
    /// </summary>
    public void AddHP(float hp)
    {
        if (_currentHP < TotalHP)
        {
            _currentHP += hp;
            _currentHP = Mathf.Min(_currentHP, TotalHP);
            if (_currentHP == TotalHP)
            {
                _injuredSoldiers.Remove(this);
                _medicSoldiersWhoIsCuringMe.Clear();
            }
            _armySprite.ArmyAnimation.Cure(TotalHP, _currentHP);
        }
    }

    /// <summary>
    /// Inactive soldiers ignore damage. In live play the hit is applied, death or injury updates
    /// the shared medic lists, the loss is logged truncated to an int (12.7 is logged as "12"), and
    /// a surviving soldier triggers DeployMedic, so every hit reassigns medics. In replay only the
    /// HP changes, by the truncated damage; death arrives as its own recorded Dead action.
    /// </summary>
    public virtual void Hurt(float damage)
    {
        if (!gameObject.activeSelf)
        {
            return;
        }
        if (!PublicData.IsReplay)
        {
            if (IsDead)
            {
                return;
            }
            _currentHP -= damage;
            if (_currentHP <= 0)
            {
                Dead();
                _injuredSoldiers.Remove(this);
                if (_medicSoldiersWhoIsCuringMe != null)
                {
                    _medicSoldiersWhoIsCuringMe.Clear();
                }
            }
            else
            {
                if (_currentHP < TotalHP && !_injuredSoldiers.Contains(this))
                {
                    _injuredSoldiers.Add(this);
                }
            }

            if (_armySprite != null && _armySprite.ArmyAnimation != null)
            {
                _armySprite.ArmyAnimation.Hurt(TotalHP, _currentHP);
            }

            PublicData.LogBattleArmyProcess(ID, ArmyType, ElementActionType.Hurt, ((int)damage).ToString());

            // A dead medic is taken out of the shared pool so DeployMedic no longer hands it
            // patients.
            if (!IsDead)
            {
                DeployMedic();
            }
            else
            {
                _allMedicSoldiers.Remove(this);
            }
        }
        else
        {
            _currentHP -= (int)damage;
        }
    }

    /// <summary>
    /// 燃烧，如果再次对着炮台烧，刷新全部时间
    /// </summary>
    /// <param name="mainDamage">一上来的烧血</param>
    /// <param name="subDamage">持续的烧血</param>
    /// <param name="facilityBehavior">谁在烧持续掉血</param>
    public void Burn(float mainDamage, float subDamage, DefenseFacilityBehavior facilityBehavior)
    {
        // The fire effect is spawned only when the soldier is not already burning; a repeated burn
        // just resets the timer to 5 seconds and replaces the continuing damage and the tower.
        // Calling with a null tower, as FrameUpdate does, keeps the burn going without any tower
        // link.
        if (!_isBurning)
        {
            Fire();
        }
        Hurt(mainDamage);
        _isBurning = true;
        _burningTime = 5f;
        _subDamage = subDamage;
        _facilityBehavior = facilityBehavior;
    }

    /// <summary>
    /// Spawns the fire effect once, 1.5 units above the soldier and offset 5 units along
    /// Helper.GetTwoPositionDirection between camera and soldier, and parents it so it follows the
    /// soldier.
    /// </summary>
    private void Fire()
    {
        if (_fireeffect != null)
        {
            return;
        }
        _fireeffect = Instantiate(Resources.Load<GameObject>("Prefabs/Effects/Army/houyan"), mTransform.position + mTransform.up * 1.5f + Helper.GetTwoPositionDirection(Camera.main.transform.position, mTransform.position) * -5, Quaternion.identity) as GameObject;
        _fireeffect.transform.parent = mTransform;
    }


    /// <summary>
    /// Marks the soldier dead, plays the death animation, notifies subscribers and destroys any
    /// stun or fire effect. Once every ship is launched and every soldier in PublicData.Armys is
    /// dead or back on board, the army's game is over. Only live play logs the death; replay
    /// reaches this from the recorded Dead action.
    /// </summary>
    public virtual void Dead()
    {
        IsDead = true;
        if (_armySprite != null)
        {
            _armySprite.ArmyAnimation.Die();
        }
        if (ArmyDeadEvent != null)
        {
            ArmyDeadEvent(this, new ArmyDeadEventArgs(this));
        }
        if (_blasteffect != null)
        {
            _blasteffect.SetActive(false);
            Destroy(_blasteffect);
        }
        if (_fireeffect != null)
        {
            _fireeffect.SetActive(false);
            Destroy(_fireeffect);
        }
        if (AttackScene.BattleShips.All(ship => ship.IsLanched))
        {
            bool isArmyGameOver = true;
            foreach (var army in PublicData.Armys)
            {
                if (!army.IsDead && !army._inPosition)
                    isArmyGameOver = false;
            }
            if (isArmyGameOver)
            {
                AttackScene.ArmyGameOver();
            }
        }
        if (!PublicData.IsReplay)
        {
            PublicData.LogBattleArmyProcess(ID, ArmyType, ElementActionType.Dead, string.Empty);
        }
    }

    #endregion

    /// <summary>
    /// Fires the next pooled bullet at targetLocalPosition and turns the sprite toward the
    /// facility, or for a medic toward _targetArmy. A shot at a facility that is already dead is
    /// dropped.
    /// </summary>
    public virtual void Attack(Vector3 targetLocalPosition)
    {
        if (_targetObject != null && _targetObject.IsDead)
        {
            return;
        }
        _targetPosition = targetLocalPosition;
        Vector3 dir = Vector3.zero;
        if (ArmyType != (int)ArmyEnum.Medic)
        {
            _armySprite.ArmyAnimation.Attack(new Vector3(_targetObject.mTransform.localPosition.x - mTransform.localPosition.x, 0, _targetObject.mTransform.localPosition.z - mTransform.localPosition.z));
            dir = _targetObject.mTransform.position - mTransform.position;
        }
        else
        {
            _armySprite.ArmyAnimation.Attack(new Vector3(_targetArmy.mTransform.localPosition.x - mTransform.localPosition.x, 0, _targetArmy.mTransform.localPosition.z - mTransform.localPosition.z));
            dir = _targetArmy.mTransform.position - mTransform.position;
        }


        // Bullet angle in radians: atan(z/x) shifted by π/2 when x > 0 and by 3π/2 when x < 0. For
        // dir (1,0,1) that is π/4 + π/2 = 3π/4; for (-1,0,1) it is -π/4 + 3π/2 = 5π/4.
        float attackAngle = Mathf.Atan(dir.z / dir.x);

        if (dir.x > 0)
        {
            attackAngle += (float)(Math.PI * 1 / 2);
        }
        else if (dir.x < 0)
        {
            attackAngle += (float)(Math.PI * 3 / 2);
        }

        _bullets[_bulletIndex].AttackAngle = attackAngle;

        // The muzzle point is the animation's shoot offset added to the soldier's local position.
        Vector3 point = _armySprite.ArmyAnimation.GetShootPoint(mTransform.localPosition) + mTransform.localPosition;
        if (PublicData.IsReplay)
        {
            // Replay bullets are fired with only the two points; in replay, HP changes come from
            // recorded Hurt and Cure actions.
            _bullets[_bulletIndex].Fire(point, targetLocalPosition);
        }
        else
        {
            if (ArmyType == (int)ArmyEnum.HeavyGunner)
            {
                Vector3 previousPoint = targetLocalPosition;
                // Heavy gunners scatter each shot within 1 unit on x and z around the target, with
                // y set to 0.
                targetLocalPosition = new Vector3(BattleManager.Instance.RandomFloat(previousPoint.x - 1, previousPoint.x + 1, 10000f, "armybehavior", 1031),
                                                                                     0,
                                                                  BattleManager.Instance.RandomFloat(previousPoint.z - 1, previousPoint.z + 1, 10000f, "armybehavior", 1031));
                _bullets[_bulletIndex].Fire(point, targetLocalPosition, DamagePerShoot, _targetObject);
            }
            else if (ArmyType == (int)ArmyEnum.Medic)
            {
                // Medics fire the damage negated and with no facility target.
                _bullets[_bulletIndex].Fire(point, targetLocalPosition, -DamagePerShoot, null);
            }
            else
            {
                _bullets[_bulletIndex].Fire(point, targetLocalPosition, DamagePerShoot, _targetObject);
            }

            if (ArmyType == (int)ArmyEnum.Aborigines)
            {
                // Each Aborigines shot also heals the shooter by its tech-level recovery.
                AddHP(_hpRecovery);
            }

        }

        // Round-robin: with 3 bullets the index runs 0, 1, 2, 0.
        if (_bulletIndex < _bullets.Count - 1)
        {
            _bulletIndex++;
        }
        else
        {
            _bulletIndex = 0;
        }
    }

    public void AttackWalk(Vector3 targetLocalPosition)
    {

    }

    /// <summary>
    /// Player order to walk to a ground point. It is ignored while retreating, when dead, while
    /// still on board, or for medics. It drops the current target, plans one waypoint through
    /// CalcPath and marks the soldier as guiding, which keeps the hit logic off until FrameUpdate
    /// clears guiding.
    /// </summary>
    public virtual void Move(Vector3 movetarget)
    {
        if (_isRetreat || IsDead)
        {
            return;
        }
        //如果刚刚登陆，还没有到陆地的时候，就不要进入剩下的逻辑了
        if (!_isLandBoat)
        {
            return;
        }

        if (ArmyType == (int)ArmyEnum.Medic)
        {
            return;
        }

        _isSetAttackAngle = false;
        _isGuiding = true;

        _targetObject = null;
        if (mTransform.parent != AttackScene.RootLayer.transform)
        {
            mTransform.parent = AttackScene.RootLayer.transform;
        }
        if (Islands.CurrentLanding == LandingType.Replay && !IsReachFlag)
        {
            mTransform.position = reachFlagPosition;
        }
        _next = CalcPath(movetarget);
        _dir = Vector3Minus(_next, mTransform.position);
        _dir.Normalize();
        _agent.enabled = true;
        _agent.destination = _next;
        _ob.enabled = false;
        _state = ArmyAnimation.State.Walk;

        _armySprite.ArmyAnimation.Walk(_dir);
        if (!IsReachFlag)
        {
            BattleManager.Instance.SetArmyReachFlag(id, mTransform.position);
        }
        IsReachFlag = true;
        _isBesideTarget = false;
    }

    /// <summary>
    /// Player order to attack a facility. The target is stored even before landing, but pathing
    /// starts only once landed: the agent heads for a random open spot around the building. A
    /// changed target re-arms the first-shot delay and pulls an attacking soldier back into Walk.
    /// </summary>
    public void Move(FacilityBehavior obj)
    {
        if (_isRetreat || IsDead)
        {
            return;
        }

        if (ArmyType == (int)ArmyEnum.Medic)
        {
            return;
        }

        bool isMovingNew = _targetObject != obj;

        if (isMovingNew)
        {
            _isFirstShoot = true;
        }

        _isSetAttackAngle = false;
        _isGuiding = false;
        _targetObject = obj;

        if (!_isLandBoat)
        {
            return;
        }

        if (mTransform.parent != AttackScene.RootLayer.transform)
        {
            mTransform.parent = AttackScene.RootLayer.transform;
        }

        _positions.Clear();
        if (Islands.CurrentLanding == LandingType.Replay && !IsReachFlag)
        {
            mTransform.position = reachFlagPosition;
        }
        var openPositions = PublicData.FishPathFinder.GetBuildingAroundOpenPositions(_targetObject.mTransform.position,
                                            _targetObject.Controller.Properties.Size,
                                            mTransform.position);

        Vector3 target = openPositions[BattleManager.Instance.RandomInt(0, openPositions.Count, "armybehavior", 1162)];

        _next = target;

        _dir = Vector3Minus(_next, mTransform.position);
        _dir.Normalize();
        _agent.enabled = true;
        _agent.destination = _next;
        _ob.enabled = false;

        if (!IsReachFlag)
        {
            BattleManager.Instance.SetArmyReachFlag(id, mTransform.position);
        }
        IsReachFlag = true;



        if (_state == ArmyAnimation.State.Attack)
        {
            if (isMovingNew)
            {
                _state = ArmyAnimation.State.Walk;
                _armySprite.ArmyAnimation.Walk(_dir);
                _isBesideTarget = false;
            }
        }
    }


    #endregion

    /// <summary>
    /// Resumes automatic targeting: a landed soldier that is walking re-runs FindPath and stops
    /// guiding, while one still on board just forgets its target. Medics and dead soldiers are left
    /// alone.
    /// </summary>
    public void Continue2Move()
    {
        if (ArmyType == (int)ArmyEnum.Medic || IsDead)
        {
            return;
        }
        if (_isLandBoat)
        {
            if (_state == ArmyAnimation.State.Walk)
            {
                if (mTransform.parent != AttackScene.RootLayer.transform)
                {
                    mTransform.parent = AttackScene.RootLayer.transform;
                }

                FindPath(string.Empty);
                _isGuiding = false;
            }
        }
        else
        {
            _targetObject = null;
        }
    }


    public TroopLevel GetArmoryTech()
    {
        return TroopsConfig.Levels[level - 1];
    }


    #region InertUpdate
    /// <summary>
    /// One tick, in order: retreat and game-over checks, agent destination sync, tree fading, heal
    /// and smoke zones, burning, stun, Walk movement, medic AI, attack-state upkeep, then either
    /// replay actions or live targeting and firing, and finally the replay path record. A stun
    /// returns before movement, and a retreat returns before any attack logic.
    /// </summary>
    public override void FrameUpdate()
    {
        if (IsDead)
        {
            return;
        }

        // After GameOver, only soldiers still retreating ashore continue, checking arrival at the
        // boat (for a medic, within 3 units); all others do nothing more.
        if (_isGameOver)
        {
            if (_isRetreat && !_inPosition)
            {
                if (ArmyType != (int)ArmyEnum.Medic ? AtDestination() : Vector3Minus(mTransform.position, _next).sqrMagnitude < 9)
                {
                    RetreatOver();
                }
            }
            else
            {
                return;

            }
        }

        #region Reset

        // After a one-second delay, a retreating soldier whose agent has stopped either finishes
        // or retries the path to its boat spot. Once the retries run out or the path fails, the
        // agent is switched off, and the Walk branch moves the soldier straight along _dir
        // instead.
        if (_isRetreat)
        {
            if (_retreatchecktime <= 0f)
            {
                if (!_inPosition && _agent.enabled && _agent.velocity == Vector3.zero)
                {
                    if (ArmyType != (int)ArmyEnum.Medic ? AtDestination() : Vector3Minus(mTransform.position, _next).sqrMagnitude < 9)
                    {
                        RetreatOver();
                    }
                    else
                    {
                        _checkstand--;
                        _next = _initPositionInBoat;
                        bool issuccess = _agent.SetDestination(_initPositionInBoat);
                        if (!issuccess || _checkstand < 0)
                        {
                            _agent.enabled = false;
                        }
                    }
                }
            }
            else
            {
                _retreatchecktime -= FrameManager.Instance.DeltaTime;
            }
        }
        if (_agent.enabled && !_isRetreat)
        {
            // A walking medic with a target chases the target's live position each tick.
            if (ArmyType == (int)ArmyEnum.Medic && _targetArmy != null && _state == ArmyAnimation.State.Walk)
            {
                _next = _targetArmy.mTransform.position;
            }

            if (_agent.destination != _next)
            {

                _agent.destination = _next;
            }
        }

        #endregion

        // Once a second: this soldier withdraws its previous hide counts, trees whose shared count
        // reaches zero go to TreesToRevert, and then a ray cast from the camera toward the soldier
        // adds one count per tree hit. A tree leaves TreesShouldHide only when no soldier's latest
        // check still counts it.
        if (checktreefade <= 0f)
        {
        checktreefade = 1f;
        //树木烘托闪烁
        for (var i = 0; i < _trees.Count; i++)
        {
            var tree = _trees[i];
            AttackScene.TreesShouldHide[tree]--;
            if (AttackScene.TreesShouldHide[tree] == 0)
            {
                AttackScene.TreesShouldHide.Remove(tree);

                if (!AttackScene.TreesToRevert.Contains(tree))
                {
                    AttackScene.TreesToRevert.Add(tree);
                }                
            }
        }

        _trees.Clear();

        RaycastHit[] hits = Physics.RaycastAll(Camera.main.transform.position, mTransform.position - Camera.main.transform.position);

        if (hits.Length > 0)
        {
            for (int i = 0; i < hits.Length; i++)
            {
                RaycastHit hit = hits[i];
                if (hit.collider.gameObject.CompareTag("Trees"))
                {
                    InteractController targetObject = hit.collider.gameObject.GetComponent<InteractController>();

                    if (targetObject == null)
                    {
                        continue;
                    }

                    if (!_trees.Contains(targetObject))
                    {
                        _trees.Add(targetObject);
                        if (!AttackScene.TreesShouldHide.ContainsKey(targetObject))
                        {
                            AttackScene.TreesShouldHide.Add(targetObject, 1);
                        }
                        else
                        {
                            AttackScene.TreesShouldHide[targetObject]++;
                        }

                        if (AttackScene.TreesToRevert.Contains(targetObject))
                        {
                            AttackScene.TreesToRevert.Remove(targetObject);
                        }
                    }
                }
            }
        }

        }
        else
        {
            checktreefade -= FrameManager.Instance.DeltaTime;
        }

        // Each active heal screen stores its centre in Value[0], its radius in Value[1].x and its
        // heal per second in Value[2].x; a rate of 10 at a 0.05-second tick heals 0.5. Overlapping
        // screens stack.
        if (AttackScene.Current.WarShipWeaponInUse[(int)WarShipWeaponEnum.ScreenHeal].Count > 0)
        {
            foreach (var battleShipInfo in AttackScene.Current.WarShipWeaponInUse[(int)WarShipWeaponEnum.ScreenHeal])
            {
                float distance = Helper.GetTwoPositionDistance(mTransform.position, battleShipInfo.Value[0]);
                if (distance <= battleShipInfo.Value[1].x)
                {
                    AddHP(battleShipInfo.Value[2].x * FrameManager.Instance.DeltaTime);
                }
            }
        }

        // The soldier is in smoke while inside the radius of at least one active screen; with no
        // screens it is out of smoke.
        if (AttackScene.Current.WarShipWeaponInUse[(int)WarShipWeaponEnum.SmokeScreen].Count > 0)
        {

            bool tempIsInSmoke = false;
            foreach (var battleShipInfo in AttackScene.Current.WarShipWeaponInUse[(int)WarShipWeaponEnum.SmokeScreen])
            {
                float distance = Helper.GetTwoPositionDistance(mTransform.position, battleShipInfo.Value[0]);
                if (distance <= battleShipInfo.Value[1].x)
                {
                    tempIsInSmoke = true;
                    break;
                }
            }
            IsInSmoke = tempIsInSmoke;


        }
        else
        {
            IsInSmoke = false;
        }

        #region 灭火

        if (_isBurning)
        {
            _burningTime -= FrameManager.Instance.DeltaTime;
            if (_burningTime > 0)
            {
                // Over the full 5-second burn this totals exactly _subDamage; with 50, a
                // 0.1-second tick costs 1 HP.
                Hurt(FrameManager.Instance.DeltaTime / 5 * _subDamage);//临时灭火时，每秒掉血1/5的持续掉血
            }
            else
            {
                // When the timer runs out, burning stops and the fire effect is destroyed.
                _isBurning = false;
                Destroy(_fireeffect);
                _fireeffect = null;
            }
        }

        //_isBurning为true，_facilityBehavior不为null
        //离开炮塔攻击范围，进入燃烧2
        if (_facilityBehavior != null)
        {
            // The tower's death, or the soldier leaving its RangeEnd, re-burns with zero immediate
            // damage and the tower's SecondDamage; this restarts the 5-second timer and clears the
            // tower link, so the check fires once.
            if (_facilityBehavior.IsDead || Vector3.Distance(mTransform.position, _facilityBehavior.mTransform.position) > _facilityBehavior.RangeEnd)
            {
                Burn(0, _facilityBehavior.SecondDamage, null);
            }
        }

        #endregion

        #region 眩晕


        // While stunned, the timer counts down, and once it drops below zero Invalid(false) ends
        // the stun. Either way the rest of the tick is skipped.
        if (_isInvalid)
        {
            if (_invalidTime >= 0)
            {
                _invalidTime -= FrameManager.Instance.DeltaTime;
            }
            else
            {
                Invalid(false);
            }

            return;
        }
        #endregion

        #region StateAndMove
        switch (_state)
        {
            case ArmyAnimation.State.Walk:
                if (ArmyType != (int)ArmyEnum.Medic)
                {
                    // A zero direction means the soldier has no route, so a target is picked
                    // before the arrival check.
                    if (_dir == Vector3.zero)
                    {
                        FindPath(string.Empty);
                    }
                    if (!_isBesideTarget && AtDestination())
                    {
                        if (!_isRetreat)
                        {
                            //不是Medic
                            if (_dir == Vector3.zero)
                            {
                                FindPath(string.Empty);
                            }
                        }
                        else
                        {
                            RetreatOver();
                        }
                    }

                    // A dead target forces a new pick even in the middle of a walk.
                    if (_targetObject != null && _targetObject.IsDead)
                    {
                        FindPath(string.Empty);
                    }

                    if (_state == ArmyAnimation.State.Walk)
                    {
                        if (!_agent.enabled)
                        {
                            // Without the agent, the step is speed times tick, rounded to two
                            // decimals: 1.5 units per second over 0.033 seconds gives 0.0495,
                            // rounded to 0.05.
                            float distance = (float)Math.Round(_moveSpeed * FrameManager.Instance.DeltaTime, 2);
                            mTransform.localPosition += distance * _dir;
                        }
                        else
                        {
                            if (!_isRetreat)
                            {
                                // Stall handling: after 5 consecutive ticks slower than 0.1 units
                                // per second, a soldier past the flag moves on to its next
                                // waypoint or nudges the final one 0.2 units along x; before the
                                // flag, its waypoint is reset to where it stands. The break ends
                                // this tick's Walk handling without resetting the counter.
                                if (_agent.velocity.sqrMagnitude < 0.01f)
                                {
                                    _agentZeroVelocityCount++;
                                    if (_agentZeroVelocityCount >= 5)
                                    {
                                        if (!IsReachFlag)
                                        {
                                            _next = mTransform.position;
                                            _positions.Clear();
                                            _positions.Add(_next);
                                        }
                                        else
                                        {
                                            if (_positions.Count > 1)
                                            {

                                                _positions.RemoveAt(0);
                                                _next = _positions[0];

                                            }
                                            else
                                            {
                                                _next += new Vector3(0.2f, 0f, 0f);
                                            }
                                            _agent.destination = _next;
                                            _agentZeroVelocityCount = 0;
                                        }
                                    }
                                    break;
                                }
                            }
                            _agentZeroVelocityCount = 0;
                        }
                    }
                }
                else
                {
                    // Medic movement. While retreating, the medic finishes within 1 unit of its
                    // boat spot.
                    if (_isRetreat)
                    {
                        if (Vector3Minus(mTransform.position, _next).sqrMagnitude < 1)
                        {
                            RetreatOver();
                        }
                    }
                    else
                    {
                        // Without the agent, the medic walks straight along _dir. On its first
                        // arrival within 1 unit of _next it becomes landed and, if it has not
                        // reached the flag, may head for an injured landed soldier or else for a
                        // point spread around the flag, and then turns its agent on.
                        if (!_agent.enabled)
                        {
                            mTransform.localPosition += _moveSpeed * _dir * FrameManager.Instance.DeltaTime;
                            _inPosition = false;
                            bool isAthisPosition = Helper.GetTwoPositionDistance(mTransform.localPosition, _next) < 1;
                            if (isAthisPosition && !_isLandBoat)
                            {
                                _isLandBoat = true;
                                mTransform.parent = AttackScene.RootLayer.transform;
                                if (!IsReachFlag)
                                {
                                    if (Islands.CurrentLanding == LandingType.Replay)
                                    {
                                        mTransform.position = reachFlagPosition;
                                    }

                                    ArmyBehavior temp = null;
                                    float maxDamage = 0f;
                                    for (int i = 0; i < PublicData.Armys.Count; i++)
                                    {
                                        if (PublicData.Armys[i]._isLandBoat && !PublicData.Armys[i].IsDead && PublicData.Armys[i] != this && PublicData.Armys[i]._currentHP < PublicData.Armys[i].TotalHP)
                                        {
                                            float distance = (PublicData.Armys[i].mTransform.localPosition - mTransform.localPosition).sqrMagnitude;
                                            if (maxDamage < distance)
                                            {
                                                temp = PublicData.Armys[i];
                                            }
                                        }
                                    }
                                    if (temp != null)
                                    {
                                        _next = temp.mTransform.position;
                                    }
                                    else
                                    {
                                        _next = this.BattleShip.Flag.Image.transform.position;
                                        //兵还会再往中间汇集，甚至近灯区
                                        if (mTransform.localPosition.x < _next.x)
                                        {
                                            _next = new Vector3(BattleManager.Instance.RandomFloat(_next.x - 3f, _next.x, 10000f), _next.y, BattleManager.Instance.RandomFloat(_next.z - 3f, _next.z + 3f, 10000f));
                                        }
                                        else
                                        {
                                            _next = new Vector3(BattleManager.Instance.RandomFloat(_next.x, _next.x + 3f, 10000f), _next.y, BattleManager.Instance.RandomFloat(_next.z - 3f, _next.z + 3f, 10000f));
                                        }
                                    }
                                    _dir = Vector3Minus(_next, mTransform.localPosition);
                                    _dir.Normalize();
                                    BattleManager.Instance.SetArmyReachFlag(id, mTransform.position);
                                    IsReachFlag = true;
                                    _agent.enabled = true;
                                    _agent.destination = _next;
                                    _armySprite.ArmyAnimation.Walk(_dir);
                                }
                                else
                                {
                                    // A medic that has already reached the flag just stands where
                                    // it is, with agent speed 0.
                                    _armySprite.ArmyAnimation.Stand(_agent.velocity);
                                    _state = ArmyAnimation.State.Stand;
                                    _next = mTransform.position;
                                    _agent.enabled = true;
                                    _agent.destination = mTransform.position;
                                    _agent.speed = 0;
                                }
                            }
                        }
                        else
                        {

                            if (ArmyType == (int)ArmyEnum.Medic)
                            {
                                // A medic on the agent stops within 2 units (squared 4) before
                                // reaching the flag. Afterwards it stops within
                                // _medicRemainningDistance, so 2.5 units is compared against 6.25,
                                // and it walks again at full speed when farther away.
                                float remainDistance = (mTransform.position - _next).sqrMagnitude;
                                if (!IsReachFlag)
                                {
                                    if (remainDistance < 4)
                                    {
                                        _agent.speed = 0;
                                        IsReachFlag = true;
                                        _armySprite.ArmyAnimation.Stand(_dir);
                                        _state = ArmyAnimation.State.Stand;
                                    }
                                }
                                else
                                {
                                    if (remainDistance < _medicRemainningDistance * _medicRemainningDistance)
                                    {
                                        _agent.speed = 0;
                                        _armySprite.ArmyAnimation.Stand(_dir);
                                        _state = ArmyAnimation.State.Stand;
                                    }
                                    else
                                    {
                                        _agent.speed = _moveSpeed;
                                        _armySprite.ArmyAnimation.Walk(_dir);
                                    }
                                }
                            }
                        }
                    }
                }
                break;
        }

        #endregion

        #region Medic AI
        // Medic AI: a patient who is full or dead is dropped and DeployMedic is re-run. A medic
        // with no patient follows the nearest fighting soldier; otherwise it keeps within 4 units
        // of its patient.
        if (_isLandBoat && !_isRetreat && ArmyType == (int)ArmyEnum.Medic)
        {
            if (_targetArmy != null)
            {
                if (_targetArmy._currentHP == _targetArmy.TotalHP || _targetArmy.IsDead)
                {
                    _targetArmy = null;
                    DeployMedic();
                }
            }
            if (_targetArmy == null)
            {
                FollowNearestArmy();
            }
            else
            {
                FollowTargetArmy();
            }
        }
        #endregion

        if (_isRetreat)
        {
            return;
        }

        #region Soldier AI

        // Attack-state upkeep: a soldier whose facility died resets its targeting and walks to a
        // new one, and a medic without a hurt, living patient stands still with agent speed 0.
        if (_state == ArmyAnimation.State.Attack)
        {
            if (ArmyType != (int)ArmyEnum.Medic)
            {
                if (_targetObject.IsDead)
                {
                    _isBesideTarget = false;
                    _isFirstShoot = true;
                    _isSetAttackAngle = false;
                    FindPath(string.Empty);
                    _state = ArmyAnimation.State.Walk;
                }
            }
            else
            {
                if (_targetArmy == null)
                {

                    _state = ArmyAnimation.State.Stand;
                    _agent.enabled = true;
                    _agent.speed = 0;
                    _armySprite.ArmyAnimation.Stand();
                }
                else if (_targetArmy.IsDead || _targetArmy._currentHP == _targetArmy.TotalHP)
                {
                    _state = ArmyAnimation.State.Stand;
                    _targetArmy = null;
                    _agent.enabled = true;
                    _agent.speed = 0;
                    _armySprite.ArmyAnimation.Stand();
                }
            }
        }

        #endregion

        #region Replay Simulation

        // Replay applies at most one recorded action per tick, once PublicData.WarTime reaches its
        // time, and then removes it. Move and GuideMove both replay a path tag through FindPath,
        // Stop is just dropped, and Hurt and Cure parse their amount with the invariant culture.
        if (PublicData.IsReplay)
        {
            if (ReplayProcessData.Actions.Count > 0)
            {
                if (PublicData.WarTime >= ReplayProcessData.Actions[0].time)
                {
                    switch (ReplayProcessData.Actions[0].type)
                    {
                        case ElementActionType.GuideMove:
                            FindPath(ReplayProcessData.Actions[0].tag);
                            ReplayProcessData.Actions.RemoveAt(0);
                            break;

                        case ElementActionType.Move:
                            FindPath(ReplayProcessData.Actions[0].tag);
                            ReplayProcessData.Actions.RemoveAt(0);
                            break;

                        case ElementActionType.Stop:
                            ReplayProcessData.Actions.RemoveAt(0);
                            break;

                        case ElementActionType.Attack:
                            Attack(Helper.Vector3FromString(ReplayProcessData.Actions[0].tag));
                            ReplayProcessData.Actions.RemoveAt(0);
                            break;

                        case ElementActionType.Dead:
                            Dead();
                            ReplayProcessData.Actions.RemoveAt(0);
                            break;

                        case ElementActionType.Hurt:
                            Hurt(float.Parse(ReplayProcessData.Actions[0].tag, CultureInfo.InvariantCulture));
                            ReplayProcessData.Actions.RemoveAt(0);
                            break;
                        case ElementActionType.Cure:
                            AddHP(float.Parse(ReplayProcessData.Actions[0].tag, CultureInfo.InvariantCulture));
                            ReplayProcessData.Actions.RemoveAt(0);
                            break;
                    }
                }
            }
        }
        #endregion
        else
        {
            #region Hit Other

            // Live targeting runs only for landed soldiers that are not retreating or guiding, and
            // only while a facility or patient is set.
            if (_isLandBoat && !_isRetreat && !_isGuiding)
            {
                //与_state == ArmyAnimation.State.Attack不同，因为_state == ArmyAnimation.State.Attack 不是指目标范围内，
                //而是指攻击时的站立状态
                //有目标
                if (_targetObject != null || _targetArmy != null)
                {
                    bool isInAttackRange = false;

                    if (ArmyType == (int)ArmyEnum.Aborigines)
                    {

                        // Aborigines reach test against a square building whose side is size:
                        // inside its z band, the x gap must be at most size/2 + range; inside its
                        // x band, the same holds for z; otherwise the distance to the centre must
                        // be below size/√2 + range. For size 4 and range 0.5, that is 2.5 on the
                        // sides and about 3.33 at the corners.
                        if (!_isBesideTarget)
                        {
                            bool temp = false;
                            float size = _targetObject.Controller.Properties.Size;
                            if (mTransform.position.z < _targetObject.mTransform.position.z + size / 2
                                && mTransform.position.z > _targetObject.mTransform.position.z - size / 2)
                            {
                                if (Mathf.Abs(_targetObject.mTransform.position.x - mTransform.position.x) <= size / 2 + _attackRange)
                                {
                                    temp = true;
                                }
                            }
                            else if (mTransform.position.x < _targetObject.mTransform.position.x + size / 2
                                && mTransform.position.x > _targetObject.mTransform.position.x - size / 2)
                            {
                                if (Mathf.Abs(_targetObject.mTransform.position.z - mTransform.position.z) <= size / 2 + _attackRange)
                                {
                                    temp = true;
                                }
                            }
                            else if (Vector3Minus(mTransform.position, _targetObject.mTransform.position).magnitude < Mathf.Sqrt(size * size / 2) + _attackRange)
                            {
                                temp = true;
                            }
                            _isBesideTarget = temp;

                            if (_isBesideTarget)
                            {
                                // On first reaching the building, the soldier claims a ring spot
                                // computed against every living, launched soldier whose ship
                                // carries Aborigines and who targets the same building.
                                var hammers = PublicData.Armys.Where(a => a.BattleShip.ArmyType == (int)ArmyEnum.Aborigines && a.BattleShip.IsLanched
                                                                                     && !a.IsDead && a._targetObject == _targetObject);
                                SetHammerPositionsAroundBuilding(_targetObject, hammers);
                            }

                        }
                        else if (Vector3Minus(mTransform.position, _next).magnitude < 0.1)
                        {
                            isInAttackRange = true;
                        }
                        else
                        {
                            _state = ArmyAnimation.State.Walk;
                            _agent.enabled = true;
                        }
                    }
                    else if (ArmyType == (int)ArmyEnum.Medic)
                    {
                        // A medic heals only a patient below TotalHP who is within attack range.
                        if (_targetArmy._currentHP<_targetArmy.TotalHP)
                        {
                            if (Vector3Minus(_targetArmy.mTransform.position, mTransform.position).magnitude <= _attackRange)
                            {
                                isInAttackRange = true;
                            }
                        }
                    }
                    else
                    {
                        // Other soldiers attack once the distance to the centre is within range
                        // plus half the building size, minus the crowd offset: range 1.5 and size
                        // 4 give 3.5, or 2.5 with offset 1. Entering range stops the agent,
                        // switches to Attack and snaps the position to one decimal.
                        float distance = Helper.GetTwoPositionDistance(_targetObject.mTransform.position, mTransform.position);
                        float distanceWithRange = _attackRange + _targetObject.Controller.Properties.Size / 2f;
                        //在攻击范围内，且不是眩晕，没激活技能
                        if (distance <= distanceWithRange - _attackRangeOffset)
                        {
                            #region mArmySprite.armyAnimation.Display()

                            if (_state != ArmyAnimation.State.Attack)
                            {
                                if (ArmyType != (int)ArmyEnum.Medic)
                                {
                                    _agent.enabled = false;
                                }
                                _ob.enabled = false;
                                _state = ArmyAnimation.State.Attack;
                            }

                            #endregion

                            mTransform.position =
                                new Vector3((float)Math.Round(mTransform.position.x, 1), mTransform.position.y, (float)Math.Round(mTransform.position.z, 1));
                            isInAttackRange = true;
                        }
                        else
                        {
                            _state = ArmyAnimation.State.Walk;
                            _agent.enabled = true;
                        }
                        // When the soldier comes within 3 units beyond its reach, it plans a
                        // detour once per target: a first waypoint 7 units toward the building,
                        // turned by RandomInt(-45, 45) degrees and rounded to two decimals, then
                        // the building itself.
                        if (!isInAttackRange && !_isSetAttackAngle && distance <= distanceWithRange + 3)
                        {
                            _isSetAttackAngle = true;
                            mTransform.position =
                                new Vector3((float)Math.Round(mTransform.position.x, 1), mTransform.position.y, (float)Math.Round(mTransform.position.z, 1));
                            Vector3 dir = _targetObject.mTransform.position - mTransform.position;
                            dir.Normalize();
                            int angle = BattleManager.Instance.RandomInt(-45, 45, "armybehavior", 1849);
                            Vector3 next = mTransform.position + Quaternion.AngleAxis(angle, Vector3.up) * dir * 7f;
                            next = new Vector3((float)Math.Round(next.x, 2), next.y, (float)Math.Round(next.z, 2));
                            _positions.Clear();
                            _positions.Add(next);


                            _positions.Add(_targetObject.mTransform.position);
                            _next = _positions[0];
                            _agent.destination = _next;
                            _dir = _next - mTransform.position;
                            _dir.Normalize();
                            _armySprite.ArmyAnimation.Walk(_dir);

                            //使得攻击点范围扩大
                            int troopAmount = 0;
                            // Counts living, launched soldiers whose ship carries the same type
                            // and who share this target; beyond 24, a RandomInt(0, 100) draw above
                            // 70 sets the offset to 1, otherwise to 0.
                            for (int i = 0; i < PublicData.Armys.Count; i++)
                            {
                                if (PublicData.Armys[i].BattleShip.ArmyType == ArmyType && PublicData.Armys[i].BattleShip.IsLanched && !PublicData.Armys[i].IsDead
                                && PublicData.Armys[i]._targetObject == _targetObject)
                                {
                                    troopAmount++;
                                }
                            }
                            if (troopAmount > 24)
                            {
                                _attackRangeOffset = BattleManager.Instance.RandomInt(0, 100, "armybehavior", 168) > 70 ? 1 : 0;
                            }

                        }
                    }

                    //攻击
                    if (isInAttackRange)
                    {
                        #region Replay Log
                        // Each in-range tick is written to the replay path record as a stationary
                        // entry whose last argument is 4.
                        ReplayRecord.Instance.RecordTroopPath(ArmyType + "_" + id, mTransform.position, mTransform.position, new List<Vector3>(), 1, 4);
                        #endregion

                        if (ArmyType != (int)ArmyEnum.Medic)
                        {
                            _armySprite.ArmyAnimation.AttackStand(new Vector3(_targetObject.mTransform.localPosition.x - mTransform.localPosition.x, 0, _targetObject.mTransform.localPosition.z - mTransform.localPosition.z));
                            _armySprite.ArmyAnimation.Invalid(IsInSmoke);

                            // In smoke the soldier cannot fire. The timer is held at 0, or at
                            // interval minus 1 for rocket gunners and Shermans, so after their
                            // first shot they resume about one second after leaving the smoke.
                            if (IsInSmoke)
                            {
                                _fireTime = 0;
                                if (ArmyType == (int)ArmyEnum.RocketGunner || ArmyType == (int)ArmyEnum.Sherman)
                                {
                                    _fireTime = _fireInterval - 1;
                                }
                            }
                            else
                            {
                                float fireInter = _fireInterval;
                                if (_isFirstShoot)
                                {
                                    if (ArmyType == (int)ArmyEnum.RocketGunner || ArmyType == (int)ArmyEnum.Sherman)
                                    {
                                        fireInter = 1f;
                                    }
                                }

                                // Accumulator firing: a tick that fires only subtracts the
                                // interval and keeps the remainder (interval 1 and timer 1.02
                                // leave 0.02), while other ticks add the tick time.
                                if (_fireTime >= fireInter)
                                {
                                    _fireTime -= fireInter;
                                    _isFirstShoot = false;
                                    Attack(_targetObject.mTransform.localPosition);
                                }
                                else
                                {
                                    _fireTime += FrameManager.Instance.DeltaTime;
                                }
                            }
                        }
                        else
                        {
                            // A medic stops moving once its patient's agent is off, then heals on
                            // the same accumulator rule.
                            if (_targetArmy._currentHP < _targetArmy.TotalHP)
                            {
                                if (!_targetArmy._agent.enabled)
                                {
                                    _agent.speed = 0;
                                }


                                if (_fireTime >= _fireInterval)
                                {
                                    _fireTime -= _fireInterval;
                                    Attack(_targetArmy.mTransform.localPosition);
                                }
                                else
                                {
                                    _fireTime += FrameManager.Instance.DeltaTime;
                                }
                            }

                        }
                    }
                }
            }

            #endregion

            // Guiding ends when no flare flash is in use, and the soldier picks a target again.
            if (_isGuiding && AttackScene.WarShipWeaponInUse[(int)WarShipWeaponEnum.FlareFlash].Count==0)
            {
                _isGuiding = false;
                FindPath(string.Empty);
            }
        }

        //算路线
        if (_prenext != _next && _agent.enabled && _agent.pathStatus == NavMeshPathStatus.PathComplete)
        {
            _prenext = _next;
            ReplayRecord.Instance.RecordTroopPath(ArmyType + "_" + id, mTransform.position, _next, _agent.path.corners.ToList(), FrameManager.Instance.DeltaTime, 1);
        }
    }
    #endregion

    #region Death

    /// <summary>
    /// Sends the soldier back to its boat spot. A soldier that never landed is removed at once
    /// through RetreatOver, and one already on board or without an agent only gets the retreat
    /// flags. Otherwise it walks at 3.2 units per second with a faster animation frame time of
    /// 0.05, and the stun look is cleared only if no stun time remains.
    /// </summary>
    public void Retreat()
    {
        _isRetreat = true;
        _isBesideTarget = false;
        _targetObject = null;

        if (!_isLandBoat)
        {
            RetreatOver();
            return;
        }


        if (_inPosition || _agent == null)
        {
            return;
        }

        if (mTransform.parent != AttackScene.RootLayer.transform)
        {
            mTransform.parent = AttackScene.RootLayer.transform;
        }
        _state = ArmyAnimation.State.Walk;

        _next = _initPositionInBoat;
        _dir = _next - mTransform.localPosition;
        _dir.Normalize();

        _armySprite.ArmyAnimation.Walk(_dir);
        _armySprite.ArmyAnimation.FrameTime = 0.05f;
        if (_invalidTime <= 0f)
        {
            _armySprite.ArmyAnimation.Invalid(false);
        }

        _moveSpeed = 3.2f;
        _ob.enabled = false;
        if (!_agent.enabled)
        {
            _agent.enabled = true;
        }
        _agent.destination = _next;
        _agent.speed = _moveSpeed;
    }

    /// <summary>
    /// Hides the soldier and marks it back on board. Unlike Dead, it does not wait for every ship
    /// to be launched: the army's game ends as soon as every soldier is dead or on board.
    /// </summary>
    private void RetreatOver()
    {

        gameObject.SetActive(false);
        _inPosition = true;

        bool isArmyGameOver = true;
        foreach (var army in PublicData.Armys)
        {
            if (!army.IsDead && !army._inPosition)
                isArmyGameOver = false;
        }
        if (isArmyGameOver)
        {
            AttackScene.ArmyGameOver();
        }
    }

    /// <summary>
    /// Freezes the soldier in Stand with the agent off. It empties both shared medic lists, so the
    /// first soldier to get this call clears them for all soldiers.
    /// </summary>
    public void GameOver()
    {
        _isGameOver = true;
        _state = ArmyAnimation.State.Stand;
        if (_armySprite != null && _armySprite.ArmyAnimation != null)
        {
            _armySprite.ArmyAnimation.Stand();
        }

        if (_agent != null)
        {
            _agent.enabled = false;
        }
        _injuredSoldiers.Clear();
        _allMedicSoldiers.Clear();
    }

    #endregion

    #region Invalid
    /// <summary>
    /// Turns a stun on or off. Turning it on keeps the longer of the current and new stun times (2
    /// seconds against 3 remaining stays 3), stops the agent and starts the blast effect. Turning
    /// it off restores speed, removes the effect, moves the soldier back to where the shake started
    /// and resets every sprite to white.
    /// </summary>
    public void Invalid(bool invalid, float invalidtime = 0)
    {
        if (IsDead)
        {
            return;
        }
        _isInvalid = invalid;
        if (invalid)
        {
            _armySprite.ArmyAnimation.Invalid(true);
            if (invalidtime > _invalidTime)
            {
                _invalidTime = invalidtime;
            }
            
            _agent.speed = 0;
            BlastEffect();
        }
        else
        {
            _armySprite.ArmyAnimation.Invalid(false);
            _agent.speed = _moveSpeed;
            if (_blasteffect != null && _blasteffect.activeSelf)
            {
                _blasteffect.SetActive(false);
                Destroy(_blasteffect);
                _blasteffect = null;
            }
            mTransform.position = _originPosition;
            SpriteRenderer[] sr = gameObject.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer s in sr)
            {
                s.color = Color.white;
            }
        }
    }

    /// <summary>
    /// Places the stun effect 5 units along the camera-soldier direction from the soldier, creating
    /// and parenting it on first use and reactivating it on later calls, then saves the current
    /// position and starts the shake coroutine.
    /// </summary>
    private void BlastEffect()
    {
        if (IsDead)
        {
            return;
        }
        if (_blasteffect == null)
        {
            _blasteffect = Instantiate(Resources.Load<GameObject>("Prefabs/Effects/Ship/shandian"), mTransform.position + Helper.GetTwoPositionDirection(Camera.main.transform.position, mTransform.position) * -5f, Quaternion.identity) as GameObject;
            _blasteffect.transform.GetChild(0).gameObject.GetComponent<ParticleEmitter>().maxSize = 4f;
            _blasteffect.transform.parent = mTransform;
        }
        else
        {
            _blasteffect.transform.position = mTransform.position + Helper.GetTwoPositionDirection(Camera.main.transform.position, mTransform.position) * -5f;
            _blasteffect.SetActive(true);
        }
        _originPosition = mTransform.position;
        StartCoroutine("LoopShakeLocation");
    }

    /// <summary>
    /// Each pass jitters the soldier up to 0.2 units along x from the saved position and, every
    /// tenth pass, sets every sprite to a grey level from Helper.GetFlashingValue, based on the
    /// first sprite's red. It waits _invalidTime/400 seconds, plus _invalidTime/20 on pass 100:
    /// with 2 seconds left, that is 0.005 and 0.105. It restarts itself while stun time remains and
    /// the soldier lives.
    /// </summary>
    IEnumerator LoopShakeLocation()
    {
        if (IsDead)
        {
            yield return 0;
        }
        if (_invalidTime <= 0f)
        {
            yield return 0;
        }

        float deltaColorValue = -999f;
        mTransform.position = _originPosition + new Vector3(UnityEngine.Random.value / 5, 0, 0);
        if (_repeatcount % 10 == 0)
        {
            SpriteRenderer[] srs = gameObject.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer sr in srs)
            {
                if (deltaColorValue == -999f)
                {
                    deltaColorValue = Helper.GetFlashingValue(sr.color.r);
                }
                sr.color = new Color(deltaColorValue, deltaColorValue, deltaColorValue, 1);
            }
        }

        if (_repeatcount > 100)
        {
            _repeatcount = 0;
        }
        _repeatcount++;

        yield return new WaitForSeconds(_invalidTime / 400 + (_repeatcount == 100 ? _invalidTime / 20 : 0));

        if (_invalidTime <= 0f)
        {
            yield return 0;
        }
        else if (!IsDead)
        {
            StartCoroutine("LoopShakeLocation");
        }
    }
    #endregion

    /// <summary>
    /// Horizontal difference: the target's y is replaced by local's, so (3,5,4) minus (0,1,0) gives
    /// (3,0,4). Distance checks built on it ignore height.
    /// </summary>
    private Vector3 Vector3Minus(Vector3 target, Vector3 local)
    {
        return new Vector3(target.x, local.y, target.z) - local;
    }

    private void SetSoldierPositionsAroundBuilding()
    {
        float size = _targetObject.Controller.Properties.Size / 2f;
        bool isBetweenX = mTransform.position.x >= _targetObject.mTransform.position.x - size
                         && mTransform.position.x <= _targetObject.mTransform.position.x + size;
        bool isBetweenZ = mTransform.position.z >= _targetObject.mTransform.position.z - size
                         && mTransform.position.z <= _targetObject.mTransform.position.z + size;
        bool canFindSpot = isBetweenX || isBetweenZ;
        bool isRight = mTransform.position.x >= _targetObject.mTransform.position.x + size;
        bool isUp = mTransform.position.z >= _targetObject.mTransform.position.z + size;

        float indent = 0.05f;
        List<Vector3> positions = new List<Vector3>();

        if (canFindSpot)
        {
            if (isBetweenX)
            {
                int addX = 0;
                while (addX * indent + _targetObject.mTransform.position.x - size <= _targetObject.mTransform.position.x + size)
                {
                    Vector3 temp = _targetObject.mTransform.position;
                    if (isUp)
                    {
                        temp.z = _targetObject.mTransform.position.z + size + _attackRange;
                    }
                    else
                    {
                        temp.z = _targetObject.mTransform.position.z - size - _attackRange;
                    }
                    temp.x = addX * indent + _targetObject.mTransform.position.x - size;
                    positions.Add(temp);
                    addX++;
                }
            }
            else
            {
                int addZ = 0;
                while (addZ * indent + _targetObject.mTransform.position.z - size <= _targetObject.mTransform.position.z + size)
                {
                    Vector3 temp = _targetObject.mTransform.position;
                    if (isRight)
                    {
                        temp.x = _targetObject.mTransform.position.x + size + _attackRange;
                    }
                    else
                    {
                        temp.x = _targetObject.mTransform.position.x - size - _attackRange;
                    }
                    temp.z = addZ * indent + _targetObject.mTransform.position.z - size;
                    positions.Add(temp);
                    addZ++;
                }
            }

        }
        Vector3 next = positions[BattleManager.Instance.RandomInt(0, positions.Count, "armybehavior", 2267)];
        _next = next;
    }

    /// <summary>
    /// Picks a free spot on a ring of points around the building for this Aborigines soldier and
    /// sends the agent there. With up to 32 soldiers, the spacing is 0.5 and the ring holds
    /// size·4/0.5 points; with more, the spacing is size·4 divided by the soldier count, clamped to
    /// 0.18–0.5, so size 4 with 40 soldiers gives a spacing of 0.4 and 40 points.
    /// </summary>
    private void SetHammerPositionsAroundBuilding(FacilityBehavior facility, IEnumerable<ArmyBehavior> hammers)
    {
        //根据锤人的个数来决定锤人之间的间隙和一圈的坐标点个数
        int hammersIndex = hammers.Count();
        int count = 0;
        float indent = 0;
        if (hammersIndex <= 32)
        {
            indent = 0.5f;
            count = (int)(_targetObject.Controller.Properties.Size * 4 / indent);
        }
        else
        {
            indent = Mathf.Clamp(_targetObject.Controller.Properties.Size * 4f / hammersIndex, 0.18f, 0.5f);
            count = Mathf.CeilToInt(_targetObject.Controller.Properties.Size * 4 / indent);
        }

        int size = facility.Controller.Properties.Size;
        Vector3 center = facility.mTransform.position;
        float padding = 0f;// small number that forces path values to be off position
        var leftTop = center - (new Vector3((size / 2f) + padding, 0, (size / 2f) + padding));
        var rightBottom = center + (new Vector3((size / 2f) + padding, 0, -(size / 2f) - padding));
        var rightTop = center + (new Vector3(size / 2f + padding, 0, size / 2f + padding));
        var leftBottom = center - (new Vector3(size / 2f + padding, 0, -(size / 2f) - padding));

        List<Vector3> corners = new List<Vector3>();
        List<Vector3> positions = new List<Vector3>();

        // The ring is built in four quarters, one per side, each starting from a corner and
        // stepping by the spacing; the first point of each quarter is kept as a corner.
        for (int i = 0; i < count; i++)
        {
            if (i < count / 4f)
            {
                positions.Add(leftTop + (new Vector3(indent, 0, 0)) * i);
                if (corners.Count == 0)
                {
                    corners.Add(positions[0]);
                }
            }
            if (i >= count / 4f && i < count / 2f)
            {

                positions.Add(rightBottom + (new Vector3(0, 0, indent)) * (i - count / 4));
                if (corners.Count == 1)
                {
                    corners.Add(positions[positions.Count - 1]);
                }
            }
            if (i >= count / 2f && i < count * 3f / 4)
            {
                positions.Add(rightTop + (new Vector3(-indent, 0, 0)) * (i - count / 2));
                if (corners.Count == 2)
                {
                    corners.Add(positions[positions.Count - 1]);
                }
            }
            if (i >= count * 3f / 4)
            {
                positions.Add(leftBottom + (new Vector3(0, 0, -indent)) * (i - count * 3 / 4));
                if (corners.Count == 3)
                {
                    corners.Add(positions[positions.Count - 1]);
                }
            }
        }
        bool hasSpot = false;
        // The search starts at the corner nearest the soldier and widens both ways around the
        // ring, taking the first point that no soldier beside the target has claimed within 0.1
        // units.
        int corner = positions.IndexOf(corners.OrderBy(c => Vector3Minus(c, mTransform.position).sqrMagnitude).First());
        for (int j = 0; j < (count / 2f); j++)
        {
            int positive = (corner + j) >= positions.Count ? (corner + j) - positions.Count : (j + corner);
            int negative = (corner - j) < 0 ? (corner - j) + positions.Count : (corner - j);
            if (!hammers.Any(h => h._isBesideTarget && Vector3Minus(h._besidePosition, positions[positive]).sqrMagnitude < 0.01f))
            {
                _agent.destination = positions[positive];
                _next = positions[positive];
                hasSpot = true;
                break;
            }
            else if (!hammers.Any(h => h._isBesideTarget && Vector3Minus(h._besidePosition, positions[negative]).sqrMagnitude < 0.01f))
            {
                _agent.destination = positions[negative];
                _next = positions[negative];
                hasSpot = true;
                break;
            }
        }
        // When every spot is taken, a random ring point is used; the chosen point is then recorded
        // as this soldier's claim.
        if (!hasSpot)
        {
            _next = positions[BattleManager.Instance.RandomInt(0, positions.Count - 1, "armybehavior", 2363)];
            _agent.destination = _next;
        }

        _besidePosition = _next;
    }

    /// <summary>
    /// For a medic without a patient: picks the nearest landed, living non-medic. On a new pick
    /// farther than 4 units, it walks toward that soldier with a random stop distance of 2 to 3
    /// units; otherwise, while standing, it just turns to face it. With nobody to follow, nothing
    /// changes.
    /// </summary>
    private void FollowNearestArmy()
    {
        if (_isRetreat || _isGameOver)
        {
            return;
        }

        var nearestArmy = PublicData.Armys.Where(army => army._isLandBoat && !army.IsDead && army.ArmyType != (int)ArmyEnum.Medic)
                                           .OrderBy(a => (a.mTransform.position - mTransform.position).magnitude).FirstOrDefault();
        float remainDistance = 99999f;
        if (nearestArmy != null)
        {
            if (_targetArmy != nearestArmy)
            {
                _targetArmy = nearestArmy;
                remainDistance = (_targetArmy.mTransform.position - mTransform.position).magnitude;
                if (remainDistance > 4)
                {
                    _next = nearestArmy.mTransform.position;
                    _agent.enabled = true;
                    _agent.destination = _next;
                    _agent.speed = _moveSpeed;
                    _dir = Vector3Minus(_next, mTransform.position);
                    _dir.Normalize();
                    _armySprite.ArmyAnimation.Walk(_dir);
                    _state = ArmyAnimation.State.Walk;
                    _medicRemainningDistance = BattleManager.Instance.RandomFloat(2f, 3f, 10000f, "armybehavior", 2403);
                }
                else if (_state == ArmyAnimation.State.Stand)
                {
                    _armySprite.ArmyAnimation.Stand(_targetArmy.mTransform.position - mTransform.position);
                }
            }
            else
            {
                if (_state == ArmyAnimation.State.Stand)
                {
                    _armySprite.ArmyAnimation.Stand(_targetArmy.mTransform.position - mTransform.position);
                }
            }
        }


    }

    /// <summary>
    /// Keeps the medic within 4 units of its patient, re-pointing the agent at the patient's
    /// current position with a fresh stop distance whenever it is farther.
    /// </summary>
    private void FollowTargetArmy()
    {
        if (_isRetreat || _isGameOver)
        {
            return;
        }

        var remainDistance = (_targetArmy.mTransform.position - mTransform.position).magnitude;
        if (remainDistance > 4)
        {
            _next = _targetArmy.mTransform.position;
            _agent.enabled = true;
            _agent.destination = _next;
            _agent.speed = _moveSpeed;
            _dir = Vector3Minus(_next, mTransform.position);
            _dir.Normalize();
            _armySprite.ArmyAnimation.Walk(_dir);
            _state = ArmyAnimation.State.Walk;
            _medicRemainningDistance = BattleManager.Instance.RandomFloat(2f, 3f, 10000f, "armybehavior", 2442);
        }
    }

    /// <summary>
    /// Pairs medics with injured soldiers across all instances, using the shared lists. Patients
    /// are ordered by current HP, lowest first. A dispatched medic that is out of attack range
    /// walks to a point 3 units beyond its patient on the far side: a medic at (0,0,0) and a
    /// patient at (10,0,0) give (13,0,0). Does nothing while retreating or after game over.
    /// </summary>
    private void DeployMedic()
    {
        if (_isRetreat || _isGameOver)
        {
            return;
        }

        if (_injuredSoldiers.Count > 0)
        {
            // OrderBy is deferred, so each enumeration of injuredSoldier sorts the list again by
            // current HP.
            var injuredSoldier = _injuredSoldiers.OrderBy(army => army._currentHP);

            //生存中的受伤士兵大于医生责任数
            if (_injuredSoldiers.Count > _allMedicSoldiers.Count)
            {
                List<ArmyBehavior> injuredSoldiersWithoutMedic = new List<ArmyBehavior>();
                // The free medic pool is a copy of the shared list without entries that compare
                // equal to null, which for Unity objects includes destroyed ones.
                var aliveMedicSolders = _allMedicSoldiers.ToList();
                for (int i = 0; i < aliveMedicSolders.Count; i++)
                {
                    if (aliveMedicSolders[i] == null)
                    {
                        aliveMedicSolders.RemoveAt(i);
                        i--;
                    }
                }

                bool isAllMedics = true;
                bool hasMedics = false;

                int index = 0;
                //获取 病人列表，并清空没有医生的病人
                foreach (var injured in injuredSoldier)
                {
                    if (index < _allMedicSoldiers.Count)
                    {
                        if (injured._medicSoldiersWhoIsCuringMe.Count == 0)
                        {
                            injuredSoldiersWithoutMedic.Add(injured);
                        }
                        if (injured._medicSoldiersWhoIsCuringMe.Count >= 1)
                        {
                            aliveMedicSolders.Remove(injured._medicSoldiersWhoIsCuringMe[0]);
                            while (injured._medicSoldiersWhoIsCuringMe.Count > 1)
                            {
                                var temp = injured._medicSoldiersWhoIsCuringMe[1];
                                injured._medicSoldiersWhoIsCuringMe.Remove(temp);
                            }
                        }

                        if (injured.ArmyType != (int)ArmyEnum.Medic)
                        {
                            isAllMedics =false;
                        }
                        else
                        {
                            hasMedics = true;
                        }
                    }
                    else
                    {
                        while (injured._medicSoldiersWhoIsCuringMe.Count > 0)
                        {
                            var temp = injured._medicSoldiersWhoIsCuringMe[0];
                            injured._medicSoldiersWhoIsCuringMe.Remove(temp);
                        }
                    }
                    index++;
                }

                if (hasMedics)
                {
                    //如若都是医生
                    //医生互相治疗
                    if (isAllMedics)
                    {
                        for (int i = 0; i < injuredSoldiersWithoutMedic.Count; i++)
                        {
                            var soldier = injuredSoldiersWithoutMedic[i];

                            // If the one free medic is the patient itself, a random other medic
                            // swaps roles with it: the patient takes over that medic's patient,
                            // and that medic treats the patient instead.
                            if (aliveMedicSolders.Count == 1)
                            {
                                //如果剩下患者和医生都是同一个人
                                if (aliveMedicSolders[0] == soldier)
                                {
                                    //如果还有其他医生
                                    //选择任意一个医生,弱者作为他的病人等待
                                    if (_allMedicSoldiers.Count > 1)
                                    {
                                        var otherMedicSoldiers = _allMedicSoldiers.Where(s => s != soldier).ToList();
                                        if (otherMedicSoldiers.Count > 0)
                                        {
                                            var medicTurnsPatient = otherMedicSoldiers[BattleManager.Instance.RandomInt(0, otherMedicSoldiers.Count, "armybehavior", 2533)];
                                            //原来的病友变成护士，去找之前那个医生
                                            //不能保证两个医生都会出发了
                                            soldier._targetArmy = medicTurnsPatient._targetArmy;
                                            soldier._medicSoldiersWhoIsCuringMe.Clear();
                                            soldier._medicSoldiersWhoIsCuringMe.Add(medicTurnsPatient);

                                            medicTurnsPatient._targetArmy._medicSoldiersWhoIsCuringMe.Clear();
                                            medicTurnsPatient._targetArmy._medicSoldiersWhoIsCuringMe.Add(soldier);
                                            medicTurnsPatient._targetArmy = soldier;

                                            var distance = soldier._targetArmy.mTransform.position - soldier.mTransform.position;
                                            if (distance.sqrMagnitude > soldier._attackRange * soldier._attackRange)
                                            {
                                                soldier._medicRemainningDistance = 3;
                                                soldier._next = soldier._targetArmy.mTransform.position + (soldier._targetArmy.mTransform.position - soldier.mTransform.position).normalized * 3;
                                                soldier._agent.enabled = true;
                                                soldier._agent.destination = soldier._next;
                                                soldier._agent.speed = soldier._moveSpeed;
                                                soldier._dir = Vector3Minus(soldier._next, soldier.mTransform.position);
                                                soldier._dir.Normalize();
                                                soldier._armySprite.ArmyAnimation.Walk(soldier._dir);
                                                soldier._state = ArmyAnimation.State.Walk;
                                            }

                                            var distance2 = medicTurnsPatient._targetArmy.mTransform.position - medicTurnsPatient.mTransform.position;
                                            if (distance2.sqrMagnitude > medicTurnsPatient._attackRange * medicTurnsPatient._attackRange)
                                            {
                                                medicTurnsPatient._medicRemainningDistance = 3;
                                                medicTurnsPatient._next = medicTurnsPatient._targetArmy.mTransform.position + (medicTurnsPatient._targetArmy.mTransform.position - medicTurnsPatient.mTransform.position).normalized * 3;
                                                medicTurnsPatient._agent.enabled = true;
                                                medicTurnsPatient._agent.destination = medicTurnsPatient._next;
                                                medicTurnsPatient._agent.speed = medicTurnsPatient._moveSpeed;
                                                medicTurnsPatient._dir = Vector3Minus(medicTurnsPatient._next, medicTurnsPatient.mTransform.position);
                                                medicTurnsPatient._dir.Normalize();
                                                medicTurnsPatient._armySprite.ArmyAnimation.Walk(medicTurnsPatient._dir);
                                                medicTurnsPatient._state = ArmyAnimation.State.Walk;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    var medicSoldier = aliveMedicSolders[0];
                                    soldier._medicSoldiersWhoIsCuringMe.Add(medicSoldier);
                                    aliveMedicSolders.Remove(medicSoldier);
                                    medicSoldier._targetArmy = soldier;

                                    var distance = medicSoldier._targetArmy.mTransform.position - medicSoldier.mTransform.position;
                                    if (distance.sqrMagnitude > medicSoldier._attackRange * medicSoldier._attackRange)
                                    {
                                        medicSoldier._medicRemainningDistance = 3;
                                        medicSoldier._next = medicSoldier._targetArmy.mTransform.position + (medicSoldier._targetArmy.mTransform.position - medicSoldier.mTransform.position).normalized * 3;
                                        medicSoldier._agent.enabled = true;
                                        medicSoldier._agent.destination = medicSoldier._next;
                                        medicSoldier._agent.speed = medicSoldier._moveSpeed;
                                        medicSoldier._dir = Vector3Minus(medicSoldier._next, medicSoldier.mTransform.position);
                                        medicSoldier._dir.Normalize();
                                        medicSoldier._armySprite.ArmyAnimation.Walk(medicSoldier._dir);
                                        medicSoldier._state = ArmyAnimation.State.Walk;
                                    }
                                }
                            }
                            else if (aliveMedicSolders.Count > 0)
                            {
                                var medicSoldier = aliveMedicSolders.First(me => me != soldier);
                                if (medicSoldier == null)
                                {
                                    continue;
                                }
                                soldier._medicSoldiersWhoIsCuringMe.Add(medicSoldier);
                                aliveMedicSolders.Remove(medicSoldier);
                                medicSoldier._targetArmy = soldier;

                                var distance = medicSoldier._targetArmy.mTransform.position - medicSoldier.mTransform.position;
                                if (distance.sqrMagnitude > medicSoldier._attackRange * medicSoldier._attackRange)
                                {
                                    medicSoldier._medicRemainningDistance = 3;
                                    medicSoldier._next = medicSoldier._targetArmy.mTransform.position + (medicSoldier._targetArmy.mTransform.position - medicSoldier.mTransform.position).normalized * 3;
                                    medicSoldier._agent.enabled = true;
                                    medicSoldier._agent.destination = medicSoldier._next;
                                    medicSoldier._agent.speed = medicSoldier._moveSpeed;
                                    medicSoldier._dir = Vector3Minus(medicSoldier._next, medicSoldier.mTransform.position);
                                    medicSoldier._dir.Normalize();
                                    medicSoldier._armySprite.ArmyAnimation.Walk(medicSoldier._dir);
                                    medicSoldier._state = ArmyAnimation.State.Walk;
                                }
                            }
                        }
                    }
                    //还有平民
                    else
                    {
                        // Mixed patients: injured medics are served first by another free medic,
                        // then the remaining non-medic patients take the free medics in pool
                        // order.
                        List<ArmyBehavior> medics = injuredSoldiersWithoutMedic.Where(s => s.ArmyType == (int)ArmyEnum.Medic).ToList();
                        foreach (var soldier in medics)
                        {
                            if (aliveMedicSolders.Count == 1 && aliveMedicSolders[0] == soldier)
                            {

                            }
                            else
                            {
                                var medicSoldier = aliveMedicSolders.First(me => me != soldier);
                                if (medicSoldier == null)
                                {
                                    aliveMedicSolders.Remove(medicSoldier);
                                    continue;
                                }
                                soldier._medicSoldiersWhoIsCuringMe.Add(medicSoldier);
                                aliveMedicSolders.Remove(medicSoldier);
                                medicSoldier._targetArmy = soldier;

                                var distance = medicSoldier._targetArmy.mTransform.position - medicSoldier.mTransform.position;
                                if (distance.sqrMagnitude > medicSoldier._attackRange * medicSoldier._attackRange)
                                {
                                    medicSoldier._medicRemainningDistance = 3;
                                    medicSoldier._next = medicSoldier._targetArmy.mTransform.position + (medicSoldier._targetArmy.mTransform.position - medicSoldier.mTransform.position).normalized * 3;
                                    medicSoldier._agent.enabled = true;
                                    medicSoldier._agent.destination = medicSoldier._next;
                                    medicSoldier._agent.speed = medicSoldier._moveSpeed;
                                    medicSoldier._dir = Vector3Minus(medicSoldier._next, medicSoldier.mTransform.position);
                                    medicSoldier._dir.Normalize();
                                    medicSoldier._armySprite.ArmyAnimation.Walk(medicSoldier._dir);
                                    medicSoldier._state = ArmyAnimation.State.Walk;
                                }
                            }
                        }

                        foreach (var soldier in injuredSoldiersWithoutMedic)
                        {
                            if (medics.Contains(soldier))
                            {
                                continue;
                            }
                            else if (aliveMedicSolders.Count > 0)
                            {
                                var medicSoldier = aliveMedicSolders[0];
                                soldier._medicSoldiersWhoIsCuringMe.Add(medicSoldier);
                                aliveMedicSolders.Remove(medicSoldier);
                                medicSoldier._targetArmy = soldier;

                                var distance = medicSoldier._targetArmy.mTransform.position - medicSoldier.mTransform.position;
                                if (distance.sqrMagnitude > medicSoldier._attackRange * medicSoldier._attackRange)
                                {
                                    medicSoldier._medicRemainningDistance = 3;
                                    medicSoldier._next = medicSoldier._targetArmy.mTransform.position + (medicSoldier._targetArmy.mTransform.position - medicSoldier.mTransform.position).normalized * 3;
                                    medicSoldier._agent.enabled = true;
                                    medicSoldier._agent.destination = medicSoldier._next;
                                    medicSoldier._agent.speed = medicSoldier._moveSpeed;
                                    medicSoldier._dir = Vector3Minus(medicSoldier._next, medicSoldier.mTransform.position);
                                    medicSoldier._dir.Normalize();
                                    medicSoldier._armySprite.ArmyAnimation.Walk(medicSoldier._dir);
                                    medicSoldier._state = ArmyAnimation.State.Walk;
                                }
                            }
                        }
                    }

                }
                //如果小兵全是非医生
                else
                {
                    // When no patient is a medic, free medics are handed out in pool order until
                    // none remain, and later patients wait.
                    foreach (var soldier in injuredSoldiersWithoutMedic)
                    {
                        if (aliveMedicSolders.Count == 0)
                        {
                            continue;
                        }
                        else
                        {
                            var medicSoldier = aliveMedicSolders[0];
                            soldier._medicSoldiersWhoIsCuringMe.Add(medicSoldier);
                            aliveMedicSolders.Remove(medicSoldier);
                            medicSoldier._targetArmy = soldier;
                            if (medicSoldier._targetArmy == null)
                                continue;
                            var distance = medicSoldier._targetArmy.mTransform.position - medicSoldier.mTransform.position;
                            if (distance.sqrMagnitude > medicSoldier._attackRange * medicSoldier._attackRange)
                            {
                                medicSoldier._medicRemainningDistance = 3;
                                medicSoldier._next = medicSoldier._targetArmy.mTransform.position + (medicSoldier._targetArmy.mTransform.position - medicSoldier.mTransform.position).normalized * 3;
                                medicSoldier._agent.enabled = true;
                                medicSoldier._agent.destination = medicSoldier._next;
                                medicSoldier._agent.speed = medicSoldier._moveSpeed;
                                medicSoldier._dir = Vector3Minus(medicSoldier._next, medicSoldier.mTransform.position);
                                medicSoldier._dir.Normalize();
                                medicSoldier._armySprite.ArmyAnimation.Walk(medicSoldier._dir);
                                medicSoldier._state = ArmyAnimation.State.Walk;

                            }
                        }
                    }
                }
            }
            else
            {
                // No more injured than medics: every unattended patient can be served. Injured
                // medics leave the free pool, so none is sent to treat itself, and extra medics on
                // one patient are trimmed to one.
                var patientList = new List<ArmyBehavior>();
                var aliveMedicSolders = _allMedicSoldiers.ToList();
                foreach (var soldier in injuredSoldier)
                {
                    switch (soldier._medicSoldiersWhoIsCuringMe.Count)
                    {
                        case 0:
                            patientList.Add(soldier);
                            if (soldier.ArmyType == (int)ArmyEnum.Medic)
                            {
                                aliveMedicSolders.Remove(soldier);
                            }
                            break;
                        case 1:
                            aliveMedicSolders.Remove(soldier._medicSoldiersWhoIsCuringMe[0]);
                            break;
                        default:
                            while (soldier._medicSoldiersWhoIsCuringMe.Count > 1)
                            {
                                var temp = soldier._medicSoldiersWhoIsCuringMe[1];
                                soldier._medicSoldiersWhoIsCuringMe.Remove(temp);
                            }
                            aliveMedicSolders.Remove(soldier._medicSoldiersWhoIsCuringMe[0]);
                            break;
                    }
                }

                // Unattended patients take free medics in order of current HP.
                for (int i = 0; i < patientList.Count; i++)
                {
                    var soldier = patientList[i];
                    if (aliveMedicSolders.Count > 0)
                    {
                        var medicSoldier = aliveMedicSolders[0];
                        soldier._medicSoldiersWhoIsCuringMe.Add(medicSoldier);
                        medicSoldier._targetArmy = soldier;
                        aliveMedicSolders.Remove(medicSoldier);
                        if (medicSoldier._targetArmy == null)
                            continue;
                        var distance = medicSoldier._targetArmy.mTransform.position - medicSoldier.mTransform.position;
                        if (distance.sqrMagnitude > medicSoldier._attackRange * medicSoldier._attackRange)
                        {
                            medicSoldier._medicRemainningDistance = 3;
                            medicSoldier._next = medicSoldier._targetArmy.mTransform.position + (medicSoldier._targetArmy.mTransform.position - medicSoldier.mTransform.position).normalized * 3;
                            medicSoldier._agent.enabled = true;
                            medicSoldier._agent.destination = medicSoldier._next;
                            medicSoldier._agent.speed = medicSoldier._moveSpeed;
                            medicSoldier._dir = Vector3Minus(medicSoldier._next, medicSoldier.mTransform.position);
                            medicSoldier._dir.Normalize();
                            medicSoldier._armySprite.ArmyAnimation.Walk(medicSoldier._dir);
                            medicSoldier._state = ArmyAnimation.State.Walk;
                        }
                    }
                }

                // Any medic still free joins the soldier with the lowest current HP.
                for (int i = aliveMedicSolders.Count - 1; i >= 0; i--)
                {
                    var medicSoldier = aliveMedicSolders[i];
                    var soldier = injuredSoldier.First();
                    soldier._medicSoldiersWhoIsCuringMe.Add(medicSoldier);
                    medicSoldier._targetArmy = soldier;
                    aliveMedicSolders.Remove(medicSoldier);
                    if (medicSoldier._targetArmy == null)
                        continue;

                    var distance = medicSoldier._targetArmy.mTransform.position - medicSoldier.mTransform.position;
                    if (distance.sqrMagnitude > medicSoldier._attackRange * medicSoldier._attackRange)
                    {
                        medicSoldier._medicRemainningDistance = 3;
                        medicSoldier._next = medicSoldier._targetArmy.mTransform.position + (medicSoldier._targetArmy.mTransform.position - medicSoldier.mTransform.position).normalized * 3;
                        medicSoldier._agent.enabled = true;
                        medicSoldier._agent.destination = medicSoldier._next;
                        medicSoldier._agent.speed = medicSoldier._moveSpeed;
                        medicSoldier._dir = Vector3Minus(medicSoldier._next, medicSoldier.mTransform.position);
                        medicSoldier._dir.Normalize();
                        medicSoldier._armySprite.ArmyAnimation.Walk(medicSoldier._dir);
                        medicSoldier._state = ArmyAnimation.State.Walk;
                    }
                }
            }
        }
    }
}
