/*
 * Island subtype that adds a plunder amount as a ResourceExpress.
 */
namespace VelveNo.DDay.DataModels
{
	public class PlayerIsland : Island
	{
		public ResourceExpress Plunder;
	}
}
