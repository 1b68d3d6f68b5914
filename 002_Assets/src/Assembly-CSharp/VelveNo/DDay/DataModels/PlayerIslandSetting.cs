/*
 * Declares an empty PlayerIslandSetting class with no fields or methods.
 */
namespace VelveNo.DDay.DataModels
{
	public class PlayerIslandSetting
	{
	}
}
