/*
 * Setting that holds one resource amount in a field named Ops.
 */
namespace VelveNo.DDay.DataModels
{
	public class ResourceIslandSetting
	{
		public ResourceExpress Ops;
	}
}
