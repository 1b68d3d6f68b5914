/*
 * Drives a billboarded, eight-direction sprite animation for an army unit. Subclasses supply
 * per-state frame counts, which OnSelfInit uses to slice the flat `sprites` array into a
 * direction→state→frames table; three directions reuse another direction's frames and are drawn
 * mirrored. Behaviour code calls Walk, Stand, Attack, AttackStand and Die with a movement or aim
 * vector, which picks the facing and the first frame. FrameUpdate then advances one frame each
 * time FrameTime elapses. A static list of walking armies is shared by every instance so that one
 * looping footstep clip per sound group plays while any member walks; GameOver clears it between
 * battles.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class UnlockZoneText
{
    public string ZoneId { get; set; }
    public int Coins { get; set; }
    public TextMesh Text { get; set; }
}

public class ArmyAnimation : FrameBehaviour
{
    public enum Direction
    {
        Right,
        TopRight,
        Top,
        TopLeft,
        Left,
        BottomLeft,
        Bottom,
        BottomRight
    }
    public enum State
    {
        Stand,
        Walk,
        Attack,
        Die
    }

    public int ArmyType;
    public Sprite[] sprites;
    public string ArmyPath = string.Empty;
    public Direction _currentDirection;
    protected int _currentIndex;
    protected SpriteRenderer _spriteRenderer;
    /// <summary>
    /// Direction → state → frames. Left, BottomLeft and Bottom hold the same inner dictionary
    /// instance as Top, TopRight and Right, so the frame arrays are shared rather than duplicated.
    /// </summary>
    protected Dictionary<Direction, Dictionary<State, Sprite[]>> _directionSprites = new Dictionary<Direction, Dictionary<State, Sprite[]>>();
    /// <summary>
    /// Sound path per state, looked up by Attack and Die; a state with no entry plays nothing.
    /// </summary>
    protected Dictionary<State, string> _audioClip = new Dictionary<State, string>();

    /// <summary>
    /// Shared by every ArmyAnimation, so membership decides whether any footstep clip keeps
    /// playing; PlayWalkingSound and StopWalkingSound are the only places that change it apart from
    /// GameOver.
    /// </summary>
    protected static List<ArmyAnimation> _walkingArmys = new List<ArmyAnimation>();
    protected static List<HeavyGunSoldierAnimation> _attackingArmys = new List<HeavyGunSoldierAnimation>();

    public GameObject firePoint;
    public Transform ShadowPoint;

    private GameObject[] _footPrints;
    private bool _isLeftFootPrint;
    private int _footPrintIndex;

    private State _state;

    public ArmyBehavior ArmyBehavior { get; set; }

    public virtual float FrameTime { get { return _frameTime; } set { _frameTime = value; } }

    public virtual int OneDirectionSpriteCount
    {
        get
        {
            return 0;
        }
    }

    /// <summary>
    /// Frame count per state. It drives both the slicing in OnSelfInit and the wrap point in
    /// FrameUpdate, so a state played there must have an entry. The base returns an empty map,
    /// leaving derived types to supply the counts.
    /// </summary>
    public virtual Dictionary<State, int> EachStateSpriteCount
    {
        get
        {
            return new Dictionary<State, int>();
        }
    }

    /// <summary>
    /// When true, every assignment to ArmyState, even one that does not change the state, moves the
    /// object to local position (0, 0.4, 0).
    /// </summary>
    protected virtual bool ShouldTurnBodyDown
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// StateChangedEventHandler fires only when the value actually changes, carrying the old and
    /// new state.
    /// </summary>
    protected State ArmyState
    {
        get
        {
            return _state;
        }
        set
        {
            var oldStatus = _state;
            if (_state != value)
            {
                _state = value;
                var newStatus = value;
                if (StateChangedEventHandler != null)
                {
                    StateChangedEventHandler(this, new StateChangedEventArgs(oldStatus, newStatus));
                }
            }
            if (ShouldTurnBodyDown)
            {
                this.gameObject.transform.localPosition = new Vector3(0, .4f, 0);
            }
        }
    }

    /// <summary>
    /// Static lists outlive a battle, so this must be called at its end or stale armies would keep
    /// footstep sounds alive.
    /// </summary>
    public static void GameOver()
    {
        _walkingArmys.Clear();
        _attackingArmys.Clear();
    }

    public class StateChangedEventArgs : EventArgs
    {
        public StateChangedEventArgs(State oldState, State newState)
        {
            OldState = oldState;
            NewState = newState;
        }

        public State OldState { get; set; }
        public State NewState { get; set; }
    }

    public event EventHandler<StateChangedEventArgs> StateChangedEventHandler;

    static int _armyCount = 0;
    protected static bool _isPlayingAttackSound = false;

    protected float _frameTime = .1f;
    private Dictionary<Direction, Transform> shootDirection;

    HP _hp;
    private Transform spriteRendererTransform;

    /// <summary>
    /// Must run before any animation call, since it creates the renderer and the frame table they
    /// index into. OnInit calls it first.
    /// </summary>
    public virtual void OnSelfInit()
    {
        _spriteRenderer = this.gameObject.GetComponent<SpriteRenderer>();
        if (_spriteRenderer == null)
            _spriteRenderer = this.gameObject.AddComponent<SpriteRenderer>();

        _spriteRenderer.sortingOrder = 4;

        spriteRendererTransform = _spriteRenderer.transform;

        // The sprites are read in blocks for Right, TopRight, Top, TopLeft, then BottomRight, each
        // block holding the states in enum order (Stand, Walk, Attack, Die) with counts from
        // EachStateSpriteCount. Example: with Walk 8 and Attack 6, each block is 14 sprites: Right
        // 0–13, TopRight 14–27, Top 28–41, TopLeft 42–55, BottomRight 56–69.
        if (sprites != null && sprites.Length > 0)
        {
            var directions = Enum.GetNames(typeof(Direction));
            var states = Enum.GetNames(typeof(State));

            int dirIndex = 0;

            // `i` advances only while a block is copied, so the loop ends once every sprite is
            // consumed. That requires the array length to match five full blocks.
            for (int i = 0; i < sprites.Length; )
            {
                Direction dir = (Direction)Enum.Parse(typeof(Direction), directions[dirIndex]);

                if (!_directionSprites.Keys.Contains(dir))
                {
                    // Enum order guarantees Top, Right and TopRight are filled before Left, Bottom
                    // and BottomLeft borrow them. Reordering Direction would break these lookups.
                    if (dir == Direction.Left)
                    {
                        _directionSprites.Add(dir, _directionSprites[Direction.Top]);
                        foreach (var str in states)
                        {
                            State state = (State)Enum.Parse(typeof(State), str);
                            if (EachStateSpriteCount.ContainsKey(state))
                                continue;
                        }
                        dirIndex++;
                    }
                    else if (dir == Direction.Bottom)
                    {
                        _directionSprites.Add(dir, _directionSprites[Direction.Right]);
                        foreach (var str in states)
                        {
                            State state = (State)Enum.Parse(typeof(State), str);
                            if (EachStateSpriteCount.ContainsKey(state))
                                continue;
                        }
                        dirIndex++;
                    }
                    else if (dir == Direction.BottomLeft)
                    {
                        _directionSprites.Add(dir, _directionSprites[Direction.TopRight]);
                        foreach (var str in states)
                        {
                            State state = (State)Enum.Parse(typeof(State), str);
                            if (EachStateSpriteCount.ContainsKey(state))
                                continue;
                        }
                        dirIndex++;
                    }
                    else
                    {
                        // Gives only states present in EachStateSpriteCount an entry, and takes
                        // their frames from the current read position.
                        _directionSprites.Add(dir, new Dictionary<State, Sprite[]>());
                        foreach (var str in states)
                        {
                            State state = (State)Enum.Parse(typeof(State), str);
                            if (EachStateSpriteCount.ContainsKey(state))
                            {
                                Sprite[] stateSprites = new Sprite[EachStateSpriteCount[state]];
                                for (int j = 0; j < stateSprites.Length; j++)
                                {
                                    stateSprites[j] = sprites[i];
                                    i++;
                                }
                                _directionSprites[dir].Add(state, stateSprites);
                            }
                        }
                        dirIndex++;
                    }
                }
            }
        }

        // Outside attack, revenge and replay landings no HP bar is created and `_hp` stays null.
        if (Islands.CurrentLanding != LandingType.Attack && Islands.CurrentLanding != LandingType.Revenge &&
            Islands.CurrentLanding != LandingType.Replay)
            return;

        _armyCount++;

        // The bar starts hidden; Hurt shows it on first damage.
        _hp = HP.Create(this.gameObject, false);
        _hp.Root.transform.localPosition = new Vector3(-0.34f, 1.3f, 0);
        _hp.Root.transform.localRotation = Quaternion.identity;
        _hp.Root.gameObject.SetActive(false);
    }

    /// <summary>
    /// Maps each direction with frames to a child of firePoint named after that direction (e.g.
    /// "TopLeft"), or to null when no such child exists.
    /// </summary>
    public override void OnInit()
    {
        OnSelfInit();

        shootDirection = new Dictionary<Direction, Transform>();
        foreach (var direction in _directionSprites)
        {
            Transform t = null;
            if (firePoint != null)
                t = firePoint.transform.FindChild(direction.Key.ToString());

            if (t != null)
                shootDirection.Add(direction.Key, t.transform);
            else
                shootDirection.Add(direction.Key, null);
        }
    }

    public override void FrameUpdate()
    {
        // Death is picked up from ArmyBehavior here, and the state guard keeps Die from running
        // twice.
        if ((ArmyBehavior != null) && ArmyBehavior.IsDead && ArmyState != State.Die)
            Die();

        if (ArmyState != State.Die)
        {
            // LookAt points the forward axis at the camera; the 180° turn about local Y flips it
            // so the sprite's front faces the viewer. Dead units stop turning.
            this.transform.LookAt(Camera.main.transform);

            this.transform.Rotate(new Vector3(0.0f, 180.0f, 0.0f), Space.Self);
        }

        // Subtracting FrameTime keeps the remainder, so timing stays steady, but at most one frame
        // advances per update even after a long delta.
        _elapsedTime += FrameManager.Instance.DeltaTime;
        if (_elapsedTime > FrameTime)
        {
            _elapsedTime -= FrameTime;

            int nextindex = _currentIndex + 1;
            switch (ArmyState)
            {
                case State.Stand:
                    {
                        // Type 2000005 idles by looping the first six Walk frames. Other types
                        // keep `_currentIndex` unchanged, so they hold whatever frame was set.
                        if (ArmyType == 2000005)
                        {
                            if (nextindex >= 6)
                                nextindex = 0;
                            _spriteRenderer.sprite = _directionSprites[_currentDirection][State.Walk][nextindex];
                            ResetSprite();
                        }
                        else
                            nextindex--;
                    }
                    break;
                case State.Walk:
                    {
                        // While invalid, the walk and attack frames freeze, and `_currentIndex` is
                        // left as it was.
                        if (_isInvalid)
                            return;
                        // Wraps to the first frame. Example: with 8 walk frames, index 7 is
                        // followed by 0.
                        if (nextindex == EachStateSpriteCount[ArmyState])
                            nextindex = 0;

                        _spriteRenderer.sprite = _directionSprites[_currentDirection][ArmyState][nextindex];
                        ResetSprite();
                    }
                    break;
                case State.Attack:
                    if (_isInvalid)
                        return;

                    // Attack plays once. Example: with 4 frames it shows 1, 2, 3, then frame 0 and
                    // drops to Stand.
                    if (nextindex == EachStateSpriteCount[ArmyState])
                    {
                        nextindex = 0;
                        _spriteRenderer.sprite = _directionSprites[_currentDirection][ArmyState][nextindex];
                        ResetSprite();
                        ArmyState = State.Stand;
                    }
                    else
                    {
                        _spriteRenderer.sprite = _directionSprites[_currentDirection][ArmyState][nextindex];
                        ResetSprite();
                    }
                    break;
                case State.Die:
                    break;
                default:
                    break;
            }
            _currentIndex = nextindex;
        }

    }

    /// <summary>
    /// Same mirroring as the parameterless overload, but for a given direction, and it calls `_hp`
    /// without a null check.
    /// </summary>
    void ResetSprite(Direction dir)
    {
        if (spriteRendererTransform == null)
            return;

        if (dir == Direction.Left || dir == Direction.BottomLeft || dir == Direction.Bottom)
        {
            if (spriteRendererTransform.localScale.x > 0)
            {
                spriteRendererTransform.localScale = new Vector3(-spriteRendererTransform.localScale.x, spriteRendererTransform.localScale.y, spriteRendererTransform.localScale.z);
                _hp.Reset(-1);
            }
        }
        else
        {
            if (spriteRendererTransform.localScale.x < 0)
            {
                spriteRendererTransform.localScale = new Vector3(-spriteRendererTransform.localScale.x, spriteRendererTransform.localScale.y, spriteRendererTransform.localScale.z);
                _hp.Reset(1);
            }
        }
    }

    /// <summary>
    /// Left, BottomLeft and Bottom reuse right-side frames, so the renderer's x scale is made
    /// negative for them and positive otherwise. The sign is flipped only when it mismatches, so
    /// repeated calls change nothing. The HP bar receives the new sign through Reset.
    /// </summary>
    void ResetSprite()
    {
        if (spriteRendererTransform == null)
            return;

        var dir = _currentDirection;

        if (dir == Direction.Left || dir == Direction.BottomLeft || dir == Direction.Bottom)
        {
            if (spriteRendererTransform.localScale.x > 0)
            {
                spriteRendererTransform.localScale = new Vector3(-spriteRendererTransform.localScale.x, spriteRendererTransform.localScale.y, spriteRendererTransform.localScale.z);

                if (_hp != null)
                    _hp.Reset(-1);
            }
        }
        else
        {
            if (spriteRendererTransform.localScale.x < 0)
            {
                spriteRendererTransform.localScale = new Vector3(-spriteRendererTransform.localScale.x, spriteRendererTransform.localScale.y, spriteRendererTransform.localScale.z);

                if (_hp != null)
                    _hp.Reset(1);
            }
        }
    }

    /// <summary>
    /// Restarts the attack animation from frame 0 facing `angle`, even if an attack is already
    /// running, then plays any attack sound and leaves the walking group.
    /// </summary>
    public virtual void Attack(Vector3 angle)
    {
        if (ArmyState == State.Die)
            return;

        ArmyState = State.Attack;
        _currentIndex = 0;
        _currentDirection = GetDirection(angle);
        _spriteRenderer.sprite = _directionSprites[_currentDirection][State.Attack][0];
        ResetSprite();

        if (_audioClip.ContainsKey(ArmyState))
        {
            AudioManager.Current.PlaySound(_audioClip[ArmyState], false, true);
        }

        StopWalkingSound();
    }

    public virtual void AttackStand(Vector3 angle)
    {
        if (ArmyState == State.Die)
            return;

        // An attack in progress is left to finish; FrameUpdate returns it to Stand afterwards.
        if (ArmyState == State.Attack)
            return;

        ArmyState = State.Stand;
        // For type 2000005 the pose is redrawn only when the facing changes. Other types always
        // show attack frame 0 facing `angle`. Neither branch resets `_currentIndex`.
        if (ArmyType == 2000005)
        {
            var newDir = GetDirection(angle);
            if (_currentDirection != newDir)
            {
                _currentDirection = newDir;
                _spriteRenderer.sprite = _directionSprites[_currentDirection][State.Attack][0];
                ResetSprite();
            }
        }
        else
        {
            _currentDirection = GetDirection(angle);
            _spriteRenderer.sprite = _directionSprites[_currentDirection][State.Attack][0];
            ResetSprite();
        }
        StopWalkingSound();
    }

    /// <summary>
    /// Entering Walk restarts the cycle and joins the walking sound group. While already walking,
    /// only a change of facing redraws frame 0. `_currentIndex` keeps running, so the next tick
    /// continues the cycle in the new direction.
    /// </summary>
    public virtual void Walk(Vector3 angle)
    {
        if (ArmyState == State.Die)
            return;

        if (ArmyState != State.Walk)
        {
            ArmyState = State.Walk;
            _currentIndex = 0;
            _currentDirection = GetDirection(angle);
            _spriteRenderer.sprite = _directionSprites[_currentDirection][State.Walk][0];
            ResetSprite();

            PlayWalkingSound();
        }
        else
        {
            var newDir = GetDirection(angle);
            if (newDir != _currentDirection)
            {
                _currentDirection = newDir;
                _spriteRenderer.sprite = _directionSprites[_currentDirection][State.Walk][0];
                ResetSprite();
            }
        }
    }

    /// <summary>
    /// Idle pose is walk frame 0, except for type 2000006, which uses attack frame 0.
    /// </summary>
    public virtual void Stand(Vector3 angle)
    {
        if (ArmyState == State.Die)
            return;
        ArmyState = State.Stand;
        _currentIndex = 0;
        _currentDirection = GetDirection(angle);
        if (ArmyType != 2000006)
        {
            _spriteRenderer.sprite = _directionSprites[_currentDirection][State.Walk][0];
        }
        else
        {
            _spriteRenderer.sprite = _directionSprites[_currentDirection][State.Attack][0];
        }

        ResetSprite();

        StopWalkingSound();
    }

    /// <summary>
    /// Same as Stand(angle) but keeps the current facing.
    /// </summary>
    public virtual void Stand()
    {
        if (ArmyState == State.Die)
            return;

        ArmyState = State.Stand;
        _currentIndex = 0;

        if (ArmyType != 2000006)
        {
            _spriteRenderer.sprite = _directionSprites[_currentDirection][State.Walk][0];
        }
        else
        {
            _spriteRenderer.sprite = _directionSprites[_currentDirection][State.Attack][0];
        }

        ResetSprite();

        StopWalkingSound();
    }

    /// <summary>
    /// Does nothing when no HP bar exists, which is the case outside attack-type landings.
    /// </summary>
    public void Hurt(float totalHP, float remainningHP)
    {
        if (_hp == null || _hp.Root == null)
            return;

        if (!_hp.Root.gameObject.activeSelf)
            _hp.Root.gameObject.SetActive(true);

        // Example: 30 of 120 remaining gives a factor of 0.25.
        _hp.SetFactor(remainningHP / totalHP);
    }

    /// <summary>
    /// Uses `_hp` without the null check Hurt has. The bar hides only when the remaining value
    /// exactly equals the total.
    /// </summary>
    public void Cure(float totalHP, float remainningHP)
    {
        _hp.SetFactor(remainningHP / totalHP);
        if (remainningHP.Equals(totalHP))
        {
            _hp.Root.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The Die state stops frame advancement and billboarding in FrameUpdate; this method itself
    /// has no guard against repeat calls.
    /// </summary>
    public virtual void Die()
    {
        ArmyState = State.Die;

        if (_audioClip.ContainsKey(ArmyState))
        {
            AudioManager.Current.PlaySound(_audioClip[ArmyState], false, true);
        }

        // Subtracting the current alpha leaves alpha at 0, hiding the sprite while the object
        // stays alive.
        _spriteRenderer.color -= new Color(0, 0, 0, _spriteRenderer.color.a);

        if (_footPrints != null)
        {
            for (int i = 0; i < _footPrints.Count(); i++)
            {
                GameObject go = _footPrints[i];
                UnityEngine.Object.Destroy(go);
                _footPrints[i] = null;
            }
        }

        _footPrints = null;

        if (ShadowPoint != null)
        {
            ShadowPoint.gameObject.SetActive(false);
        }

        // The death effect spawns at the unit's world position.
        TroopDeadEffectFactory.ShowDeadEffect(transform.position);

        StopWalkingSound();
    }

    private float _elapsedTime;

    bool _isInvalid = false;
    /// <summary>
    /// Pauses walk and attack frame updates. For a walking unit it also leaves or rejoins the
    /// walking sound group to match.
    /// </summary>
    public virtual void Invalid(bool isInvalid)
    {
        _isInvalid = isInvalid;

        if (_state == State.Walk)
        {
            if (isInvalid)
                StopWalkingSound();
            else
                PlayWalkingSound();
        }
    }

    float _angel;
    /// <summary>
    /// Maps a movement vector in the x–z plane to one of eight 45° sectors. Atan gives (−π/2, π/2),
    /// and adding π when x &lt; 0 extends it to (−π/2, 3π/2). Example: (1, 0, 1) gives π/4 = 4π/16,
    /// which is TopRight; (−1, 0, 0) gives π, which is Left.
    /// </summary>
    protected Direction GetDirection(Vector3 angle)
    {
        float aa = Mathf.Atan(angle.z / angle.x);
        if (angle.x < 0)
        {
            aa += Mathf.PI;
        }

        _angel = aa;

        Direction renderingDirection = Direction.Left;
        // Bottom spans two pieces of the range, (22π/16, 24π/16] and [−π/2, −6π/16]. So (0, 0,
        // −1), which gives atan(−∞) = −π/2, is Bottom. A zero vector yields NaN, fails every test
        // and falls through to Top.
        if (aa > -Mathf.PI * 6.0f / 16.0f && aa <= -Mathf.PI * 2.0f / 16.0f)
        {
            renderingDirection = Direction.BottomRight;
        }
        else if (aa > -Mathf.PI * 2.0f / 16.0f && aa <= Mathf.PI * 2.0f / 16.0f)
        {
            renderingDirection = Direction.Right;
        }
        else if (aa > Mathf.PI * 2.0f / 16.0f && aa <= Mathf.PI * 6.0f / 16.0f)
        {
            renderingDirection = Direction.TopRight;
        }
        else if (aa > Mathf.PI * 6.0f / 16.0f && aa <= Mathf.PI * 10.0f / 16.0f)
        {
            renderingDirection = Direction.Top;
        }
        else if (aa > Mathf.PI * 10.0f / 16.0f && aa <= Mathf.PI * 14.0f / 16.0f)
        {
            renderingDirection = Direction.TopLeft;
        }
        else if (aa > Mathf.PI * 14.0f / 16.0f && aa <= Mathf.PI * 18.0f / 16.0f)
        {
            renderingDirection = Direction.Left;
        }
        else if (aa > Mathf.PI * 18.0f / 16.0f && aa <= Mathf.PI * 22.0f / 16.0f)
        {
            renderingDirection = Direction.BottomLeft;
        }
        else if ((aa > Mathf.PI * 22.0f / 16.0f && aa <= Mathf.PI * 24.0f / 16.0f) || (aa >= -Mathf.PI / 2.0f && aa <= -Mathf.PI * 3.0f / 8.0f))
        {
            renderingDirection = Direction.Bottom;
        }
        else
        {
            renderingDirection = Direction.Top;
        }
        return renderingDirection;
    }

    /// <summary>
    /// Returns the direction child's local position, not its world position, or the given default
    /// when there is no fire point or no child for the current facing.
    /// </summary>
    public virtual Vector3 GetShootPoint(Vector3 defalutPosition)
    {
        if (firePoint != null)
        {
            if (shootDirection[_currentDirection] == null)
                return defalutPosition;

            return shootDirection[_currentDirection].localPosition;
        }
        return defalutPosition;
    }

    /// <summary>
    /// Only acts the first time this army joins the group, so repeated Walk calls start nothing
    /// extra. Type 2000005 has its own clip, separate from every other type.
    /// </summary>
    protected void PlayWalkingSound()
    {
        if (!_walkingArmys.Contains(this))
        {
            _walkingArmys.Add(this);

            int count = 0;
            for (int i = 0; i < _walkingArmys.Count; i++)
            {
                if (_walkingArmys[i].ArmyType == 2000005)
                    count++;
            }

            if ((_walkingArmys.Count - count) > 0)
            {
                // When AudioLength reports less than 1 for the clip name, the clip is started from
                // its resource path; otherwise the existing one is resumed.
                if (AudioManager.Current.AudioLength("Walk") < 1)
                {
                    AudioManager.Current.PlaySound("Audio/AttackScene/Army/Walk", true, true);
                }
                else
                {
                    AudioManager.Current.ResumeAudio("Walk");
                }
            }

            if (count > 0)
            {
                if (AudioManager.Current.AudioLength("Walk_ShermanSolider") < 1)
                {
                    AudioManager.Current.PlaySound("Audio/AttackScene/Army/Walk_ShermanSolider", true, true);
                }
                else
                {
                    AudioManager.Current.ResumeAudio("Walk_ShermanSolider");
                }
            }
        }
    }

    /// <summary>
    /// Removing an army that is not in the list changes nothing. The clip checks still run, so each
    /// group's clip stops once no member of that group is walking.
    /// </summary>
    protected void StopWalkingSound()
    {
        _walkingArmys.Remove(this);

        int count = 0;
        for (int i = 0; i < _walkingArmys.Count; i++)
        {
            if (_walkingArmys[i].ArmyType == 2000005)
                count++;
        }

        if ((_walkingArmys.Count - count) == 0)
        {
            AudioManager.Current.StopAudio("Walk");
        }

        if (count == 0)
        {
            AudioManager.Current.StopAudio("Walk_ShermanSolider");
        }
    }
}
