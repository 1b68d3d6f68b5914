/*
 * Runs a fixed logical tick at 30 per second, separate from the render rate. Update turns elapsed
 * real time into whole ticks. Each tick increments CurrentFrame and calls FrameUpdate on each
 * registered behaviour that is active and enabled. FrameSinceBattleStartUp counts ticks since
 * StartBattle and stamps recorded battle commands. When the measured FPS drops, TimeScale shortens
 * the tick interval.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class FrameManager : MonoBehaviour
{
    public const float FramePerSecond = 30.0f;

    public static FrameManager Instance;

    public int CurrentFrame { get; private set; }

    public int FrameSinceBattleStartUp
    {
        get
        {
            return (int)(CurrentFrame - battleStartFrame);
        }
    }

    public float TimeSinceBattleStartUp
    {
        get
        {
            return FrameSinceBattleStartUp * DeltaTime;
        }
    }

    public float DeltaTime
    {
        get
        {
            return 1 * UpdateDeltaTime;
        }
    }

    public float UpdateDeltaTime
    {
        get
        {
            return 1 / FramePerSecond; 
        }
    }

    public int battleStartFrame;
    private List<FrameBehaviour> behaviours = new List<FrameBehaviour>();
    private float lastRealTime;
    public float TimeScale = 1.0f;

    void Awake()
    {
        Instance = this;
        CurrentFrame = 0;
        behaviours.Clear();
    }

    void Start()
    {
        lastRealTime = Time.realtimeSinceStartup;
        gameObject.AddComponent<FPSShow>();
    }

    /// <summary>
    /// A behaviour already flagged IsRegistered is logged and not added a second time.
    /// </summary>
    public void Add(FrameBehaviour behaviour)
    {
        if (behaviour.IsRegistered)
        {
            Debug.Log(" The FrameBahaviour is registered. " + behaviour.gameObject.name);
            return;
        }
        behaviour.IsRegistered = true;
        behaviours.Add(behaviour);
    }

    public void Remove(FrameBehaviour behaviour)
    {
        if (behaviours.Contains(behaviour))
        {
            behaviours.Remove(behaviour);
        }
    }

    void Update()
    {
        // TimeScale grows as measured FPS falls. At 60 FPS: 1.5625 - 1.125 = 0.4375, clamped to 1,
        // giving an interval of 1/30 s. At 20 FPS: 1.5625 - 0.375 = 1.1875, giving about 0.0281 s.
        // Lerp with t = 1 returns fps unchanged.
        float maxFps = 1.5625f;
        float fps = maxFps - FPSShow.Instance.showFrame * 0.01875f;
        fps = Mathf.Clamp(fps, 1.0f, maxFps);
        TimeScale = Mathf.Lerp(TimeScale, fps, 1);
        float fDeltaTime =UpdateDeltaTime / TimeScale;

        int count = 0;
        // With TimeScale at 1 the loop breaks after one tick; above 1 it can run a second tick.
        // Breaking moves lastRealTime to now, which drops any remaining backlog instead of
        // catching up.
        while (Time.realtimeSinceStartup - lastRealTime >= fDeltaTime )
        {
            lastRealTime += fDeltaTime;
            FrameUpdate();
            count++;
            if (count >= 1.0f * TimeScale)
            {
                lastRealTime = Time.realtimeSinceStartup;
                break;
            }
        }
    }

    /// <summary>
    /// Destroyed behaviours compare equal to null. They are removed in place, and the index and
    /// count are stepped back so the next entry is not skipped.
    /// </summary>
    void FrameUpdate()
    {
        CurrentFrame++;

        {
                var count = behaviours.Count;
                for (int i = 0; i < count; ++i)
                {
                    if (behaviours[i] != null)
                    {
                        if (behaviours[i].gameObject.activeSelf && behaviours[i].enabled)
                        {
                            behaviours[i].FrameUpdate();
                        }
                    }
                    else
                    {
                        behaviours.RemoveAt(i);
                        count--;
                        i--;
                    }
                }
        }
    }

    /// <summary>
    /// Resets both the counter and the battle base to 0, so FrameSinceBattleStartUp restarts from
    /// zero.
    /// </summary>
    public void StartBattle()
    {
        CurrentFrame = 0;
        battleStartFrame = CurrentFrame;
    }


	/// <summary>
	/// Converts seconds to ticks by truncation. For example, 2.5 s gives 75 and 0.05 s gives 1.
	/// </summary>
	public int TranslateTime4Frame(float time)
	{
		return (int)(time*FramePerSecond);
	}
}
