// Scaffold: declarations of the missing types of area (d), to be replaced by real files.
public enum InfoType { AttackRange, Cure, Damage, DamagePerSecond, Duration, Exp, Hp, Space, Speed, Time, TrainningCost, TrainningTime }
public class TrainningCard : UnityEngine.MonoBehaviour { }
public class GemConfig { }
