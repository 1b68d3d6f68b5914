namespace VelveNo.DDay.DataModels
{
	// Settings of a gunboat skill
	public interface ISkill
	{
	}
}
