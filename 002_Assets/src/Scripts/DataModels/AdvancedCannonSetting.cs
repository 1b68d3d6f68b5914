/*
 * Extends the shared class settings with life, attack interval and damage, which satisfy the life
 * and aggression interfaces it declares.
 */
using System;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	// AdvancedCannonSetting
	public class AdvancedCannonSetting : ClassSetting, IAggressivity, ILife, IPersistentAggressivity
	{
		// Properties
		public int Life {get;set;}
        public double AttackInterval { get; set; }
        public double Damage { get; set; }
	}
}
