/*
 * Settings holding a resource capacity, a Life value and a double ProtectRate.
 */
namespace VelveNo.DDay.DataModels
{
	public class SafeVaultSetting : ClassSetting, ILife
	{
		public ResourceExpress Capacity;
		public int Life {
			get;
			set;
		}
		public double ProtectRate;
	}
}
