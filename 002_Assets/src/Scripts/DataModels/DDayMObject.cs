using UnityEngine;
using System;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	// DDayMObject
	public class DDayMObject : DDayObject, IMovable
	{
		// Properties
		public Position Position {get;set;}
	}
}
