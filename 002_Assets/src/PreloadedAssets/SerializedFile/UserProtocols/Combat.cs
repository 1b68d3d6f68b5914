/*
 * Holds one combat's state: begin time, force counts keyed by string, a numeric id, island id and
 * type, and plunder resources.
 */
using System;
using System.Collections.Generic;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	// Combat
	public class Combat
	{
		// Fields
		public double BeginTime;
		public Dictionary<string, int> Forces;
		public long Id;
		public string IslandId;
		public IslandBaseType IslandType;
		public ResourceExpress Plunder;
	}
}
