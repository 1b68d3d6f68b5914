using System;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	// NaturalResource
	public class NaturalResource
	{
		// Fields
		public string ClassName;
		public Position Position;
		public bool Removed;
		public int ResourceId;
	}
}
