// Scaffold: declarations of the missing types of area (b), to be replaced by real files.
public static class DDayLocalization { }
public static class AEDebugger { }
public static class Persistence { }
public static class Helper { }
public enum AwardsType { Diamonds, EemeraldGem1, Exp, FraiarGem1, Gold, Iron, RubyGem1, SapphireGem1, Stone, TopazGem1, Wood }
public static class Expression { }
public static class Formatter { }
public enum FragmentSize { Crystal, Fragment, Shard }
namespace VelveNo.DDay.DataModels { public interface ILife { } }
public enum StatueType { AtkDPS, AtkHP, DarkCrystalProbability, DarkResourceBonus, DarkWarshipEnergy, DefenceAttack, DefenceHP, ProductionAllResource, ProductionGold, ProductionIron, ProductionStone, ProductionWood }
public enum BuildingType { CRITICALPROBABILITY, DAMAGECOMPENSATEONE, FUNCTIONONE, HEALTH3, HeadquarterMobile, RANDOMSKILLFIVE, RANDOMSKILLFOUR, RANDOMSKILLONE, RANDOMSKILLSIX, RANDOMSKILLTHREE, RANDOMSKILLTWO }
namespace VelveNo.DDay.DataModels { public interface IAggressivity { } }
public enum FragmentType { Dark, Ice, Life, Magma, 木, 水, 火, 金 }
namespace VelveNo.DDay.DataModels { public interface IPersistentAggressivity { } }
public static class GameObjectHelper { }
public struct ReverserInfo { public enum Direction { Positive, DESC } }
namespace VelveNo.DDay.DataModels { public interface IProductability { } }
namespace VelveNo.DDay.DataModels { public interface IResourceDepot { } }
public class DDayByteReader { }
namespace VelveNo.DDay.DataModels { public interface IMovable { } }
namespace VelveNo.DDay.DataModels { public interface IResourceProvider { } }
namespace VelveNo.DDay.DataModels { public interface IUpgradeable { } }
public class LocalizationText : UnityEngine.MonoBehaviour { }
namespace VelveNo.DDay.DataModels { public interface IForce { } }
public class ExpressionItem { }
public static class GameHelper { }
namespace VelveNo.DDay.DataModels { public interface ISkill { } }
namespace VelveNo.DDay.DataModels { public enum IslandBaseType {  } }
