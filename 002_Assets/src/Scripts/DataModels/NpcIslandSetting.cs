using System;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	// NpcIslandSetting
	public class NpcIslandSetting
	{
		// Fields
		public ResourceExpress Plunder;
	}
}
