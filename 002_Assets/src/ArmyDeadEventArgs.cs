using System;

/// <summary>
/// 士兵死亡事件参数
/// </summary>
	public class ArmyDeadEventArgs : EventArgs
{
		/// <summary>
		/// The soldier is stored as given, and handlers may replace it.
		/// </summary>
		public ArmyDeadEventArgs (ArmyBehavior armyBehavior)
		{
				ArmyBehavior = armyBehavior;
		}
		/// <summary>
		/// 士兵行为对象
		/// </summary>
		public ArmyBehavior ArmyBehavior {
				get;
				set;
		}
}
