// Scaffold: declarations of the missing types of area (g), to be replaced by real files.
public enum LeaderType { AttackAnimation, BuildArmy, BuildShip, BuildTower, DiscoverFirstResouceShip, EnterHome, FinishNewer, FirstBeatHellFire, FirstBeaten, FirstFindHellFire, FirstFindOtherPlayer, FirstFindResourceIsland, FirstLogin, Invalid, LeadBackIsland, LeadFinishWar, LeadInWar, LeadWar, LoadArmy, None, Update2LevelHeadquarters, Update3LevelHeadquarters }
public enum AchieveType { BarrarsteggrabIcecream, ControllResourceLand, DefineCommand, DestroyBase, GetVictoryPoint, KillHammerman, RemoveStuff, RobGold, RobSteel, RobStone, RobWood, VictoryNoLost, VictoryNoLostIsland }
public class GoodsModel { }
public class LoginState { }
public class AchievementsConfig { }
public class WorldFarmerCard : UnityEngine.MonoBehaviour { }
public class GoodsInfo { }
public class AchieveCanvas : UnityEngine.MonoBehaviour { }
public class HighScoreModel { }
