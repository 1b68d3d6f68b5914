using System;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	// LandmineSetting
	public class LandmineSetting : ClassSetting, IAggressivity
	{
		// Fields
		public ResourceExpress BuildCost;
		
		// Properties
        public double Damage { get; set; }
	}
}
