/*
 * Producing object with a nullable gather time and a resource output, per IProductability.
 */
namespace VelveNo.DDay.DataModels
{
	public class Stoneyard : DDayMUObject, IProductability
	{
		public double? GatherTime {
			get;
			set;
		}

		public ResourceExpress Output {
			get;
			set;
		}
	}
}
