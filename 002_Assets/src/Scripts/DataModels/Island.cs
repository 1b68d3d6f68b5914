/*
 * Holds one island's state: config id, invade level and time, owner number and name, resource step
 * and plunder.
 */
using System;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	// Island
	public class Island
	{
		// Fields
		public string ConfigId;
		public int InvadeLevel;
		public double InvadeTime;
		public int Owner;
        public string OwnerName;
		public int ResourceStep;
        public Plunder Plunder;
	}
}
