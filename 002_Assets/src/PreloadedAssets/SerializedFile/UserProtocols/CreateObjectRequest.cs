using System;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	// CreateObjectRequest
	public class CreateObjectRequest
	{
		// Fields
		public ResourceExpress Cost;
		public string ObjectId;
		public Position Position;
	}
}
