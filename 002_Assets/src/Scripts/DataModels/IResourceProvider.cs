namespace VelveNo.DDay.DataModels
{
	// Settings of what produces resources
	public interface IResourceProvider
	{
		ResourceExpress Ops {get;set;}
		ResourceExpress MaxOutput {get;set;}
	}
}
