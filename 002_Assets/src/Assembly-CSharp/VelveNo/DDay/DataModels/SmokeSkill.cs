/*
 * Declares SmokeSkill as a DDayForce subtype with no added members.
 */
namespace VelveNo.DDay.DataModels
{
	public class SmokeSkill:DDayForce
	{
	}
}
