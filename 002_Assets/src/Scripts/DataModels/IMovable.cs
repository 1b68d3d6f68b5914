namespace VelveNo.DDay.DataModels
{
	// An object placed on the island
	public interface IMovable
	{
		Position Position {get;set;}
	}
}
