// Scaffold: declarations of the missing types of area (f), to be replaced by real files.
public enum LandingType { Attack, Detect, Home, Replay, Resource, Revenge, VisitPlayer, WorldMap }
public enum ArmyEnum { Aborigines, HeavyGunner, Medic, Rifleman, RocketGunner, Sherman }
public enum ElementActionType { Attack, Cure, Dead, GuideMove, Hurt, LaunchGuideBullet, LaunchMedikit, LaunchMissile, LaunchMultiBarrelRocketGun, LaunchStunGrenades, Move, Stop }
public class BuildingBound : UnityEngine.MonoBehaviour { }
public class ArmySprite : UnityEngine.MonoBehaviour { }
public enum WarShipWeaponEnum { FlareFlash, ScreenHeal, SmokeScreen }
public class ReplayRecord : UnityEngine.MonoBehaviour { }
public interface FrameCommond { }
public class Slot { }
public class FacilityBattleInitInfoJson { }
public class FacilityBattleProcessJason { }
public class MathLine { }
public class ArmyBattleInitInfoJason { }
public class ArmyBattleProcessJason { }
public class ElementAction { }
public class FreezeBuff : UnityEngine.MonoBehaviour { }
public class NavNode { }
public class CamerShaking : UnityEngine.MonoBehaviour { }
public enum POIType { C4_Shard_POI, Magic_Hole_POI, TreeBlackDead, TreeWhiteDead }
public class BurnBuff : UnityEngine.MonoBehaviour { }
public static class ControlFactory { }
public class DecorationProperties : UnityEngine.MonoBehaviour { }
public class PlayerAction { }
public class BattleJason { }
public class DeployGuideSkill { }
public class Image3D { }
public class LandingCraftAnimator : UnityEngine.MonoBehaviour { }
public class LandingCraftProperties : UnityEngine.MonoBehaviour { }
namespace Messages { public class BattleReplayMetaData { } }
public class NavUnit { }
public class NavUnits { }
public enum PlayerActionType { GameOver }
public class TerrainGenerator : UnityEngine.MonoBehaviour { }
public class FacilityAttackConfig { }
public class PlayerBattleActionJason { }
