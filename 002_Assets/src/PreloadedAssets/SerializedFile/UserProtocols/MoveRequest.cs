using System;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	// MoveRequest
	public class MoveRequest
	{
		// Fields
		public string ObjectId;
		public Position Position;
	}
}
