/*
 * Runs delayed callbacks on the battle clock. SchedulerAfterDelay stamps each request with
 * FrameManager's TimeSinceBattleStartUp, and FrameUpdate passes that same clock to a
 * SchedulerKernal, which fires the callbacks that are due. Instance reuses a component already in
 * the scene or builds one on a new GameObject, and OnInit keeps the first instance and destroys
 * later duplicate components.
 */
using UnityEngine;

public class BattleScheduler : FrameBehaviour {
    private static BattleScheduler instance;

    public static BattleScheduler Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType(typeof(BattleScheduler)) as BattleScheduler;
            }

            if (instance == null) {
                var go = new GameObject(typeof(BattleScheduler).Name);
                instance = go.AddComponent<BattleScheduler>();
                instance.Initialize();
            }

            return instance;
        }
    }

    private SchedulerKernal kernal = new SchedulerKernal();

    public override void OnInit() {
        if (instance == null) {
            instance = this;
        } else {
            if (instance != this) {
                Destroy(this);
            }
        }
    }

    public override void FrameUpdate() {
        // BattleUpdate converts both the elapsed time and the delay to frames before comparing
        // them.
        kernal.BattleUpdate(FrameManager.Instance.TimeSinceBattleStartUp);
    }

    public void RemoveScheduler(int id) {
        kernal.RemoveScheduler(id);
    }

    public void RemoveAll() {
        kernal.RemoveAll();
    }

    public int SchedulerAfterDelay(System.Action callback, float delay) {
        return kernal.SchedulerAfterDelay(callback, delay, FrameManager.Instance.TimeSinceBattleStartUp);
    }
}
