/*
 * Battle command types, each holding the fields that make up its recorded payload. Apply replays a
 * command by passing those fields to the matching BattleManager.Instance method. Deployment
 * commands rebuild a Vector3 from the stored x, y and z.
 */
using UnityEngine;

using Messages;

namespace BattleCommond
{
    public class BeginBattle: FrameCommond
    {
        public int randSeed;
        public void Apply()
        {
            BattleManager.Instance.ApplyBeginBattle(this.randSeed);
        }
    }

    public class CreateTroop : FrameCommond
    {
        public int index;
        public float x;
        public float y;
        public float z;
        public int level;
        public string name;
        public string collider;
        /// <summary>
        /// Calling DeployTroop records a new CreateTroop before the troop is placed.
        /// </summary>
        public void Apply()
        {
            Vector3 pos = new Vector3(this.x, this.y, this.z);
            BattleManager.Instance.DeployTroop(collider, pos, this.index);
        }
    }

    public class CraeteSkill : FrameCommond
    {
        public int index;
        public float x;
        public float y;
        public float z;
        public void Apply()
        {
            BattleManager.Instance.DeploySkill(new Vector3(x, y, z), index);
        }
    }

    public class BattleRetreat : FrameCommond
    {
        public void Apply()
        {
            BattleManager.Instance.ApplyBattleRetreat();
        }
    }

    public class StartRetreat : FrameCommond
    {
        public void Apply()
        {
            BattleManager.Instance.ApplyStartRetreat();
        }
    }
}
