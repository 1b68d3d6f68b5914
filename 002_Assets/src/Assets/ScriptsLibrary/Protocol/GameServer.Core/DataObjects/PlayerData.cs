namespace GameServer.DataObjects
{
    public class PlayerData
    {
        public int Id;			//Id
        public string PlayerId;	//玩家ID
        public string Name;		//玩家名
        public string Country;	//所在地区
        public int Rank;			//排名
        public int Level;		//大本营等级
        public int Medal;		//勋章
        public int OnlineTime;	//上一次玩家在线时间
        public int WaitForCombatEnd;   //捡海星100分钟冷却时间
    }
}
