/*
 * A lazily created single recorder collects one battle's replay. BeginBattle creates a fresh
 * BattleReplayData, shares it with BattleManager and turns recording on. While recording,
 * commands, troop paths and damage logs are appended to that data. EndRecord turns recording off,
 * fills in the result and, when a combat id exists, compresses the data and uploads it. Outside
 * BeginBattle..EndRecord the record methods do nothing, except that RecordAndApply still applies
 * commands.
 */
using System.Collections.Generic;
using UnityEngine;

using Messages;

/// <summary>
/// 战斗录像：进攻时按帧记录玩家指令（回放时 ReplayManager 依次执行）以及部队路径和受伤日志，战斗结束后上传
/// </summary>
public class ReplayRecord
{
    private static ReplayRecord instance;
    public static ReplayRecord Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ReplayRecord();
            }
            return instance;
        }
    }

    private BattleReplayData replayData;
    private bool isRecording;

    /// <summary>
    /// 开始录像并开战：记下开战时的战斗数据（战斗中部队阵亡会减少进攻方的兵力），重置战斗帧，开战指令记为第一条
    /// </summary>
    public void BeginBattle(BattleData battleData, int utcTime)
    {
        replayData = new BattleReplayData();
        // The battle data is copied through a JSON round trip, so changes made to the live object
        // during the battle do not alter the stored starting data.
        replayData.battleData = JsonHelper.ToObjects<BattleData>(JsonHelper.ToString(battleData));
        replayData.utcTime = utcTime;
        BattleManager.Instance.replayData = replayData;
        isRecording = true;

        // The begin command is applied directly and is not added to commonds. Its seed equals the
        // utcTime stored above.
        new BattleCommond.BeginBattle { randSeed = utcTime }.Apply();
        replayData.startTime = FrameManager.Instance.TimeSinceBattleStartUp;
    }

    /// <summary>
    /// 录像中记录指令，frame 为 -1 时记在当前帧。
    /// frame 为 -1 的指令由调用者自己执行；其余的在此执行（回放时指令由 ReplayManager 执行）
    /// </summary>
    public void RecordAndApply(FrameCommond commond, int frame)
    {
        if (isRecording)
        {
            BattleCommondData data = new BattleCommondData();
            // A negative frame is stored as the current battle frame; for example, a command
            // recorded at frame 120 is stored with frame 120. A non-negative frame is stored as
            // given.
            data.frame = frame < 0 ? FrameManager.Instance.FrameSinceBattleStartUp : frame;
            data.type = commond.GetType().Name;
            // The class name is stored beside the serialized body, so each entry names its command
            // type.
            data.serializedCommond = ReplayCommondFactory.Instance.Serialized(commond);
            replayData.commonds.Add(data);
        }

        // Commands with a negative frame are never applied here, and in Replay mode none are, so a
        // command is not run a second time.
        if (frame >= 0 && BattleManager.Instance.mode != LandingType.Replay)
        {
            commond.Apply();
        }
    }

    /// <summary>
    /// 部队移动到的位置
    /// </summary>
    public void RecordTroopPath(string troopId, Vector3 position, float time)
    {
        if (!isRecording)
        {
            return;
        }
        List<TroopPath> paths;
        replayData.replayTestData.troopPaths.TryGetValue(troopId, out paths);
        // This overload uses the troop's current number of recorded points as the step. The first
        // point gets step 0, the next gets 1, and so on.
        AddTroopPath(troopId, position, time, paths == null ? 0 : paths.Count);
    }

    /// <summary>
    /// 部队的位置及其规划的路线（拐点和目标点），step 为行为标记
    /// </summary>
    public void RecordTroopPath(string troopId, Vector3 position, Vector3 next, List<Vector3> corners, float time, int step)
    {
        if (!isRecording)
        {
            return;
        }
        AddTroopPath(troopId, position, time, step);
        for (int i = 0; i < corners.Count; i++)
        {
            AddTroopPath(troopId, corners[i], time, step);
        }
        // Corners are always added, in list order. The target point is added only when it differs
        // from the current position. All of these points share the same time and step.
        if (next != position)
        {
            AddTroopPath(troopId, next, time, step);
        }
    }

    public void RecordTroopGotDamage(string troopId, string killer, float damage, Vector3 position)
    {
        if (!isRecording)
        {
            return;
        }
        TroopDamageLog log = new TroopDamageLog();
        log.id = troopId;
        log.killer = killer;
        log.damage = damage;
        log.position = new AEVector3(position.x, position.y, position.z);
        // Time and frame are read from the battle clock at the moment of logging, whereas path
        // entries use the time the caller passes in.
        log.time = FrameManager.Instance.TimeSinceBattleStartUp;
        log.frame = FrameManager.Instance.FrameSinceBattleStartUp;
        replayData.replayTestData.troopDamageLog.Add(log);
    }

    /// <summary>
    /// 结束录像，上传到 Replays/战斗ID（GZipHelper 压缩的 SaveReplayData）
    /// </summary>
    public void EndRecord(BattleResultData result, float facilityBombTime)
    {
        if (!isRecording)
        {
            return;
        }
        // Recording stops before the data is completed, so a second EndRecord returns at once.
        // Without a combat id the data is finalized but not uploaded.
        isRecording = false;

        replayData.result = result;
        replayData.endTime = FrameManager.Instance.TimeSinceBattleStartUp;
        replayData.facilityBombTime = facilityBombTime;

        if (string.IsNullOrEmpty(AttackScene.CombatID))
        {
            return;
        }
        SaveReplayData saveData = new SaveReplayData();
        saveData.data = replayData.Serialize();
        // The upload name is the id from the serialized metadata. The payload is the
        // GZip-compressed JSON of the wrapper, and a failed upload is only logged.
        string replayId = saveData.data.metaData.id;
        string text = GZipHelper.Compress(JsonHelper.ToString(saveData));
        NetworkDataAcquisition.UploadReplaysData(replayId, text, success =>
        {
            if (!success)
            {
                Debug.LogWarning("Upload replay failed: " + replayId);
            }
        });
    }

    private void AddTroopPath(string troopId, Vector3 position, float time, int step)
    {
        TroopPath path = new TroopPath();
        path.x = position.x;
        path.y = position.y;
        path.z = position.z;
        path.time = time;
        path.step = step;
        path.troopId = troopId;

        List<TroopPath> paths;
        // A troop's list is created on first use. Every point is also appended to allTroopPaths,
        // which keeps all troops' points in recording order.
        if (!replayData.replayTestData.troopPaths.TryGetValue(troopId, out paths))
        {
            paths = new List<TroopPath>();
            replayData.replayTestData.troopPaths.Add(troopId, paths);
        }
        paths.Add(path);
        replayData.replayTestData.allTroopPaths.Add(path);
    }
}
