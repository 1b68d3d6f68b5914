using System;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	// MissileSkillSetting
	public class MissileSkillSetting : SkillSetting
	{
	}
}
