/*
 * Carries the target object id, an immediate-completion flag and the resource cost for one
 * upgrade.
 */
using VelveNo.DDay.DataModels;

namespace VelveNo.DDay.DataModels
{
	public class UpgradeRequest
	{
		public string ObjectId;
		public bool CompleteImmediately;
		public ResourceExpress Cost;
	}
}
