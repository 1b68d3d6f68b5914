using System;
using System.Collections.Generic;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	// BeginIslandCombatRequest
	public class BeginIslandCombatRequest
	{
		// Fields
		public Dictionary<string, int> Forces;
		public string IslandId;
	}
}
