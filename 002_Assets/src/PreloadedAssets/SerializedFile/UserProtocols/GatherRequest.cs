using System;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	// GatherRequest
	public class GatherRequest
	{
		// Fields
		public string ObjectId;
		public ResourceExpress Resource;
	}
}
