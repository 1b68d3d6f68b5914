// Scaffold: declarations of the missing types of area (e), to be replaced by real files.
public enum OwnerType { BossAI, DrAI, Mine, None, NormalAI, OtherPlayer, User }
public enum BaseType { DiamondPoint, DoctorAI, Free, FreeBase, FreeIsland, Gold, Headquarters, Iron, MainLand, Neutral, Player, Stone, Wood }
public class ActiveLogMessageControll : UnityEngine.MonoBehaviour { }
public class NPC { }
public class WorldLogAttackCard : UnityEngine.MonoBehaviour { }
public enum ActiveLogType { DailyLog, DoctorInvade, LostFreeIsland, Other }
public class WorldLogDailyCard : UnityEngine.MonoBehaviour { }
public class PanelBound : UnityEngine.MonoBehaviour { }
public enum InputMode { WorldMap }
public enum CrystalType {  }
public class DisabledAlways : UnityEngine.MonoBehaviour { }
