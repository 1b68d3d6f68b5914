/*
 * Declares ShockSkill as a DDaySkill subtype with no added members.
 */
namespace VelveNo.DDay.DataModels
{
	public class ShockSkill : DDaySkill
	{
	}
}
