namespace VelveNo.DDay.DataModels
{
	// An object with levels
	public interface IUpgradeable
	{
		int Level {get;set;}
		double? UpgradeCompleteTime {get;set;}
	}
}
