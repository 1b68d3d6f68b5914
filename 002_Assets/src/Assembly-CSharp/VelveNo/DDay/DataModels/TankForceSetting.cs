/*
 * Force settings giving Life, attack interval and damage to satisfy the life and aggressivity
 * interfaces.
 */
namespace VelveNo.DDay.DataModels
{
	public class TankForceSetting : ForceSetting, IAggressivity, IForce, ILife, IPersistentAggressivity
	{
		public int Life {
			get;
			set;
		}

		public double AttackInterval {
			get;
			set;
		}

		public double Damage {
			get;
			set;
		}
	}
}
