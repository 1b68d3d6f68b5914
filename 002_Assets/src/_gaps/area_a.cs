// Scaffold: declarations of the missing types of area (a), to be replaced by real files.
using System;
namespace GameServer { public enum DDayCommand { BeginIslandCombat, Binding, BuyGoods, BuyWorker, Cancel, CancelProductGem, CollectAchievementReward, CollectDailyReward, CollectInvadeLogAward, CollectIslandDiamond, CollectResource, CompleteGem, CompleteIt, CompoundGem, Create, CreateForce, DetectIsland, DownloadRank, DynamicInfo, EditPlayerName, EndIslandCombat, Gather, GetBindStatus, GetCombatList, Leader, LoadPlayer, Login, Logout, Move, None, OpenGemstone, ProductGem, RateUs, RefreshEnemyPlayer, RefreshInvadeLogsStatus, RefreshResourceIsland, RemoveNaturalResource, RemoveNaturalResourceFromResourceIsland, Time, UpdateResourceIsland, Upgrade, UpgradeIdol } }
namespace GameServer { public enum DDayCombatResult { Fail, Success, Terminate, Unknown, Win } }
namespace GameServer { public enum DDayError { CombatEnd, ForceUpdate, KickUser, KickedByAttacked, None, PlayerInAttacked, PlayerKeepOnline, Unknown } }
namespace GameServer { public enum DDayRankType { Global, Local } }
public static class AEStorageClientManager { }
public enum DirType { Config, Replays, UserData }
namespace GameServer { public enum ClientStatus { Connecting, Disconnected, Login, WaitConnecting, WaitLogin } }
public delegate void DownloadFileCompleted(Exception error, byte[] data, object state);
public delegate void DownloadStringCompleted(Exception error, string content, object state);
public class LoadPlayerData { }
namespace SwallowNet { public interface IConnectionSession { } }
namespace SwallowNet { public delegate void ConnectionSessionCreatedHandler<TSession>(TSession session, Exception error, object state); }
public delegate void UploadFileCompleted(Exception error, object state);
namespace GameServer { public delegate void DDayNetClientConncetedEventHandler(object sender, Exception error); }
namespace SwallowNet { public interface IDataProvider<TData> { } }
namespace SwallowNet { public interface IProtocolSessionFactory<TSession> { } }
namespace GameServer { public delegate void DDayClientDisconncetedEventHandler(object sender); }
namespace GameServer { public delegate void DDayNotificationEventHandler(object sender, string content); }
namespace GameServer { public enum PlatformType { Android } }
namespace SolneLia.Utilities.Silverlight { public abstract class MD5 { } }
namespace SwallowNet { public delegate void ConnectionSessionCloseHandler(IConnectionSession session); }
namespace SwallowNet { public delegate void HandleRecvHandler(byte[] buffer, int offset, int count, out int handled); }
namespace SwallowNet { public delegate void HandleSentHandler(object userToken); }
namespace SwallowNet { public delegate void ProtocolSessionReadHandler<TData>(IConnectionSession session, TData data); }
namespace SwallowNet { public delegate void ProtocolSessionWriteHandler(IConnectionSession session, object userToken); }
