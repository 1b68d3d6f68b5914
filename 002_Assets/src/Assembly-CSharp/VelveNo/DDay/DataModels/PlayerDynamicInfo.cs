/*
 * Plain data holder for changing player state: current combat, daily reward flag, time and list,
 * medals per date, diamond rewards, and nullable last-action times stored as doubles.
 */
using System;
using System.Collections.Generic;

namespace VelveNo.DDay.DataModels
{
	public class PlayerDynamicInfo
	{
		public Combat CurrentCombat;
		public bool DailyRewardHasGot;
		public DateTimeOffset? DailyRewardRefreshTime;
		public ResourceExpress[] DailyRewards;
		public Dictionary<DateTime, int> DayMedals;
		public Dictionary<string, int> DiamondRewards;
		public DrInfo Dr;
		public double? LastCollectResourceTime;
		public double? LastInvadePlayerIslandTime;
		public double? LastLoginTime;
		public double? LastRefreshDiamondTime;
		public ResourceExpress Resource;
	}
}
