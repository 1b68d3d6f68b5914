using System;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	// DDayUObject
	public class DDayUObject : DDayObject, IUpgradeable
	{
		// Properties
		public int Level {get;set;}
        public double? UpgradeCompleteTime { get; set; }
	}
}
