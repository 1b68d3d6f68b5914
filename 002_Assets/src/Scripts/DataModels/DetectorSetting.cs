using System;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	// DetectorSetting
	public class DetectorSetting : ClassSetting, ILife
	{
		// Properties
		public int Life {get;set;}
	}
}
