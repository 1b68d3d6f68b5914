/*
 * Depot settings holding a Life value and a resource capacity, for IResourceDepot.
 */
namespace VelveNo.DDay.DataModels
{
	public class WoodDepotSetting : ClassSetting, ILife, IResourceDepot
	{
		public int Life {
			get;
			set;
		}

		public ResourceExpress Capacity {
			get;
			set;
		}
	}
}
