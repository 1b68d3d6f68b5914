/*
 * Maps levels to settings of type TSetting; GetSetting returns the entry for a level, or null when
 * Settings has no entry for it.
 */
using System;
using System.Collections.Generic;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
    public class DDayObjectClass<TSetting> where TSetting : ClassSetting
	{
		// Fields
		public Dictionary<int, TSetting> Settings;
		public string Name;
		
		// Methods
		public ClassSetting GetSetting(int level) {
			TSetting outSetting = null;
			
			Settings.TryGetValue(level, out outSetting);

			return outSetting;
		}
	}
}
