/*
 * Holds one deployed troop's stats and state, and routes commands to its attack, battle AI and
 * path components. Initialize must run first. It loads config and level data, sets HP, adds the
 * sprite, attack, AI and path mover, and initializes the FrameBehaviours on the object. GotDamage
 * changes HP, triggers death and asks MedicManager to reassign medics. The ChangeTarget, freeze
 * and retreat methods forward to the AI, most after checking IsDead and IsRetreat.
 */
using UnityEngine;
using System.Collections.Generic;

public class TroopProperties : MonoBehaviour
{
    protected GridTransform gridTransform;
    protected PathMoveController pathMoveController;
    protected TroopBattleAI battleAI;
    protected TroopAttack troopAttack;

    public ArmySprite armySprite;
    public TroopsConfig attackData;
    public TroopLevel attackLevelData;
    public bool IsDead { get; private set; }
    public bool CanBeAttack
    {
        get
        {
            return !IsDead && !IsInSmoke;
        }
    }
    public bool CanBeMedic
    {
        get
        {
            // This is the same test DeployMedic uses to pick wounded troops.
            return currentHp < hpMax && !IsDead;
        }
    }
    public bool IsInSmoke { get; set; }
    public bool IsActive { get; set; }
    public bool IsFreeze { get; set; }
    public bool IsRetreat { get; set; }
    public float attackRange;
    public Vector3 BornPos;

    public Vector3 Position
    {
        get
        {
            return gridTransform.Position;
        }
    }
    public Vector2 PositionXZ
    {
        get
        {
            return gridTransform.PositionXZ;
        }
    }
    public int Id;
    public float hpMax;
    public float currentHp;
    private int type;
    public int landingIndex;

    public int Type
    {
        get
        {
            return type;
        }
    }

    public int level
    {
        get
        {
            // The level is looked up per troop type in the attacker's deploy data rather than
            // stored here. It is 1-based, hence Levels[level - 1] in Initialize.
            return AttackScene.Current.BattleData.attackerData.deployTroopLevel[type];
        }
    }

    public string troopName
    {
        get
        {
            return TypeManager.GetName(type);
        }
    }
    public string troopNameId
    {
        get
        {
            return troopName + "_" + Id.ToString();
        }
    }

    #region Hp ratio and attack ratio
    public float HpRatio;
    public float AttackRatio;
    #endregion

    public Transform mTransform;

    public bool IsMoving
    {
        get
        {
            return pathMoveController.isMoving;
        }
    }

    /// <summary>
    /// Medics recorded as healing this troop. MedicManager reads and rewrites this list on each
    /// reassignment.
    /// </summary>
    public List<TroopProperties> medicsWhoIsCuringMe;

    void Awake()
    {

    }

    public void Initialize(int _type, int _landingIndex, float hpRatio, float attackRatio)
    {
        mTransform = transform;
        gridTransform = GetComponent<GridTransform>();
        IsDead = false;
        IsActive = true;
        IsInSmoke = false;
        IsRetreat = false;
        HpRatio = hpRatio;
        AttackRatio = attackRatio;
        landingIndex = _landingIndex;
        type = _type;
        attackData = NetworkDataAcquisition.TroopsConfigs[_type];
        attackLevelData = attackData.Levels[level - 1];
        // HitPoints is scaled by 1 + HpRatio, so 100 HP with an HpRatio of 0.2 gives 120.
        hpMax = attackData.Levels[level - 1].HitPoints * (1.0f + HpRatio);
        currentHp = hpMax;
        // The spawn point is shifted by +1.2 in x and +1.8 in z, with height set to 0.1.
        gridTransform.Position = new Vector3(gridTransform.Position.x + 1.2f, 0.1f, gridTransform.Position.z + 1.8f);
        armySprite = gameObject.AddComponent<ArmySprite>();
        armySprite.Type = _type;
        armySprite.Init();
        // Component classes are found by name, so a troop whose troopName is Tank gets TankAttack
        // and TankBattleAI. Every troop name needs both classes.
        troopAttack = (TroopAttack)gameObject.AddComponent(troopName + "Attack");
        battleAI = (TroopBattleAI)gameObject.AddComponent(troopName + "BattleAI");
        pathMoveController = gameObject.AddComponent<PathMoveController>();

        // The FrameBehaviour components, the three just added included, are initialized only after
        // attackData, attackLevelData and armySprite are set. TroopAttack's OnInit reads all
        // three.
        FrameBehaviour[] behaviors = gameObject.GetComponentsInChildren<FrameBehaviour>();
        foreach (FrameBehaviour frame in behaviors)
        {
            frame.Initialize();
        }
        InitBullet();
        attackRange = attackData.AttackRange;
        // medicsWhoIsCuringMe stays null until this point, so MedicManager can only handle the
        // troop after Initialize returns.
        medicsWhoIsCuringMe = new List<TroopProperties>();
    }

    /// <summary>
    /// killer must not be null, because its name goes into the replay. A negative damage heals: HP
    /// rises and is capped at hpMax, so 110 of 120 with -20 becomes 120. Healing does not trigger
    /// medic reassignment, which only follows damage &gt; 0.
    /// </summary>
    public virtual void GotDamage(float damage, GameObject killer)
    {
        if (IsDead)
        {
            return;
        }
        ReplayRecord.Instance.RecordTroopGotDamage(troopNameId, killer.name, damage, mTransform.position);
        currentHp -= damage;
        if (currentHp <= 0)
        {
            // The Hurt animation and medic reassignment still run after the killing blow, with
            // currentHp already set to 0 by Dead.
            Dead();
        }
        if (currentHp >= hpMax)
        {
            currentHp = hpMax;
        }
        if (armySprite != null && armySprite.ArmyAnimation != null)
        {
            armySprite.ArmyAnimation.Hurt(hpMax, currentHp);
        }
        if (damage > 0)
        {
            MedicManager.DeployMedic();
        } 
    }

    public virtual void Break()
    {
        troopAttack.Break();
        battleAI.Break();
    }

    public virtual void BreakFlare()
    {
        // A flare interrupts the troop only while its AI has not yet arrived.
        if (!battleAI.isArrive)
        {
            Break();
        }
    }

    public virtual void Freeze(float delay)
    {
        // Freezes now and schedules UnFreeze after the delay through BattleScheduler.
        Freeze();
        System.Action callback = () =>
        {
            UnFreeze();
        };
        BattleScheduler.Instance.SchedulerAfterDelay(callback, delay);
    }

    public virtual void Freeze()
    {
        battleAI.Freeze();
    }

    public virtual void UnFreeze()
    {
        battleAI.UnFreeze();
    }

    public virtual void Dead()
    {
        // Clears IsActive and HP, plays the death animation and stops the AI before BattleManager
        // is notified.
        IsDead = true;
        IsActive = false;
        currentHp = 0;
        if (armySprite != null)
        {
            armySprite.ArmyAnimation.Die();
        }
        battleAI.Break();
        BattleManager.Instance.OnTroopDead(this);
    }

    public void InitBullet()
    {

    }

    public void ChangeTarget(Vector3 worldPos)
    {
        if (IsDead || IsRetreat)
        {
            return;
        }
        // Moving to a position breaks the current attack first, while the building overload leaves
        // that to the AI.
        troopAttack.Break();
        battleAI.ChangeMoveToTarget(worldPos);
    }

    public void ChangeTarget(FacilityBehavior building)
    {
        if (IsDead || IsRetreat)
        {
            return;
        }
        battleAI.ChangeMoveToTarget(building);
    }

    public void ChangeTroopTarget(TroopProperties troop)
    {
        if (IsDead || IsRetreat)
        {
            return;
        }
        battleAI.ChangeTroopTarget(troop);
    }

    public void TroopStopRetreat()
    {
        if (IsDead)
        {
            return;
        }
        // Unlike TroopUnStopRetreat and TroopRetreat, this leaves IsRetreat unchanged.
        battleAI.StopRetreat(BornPos);

    }

    public void TroopUnStopRetreat()
    {
        if (IsDead)
        {
            return;
        }
        IsRetreat = true;
        battleAI.UnStopRetreat();
    }

    public void TroopRetreat()
    {
        if (IsDead)
        {
            return;
        }
        IsRetreat = true;
        // The troop heads back to BornPos.
        battleAI.Retreat(BornPos);
    }
}
