/*
 * Plays back a recorded battle. PlayReplay queues the recorded commands, deserializes the first
 * through ReplayCommondFactory and arms playback. FrameUpdate then counts frames elapsed since the
 * last applied step and applies each command once its recorded frame is reached. Entries are read
 * in queue order, and playback stops when the queue empties or EndReplay is called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Messages;

public class ReplayManager : FrameBehaviour
{
    private static ReplayManager instance;
    public static ReplayManager Instance
    {
        // An existing scene instance is reused; Initialize is called only on an instance this
        // getter creates itself.
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(ReplayManager)) as ReplayManager;
            }
            if (instance == null)
            {
                GameObject obj = new GameObject(typeof(ReplayManager).Name);
                instance = obj.AddComponent<ReplayManager>();
                instance.Initialize();
            }
            return instance;
        }
    }


    private bool isStart;
    private bool isNext;
    private int replayFrame;
    private int lastFrame;
    private int nextFrame;

    public Queue<BattleCommondData> commonds = new Queue<BattleCommondData>();

    private int count;
    private BattleReplayData replayData;
    private BattleCommondData currentCommondData;
    private FrameCommond commond;

    public override void OnInit()
    {
        isStart = false;
        isNext = false;
        replayFrame = 0;
        count = 0;
    }


    public override void FrameUpdate()
    {
        if (isStart)
        {
            // Elapsed frames are counted from lastFrame, which is reset after each applied step,
            // so nextFrame holds the gap between consecutive command frames rather than an
            // absolute frame.
            var runningFrames = FrameManager.Instance.FrameSinceBattleStartUp - lastFrame;
            if (runningFrames >= nextFrame && isNext)
            {
                isNext = false;
                replayFrame += nextFrame;

                // Applies every consecutive command sharing one frame in a single update. Example
                // with frames 10, 10, 25: the first two apply together, then nextFrame becomes 15
                // and the loop exits until 15 more frames pass.
                while (replayFrame == currentCommondData.frame)
                {
                    commond.Apply();
                    if (commonds.Count > 0)
                    {
                        var previousFrame = currentCommondData.frame;
                        currentCommondData = commonds.Dequeue();
                        commond = ReplayCommondFactory.Instance.Deserialized(currentCommondData.type, currentCommondData.serializedCommond);
                        nextFrame = currentCommondData.frame - previousFrame;
                        isNext = true;
                    }
                    else
                    {
                        // The last command has been applied, so playback ends.
                        isStart = false;
                        break;
                    }
                }
                lastFrame = FrameManager.Instance.FrameSinceBattleStartUp;
            }
        }
    }

    public void PostCommond(List<BattleCommondData> _commonds)
    {
        commonds.Clear();
        for (int i = 0; i < _commonds.Count; i++)
        {
            commonds.Enqueue(_commonds[i]);
        }
    }

    public void PlayReplay(BattleReplayData _data)
    {
        replayData = _data;
        PostCommond(replayData.commonds);

        // Queue.Dequeue throws InvalidOperationException if the replay has no commands.
        currentCommondData = commonds.Dequeue();
        commond = ReplayCommondFactory.Instance.Deserialized(currentCommondData.type, currentCommondData.serializedCommond);

        replayFrame = currentCommondData.frame;
        lastFrame = FrameManager.Instance.FrameSinceBattleStartUp;
        isStart = true;
        isNext = true;
        // A zero gap lets the first command apply on the next FrameUpdate.
        nextFrame = 0;
    }


    public void EndReplay()
    {
        isStart = false;
    }

}
