using System;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	// BaseStationSetting
	public class BaseStationSetting : ClassSetting, ILife, IResourceDepot
	{
		// Properties
		public int Life {get;set;}
		public ResourceExpress Capacity {get;set;}
	}
}
