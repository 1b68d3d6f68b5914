/*
 * Count adds ReadyCount to the number of CreatingQueue entries; the queue starts empty, so a new
 * craft's count equals ReadyCount.
 */
using System;
using System.Collections.Generic;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	// LandingCraft
	public class LandingCraft : DDayUObject
	{
		// Properties
		public int Count { get { return ReadyCount + CreatingQueue.Count; } }
		
		// Fields
		public string ForceId;
		public int ReadyCount;
		public List<double> CreatingQueue = new List<double>();
	}
}
