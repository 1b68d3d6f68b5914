namespace VelveNo.DDay.DataModels
{
	// Settings of what produces resources
	public interface IResourceProvider
	{
	}
}
