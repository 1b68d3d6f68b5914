using System;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	// CollectAchievementRewardRequest
	public class CollectAchievementRewardRequest
	{
		// Fields
		public int AchievementId;
		public int StepIndex;
	}
}
