using System.Collections.Generic;

namespace GameServer.DataObjects
{
    public class CombatData
    {
        public string Id;					//战斗记录ID											用于获取详细战斗报表使用
        public string Attacker;				//攻击方角色ID
        public int AttackerMedal;			//攻击方勋章	
        public string AttackerName;			//攻击方玩家名字 
        public int AttackerLevel=1;			//攻击方大本等级
        public string Target;				//防守方角色ID
        public int ResourceIsland=-1;		//资源岛ID

        public int BeginTime;				//战斗开始时间
        public int EndTime;					//战斗结束时间
        public DDayCombatResult Result=DDayCombatResult.Unknown;//战斗结果
        

        public int TroopsTypeCount;			//兵种数量												用于解析兵种数据
        public Dictionary<int, TroopData> Troops;			//各种兵种被摧毁数量和部署数量	兵种Bid、部署数量、损失数量

        public byte DamageStatueBonuse;		//损坏雕像获得奖励							损坏雕像获得奖励是1，没有则是0
        public byte HealthStatueBonuse;		//健康雕像获得奖励							健康雕像获得奖励是1，没有则是0
        public byte RewardStatueBonuse;		//收益雕像获得奖励							收益雕像获得奖励是1，没有则是0

        public int LostGold;				//失去的金币数量
        public int LostWood;				//失去的木材数量
        public int LostStone;				//失去的石材数量
        public int LostIron;				//失去的铁矿数量
        public byte Revenge;				//是否是复仇类型								是复仇：1 	否：0
    }
    public class TroopData
    {
        public string Id;				//兵种的Id
        public int Deployed;				//部署数量
        public int Destroyed;				//被摧毁数量 
        public int Level;			//兵种等级
    }
}
