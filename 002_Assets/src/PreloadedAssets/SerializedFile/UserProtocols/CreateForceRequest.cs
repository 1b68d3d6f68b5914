/*
 * Carries a force-creation request: force and landing craft ids, count, resource cost, and whether
 * to complete immediately.
 */
using System;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	// CreateForceRequest
	public class CreateForceRequest
	{
		// Fields
		public bool CompleteImmediately;
		public ResourceExpress Cost;
		public int Count;
		public string ForceId;
		public string LandingCraftId;
	}
}
