using System;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	// Billet
	public class Billet : DDayMUObject, IProductability
	{
		// Properties
		public double? GatherTime {get;set;}
		public ResourceExpress Output {get;set;}
	}
}
