/*
 * Cannon settings: the shared class settings plus life, attack interval and damage, exposed
 * through the life and aggression interfaces.
 */
using System;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	// CannonSetting
	public class CannonSetting : ClassSetting, IAggressivity, ILife, IPersistentAggressivity
	{
		// Properties
		public int Life {get;set;}
        public double AttackInterval { get; set; }
        public double Damage { get; set; }
	}
}
