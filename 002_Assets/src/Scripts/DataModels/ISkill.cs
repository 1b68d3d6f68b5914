namespace VelveNo.DDay.DataModels
{
	// Settings of a gunboat skill
	public interface ISkill
	{
		int InitialCost {get;set;}
		int IncreasingCost {get;set;}
	}
}
