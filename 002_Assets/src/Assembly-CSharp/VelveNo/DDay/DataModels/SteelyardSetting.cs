/*
 * Settings with Life, a maximum output and an Ops resource amount, for IResourceProvider.
 */
namespace VelveNo.DDay.DataModels
{
	public class SteelyardSetting : ClassSetting, ILife, IResourceProvider
	{
		public int Life {
			get;
			set;
		}

		public ResourceExpress MaxOutput {
			get;
			set;
		}

		public ResourceExpress Ops {
			get;
			set;
		}
	}
}
