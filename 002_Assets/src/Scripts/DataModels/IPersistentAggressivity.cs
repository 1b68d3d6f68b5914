namespace VelveNo.DDay.DataModels
{
	// Settings of what keeps attacking at an interval
	public interface IPersistentAggressivity
	{
	}
}
