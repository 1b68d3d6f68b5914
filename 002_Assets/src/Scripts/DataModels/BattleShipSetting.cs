using System;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	// BattleShipSetting
	public class BattleShipSetting : ClassSetting
	{
		// Properties
		public int Energy {get;set;}
	}
}
