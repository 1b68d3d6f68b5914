using System;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	// AchievementStep
	public class AchievementStep
	{
		// Fields
		public int Goal;
		public ResourceExpress Reward;
	}
}
