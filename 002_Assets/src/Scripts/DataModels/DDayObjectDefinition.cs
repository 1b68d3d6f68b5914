/*
 * Describes an object to place: class name, object id, position, precondition, and whether it is
 * created automatically.
 */
using System;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	// DDayObjectDefinition
	public class DDayObjectDefinition {
		// Fields
		public bool AutoCreate;
		public string ClassName;
		public string ObjectId;
		public Position Position;
		public Precondition Require;
	}
}
