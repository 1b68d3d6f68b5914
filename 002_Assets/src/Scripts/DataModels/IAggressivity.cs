namespace VelveNo.DDay.DataModels
{
	// Settings of what deals damage
	public interface IAggressivity
	{
	}
}
