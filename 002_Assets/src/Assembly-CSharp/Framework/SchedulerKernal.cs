/*
 * Stores delayed callbacks as SchedulerObjects and fires each one once its delay has passed,
 * measured against a clock the caller supplies. Removing an entry only clears its isActive flag.
 * Update or BattleUpdate then drop inactive entries by copying the survivors into backUpList and
 * swapping the two lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class SchedulerKernal {
    private List<SchedulerObject> masterList = new List<SchedulerObject>();
    private List<SchedulerObject> backUpList = new List<SchedulerObject>();

    private int id = 1;

    /// <summary>
    /// Each read returns the current value and then advances it, so ids start at 1 and are never
    /// handed out twice.
    /// </summary>
    public int Id {
        get { return id++; }
    }

    public int SchedulerAfterDelay(System.Action callback, float delay, float now) {
        var so = new SchedulerObject();
        so.id = Id;
        so.start = now;
        so.delay = delay;
        so.callback = callback;
        masterList.Add(so);

        return so.id;
    }

    /// <summary>
    /// Only the first entry with a matching id is cleared, and an unknown id changes nothing. The
    /// entry leaves the list on the next update pass.
    /// </summary>
    public void RemoveScheduler(int id) {
        if (masterList == null || masterList.Count <= 0) {
            Debug.Log(" No SchdulerObject ");
            return;
        }

        foreach (var item in masterList) {
            if (item.id == id) {
                item.isActive = false;
                break;
            }
        }
    }

    public void RemoveAll() {
        if (masterList == null || masterList.Count <= 0) {
            Debug.Log(" No SchdulerObject ");
            return;
        }

        foreach (var item in masterList) {
            item.isActive = false;
        }
    }

    /// <summary>
    /// Example: an entry with start 2.0 and delay 1.5 is kept when now is 3.4 and fires when now is
    /// 3.5. The loop rereads masterList.Count on each pass, so entries that a callback adds are
    /// visited in the same pass, and one with zero delay fires at once.
    /// </summary>
    public void Update(float now) {
        backUpList.Clear();
        for (int i = 0; i < masterList.Count; i++) {
            var item = masterList[i];
            if (now - item.start >= item.delay && item.isActive) {
                if (item.callback != null) {
                    item.callback();
                }

                item.isActive = false;
            }

            if (item.isActive) {
                backUpList.Add(item);
            }
        }

        var swap = masterList;
        masterList = backUpList;
        backUpList = swap;
    }

    public void BattleUpdate(float now) {
        backUpList.Clear();
        for (int i = 0; i < masterList.Count; i++) {
            var item = masterList[i];
            if (FrameManager.Instance.TranslateTime4Frame(now - item.start) >= FrameManager.Instance.TranslateTime4Frame(item.delay) && item.isActive) {
                if (item.callback != null) {
                    item.callback();
                }

                item.isActive = false;
            }

            if (item.isActive) {
                backUpList.Add(item);
            }
        }

        var swap = masterList;
        masterList = backUpList;
        backUpList = swap;
    }
}
