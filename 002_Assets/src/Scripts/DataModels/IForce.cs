namespace VelveNo.DDay.DataModels
{
	// Settings of a troop
	public interface IForce
	{
	}
}
