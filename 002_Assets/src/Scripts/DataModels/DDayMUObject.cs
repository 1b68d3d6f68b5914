/*
 * A game object with a position and a level, plus a nullable upgrade completion time.
 */
using UnityEngine;
using System;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	// DDayMUObject
	public class DDayMUObject : DDayObject, IMovable, IUpgradeable
	{
		// Properties
		public Position Position {get;set;}
        public int Level { get; set; }
        public double? UpgradeCompleteTime { get; set; }
	}
}
