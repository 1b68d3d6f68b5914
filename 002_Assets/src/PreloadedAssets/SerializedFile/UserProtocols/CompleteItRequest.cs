using System;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	// CompleteItRequest
	public class CompleteItRequest
	{
		// Fields
		public ResourceExpress Cost;
		public string ObjectId;
	}
}
