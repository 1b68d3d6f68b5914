/*
 * Runs delayed callbacks on its own clock: Update adds Time.deltaTime to time, then lets the
 * SchedulerKernal fire whatever is due. Instance is set only in Awake, so the component must
 * already exist before anyone calls it.
 */
using UnityEngine;

public class GenScheduler : MonoBehaviour {
    public static GenScheduler Instance;

    public float time;

    private SchedulerKernal kernal = new SchedulerKernal();

    private void Awake() {
        if (Instance == null) {
            Instance = this;
        } else {
            if (Instance != this) {
                Destroy(this);
            }
        }
    }

    private void Update() {
        time += Time.deltaTime;
        kernal.Update(time);
    }

    public int SchedulerAfterDelay(System.Action callback, float delay) {
        return kernal.SchedulerAfterDelay(callback, delay, time);
    }

    public void RemoveScheduler(int id) {
        kernal.RemoveScheduler(id);
    }

    public void RemoveAll() {
        kernal.RemoveAll();
    }
}
