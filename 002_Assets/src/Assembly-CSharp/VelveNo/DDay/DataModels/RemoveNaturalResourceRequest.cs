/*
 * Carries the integer resource id and the resource cost of one removal.
 */
using VelveNo.DDay.DataModels;

namespace VelveNo.DDay.DataModels
{
	public class RemoveNaturalResourceRequest
	{
		public int ResourceId;
		public ResourceExpress Cost;
	}
}
