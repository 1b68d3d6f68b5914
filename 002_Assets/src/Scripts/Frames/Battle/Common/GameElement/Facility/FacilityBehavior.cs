/*
 * Base battle behaviour for an island building. It sets the building's hit points from recorded
 * replay data or from TotalHP, logs its creation, hurt and death events in live battles, and adds
 * grid, bound and troop-slot components to buildings that can be attacked. It also shows an HP bar
 * that appears once the building is hurt. Hurt lowers HP and calls Dead at zero, and Dead runs the
 * death visuals, debris, events and logging. Invalid, FrameUpdate, BlastEffect and
 * LoopShakeLocation together run a timed disabled state with shaking and flashing. Smaller helpers
 * cap hammer and Sherman hit effects and animate a target ring.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class FacilityBehavior : FrameBehaviour
{  
    public GameObject Parent { get; set; }
    public InteractController Controller { get; set; }

    //dynamic
    public bool CanBeAttacked
    {
        // True while HP is above zero. OnInit reads it to decide whether attack-related components
        // are added, so a building with TotalHP 0 gets none.
        get { return _curHP > 0; }
    }

    [HideInInspector]
    public string ID;
    [HideInInspector]
    public ItemProperties CoreData;
    [HideInInspector]
    public FacilityAttackConfig AttackConfig;
    [HideInInspector]
    public LocalFacilityConfig ConfigLocal;
    [HideInInspector]
    public bool IsDead;

    public event EventHandler DeadEvent;
    /// <summary>
    /// A plain delegate field rather than an event, so any code holding the facility can assign it.
    /// ShakeCamera raises it, and Dead clears it.
    /// </summary>
    public EventHandler IsLandShakingEvent;

    [HideInInspector]
    public FacilityBattleInitInfoJson ReplayInitInfoData;
    [HideInInspector]
    public FacilityBattleProcessJason ReplayProcessData;

    /// <summary>
    /// Current hit points. In live battles damage lowers it as given; in replay only the integer
    /// part of damage is subtracted.
    /// </summary>
    public float _curHP;
    public float TotalHP;

    public Transform mTransform;
    public GridTransform gridTransform;

    public BuildingBound bound { get; private set; }
    public TroopSlots troopSlots;

    private HP _hp;
    /// <summary>
    /// True while the building is disabled. FrameUpdate counts _invalidTime down and calls
    /// Invalid(false) once it drops below zero.
    /// </summary>
    public bool _isInvalid;
    private float _invalidTime = 0;
    /// <summary>
    /// Up to three hammer effect objects, created on demand and reused by toggling their active
    /// state.
    /// </summary>
    private List<GameObject> _hammerEffects;
    /// <summary>
    /// Number of Sherman effects started within the last second; ShermanEffect refuses once it
    /// exceeds 3.
    /// </summary>
    private int _currentShermanEffects;
    private GameObject _blasteffect;
    /// <summary>
    /// Body local position captured before shaking starts. Vector3.zero means it has not been
    /// captured yet.
    /// </summary>
    private Vector3 _originPosition;
    /// <summary>
    /// Iteration counter for LoopShakeLocation. It drives the flashing on every tenth step and a
    /// longer pause near 100.
    /// </summary>
    private int _repeatcount = 0;
    private GameObject _attackSelectEffect;

    public override void OnInit()
    {
        mTransform = transform;
        ID = Controller.Properties.Id;

        // Facilities without an Id fall back to their type number as a string, so several such
        // facilities of one type share an ID.
        if (string.IsNullOrEmpty(ID))
            ID = Controller.Properties.Type.ToString();

        if (PublicData.IsReplay)
        {
            // During replay, HP comes from the recorded init info for this ID. In live battles
            // TotalHP must already be set before OnInit, because it is logged and copied into
            // _curHP.
            ReplayInitInfoData = PublicData.GetFacilityBattleInitInfoJason(ID);
            ReplayProcessData = PublicData.GetFacilityBattleProcessJason(ID);
            _curHP = TotalHP = ReplayInitInfoData.HP;
        }
        else
        {
            ReplayInitInfoData = new FacilityBattleInitInfoJson();
            ReplayInitInfoData.HP = TotalHP;
            ReplayInitInfoData.ID = ID;
            ReplayInitInfoData.Level = Controller.Properties.Level;
            PublicData.LogBattleFacilityInitInfo(this.ID, ReplayInitInfoData);

            _curHP = TotalHP;
        }

        // The components are added only when no BuildingBound exists yet and the building has HP,
        // which keeps repeated OnInit calls from adding duplicates.
        if (this.gameObject.GetComponent<BuildingBound>() == null && CanBeAttacked)
        {
            gridTransform = this.gameObject.AddComponent<GridTransform>();
            gridTransform.Init();

            bound = this.gameObject.AddComponent<BuildingBound>();
            bound.totalSize = new Vector2(Controller.Properties.TotalSize, Controller.Properties.TotalSize);

            if (Controller.Properties.Size <= 1)
            {
                bound.buildSize = bound.totalSize;
            }
            else
            {
                // Larger buildings get a build area 2 cells smaller on each axis than their total
                // area, e.g. total 5 gives build 3.
                bound.buildSize = new Vector2(bound.totalSize.x - 2, bound.totalSize.y - 2);
            }

            bound.Init();

            troopSlots = this.gameObject.AddComponent<TroopSlots>();
            troopSlots.Init();
        }


        if (Controller.Properties.MaxHp > 0)
        {
            // The HP bar is attached under the first child of the controller's prefab.
            _hp = HP.Create(Controller.Prefab.transform.GetChild(0).gameObject, true);
            _hp.Root.transform.localRotation = Quaternion.identity;

            var factor = 1;
            if (Controller.Properties.Type == (int)PublicData.BuildingArmyType.Headquarters ||
                Controller.Properties.Type == (int)PublicData.BuildingArmyType.HomeIslandHeadquarters ||
                Controller.Properties.Type == (int)PublicData.BuildingArmyType.AchievementAchieve)
            {
                _hp.Root.transform.localScale = new Vector3(3 * factor, 2 * factor, 0);
                // Headquarters-type bars show from the start only when landing to attack, revenge
                // or replay. All other bars stay hidden until the first Hurt.
                if (Islands.CurrentLanding == LandingType.Attack
                    || Islands.CurrentLanding == LandingType.Revenge
                    || Islands.CurrentLanding == LandingType.Replay)
                {
                    _hp.Root.gameObject.SetActive(true);
                }
                else
                {
                    _hp.Root.gameObject.SetActive(false);
                }
            }
            else
            {
                _hp.Root.transform.localScale = new Vector3( 2* factor, 2 * factor, 0);
                _hp.Root.gameObject.SetActive(false);
            }

            _hp.Root.transform.localPosition = new Vector3(-1.1f, 2.25f, 0.35f);
        }
    }

    protected void ShakeCamera()
    {
        if (this.IsLandShakingEvent != null)
            this.IsLandShakingEvent(this, null);
    }
 
    /// <summary>
    /// Live battles: does nothing once dead, lowers HP, shows and updates the bar and hides it at
    /// zero, starts headquarters smoke and fire at low HP, logs the damage and calls Dead at zero
    /// or below. Replay only subtracts the integer part of the damage, which matches the logged
    /// value: 37.8 is logged as "37", and 37 is subtracted on replay.
    /// </summary>
    public virtual void Hurt(float damage)
    {
        if (!PublicData.IsReplay)
        {
            if (IsDead)
                return;

            _curHP -= damage;

            if (_hp != null)
            {
                if (!this._hp.Root.gameObject.activeSelf)
                {
                    this._hp.Root.gameObject.SetActive(true);
                }

                this._hp.SetFactor(_curHP / TotalHP);
                if (_curHP <= 0)
                {
                    _hp.Root.gameObject.SetActive(false);
                }
            }

            if (CoreData.Type == (int)PublicData.BuildingArmyType.Headquarters)
            {
                // With TotalHP 1000 this triggers at 200 HP or less, and again on every later hit.
                // Overrides therefore have to guard against creating duplicates.
                if (_curHP / TotalHP <= 0.2f)
                {
                    Smoke();
                    Fire();
                }
            }
            PublicData.LogBattleFacilityProcess(this.ID, CoreData.Type, ElementActionType.Hurt, ((int)damage).ToString());

            if (_curHP <= 0)
            {
                Dead();
            }
        }
        else
        {
            _curHP -= (int)damage;
        }
    }

    /// <summary>
    /// Tears the building down once: stops effects, notifies BattleManager, removes navigation
    /// blocking, hides parts, plays the death animation or an explosion, swaps in debris, logs the
    /// death, raises DeadEvent and clears the events. Buildings with MaxHp 0 or less return early
    /// and are never marked dead here.
    /// </summary>
    public virtual void Dead()
    {
        if (_hammerEffects != null && _hammerEffects.Count > 0)
        {
            _hammerEffects.Clear();
            _hammerEffects = null;
        }

        if (Controller.Properties.MaxHp <= 0)
        {
            return;
        }

        if (this.gameObject == null)
            return;

        ShakeCamera();

        IsDead = true;

        BattleManager.Instance.OnBuildingDead(this);

        if (_attackSelectEffect != null && _attackSelectEffect.activeSelf)
        {
            _attackSelectEffect.SetActive(false);
        }

        NavMeshObstacle nmo = this.gameObject.GetComponent<NavMeshObstacle>();
        if (nmo != null)
        {
            // Removes the NavMeshObstacle so it no longer carves the navigation mesh where the
            // destroyed building stood.
            nmo.enabled = false;
            GameObject.Destroy(nmo);
        }

        if (Controller.Properties.Type == (int)PublicData.BuildingArmyType.Barbette)
        {
            mTransform.FindChild("Role").gameObject.SetActive(false);
        }

        if (Controller.BuildingFence != null)
        { 
            GameObject.Destroy(Controller.BuildingFence);
        }

        StopCoroutine("DestroyHammerEffect");
        // Hides leftover hammer effects, which HammerEffect parents under this transform with a
        // "yeren" prefab.
        for (int i = 0; i < mTransform.childCount; i++)
        {
            var go = mTransform.GetChild(i).gameObject;
            if (go.name.Contains("yeren"))
            {
                go.SetActive(false);
            }
        }

        // Without a BuildingAnimation, the first child of the prefab is hidden and a short-lived
        // explosion is spawned 5 units toward the camera instead.
        if (Controller.BuildingAnimation != null)
        {
            Controller.BuildingAnimation.Die();
        }
        else
        {
            //NOTE: no animation.
            Controller.Prefab.transform.GetChild(0).gameObject.SetActive(false);
            var effect = (GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Effects/Ship/baozha"),
             mTransform.position + Helper.GetTwoPositionDirection(Camera.main.transform.position, mTransform.position) * -5, Quaternion.identity)) as GameObject;
            GameObject.Destroy(effect, 2f);
        }

        // WaitForBoom may deactivate this object when debris exists for the building's size, so it
        // runs after the other visual steps.
        if (this.gameObject.activeSelf)
        {
            WaitForBoom();
        }

        if (!PublicData.IsReplay)
            PublicData.LogBattleFacilityProcess(this.ID, CoreData.Type, ElementActionType.Dead, string.Empty);

        //impact all icon of building
        SpriteRenderer[] sprs = this.gameObject.GetComponentsInChildren<SpriteRenderer>();
        // Destroys the SpriteRenderer components, not their objects, so the building's sprites
        // disappear while the hierarchy stays.
        foreach (SpriteRenderer spr in sprs)
            GameObject.Destroy(spr);

        //deadEvent need instantly invoke for invokelist before gameObject destroy
        if (this.DeadEvent != null)
            this.DeadEvent(this, null);

        AudioManager.Current.PlaySound("Audio/HomeScene/building_destroyed_01", false, true);

        // Clearing the events after they fire drops every subscriber, so a later call cannot
        // notify them a second time.
        DeadEvent = null;
        IsLandShakingEvent = null;

        if (_blasteffect != null) GameObject.Destroy(_blasteffect);
        if (_attackSelectEffect != null) GameObject.Destroy(_attackSelectEffect);
    }

    public virtual void Smoke() { }
    public virtual void Fire() { }

    /// <summary>
    /// Passing true extends the remaining time to the longer of the current and new duration and
    /// starts the blast visuals; e.g. 2s remaining and a new 1.5s keeps 2s, a new 3s gives 3s.
    /// Passing false restores the body position and white sprite colours. Does nothing once dead.
    /// </summary>
    public void Invalid(bool invalid, float invalidtime = 0)
    {
        if (IsDead)
            return;

        _isInvalid = invalid;

        if (invalid)
        {
            if (invalidtime > _invalidTime)
                _invalidTime = invalidtime;

            if (Controller != null && Controller.BuildingAnimation != null)
            {
                Controller.BuildingAnimation.IsInvalid = true;
            }

            BlastEffect();
        }
        else
        {
            if (Controller != null && Controller.BuildingAnimation != null)
            {
                Controller.BuildingAnimation.IsInvalid = false;
            }

            if (_blasteffect != null && _blasteffect.activeSelf)
            {
                _blasteffect.SetActive(false);
            }
            // Returns the body to the position captured in BlastEffect, undoing the shake offset.
            Controller.Body.transform.localPosition = _originPosition;

            SpriteRenderer[] sprs = this.gameObject.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer spr in sprs)
                spr.color = Color.white;
        }
    }

    /// <summary>
    /// Creates up to three hammer effects. After that it reactivates the first inactive one, or
    /// shows nothing if all three are active. Each effect shown schedules DestroyHammerEffect 1
    /// second later.
    /// </summary>
    public void HammerEffect()
    {
        if (IsDead)
            return;

        if (_hammerEffects == null)
        {
            _hammerEffects = new List<GameObject>();
        }

        if (_hammerEffects.Count >= 3)
        {
            for (int i = 0; i < _hammerEffects.Count; i++)
            {
                if (_hammerEffects[i].activeSelf == false)
                {
                    _hammerEffects[i].SetActive(true);
                    BattleScheduler.Instance.SchedulerAfterDelay(DestroyHammerEffect, 1f);

                    break;
                }
            }

            return;
        }

        var effect = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Effects/Army/yeren"), mTransform.position, Quaternion.identity) as GameObject;
        effect.transform.parent = mTransform;
        // Offset 5 units toward the camera, plus a random x/z jitter divided by 4.
        effect.transform.localPosition = Helper.GetTwoPositionDirection(Camera.main.transform.position, mTransform.position) * -5 + new Vector3(BattleManager.Instance.RandomFloat(), 0, BattleManager.Instance.RandomFloat()) / 4;

        _hammerEffects.Add(effect);

        BattleScheduler.Instance.SchedulerAfterDelay(DestroyHammerEffect, 1f);
    }

    /// <summary>
    /// Hides the first active hammer effect in the list. That may not be the one whose timer
    /// scheduled this call.
    /// </summary>
    void DestroyHammerEffect()
    {
        if (_hammerEffects == null || _hammerEffects.Count <= 0)
            return;

        for (int i = 0; i < _hammerEffects.Count; i++)
        {
            if (_hammerEffects[i].activeSelf)
            {
                _hammerEffects[i].SetActive(false);
                break;
            }
        }
    }

    /// <summary>
    /// Returns whether the caller may show another Sherman effect. The counter is admitted while it
    /// is 0 to 3, so at most four run within overlapping one-second windows, and each one is
    /// released after 1 second.
    /// </summary>
    public bool ShermanEffect()
    {
        if (IsDead)
            return false;

        if (_currentShermanEffects > 3)
            return false;

        _currentShermanEffects++;
        StartCoroutine(DestoryShermanEffect());

        return true;
    }

    IEnumerator DestoryShermanEffect()
    {
        yield return new WaitForSeconds(1f);
        _currentShermanEffects--;
    }

    /// <summary>
    /// Creates the lightning effect on first use and parents it to the building, then only
    /// repositions and reactivates it later. Captures the body's origin position once, then starts
    /// the shake loop.
    /// </summary>
    void BlastEffect()
    {
        if (IsDead)
            return;

        if (_blasteffect == null)
        {
            _blasteffect = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Effects/Ship/shandian"),
                mTransform.position + Helper.GetTwoPositionDirection(Camera.main.transform.position, mTransform.position) * -5, Quaternion.identity) as GameObject;
            // The first child's particle emitter is given a maximum particle size of 4.
            _blasteffect.transform.GetChild(0).gameObject.GetComponent<ParticleEmitter>().maxSize = 4;
            _blasteffect.transform.parent = mTransform;
        }
        else
        {
            _blasteffect.transform.position = mTransform.position + Helper.GetTwoPositionDirection(Camera.main.transform.position, mTransform.position) * -5;
            _blasteffect.SetActive(true);
        }

        if (_originPosition == Vector3.zero)
        {
            _originPosition = Controller.Body.transform.localPosition;
        }

        StartCoroutine("LoopShakeLocation");
    }

    /// <summary>
    /// Each pass nudges the body along x by a random 0 to 0.2 and flashes all sprites on every
    /// tenth pass. It then waits _invalidTime/400, plus _invalidTime/20 when the counter reaches
    /// 100 (for 4s: 0.01s, or 0.21s), and restarts itself while time remains and the building is
    /// alive.
    /// </summary>
    IEnumerator LoopShakeLocation()
    {
        if (IsDead)
        {
            yield return 0;
        }

        if (_invalidTime <= 0)
        {
            yield return 0;
        }

        // -999 is a sentinel: the grey value is taken once from the first renderer's red channel,
        // so every sprite gets the same shade.
        float deltaColorValue = -999;

        Controller.Body.transform.localPosition = _originPosition + new Vector3(UnityEngine.Random.value / 5, 0, 0);

        if (_repeatcount % 10 == 0)
        {
            SpriteRenderer[] srs = this.gameObject.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer sr in srs)
            {
                if (deltaColorValue == -999) deltaColorValue = Helper.GetFlashingValue(sr.color.r);

                sr.color = new Color(deltaColorValue, deltaColorValue, deltaColorValue, 1);
            }
        }

        // The counter is reset to 0 when it passes 100 and then incremented, so the cycle restarts
        // at 1.
        if (_repeatcount > 100)
        {
            _repeatcount = 0;
        }

        _repeatcount++;

        yield return new WaitForSeconds((_invalidTime / 400) + (_repeatcount == 100 ? (_invalidTime / 20) : 0));
        if (_invalidTime <= 0)
        {
            yield return 0;
        }
        else if (!IsDead)
            StartCoroutine("LoopShakeLocation");
    }

    /// <summary>
    /// Shows the target ring lying flat under the building at scale Size×2. Each call resets that
    /// scale, so the grow-and-hide animation starts over.
    /// </summary>
    public void SelectEffect()
    {
        if (Controller != null && Controller.Properties != null)
        {
            if (_attackSelectEffect == null)
            {
                _attackSelectEffect = new GameObject("AttackSelectEffect");
                _attackSelectEffect.AddComponent<SpriteRenderer>().sprite = AttackScene.Current.UI_Target;
                _attackSelectEffect.SetActive(true);
                _attackSelectEffect.GetComponent<SpriteRenderer>().sortingOrder = 4;
                _attackSelectEffect.transform.parent = mTransform;
                _attackSelectEffect.transform.localPosition = Vector3.zero;
                _attackSelectEffect.transform.localRotation = Quaternion.Euler(new Vector3(90, 0, 0));
                _attackSelectEffect.transform.localScale = Controller.Properties.Size * Vector3.one * 2;
            }
            else
            {
                _attackSelectEffect.SetActive(true);
                _attackSelectEffect.transform.localScale = Controller.Properties.Size * Vector3.one * 2;
            }
        }
    }

    /// <summary>
    /// Eases the ring's scale toward Size×3.2 at a rate of DeltaTime×5 and hides it once x reaches
    /// Size×3. For size 2 it grows from 4 toward 6.4 and disappears at 6.
    /// </summary>
    void AttackRangeScaleEffect()
    {
        if (_attackSelectEffect != null && _attackSelectEffect.activeSelf)
        {
            _attackSelectEffect.transform.localScale = Vector3.Lerp(_attackSelectEffect.transform.localScale, Controller.Properties.Size * Vector3.one * 3.2f, FrameManager.Instance.DeltaTime * 5);
            if (_attackSelectEffect.transform.localScale.x >= Controller.Properties.Size * 3)
            {
                _attackSelectEffect.SetActive(false);
            }
        }
    }
 
    public override void FrameUpdate()
    {
        AttackRangeScaleEffect();

        // The countdown continues while the time is zero, so Invalid(false) runs only once the
        // value has gone negative.
        if (_isInvalid)
        {
            if (_invalidTime >= 0)
                _invalidTime -= FrameManager.Instance.DeltaTime;
            else
                Invalid(false);
        }
    }

    /// <summary>
    /// Sizes 2 to 5 get a matching debris prefab, placed under the same parent at the building's
    /// local position with sorting order 2. The building is then deactivated. Other sizes spawn no
    /// debris and stay active.
    /// </summary>
    void WaitForBoom()
    {
        if (this.gameObject != null && this.gameObject.activeSelf)
        {
            GameObject prefabDebris = null;
            switch (Controller.Properties.Size)
            {
                case 2:
                    prefabDebris = (GameObject)GameObject.Instantiate(Resources.Load("Animations/Debris2"), Vector3.zero, Quaternion.identity);
                    break;
                case 3:
                    prefabDebris = (GameObject)GameObject.Instantiate(Resources.Load("Animations/Debris3"), Vector3.zero, Quaternion.identity);
                    break;
                case 4:
                    prefabDebris = (GameObject)GameObject.Instantiate(Resources.Load("Animations/Debris4"), Vector3.zero, Quaternion.identity);
                    break;
                case 5:
                    prefabDebris = (GameObject)GameObject.Instantiate(Resources.Load("Animations/Debris5"), Vector3.zero, Quaternion.identity);
                    break;
                default:
                    break;
            }

            if (prefabDebris != null)
            {
                prefabDebris.transform.parent = mTransform.parent;
                prefabDebris.transform.localPosition = mTransform.localPosition;

                foreach (Transform t in prefabDebris.transform)
                {
                    t.renderer.sortingOrder = 2;
                }

                this.gameObject.SetActive(false);
            }
        }
    }
}
