namespace VelveNo.DDay.DataModels
{
	// Settings of a troop
	public interface IForce
	{
		ResourceExpress CallCost {get;set;}
		double CallDuration {get;set;}
		double CallCancelReturn {get;set;}
		int Vol {get;set;}
	}
}
