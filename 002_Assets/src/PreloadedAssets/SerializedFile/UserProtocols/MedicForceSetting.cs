using System;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	// MedicForceSetting
	public class MedicForceSetting : ForceSetting, ILife
	{
		// Properties
		public int Life {get;set;}
	}
}
