/*
 * Runs one troop's battle behaviour each frame. FrameUpdate first fades trees between the camera
 * and the troop. Unless the troop is frozen, retreating or stopped, DoThinking then picks the
 * nearest attackable building, requests a path to it and attacks once the attack interval has
 * passed. The flags isArrive, isPathFound and isMoveToTarget track movement: a path request sets
 * isPathFound, the path-finished callback sets isMoveToTarget, and Break/BreakMove reset them and
 * release the building slot. Freeze, retreat and stop calls pause or redirect the
 * PathMoveController. Tree fading shares per-tree counts in AttackScene.Current, so several troops
 * can hide the same tree.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TroopBattleAI : FrameBehaviour {
    public GameObject target;

    protected TroopProperties props;
    protected PathMoveController pathMoveController;
    protected TroopAttack troopAttack;

    public bool isFreeze = false;
    public bool isPathFound = false;
    public bool isMoveToTarget = false;
    public bool isArrive = true;
    public bool isRetreat = false;
    public bool isStop = false;

    protected int lastAttackFrame = 0;

    /// <summary>
    /// Scales the stored range by 0.01, so 150 becomes 1.5; MoveToTarget passes twice this to the
    /// path finder.
    /// </summary>
    protected float attackRange {
        get { return props.attackData.AttackRange * 0.01f; }
    }

    public override void OnInit() {
        isPathFound = false;
        isMoveToTarget = false;
        isArrive = true;

        isFreeze = false;
        isRetreat = false;
        isStop = false;

        lastAttackFrame = 0;

        // Control methods dereference these components without null checks, so OnInit must run
        // before any of them.
        props = GetComponent<TroopProperties>();
        pathMoveController = GetComponent<PathMoveController>();
        troopAttack = GetComponent<TroopAttack>();

        treeShouldFade = new List<InteractController>();
    }

    #region Control Method
    /// <summary>
    /// Releases this troop's slot on the current target by its XZ position, and does nothing if
    /// there is no target or the target has no TroopSlots.
    /// </summary>
    public void ClearSlot() {
        if (target != null) {
            var slots = target.GetComponent<TroopSlots>();
            if (slots != null) {
                slots.ClearSlot(props.PositionXZ);
            }
        }
    }

    public virtual void Break() {
        if (!isArrive) {
            isArrive = true;
        }
        BreakMove();
    }

    /// <summary>
    /// The target's slot is released by gameObject with no TroopSlots check. With a newTarget, the
    /// controller breaks toward it instead of just stopping.
    /// </summary>
    public void BreakMove(GameObject newTarget = null) {
        if (target != null) {
            target.GetComponent<TroopSlots>().ClearSlot(this.gameObject);
        }
        target = null;
        isPathFound = false;
        if (newTarget == null) {
            pathMoveController.Break();
        } else {
            pathMoveController.BreakToNewTarget(newTarget);
        }
        isMoveToTarget = false;
    }

    public virtual void Freeze() {
        if (!isFreeze) {
            isFreeze = true;
            pathMoveController.StopMoving(true);
        }
    }

    public virtual void UnFreeze() {
        isFreeze = false;
        pathMoveController.StopMoving(false);

        // While frozen, Retreat and ChangeMoveToTarget return before moving. Resuming therefore
        // sends retreating troops to BornPos, and re-applies the active guide skill's building or
        // position to a troop still heading to a commanded destination.
        if (isRetreat) {
            MoveToTarget(props.BornPos);
        } else {
            if (BattleManager.Instance.CurGuideSkill != null && BattleManager.Instance.CurGuideSkill.isActive) {
                if (!isArrive) {
                    if (BattleManager.Instance.CurGuideSkill.isBuilding) {
                        props.ChangeTarget(BattleManager.Instance.CurGuideSkill.building);
                    } else {
                        props.ChangeTarget(BattleManager.Instance.CurGuideSkill.pos);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Plans the path to targetPos and then halts movement at once. isStop makes FrameUpdate skip
    /// thinking until UnStopRetreat, which turns this into a retreat and resumes unless frozen.
    /// </summary>
    public virtual void StopRetreat(Vector3 targetPos) {
        isStop = true;
        Break();
        MoveToTarget(targetPos);
        pathMoveController.StopMoving(true);
    }

    public virtual void UnStopRetreat() {
        isStop = false;
        isRetreat = true;

        if (!isFreeze) {
            pathMoveController.StopMoving(false);
        }
    }

    /// <summary>
    /// Only buildings with CanBeAttacked count. If none are found, target stays null and DoThinking
    /// searches again next frame.
    /// </summary>
    public virtual void FindTarget() {
        var buildings = SpecialGameObjects.Instance.buildingRoot.GetComponentsInChildren<FacilityBehavior>().Where(x => x.CanBeAttacked).ToArray();

        var building = BuildingFinder.GetClosestBuilding(buildings, props.PositionXZ);
        if (building != null) {
            isPathFound = false;
            target = building.gameObject;
        }
    }

    /// <summary>
    /// isRetreat is set even while frozen so that UnFreeze later moves the troop to BornPos rather
    /// than targetPos.
    /// </summary>
    public virtual void Retreat(Vector3 targetPos) {
        isRetreat = true;
        if (this.isFreeze) {
            return;
        }
        Break();
        MoveToTarget(targetPos);
    }

    public void ChangeMoveToTarget(Vector3 targetPos) {
        // isArrive goes false before the freeze check, so DoThinking stops auto-targeting and
        // UnFreeze knows a command is pending.
        isArrive = false;
        if (this.isFreeze) {
            return;
        }
        BreakMove();
        MoveToTarget(targetPos);
    }

    public void ChangeMoveToTarget(FacilityBehavior building) {
        if (target != building.gameObject) {
            isArrive = false;
            troopAttack.Break();
            if (target != null) {
                target.GetComponent<TroopSlots>().ClearSlot(this.gameObject);
            }
            // Assigned before the freeze check so a frozen troop keeps the new target; BreakMove
            // clears target, hence the reassignment after it.
            target = building.gameObject;

            if (this.isFreeze) {
                return;
            }

            BreakMove(target);
            target = building.gameObject;
            MoveToTarget(target.GetComponent<BuildingBound>().BuildRect, target.GetComponent<TroopSlots>());
        }
    }

    public virtual void ChangeTroopTarget(TroopProperties troop) {
        
    }

    /// <summary>
    /// Floors each coordinate and uses a 1x1 grid rect with no slots; for example, (3.7, 0, 5.2)
    /// becomes (3, 0, 5) before World2Grid.
    /// </summary>
    public void MoveToTarget(Vector3 targetPos) {
        int x = Mathf.FloorToInt(targetPos.x);
        int y = Mathf.FloorToInt(targetPos.y);
        int z = Mathf.FloorToInt(targetPos.z);
        var grid = GridCoordinate.Instance.World2Grid(new Vector3(x, y, z));
        var rect = new Rect(grid.x, grid.z, 1, 1);
        MoveToTarget(rect, null);
    }

    private void MoveToTarget(Rect rect, TroopSlots slots) {
        // Set before searching so DoThinking does not request a new path every frame.
        isPathFound = true;
        var path = NavPathFinder.Instance.FindPathBattle(rect, props.PositionXZ, attackRange * 2, slots, this.gameObject);
        List<Vector2> newPath = new List<Vector2>();
        // Endpoints are kept as returned while interior points have y negated; a path (a, b, c)
        // becomes (a, (b.x, -b.y), c).
        for (int i = 0; i < path.Count; i++) {
            Vector2 newVector2 = new Vector2(0, 0);
            if (i == 0 || i == path.Count - 1) {
                newVector2 = new Vector2(path[i].x, path[i].y);
            } else {
                newVector2 = new Vector2(path[i].x, -path[i].y);
            }
            newPath.Add(newVector2);
        }
        pathMoveController.MoveAlongPath(newPath, OnPathMoveFinished);
    }

    /// <summary>
    /// Retreating troops report back and deactivate. Otherwise arrival enables attacks through
    /// isMoveToTarget, but after a commanded move only if a target exists.
    /// </summary>
    protected virtual void OnPathMoveFinished() {
        if (isRetreat) {
            BattleManager.Instance.TroopRetreatCallback();
            this.gameObject.SetActive(false);
            return;
        }

        if (isFreeze) {
            return;
        }

        if (!isArrive) {
            isArrive = true;
            if (target != null) {
                isMoveToTarget = true;
            }
        } else {
            isMoveToTarget = true;
        }
    }

    /// <summary>
    /// Dead or frozen troops ignore this. Others drop movement and attack only when the destroyed
    /// building is their current target.
    /// </summary>
    public void OnBuildingDead(FacilityBehavior building) {
        if (props.IsDead) {
            return;
        }

        if (props.IsFreeze) {
            return;
        }

        if (!isArrive) {
            if (target == building.gameObject) {
                Break();
                troopAttack.Break();
            }
            return;
        }

        if (target != null && target == building.gameObject) {
            Break();
            troopAttack.Break();
        }
    }

    // process ai
    public virtual void DoThinking() {
        // Auto-targeting and attacking wait until any commanded move has arrived.
        if (!isArrive) {
            return;
        }

        if (target == null) {
            FindTarget();
        }

        if (target != null && !isPathFound) {
            MoveToTarget(target.GetComponent<BuildingBound>().BuildRect, target.GetComponent<TroopSlots>());
        }

        // Frames since the last attack, compared with AttackSpeed converted to frames. If that
        // gives 30, an attack at frame 100 allows the next at frame 130. lastAttackFrame starts at
        // 0, so the first attack can come once that many frames have passed since battle start.
        var attackDelay = FrameManager.Instance.FrameSinceBattleStartUp - lastAttackFrame;
        if (target != null && isMoveToTarget && attackDelay >= FrameManager.Instance.TranslateTime4Frame(troopAttack.data.AttackSpeed) && props.CanBeAttack) {
            troopAttack.AttackTarget(target);
            lastAttackFrame = FrameManager.Instance.FrameSinceBattleStartUp;
        }
    }

    #endregion

    #region Fade Tree
    /// <summary>
    /// Trees this troop currently adds one count to in AttackScene.Current.TreesShouldHide.
    /// </summary>
    private List<InteractController> treeShouldFade;

    private float checkFadeTreeDelay = 1f;

    /// <summary>
    /// Runs every second of FrameManager time, starting one second in. It withdraws this troop's
    /// previous counts, queues trees that reach zero for reverting, then raycasts from the main
    /// camera to the troop. Each tagged tree hit is counted once and taken off the revert list.
    /// </summary>
    private void CheckTreeShouldFade() {
        if (checkFadeTreeDelay <= 0) {
            checkFadeTreeDelay = 1f;

            //clear
            for (int i = 0; i < treeShouldFade.Count; i++) {
                var item = treeShouldFade[i];

                AttackScene.Current.TreesShouldHide[item]--;
                if (AttackScene.Current.TreesShouldHide[item] == 0) {
                    AttackScene.Current.TreesShouldHide.Remove(item);
                    if (!AttackScene.Current.TreesToRevert.Contains(item)) {
                        AttackScene.Current.TreesToRevert.Add(item);
                    }
                }
            }
            treeShouldFade.Clear();

            //record
            var rayHits = Physics.RaycastAll(Camera.main.transform.position, props.mTransform.position - Camera.main.transform.position);
            if (rayHits.Length > 0) {
                for (int i = 0; i < rayHits.Length; i++) {
                    var hit = rayHits[i];

                    if (!hit.collider.gameObject.CompareTag("Trees")) {
                        continue;
                    }
                    var fadeTree = hit.collider.gameObject.GetComponent<InteractController>();
                    if (fadeTree == null) {
                        continue;
                    }

                    if (!treeShouldFade.Contains(fadeTree)) {
                        treeShouldFade.Add(fadeTree);

                        if (!AttackScene.Current.TreesShouldHide.ContainsKey(fadeTree)) {
                            AttackScene.Current.TreesShouldHide.Add(fadeTree, 1);
                        } else {
                            AttackScene.Current.TreesShouldHide[fadeTree]++;
                        }

                        if (AttackScene.Current.TreesToRevert.Contains(fadeTree)) {
                            AttackScene.Current.TreesToRevert.Remove(fadeTree);
                        }
                    }
                }
            }
        } else {
            checkFadeTreeDelay -= FrameManager.Instance.DeltaTime;
        }
    }
    #endregion

    /// <summary>
    /// Tree fading runs before the freeze check, so frozen troops still update it; inactive troops
    /// skip everything.
    /// </summary>
    public override void FrameUpdate() {
        float time1 = Time.realtimeSinceStartup;
        if (!props.IsActive) {
            return;
        }

        CheckTreeShouldFade();

        if (isFreeze) {
            return;
        }

        if (isRetreat || isStop) {
            return;
        }
        DoThinking();
    }
}
