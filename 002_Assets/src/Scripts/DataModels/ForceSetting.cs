/*
 * Force settings add a call cost, call duration, call cancel return and Vol to the shared class
 * settings.
 */
using System;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	// ForceSetting
	public class ForceSetting : ClassSetting, IForce
	{
		// Properties
		public ResourceExpress CallCost {get;set;}
		public double CallDuration {get;set;}
		public double CallCancelReturn {get;set;}
		public int Vol {get;set;}
	}
}
