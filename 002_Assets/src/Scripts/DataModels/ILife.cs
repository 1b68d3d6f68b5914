namespace VelveNo.DDay.DataModels
{
	// Settings of what can be destroyed
	public interface ILife
	{
	}
}
