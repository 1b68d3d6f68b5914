using System;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	// AdvancedLandmineSetting
	public class AdvancedLandmineSetting : ClassSetting, IAggressivity
	{
		// Fields
		public ResourceExpress BuildCost;

        public double Damage { get; set; }
	}
}
