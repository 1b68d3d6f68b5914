/*
 * Moves a troop along a list of XZ waypoints, advancing once per frame update. MoveAlongPath
 * stores the path, snaps the troop to its first point and sets isMoving. FrameUpdate then spends
 * speed × DeltaTime of distance across as many segments as that covers, plays the walk animation
 * and records the position for replay. Reaching the last point calls MoveFinished, which resets
 * the state and then invokes the callback. StopMoving pauses without losing the path, while the
 * Break methods discard it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PathMoveController : FrameBehaviour
{
    private TroopProperties properties;
    private TroopBattleAI battleAI;
    private GridTransform gridTransform;
    private ArmyAnimation animator;

    public bool isMoving;
    public bool isStop;
    /// <summary>
    /// Retreating troops use a fixed 9. Otherwise MovementSpeed is divided by 40, so a
    /// MovementSpeed of 80 covers 2 units per unit of DeltaTime.
    /// </summary>
    private float moveSpeed
    {
        get
        {
            if (properties.IsRetreat)
            {
                return 9.0f;
            }
            return properties.attackData.MovementSpeed / 40.0f;
        }
    }
    private List<Vector2> movePath;
    private Action finishCallback;

    /// <summary>
    /// Position at the start of the move; only its y is reused, for a one-point path.
    /// </summary>
    Vector3 gridPos;

    /// <summary>
    /// Index of the waypoint that starts the segment the troop is currently on.
    /// </summary>
    int index;

    int count;

    public override void OnInit()
    {
        properties = GetComponent<TroopProperties>();
        battleAI = GetComponent<TroopBattleAI>();
        gridTransform = GetComponent<GridTransform>();
        animator = GetComponent<ArmySprite>().ArmyAnimation;
        isMoving = false;
        isStop = false;
        movePath = new List<Vector2>();
        count = 0;
    }

    public void MoveAlongPath(List<Vector2> pathList, Action callback = null)
    {
        if (pathList == null || pathList.Count <= 0)
        {
            Debug.Log(" move along empty path ");
            return;
        }
        index = 0;
        gridPos = gridTransform.Position;
        isMoving = true;
        movePath.Clear();
        // The caller's list is kept by reference, so Break and BreakMove clearing movePath empty
        // that same list.
        movePath = pathList;
        finishCallback = callback;

        // Height is kept; only x and z come from the path.
        gridTransform.Position = new Vector3(pathList[0].x, gridPos.y, pathList[0].y);
    }

    /// <summary>
    /// Break also clears isStop and plays the stand animation, while BreakMove leaves both
    /// untouched.
    /// </summary>
    public void Break()
    {
        isMoving = false;
        isStop = false;
        movePath.Clear();
        animator.Stand();
    }

    public void BreakMove()
    {
        isMoving = false;
        movePath.Clear();
    }

    public void BreakToNewTarget(GameObject building)
    {
        isMoving = false;
        movePath.Clear();
        Vector3 dir = building.transform.position - transform.position;
        animator.Stand(dir);
    }

    public void StopMoving(bool tag)
    {
        isStop = tag;
        if (isStop)
        {
            animator.Stand();
        }
    }

    public void MoveFinished()
    {
        // State is reset before the callback runs, so the callback can start a new move without it
        // being cleared.
        Break();
        if (finishCallback != null)
        {
            finishCallback();
        }
    }

    public override void FrameUpdate()
    {
        if (!isMoving || isStop)
        {
            return;
        }

        // While the battle-wide retreat flag is set, RetreatBattle is called on every frame in
        // which a troop is still moving.
        if (BattleManager.Instance.isRetreat)
        {
            BattleManager.Instance.RetreatBattle();
        }
        if (movePath.Count == 0)
        {
            return;
        }
        // A one-point path finishes at once and is not recorded for replay.
        if (movePath.Count == 1)
        {
            gridTransform.Position = new Vector3(movePath[0].x, gridPos.y, movePath[0].y);
            Debug.Log(" move path count 1 ");
            MoveFinished();
            return;
        }
        float speed = moveSpeed;
        float distance = speed * FrameManager.Instance.DeltaTime;
        float x = distance;
        bool moveComplete = false;
        int tmpIndex = index;

        Vector2 pos = new Vector2(gridTransform.Position.x, gridTransform.Position.z);
        Vector2 currentPos = pos;
        float dis = 0;

        // The first segment is measured from the current position and later ones in full; x holds
        // the distance still to travel. Example: path (0,0),(2,0),(2,3), troop at (1,0), index 0,
        // x = 1.5. Segment 0 uses 1, leaving 0.5. Segment 1 is 3 long, so the loop stops with
        // tmpIndex 1 and currentPos (2,0).
        for (int i = index; i < movePath.Count - 1 && x > 0; i++)
        {
            if (i == index)
            {
                dis = Vector2.Distance(pos, movePath[i + 1]);
            }
            else
            {
                dis = Vector2.Distance(movePath[i + 1], movePath[i]);
                currentPos = movePath[i];
            }

            if (x < dis)
            {
                tmpIndex = i;
                break;
            }
            x -= dis;
            tmpIndex = i;
            if (i == movePath.Count - 2)
            {
                // move complete
                moveComplete = true;
            }
        }
        // Once the last segment is consumed, the troop is placed exactly on the final point
        // instead of overshooting it.
        if (moveComplete)
        {
            gridTransform.Position = new Vector3(movePath[movePath.Count - 1].x, gridTransform.Position.y, movePath[movePath.Count - 1].y);
            MoveFinished();
        }
        else
        {
            Vector2 dir = (movePath[tmpIndex + 1] - movePath[tmpIndex]).normalized;
            // Continuing the example, dir is (0,1), so the troop ends at (2,0.5) and index becomes
            // 1.
            Vector2 destPos = currentPos + dir * x;
            gridTransform.Position = new Vector3(destPos.x, gridTransform.Position.y, destPos.y);

            index = tmpIndex;

            animator.Walk(new Vector3(dir.x, 0, dir.y));
        }
        // Every moving frame, the last one included, is logged for replay under troopNameId.
        ReplayRecord.Instance.RecordTroopPath(properties.troopNameId, gridTransform.Position, FrameManager.Instance.TimeSinceBattleStartUp);
    }
}
