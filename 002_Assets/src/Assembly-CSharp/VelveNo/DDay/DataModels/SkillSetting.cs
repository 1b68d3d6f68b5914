/*
 * Skill settings base: ClassSetting plus integer initial and increasing costs for ISkill.
 */
namespace VelveNo.DDay.DataModels
{
	public class SkillSetting : ClassSetting, ISkill
	{
		public int IncreasingCost {
			get;
			set;
		}

		public int InitialCost {
			get;
			set;
		}
	}
}
