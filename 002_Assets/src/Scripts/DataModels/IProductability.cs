namespace VelveNo.DDay.DataModels
{
	// A building whose production is gathered
	public interface IProductability
	{
		double? GatherTime {get;set;}
	}
}
