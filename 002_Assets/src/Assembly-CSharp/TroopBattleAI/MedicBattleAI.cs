/*
 * Drives a healer troop that either heals an assigned targetTroop or walks toward the nearest
 * living deployed troop. DoThinking runs each tick. It drops a target that is dead or fully
 * healed, heals when the target is within attackRange and enough frames have passed since
 * lastAttackFrame, and otherwise re-paths every half second of frames, counted down in
 * intervalTime. MoveToTargetTroop stops the walk once inside range and does not re-path while the
 * target stays in the same grid cell.
 */
using UnityEngine;

public class MedicBattleAI : TroopBattleAI {
    private TroopProperties _targetTroop;

    public TroopProperties targetTroop {
        get { return _targetTroop; }
        // Assigning a target also resets lastAttackFrame to the current frame, so the first heal
        // waits a full attack interval.
        set {
            _targetTroop = value;
            this.followTroop = null;
            lastAttackFrame = FrameManager.Instance.FrameSinceBattleStartUp;
        }
    }

    private TroopProperties followTroop;

    /// <summary>
    /// Counts the frames left until the next re-path; DoThinking subtracts one on each call.
    /// </summary>
    private int intervalTime = 0;

    private bool firstmove = false;

    private Vector3 lastTargetGrid;

    public override void OnInit() {
        base.OnInit();
        intervalTime = 0;
        firstmove = true;
        lastTargetGrid = Vector3.zero;
    }

    public override void ChangeTroopTarget(TroopProperties troop) {
        targetTroop = troop;
        this.followTroop = null;
        if (targetTroop == null) {
            return;
        }

        MoveToTargetTroop(targetTroop.mTransform.position);
    }

    private void FollowNearestTroop() {
        // Compares squared distances, which avoids a square root. Troops that are dead or whose
        // Type is 2000006 are skipped.
        intervalTime = FrameManager.Instance.TranslateTime4Frame(0.5f);
        float minLength = 999999f;
        TroopProperties closestTroop = null;

        for (int i = 0; i < BattleManager.Instance.DeployTroops.Count; i++) {
            if (BattleManager.Instance.DeployTroops[i].IsDead || BattleManager.Instance.DeployTroops[i].Type == 2000006) {
                continue;
            }
            float length = (BattleManager.Instance.DeployTroops[i].mTransform.position - this.props.mTransform.position).sqrMagnitude;
            if (minLength > length) {
                closestTroop = BattleManager.Instance.DeployTroops[i];
                minLength = length;
            }
        }

        if (closestTroop != null) {
            MoveToTargetTroop(closestTroop.mTransform.position);
        } else {
            Break();
        }
    }

    private void FollowTargetTroop() {
        intervalTime = FrameManager.Instance.TranslateTime4Frame(0.5f);
        MoveToTargetTroop(targetTroop.mTransform.position);
    }

    private void MoveToTargetTroop(Vector3 targetPosition) {
        pathMoveController.isMoving = true;
        // Inside attack range the medic halts through Break instead of asking for a new path.
        if ((props.mTransform.position - targetPosition).sqrMagnitude <= attackRange * attackRange) {
            Break();
            return;
        }
        // A new path is requested only when the target has moved into a different grid cell since
        // the last request, so the path is not recomputed every half second.
        if (lastTargetGrid == GridCoordinate.Instance.GetGrid4World(targetPosition)) {
            return;
        }
        lastTargetGrid = GridCoordinate.Instance.GetGrid4World(targetPosition);
        MoveToTarget(targetPosition);
    }

    public override void Break() {
        if (!isArrive) {
            isArrive = true;
        }
        pathMoveController.isMoving = false;
    }

    protected override void OnPathMoveFinished() {
        if (isRetreat) {
            BattleManager.Instance.TroopRetreatCallback();
            this.gameObject.SetActive(false);
        } else if (targetTroop == null && this.followTroop != null) {
            this.followTroop = null;
            FollowNearestTroop();
        }
    }

    public override void DoThinking() {
        if (targetTroop != null) {
            // Releasing a dead or fully healed target also empties its medicsWhoIsCuringMe list.
            // The null check below then skips healing for this tick.
            if (targetTroop.IsDead || targetTroop.currentHp >= targetTroop.hpMax) {
                targetTroop.medicsWhoIsCuringMe.Clear();
                targetTroop = null;
                MedicManager.DeployMedic();
            }

            if (targetTroop != null) {
                if ((targetTroop.mTransform.position - this.props.mTransform.position).sqrMagnitude <= attackRange * attackRange) {
                    pathMoveController.isMoving = false;
                    // Example: if AttackSpeed converts to 20 frames and lastAttackFrame is 100,
                    // the next heal fires on frame 120 or later.
                    if (FrameManager.Instance.FrameSinceBattleStartUp - lastAttackFrame >= FrameManager.Instance.TranslateTime4Frame(troopAttack.data.AttackSpeed)) {
                        lastAttackFrame = FrameManager.Instance.FrameSinceBattleStartUp;
                        troopAttack.AttackTarget(targetTroop.gameObject);
                    }
                } else {
                    pathMoveController.isMoving = true;
                }
            }
        }

        // OnInit sets this flag, so MedicManager.DeployMedic runs once on the first thinking tick
        // after each init.
        if (firstmove) {
            MedicManager.DeployMedic();
            firstmove = false;
        }

        if (targetTroop == null) {
            if (this.followTroop == null) {
                FollowNearestTroop();
            } else {
                float length = (this.followTroop.mTransform.position - this.props.mTransform.position).sqrMagnitude;
                if (length <= attackRange * attackRange) {
                    Break();
                    this.followTroop = null;
                }
                intervalTime--;
                if (intervalTime <= 0) {
                    FollowNearestTroop();
                }
            }
        } else {
            // While a target exists, its position is sent again every half second so that a moving
            // patient is followed.
            intervalTime--;
            if (intervalTime <= 0) {
                FollowTargetTroop();
            }
        }
    }
}
