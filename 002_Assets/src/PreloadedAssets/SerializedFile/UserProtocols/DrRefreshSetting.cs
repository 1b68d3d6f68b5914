using System;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	// DrRefreshSetting
	public class DrRefreshSetting
	{
		// Fields
		public double Duration;
		public double Start;
		public int WeekDay;
	}
}
