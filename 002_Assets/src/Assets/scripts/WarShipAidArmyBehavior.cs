/*
 * Moves a projectile from a warship to a ground target and holds the landing logic that subclasses
 * share. Fire reads the level config for the weapon type, sets speed, collider and rigidbody, and
 * schedules Bomb after the flight time plus DelayTime. Meanwhile FrameUpdate moves the object and,
 * once a cool-down circle is visible, drains it and positions it. Bomb snaps the object to the
 * target, picks a screen slot for the circle among weapons at the same spot, applies building
 * effects in CheckFacility and then calls the subclass PlayEffect. PlayEffect ends by calling
 * PlayEffectOver, which unregisters and destroys the weapon.
 */
using System.Linq;

/// <summary>
/// Subclasses override BeforeInitCoolDownEffect to choose a circle sprite and PlayEffect to act on
/// landing.
/// </summary>
public class WarShipAidArmyBehavior : FrameBehaviour
{
    protected const string EFFECTPATH = "Prefabs/Effects/Weapon/";
    [UnityEngine.HideInInspector]
    public string ID;
    [UnityEngine.HideInInspector]
    public AttackToolsConfig AtkToolsConfig;
    private float _horSpeed;
    private float _verSpeed;
    /// <summary>
    /// _range is the building and blast radius; _rangeOfTroops is the troop radius. Fire sets both
    /// from config values divided by 100.
    /// </summary>
    protected float _range;
    protected float _rangeOfTroops;
    /// <summary>
    /// This is zero-based: Fire subtracts 1 from the deployed skill level before indexing
    /// AtkToolsConfig.Levels.
    /// </summary>
    protected int _level;

    private UnityEngine.Vector3 _dir;//移动方向
    private bool bombed;//爆炸
    /// <summary>
    /// This is the start-to-target distance. FrameUpdate stops moving the object once the distance
    /// travelled reaches it.
    /// </summary>
    private float _totalDistance;

    private UnityEngine.Vector3 _target;
    private UnityEngine.Vector3 _startPoint;

    /// <summary>
    /// Fire sets this weapon type id. It selects the sounds, the launch smoke, the building effects
    /// and the in-use table bucket.
    /// </summary>
    public int Type = 0;
    public float Damage;
    /// <summary>
    /// _durationTime counts down each frame while the circle is visible, and _totalTime keeps the
    /// starting value for the fill ratio. In replay, Fire leaves both as they are.
    /// </summary>
    protected float _durationTime;
    protected float _totalTime;
    /// <summary>
    /// These are the hit sounds for each type. Fire builds the launch sound by replacing Hit with
    /// Fire in the path.
    /// </summary>
    private static System.Collections.Generic.Dictionary<int, string> AUDIOPATH = new System.Collections.Generic.Dictionary<int, string>
    {
        {3000001, "Audio/AttackScene/Weapon/WarShipMissile_Hit"},
        {3000002, "Audio/AttackScene/Weapon/GuideBullet"},
        {3000003, "Audio/AttackScene/Weapon/Medikit"},
        {3000004, "Audio/AttackScene/Weapon/StunGrenade_Hit"},
        {3000005, "Audio/AttackScene/Weapon/MultiBarrelRocketGun_Hit"},
        {3000006, "Audio/AttackScene/Weapon/SmokeGrenade"},
    };

    protected UnityEngine.Sprite[] _effectSprites;
    protected UnityEngine.SpriteRenderer _spriteRenderer;
    protected UnityEngine.CapsuleCollider _collider;
    protected UnityEngine.Rigidbody _rigidBody;

    protected UnityEngine.UI.Image _coolDownEffect;
    protected UnityEngine.Sprite _coolDownCircleSprite;
    /// <summary>
    /// Each stacked circle is shifted 21 screen pixels to the right per slot number.
    /// </summary>
    protected UnityEngine.Vector3 _coolDownEffectOffset = new UnityEngine.Vector3(21f, 0f, 0f);
    /// <summary>
    /// Slot 0 makes the circle follow this weapon. Higher slots are offset from the position of the
    /// weapon holding slot 0.
    /// </summary>
    private int _coolDownEffectOffsetNum = 0;
    private UnityEngine.Vector3 _overlappedCoolDownEffectPosition;
    private UnityEngine.Vector3 _cameraOriginPosition;

    protected System.Collections.Generic.List<InteractController> _trees;

    /// <summary>
    /// FrameUpdate spends DelayTime before moving, and Fire adds it to the scheduled bomb time.
    /// </summary>
    public float DelayTime { get; set; }//延迟开始
    private UnityEngine.GameObject _fireEffect;
    protected bool _isPlayEffect;
    public WarShipBehavior ParentBehavior { get; set; }
    public float DurationTime
    {
        get { return _durationTime; }
    }

    private UnityEngine.Vector3[] paths = new UnityEngine.Vector3[]{
		new UnityEngine.Vector3(), new UnityEngine.Vector3(), new UnityEngine.Vector3()
    };

    // Use this for initialization
    public override void OnInit()
    {
        // Caches the first child SpriteRenderer. Bomb later makes it fully transparent.
        if (_spriteRenderer == null)
        {
            UnityEngine.GameObject[] childs = GameObjectHelper.getChildAll(gameObject);
            foreach (UnityEngine.GameObject child in childs)
            {
                UnityEngine.SpriteRenderer sr = child.GetComponent<UnityEngine.SpriteRenderer>();
                if (sr != null)
                {
                    _spriteRenderer = sr;
                    break;
                }
            }
        }

        // _trees is recreated on each init. GuideBulletBehavior fills it and empties it.
        _trees = new System.Collections.Generic.List<InteractController>();
    }

    protected void InitCoolDownEffect()
    {
        // BeforeInitCoolDownEffect runs first so a subclass can set _coolDownCircleSprite. The
        // base returns false, so types without an override get no circle. The null check stops a
        // second circle from being made.
        if (BeforeInitCoolDownEffect() && _coolDownEffect == null)
        {
            UnityEngine.GameObject effect = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<UnityEngine.GameObject>("Prefabs/Effects/Weapon/CoolDownCircle"), transform.position, UnityEngine.Quaternion.identity);
            effect.name = "CoolDownCircle";
            // The circle starts hidden; Bomb shows it on landing.
            effect.SetActive(false);

            // In attack mode the circle is parented to the attack canvas; otherwise it goes under
            // the replay panel, if one exists.
            if (BattleManager.Instance.mode == LandingType.Attack)
            {
                effect.transform.SetParent(AttackScene.Current.RootCanvas.transform);
            }
            else
            {
                if (UGUIReplayPanel.Instance != null)
                    effect.transform.SetParent(UGUIReplayPanel.Instance.transform);
            }

            // The Image on the first child is the fill. Its parent is the object that is shown,
            // moved and destroyed.
            _coolDownEffect = effect.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>();
            _coolDownEffect.sprite = _coolDownCircleSprite;
            _coolDownEffect.transform.localScale = new UnityEngine.Vector3(1, 1, 1);
        }
    }

    private void ShowFireEffect()
    {
        // Every listed type except 3000005 spawns launch smoke at the parent ship's Top child.
        // Because _fireEffect is checked, this happens at most once per instance, and the smoke is
        // destroyed after 3 seconds.
        switch (Type)
        {
            case 3000001://导弹
            case 3000002://照明弹
            case 3000003://医药箱
            case 3000004://闪光弹
            case 3000006://烟雾弹
                if (_fireEffect == null)
                {
                    UnityEngine.Transform smoke = ParentBehavior.gameObject.transform.FindChild("Top");
                    _fireEffect = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<UnityEngine.GameObject>("Prefabs/Effects/Weapon/baiyan"), smoke.position, UnityEngine.Quaternion.identity) as UnityEngine.GameObject;
                    _fireEffect.GetComponentInChildren<UnityEngine.ParticleAnimator>().autodestruct = true;
                    _fireEffect.GetComponentInChildren<NcParticleSystem>().m_fStartSpeedRate = 5;
                    UnityEngine.ParticleEmitter emit = _fireEffect.GetComponentInChildren<UnityEngine.ParticleEmitter>();
                    emit.minEnergy = 0.8f;
                    emit.maxEnergy = 1.0f;
                    emit.minEmission = 15;
                    UnityEngine.Object.Destroy(_fireEffect, 3.0f);
                }
                break;
            case 3000005://火箭炮
                break;
        }
    }

    protected virtual bool BeforeInitCoolDownEffect()
    {
        return false;
    }

    public void ShakeCamera()
    {
        // Raises the parent ship's IsLandShakingEvent with this weapon as sender, if there are
        // subscribers.
        if (ParentBehavior.IsLandShakingEvent != null)
        {
            ParentBehavior.IsLandShakingEvent(this, null);
        }
    }

    /// <summary>
    /// ParentBehavior must be set before Fire, because ShowFireEffect reads its Top child for the
    /// smoke types.
    /// </summary>
    public void Fire(UnityEngine.Vector3 target, int type)
    {
        Type = type;
        InitCoolDownEffect();
        ShowFireEffect();

        string auPath = string.Empty;
        // Type 3000005 plays its launch sound only when DelayTime is zero. Every other type plays
        // the launch sound derived from 3000001.
        if (type == 3000005 && DelayTime == 0)
        {
            auPath = AUDIOPATH[type].Replace("Hit", "Fire");
            AudioManager.Current.PlaySound(auPath, false, true);
        }
        else if (type != 3000005)
        {
            auPath = AUDIOPATH[3000001].Replace("Hit", "Fire");
            AudioManager.Current.PlaySound(auPath, false, true);
        }

        AtkToolsConfig = NetworkDataAcquisition.AttackToolsConfigs[type];
        // deploySkillLevel is one-based, so level 1 reads Levels[0].
        _level = AttackScene.Current.BattleData.attackerData.deploySkillLevel[type] - 1;
        _target = target;
        _dir = target - transform.position;
        _dir.Normalize();
        _horSpeed = 50f;
        // Type 3000001 flies at 45 units per second and all others at 50. For example, 100 units
        // at speed 50 is a 2-second flight before DelayTime is added.
        if (type == 3000001)
        {
            _horSpeed = 45f;
        }
        _totalDistance = (_target - transform.position).magnitude;
        _startPoint = transform.position;
        transform.localRotation = UnityEngine.Quaternion.LookRotation(_dir);
        if (!PublicData.IsReplay)
        {
            _totalTime = _durationTime = AtkToolsConfig.Levels[_level].Duration;
        }
        Damage = AtkToolsConfig.Levels[_level].Damage;

        // Config radii are divided by 100, so a DamageRadius of 250 gives 2.5 units.
        _range = AtkToolsConfig.DamageRadius / 100f;
        _rangeOfTroops = AtkToolsConfig.DamageTroopsRadius / 100f;
        float radius = _range * 1f;

        if (_collider == null)
        {
            UnityEngine.GameObject[] childrens = GameObjectHelper.getChildAll(gameObject);
            foreach (UnityEngine.GameObject children in childrens)
            {
                if (children.gameObject.name == "Collider")
                {
                    _collider = children.gameObject.GetComponent<UnityEngine.CapsuleCollider>();
                    break;
                }
            }
        }

        // A zero radius becomes 0.1. Direction 2 is the local Z axis, and the rotation points it
        // at world up, so the 10-unit capsule stands vertical. It stays solid in flight and Bomb
        // turns it into a trigger.
        _collider.radius = (radius == 0) ? 0.1f : radius;
        _collider.height = 10;
        _collider.direction = 2;
        _collider.transform.rotation = UnityEngine.Quaternion.LookRotation(new UnityEngine.Vector3(0, 1, 0));
        _collider.isTrigger = false;

        // A kinematic rigidbody without gravity is added once, so the scripted, moving collider
        // takes part in trigger contacts.
        if (_rigidBody == null)
        {
            _rigidBody = gameObject.AddComponent<UnityEngine.Rigidbody>();
            _rigidBody.useGravity = false;
            _rigidBody.isKinematic = true;
        }

        if (type == 3000005)
        {
            UnityEngine.ParticleEmitter emitter = gameObject.GetComponentInChildren<UnityEngine.ParticleEmitter>();
            emitter.maxEmission = 50;
        }

        // The delay is the flight time (distance over speed) plus DelayTime.
        BattleScheduler.Instance.SchedulerAfterDelay(Bomb, _totalDistance / _horSpeed + DelayTime);
    }

    private void Bomb()
    {
        // In replay nothing here runs, including CheckFacility and PlayEffect.
        if (!PublicData.IsReplay)
        {
            bombed = true;
            _collider.isTrigger = true;
            _isPlayEffect = true;
            // The object snaps to the target, wherever frame movement left it.
            transform.position = _target;
            // Type 3000005 reuses the 3000001 hit sound.
            AudioManager.Current.PlaySound(AUDIOPATH[(Type == 3000005) ? 3000001 : Type], false, true);
            _spriteRenderer.color = new UnityEngine.Color(0, 0, 0, 0);

            if (_coolDownEffect != null)
            {
                _coolDownEffect.transform.parent.gameObject.SetActive(true);

                // Collects the distinct slot numbers of in-use weapons whose first stored vector
                // is within 1 unit of this position. Duplicate slots are ignored through the
                // dictionary.
                System.Collections.Generic.List<int> overlappedEffectNums = new System.Collections.Generic.List<int>();
                System.Collections.Generic.Dictionary<int, WarShipAidArmyBehavior> nums2EffectBehavior = new System.Collections.Generic.Dictionary<int, WarShipAidArmyBehavior>();

                foreach (System.Collections.Generic.KeyValuePair<int, System.Collections.Generic.Dictionary<WarShipAidArmyBehavior, System.Collections.Generic.List<UnityEngine.Vector3>>> warShipWeaponData in AttackScene.Current.WarShipWeaponInUse)
                {
                    foreach (System.Collections.Generic.KeyValuePair<WarShipAidArmyBehavior, System.Collections.Generic.List<UnityEngine.Vector3>> pair in warShipWeaponData.Value)
                    {
                        if ((pair.Value[0] - transform.position).magnitude < 1 && !nums2EffectBehavior.ContainsKey(pair.Key._coolDownEffectOffsetNum))
                        {
                            nums2EffectBehavior.Add(pair.Key._coolDownEffectOffsetNum, pair.Key);
                            overlappedEffectNums.Add(pair.Key._coolDownEffectOffsetNum);
                        }
                    }
                }

                // After sorting, the slot is the first gap following a run that starts at 0. For
                // example, {0,1,3} gives 2 and {0,1} gives 2. If 0 is free, as in {1,2}, the slot
                // is 0.
                overlappedEffectNums.Sort();

                bool found = false;
                if (overlappedEffectNums.Count > 0)
                {
                    if (overlappedEffectNums[0] == 0)
                    {
                        for (int i = 0; i < overlappedEffectNums.Count - 1; ++i)
                        {
                            if (overlappedEffectNums[i + 1] - overlappedEffectNums[i] == 1)
                            {
                                continue;
                            }
                            else
                            {
                                _coolDownEffectOffsetNum = overlappedEffectNums[i] + 1;
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            _coolDownEffectOffsetNum = overlappedEffectNums[overlappedEffectNums.Count - 1] + 1;
                        }
                        // A nonzero slot anchors to the weapon holding slot 0, so the stacked
                        // circles sit in a row beside it.
                        _overlappedCoolDownEffectPosition = nums2EffectBehavior[overlappedEffectNums[0]].transform.position;
                    }
                    else
                    {
                        _coolDownEffectOffsetNum = 0;
                    }
                }
                else
                {
                    _coolDownEffectOffsetNum = 0;
                }

                _cameraOriginPosition = UnityEngine.Camera.main.transform.localPosition;
            }

            // CheckFacility runs before PlayEffect so GuideBulletBehavior can read IsGuide2Object.
            CheckFacility();
            PlayEffect();
        }
    }

    private void CheckFacility()
    {
        // A building counts as hit when its centre lies in a square of half-width _range plus half
        // its Size on both x and z. For example, _range 2 and Size 3 accept offsets up to 3.5 on
        // each axis.
        FacilityBehavior[] buildingBehaviors = SpecialGameObjects.Instance.buildingRoot.GetComponentsInChildren<FacilityBehavior>().Where(x => x.CanBeAttacked && !x.IsDead).ToArray();
        System.Collections.Generic.List<FacilityBehavior> inBoxbuildings = new System.Collections.Generic.List<FacilityBehavior>();
        for (int i = 0; i < buildingBehaviors.Count(); i++)
        {
            float xOffset = System.Math.Abs(buildingBehaviors[i].mTransform.position.x - transform.position.x);
            float zOffset = System.Math.Abs(buildingBehaviors[i].mTransform.position.z - transform.position.z);
            float size = _range + buildingBehaviors[i].CoreData.Size / 2f;
            if (xOffset <= size && zOffset <= size)
            {
                inBoxbuildings.Add(buildingBehaviors[i]);
            }
        }

        if (inBoxbuildings.Count <= 0)
        {
            return;
        }

        switch (Type)
        {
            case 3000001://导弹
            case 3000005://火箭炮
                for (int i = 0; i < inBoxbuildings.Count; ++i)
                {
                    // Mines take no direct damage here.
                    if (!(inBoxbuildings[i] is MineBehavior))
                    {
                        inBoxbuildings[i].Hurt(Damage);
                    }
                }
                break;
            case 3000004://闪光弹
                for (int i = 0; i < inBoxbuildings.Count; i++)
                {
                    FacilityBehavior building = inBoxbuildings[i];
                    // Invalid(true, DurationTime) is called on living buildings, except types
                    // 12000000 and 12000001.
                    if (!building.IsDead && building.Controller.Properties.Type != 12000000 && building.Controller.Properties.Type != 12000001)
                    {
                        building.Invalid(true, DurationTime);
                    }
                }
                break;
            case 3000006://烟雾弹
                break;
            case 3000002://照明弹
                for (int i = 0; i < inBoxbuildings.Count; i++)
                {
                    FacilityBehavior building = inBoxbuildings[i];
                    // Reaching a building with MaxHp of zero or less ends the whole loop, so
                    // buildings after it are not processed.
                    if (building.Controller.Properties.MaxHp <= 0)
                    {
                        break;
                    }
                    // This cast requires the instance to be a GuideBulletBehavior.
                    GuideBulletBehavior behavior = this as GuideBulletBehavior;
                    behavior.IsGuide2Object = true;

                    BattleManager.Instance.CurGuideSkill.isActive = true;
                    BattleManager.Instance.CurGuideSkill.isBuilding = true;
                    BattleManager.Instance.CurGuideSkill.building = building;
                    // Each living troop is retargeted to the building. When several buildings are
                    // in the box, the last one processed remains in CurGuideSkill.building.
                    for (int j = 0; j < BattleManager.Instance.DeployTroops.Count; j++)
                    {
                        if (!BattleManager.Instance.DeployTroops[j].IsDead)
                        {
                            BattleManager.Instance.DeployTroops[j].ChangeTarget(building);
                        }
                    }

                    // These building types are still targeted but skip SelectEffect.
                    if (building.CoreData.Type == 18000002 || building.CoreData.Type == 18000003 || building.CoreData.Type == 18000004 || building.CoreData.Type == 18000008 || building.CoreData.Type == 18000006 || building.CoreData.Type == 18000005 || building.CoreData.Type == 18000007 || building.CoreData.Type == 18000009)
                    {
                        continue;
                    }
                    building.SelectEffect();
                }
                break;
        }
    }

    public AttackToolsConfig GetCurFeature()
    {
        return NetworkDataAcquisition.AttackToolsConfigs[Type];
    }

    void OnDrawGizmos()
    {
        iTween.DrawLine(paths, UnityEngine.Color.blue);
        iTween.DrawPath(paths, UnityEngine.Color.red);
    }

    public override void FrameUpdate()
    {
        // While DelayTime is positive the weapon neither moves nor drains its circle.
        if (DelayTime > 0)
        {
            DelayTime -= FrameManager.Instance.DeltaTime;
            return;
        }
        if (!bombed)
        {
            // Movement stops once the travelled distance reaches _totalDistance or bombed is set,
            // whichever comes first.
            if ((transform.position - _startPoint).magnitude < _totalDistance)
            {
                UnityEngine.Vector3 move = _horSpeed * _dir * FrameManager.Instance.DeltaTime;

                transform.position = transform.position + move;
                _collider.transform.rotation = UnityEngine.Quaternion.LookRotation(new UnityEngine.Vector3(0, 1, 0));
            }
        }

        // The fill is remaining time over total time, so 4 of 10 seconds gives 0.4. The circle is
        // drawn 2 world units below its anchor, plus the slot offset.
        if (_coolDownEffect != null && _coolDownEffect.transform.parent.gameObject.activeSelf)
        {
            _durationTime -= FrameManager.Instance.DeltaTime;
            _coolDownEffect.fillAmount = _durationTime / _totalTime;
            if (_coolDownEffectOffsetNum == 0)
            {
                _coolDownEffect.transform.parent.position = UnityEngine.Camera.main.WorldToScreenPoint(transform.position - new UnityEngine.Vector3(0, 2.0f, 0));
            }
            else
            {
                _coolDownEffect.transform.parent.position = UnityEngine.Camera.main.WorldToScreenPoint(_overlappedCoolDownEffectPosition - new UnityEngine.Vector3(0, 2.0f, 0)) + _coolDownEffectOffset * _coolDownEffectOffsetNum;
            }
        }
    }

    protected virtual void PlayEffect()
    {
    }

    protected void PlayEffectOver()
    {
        // Removes this weapon from its type bucket. For type 3000002 it also ends the guide skill
        // and calls BreakFlare on living troops. If the weapon is not registered, only the
        // destruction below happens.
        if (AttackScene.Current.WarShipWeaponInUse.ContainsKey(Type) && AttackScene.Current.WarShipWeaponInUse[Type].ContainsKey(this))
        {
            AttackScene.Current.WarShipWeaponInUse[Type].Remove(this);

            if (Type == 3000002)
            {
                BattleManager.Instance.CurGuideSkill.isActive = false;
                for (int i = 0; i < BattleManager.Instance.DeployTroops.Count; i++)
                {
                    if (!BattleManager.Instance.DeployTroops[i].IsDead)
                    {
                        BattleManager.Instance.DeployTroops[i].BreakFlare();
                    }
                }
            }
        }

        if (_coolDownEffect != null)
        {
            // This destroys the weapon, so subclasses call PlayEffectOver as their final step.
            UnityEngine.Object.Destroy(_coolDownEffect.transform.parent.gameObject);
        }
        UnityEngine.Object.Destroy(gameObject);
    }

    protected UnityEngine.GameObject CreateEffect(string path)
    {
        // Returns an inactive child placed at local origin on this object's layer. The caller
        // activates it.
        UnityEngine.GameObject obj = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<UnityEngine.GameObject>(path), transform.position, UnityEngine.Quaternion.identity);
        obj.transform.parent = transform;
        obj.transform.localPosition = new UnityEngine.Vector3();
        obj.layer = gameObject.layer;
        obj.SetActive(false);
        return obj;
    }
}
