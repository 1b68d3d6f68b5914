using System;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	// DDayObject
	public class DDayObject
	{
		// Properties
		public string ClassName { get { return this.GetType().Name; } }
		
		// Fields
		public double? CreateCompleteTime;
		public string Id;
	}
}
