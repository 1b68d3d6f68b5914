/*
 * Base settings shared by object classes: cost, duration, cancel return, an experience value and a
 * precondition requirement.
 */
using System;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	// ClassSetting
	public class ClassSetting
	{
		// Fields
		public double CancelReturn;
		public ResourceExpress Cost;
		public double Duration;
		public double Experience;
		public Precondition Require;
	}
}
