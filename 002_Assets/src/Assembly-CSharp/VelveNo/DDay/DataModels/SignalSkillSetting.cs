/*
 * Declares SignalSkillSetting as a SkillSetting subtype with no added members.
 */
namespace VelveNo.DDay.DataModels
{
	public class SignalSkillSetting:SkillSetting
	{
	}
}
