using System;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	// NaturalResourceSetting
	public class NaturalResourceSetting
	{
		// Fields
		public ResourceExpress RemoveCost;
		public Precondition RemoveRequire;
		public ResourceExpress RemoveResult;
	}
}
