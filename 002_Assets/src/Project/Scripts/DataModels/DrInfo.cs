/*
 * Describes one DrInfo entry: step, level, start and end times, detail and name text, and its
 * plunder.
 */
using System;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	// DrInfo
	public class DrInfo
	{
		// Fields
		public int Step;
		public int Level;
		public double StartTime;
		public double EndTime;
		public string Detail;
        public string Name;
        public Plunder Plunder;		
	}
}
