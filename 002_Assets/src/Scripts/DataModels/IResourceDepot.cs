namespace VelveNo.DDay.DataModels
{
	// Settings of what stores resources
	public interface IResourceDepot
	{
	}
}
