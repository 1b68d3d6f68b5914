using System;
using GameServer.Network;
using GameServer.DataObjects;

namespace GameServer.DataObjects
{
    /// <summary>
    /// Plain data holder. Its string fields start empty rather than null.
    /// </summary>
    internal class ResourceIslandData
    {
        public int Id;						//ID
        public int Level;					//等级
        public int Type;						//战利品类型(金币 木材 石材 铁矿 经验)
        public string Owner = string.Empty;					//主人角色ID
        public string OwnerName = string.Empty;				//主人名字
        public int InvadeTime;				//被入侵时间
        public int InvadeId;					//入侵者ID
        public string IslandId = string.Empty;				//岛屿ID
    }


}
