using System;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	// Achievement
	public class Achievement
	{
		// Fields
		public int Collected;
		public int Progress;
	}
}
