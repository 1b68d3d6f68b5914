namespace GameServer.DataObjects
{
    public class DailyReportData
    {
        public string Id;			//日战斗记录ID
        public bool HasRead;			//是否已读
        public int Scouted;			//侦查数量					
        public int ScoutedBy;		//被侦查数量				
        public int Attacked;			//攻击数量					
        public int AttackedBy;		//被攻击数量				
        public int Raided;			//资源岛攻击数量				
        public int RaidedBy;		//资源岛被攻击数量
        public int ReportTime;		//记录时间
    }
}
