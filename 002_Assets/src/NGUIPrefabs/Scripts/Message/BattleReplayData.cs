/*
 * Holds one recorded battle (setup, result, command list and timings) and converts it to and from
 * a replay record. Serialize puts a fixed version string, the current AttackScene.CombatID and the
 * result as JSON into the metadata, then stores the whole object as JSON. Deserialize rebuilds the
 * object from that JSON alone.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Messages
{
    public class BattleReplayData
    {
        public BattleData battleData;
        public ResultData result;
        public List<BattleCommondData> commonds = new List<BattleCommondData>();
        public float startTime;
        public float endTime;
        public float facilityBombTime;
        public int utcTime;

        public ReplayTestData replayTestData = new ReplayTestData();//test

        public BattleReplaySerializedData Serialize()
        {
            BattleReplaySerializedData serializedResult = new BattleReplaySerializedData();
            serializedResult.metaData = new BattleReplayMetaData();
            serializedResult.metaData.version = "1.2.4.0";
            // The id is read from AttackScene at call time, so serialize while this combat is the
            // current one.
            serializedResult.metaData.id = AttackScene.CombatID.ToString();
            serializedResult.metaData.serializedResult = JsonHelper.ToString(result);

            serializedResult.serializedData = JsonHelper.ToString(this);

            return serializedResult;
        }

        public static BattleReplayData Deserialize(BattleReplaySerializedData serialized)
        {
            return JsonHelper.ToObjects<BattleReplayData>(serialized.serializedData);
        }
    }
}
