/*
 * Island subtype adding a plunder amount and an integer Step value.
 */
namespace VelveNo.DDay.DataModels
{
	public class ResourceIsland:Island
	{
		public ResourceExpress Plunder;
		public int Step;
	}
}
