using System;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	// LandingCraftSetting
	public class LandingCraftSetting : ClassSetting
	{
		// Properties
		public int Capacity {get;set;}
	}
}
