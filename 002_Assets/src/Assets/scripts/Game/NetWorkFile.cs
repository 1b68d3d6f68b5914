/*
 * Defines client-side player data shapes and the helpers that persist them. UserAllInfo holds one
 * player's full state and derives building levels and owned island counts from it. It also changes
 * research and gem production state and raises Version, which Upload compares against the last
 * confirmed version to decide whether to send data to the server. DownloadIslandHelper keeps other
 * players' UserAllInfo in a list plus a dictionary keyed by UserId; it loads them lazily from
 * PlayerPrefs JSON and writes them back in Save. SettingsData is a lazily loaded shared instance
 * stored the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using GameServer.DataObjects;
using Newtonsoft.Json;

public class ActiveLogMessage
{
	 public string Id { get; set; }

        public ActiveLogType Type { get; set; }

        public int Time { get; set; }
        //添加一个标志位，表示该消息是否是新消息
        public bool isNew { get; set; }

	    public string IslandID { get; set; }

        public bool GetReward { get; set; }
        public int Reward { get; set; }

        public DailyReportData DailyReportData { get; set; }

        public CombatData CombatData { get; set; }
}

/// <summary>
/// 领取最后1之网勋章时间结构
/// </summary>
public class Medal24
{
	
	public int CurentTime;//最后领取时间
	public	int MedalCount;//当天累计勋章数量
	public Medal24()
	{

	}
	/// <summary>
	/// Writes the "time,count" form that Parse reads back, for example CurentTime 100 and
	/// MedalCount 3 give "100,3".
	/// </summary>
	public override string ToString()
	{
		return string.Format("{0},{1}", CurentTime, MedalCount);
	}
	/// <summary>
	/// Returns null unless the input splits into exactly two comma-separated parts; int.Parse
	/// throws if either part is not an integer.
	/// </summary>
	public static Medal24 Parse(string input)
	{
		var arr=input.Split(',');
		if(arr.Length!=2)
			return null;
		return new Medal24(){CurentTime=int.Parse(arr[0]),MedalCount=int.Parse(arr[1])};
	}
}


public class UserJson
{
	public string UserId;
	
	public string UserName;
	
	public string Content;
	
	//玩家的经验值
	public int UserExp;

	//勋章数量
    public int Medal;

	public int GemNumber;

	public int getUserLevel()
	{
		return 1;
	}
	public void update(float dt)
	{
	}
}


public class LocalFacilityConfig
{
    /// <summary>
    /// 建筑类型
    /// </summary>
    public int FacilityType;
	
	/// <summary>
	/// 每级对应的配置文件集合，列表中每个元素为一个文件名，表示一个配置文件
	/// </summary>
	public List<string> Levels;

    public string FileName;
    /// <summary>
    /// 建筑名称KEY
    /// </summary>
    public string NameKey;

    /// <summary>
    /// 占格大小
    /// </summary>
    public int Size;
}

public class UserAllInfo {

	public int Id;

	public string UserId;
	
	public UserBase UserBase;
	
	public UserTroops Troops;
	
    public UserBuildings Buildings;
	
	public Dictionary<int, ArmoryTechnology> ArmoryTechnologies;

    public WorldMapInfo UserMap;
	public List<MapIslandsInfo> MapIslandsInfos;

	public UserAchievementInfo UserAchievement;

	public  bool PositionReset;

	public bool VersionIndemnify;

    private UserFaneConfig _userFaneConfig;

    /// <summary>
    /// The backing object is created on first read, and it is excluded from JSON, so a deserialized
    /// instance always starts with a default config.
    /// </summary>
    [JsonIgnore]
    public UserFaneConfig UserFaneConfig
    {
        get
        {
            if (_userFaneConfig == null)
                _userFaneConfig = new UserFaneConfig();
            return _userFaneConfig;
        }

    }

    [JsonIgnore]
    public int Radar
    {
        get
        {
            // Reads the logged-in user's buildings through NetworkDataAcquisition.LogonUserJson,
            // not this instance's Buildings, and gives 0 when no facility of type 1000010 exists.
            var radar = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.FirstOrDefault(f => f.Type == 1000010);
            if (radar == null)
                return 0;

            return radar.Level;
        }
    }

    [JsonIgnore]
    public int Headquarters
    {
        get
        {
            // Same lookup as Radar but for facility type 1000000, also on the logged-in user
            // rather than this instance.
            var headquarters = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.FirstOrDefault(f => f.Type == 1000000);
            if (headquarters == null)
                return 0;

            return headquarters.Level;
        }
    }

    [JsonIgnore]
    public int FreeIslandsCount
    {
        get
        {
            // Counts only user-owned islands whose BaseType is Gold; the Wood, Stone and Iron
            // counts below differ only in the BaseType tested.
            return MapIslandsInfos.Count(mapIslandsInfo => mapIslandsInfo.BaseType == BaseType.Gold && mapIslandsInfo.OwnerType == OwnerType.User);
        }
    }

    [JsonIgnore]
    public int WoodIslandsCount
    {
        get
        {
            return MapIslandsInfos.Count(mapIslandsInfo => mapIslandsInfo.BaseType == BaseType.Wood && mapIslandsInfo.OwnerType == OwnerType.User);
        }
    }
    [JsonIgnore]
    public int StoneIslandsCount
    {
        get
        {
            return MapIslandsInfos.Count(mapIslandsInfo => mapIslandsInfo.BaseType == BaseType.Stone && mapIslandsInfo.OwnerType == OwnerType.User);
        }
    }
    [JsonIgnore]
    public int IronIslandsCount
    {
        get
        {
            return MapIslandsInfos.Count(mapIslandsInfo => mapIslandsInfo.BaseType == BaseType.Iron && mapIslandsInfo.OwnerType == OwnerType.User);
        }
    }

	/// <summary>
	/// 宝石等级已经开启的数量
	/// </summary>
	public int GemstoneOpenCount;

	/// <summary>
	/// 宝石生产线=注意为好排序，不要用字典，list在removeAt 时自动向前移一位，加操作只是加在末尾
	/// </summary>
	public List<GemProductLine> ProductGemstoneLine;

	/// <summary>
	/// 宝石已有类型的宝石数量
	/// </summary>
	public Dictionary<int, int> GemstoneInfos;


	/// <summary>
	/// 宝石各种科技的当前的等级Key是TechnologyType，V是等级 Idol type
	/// </summary>
	public Dictionary<int, int> IdolTechnologyInfos;


	/// <summary>
	/// An unknown type is ignored. Otherwise it marks the entry as researching, stamps the server
	/// UTC time, raises the logged-in user's version and asks for an upload right away.
	/// </summary>
	internal void Research(int type)
	{
		if (!this.ArmoryTechnologies.ContainsKey(type))
		{
			return;
		}
		ArmoryTechnologies[type].IsResearching = true;
		ArmoryTechnologies[type].BeginReseachTime = GlobalContext.ServerTime.UtcTimestamp;
		NetworkDataAcquisition.LogonUserJson.Version++;
        GlobalContext.Current.UploadDataImmediately(null);
	}

	internal void CancelResearch()
	{
		// FirstOrDefault on a dictionary returns a default pair with a null Value when nothing is
		// researching, which is what the check below detects.
		var researchingKV = ArmoryTechnologies.FirstOrDefault(a => a.Value.IsResearching);
		if(researchingKV.Value == null)
		{
			return;
		}
		researchingKV.Value.IsResearching = false;
		researchingKV.Value.BeginReseachTime = 0;
		// Only raises the version; sending is left to a later Upload call, which will see that the
		// version has moved past the confirmed one.
		NetworkDataAcquisition.LogonUserJson.Version++;
	}

	/// <summary>
	/// 取消type类型兵种的研究
	/// </summary>
	/// <param name="type"></param>
	internal void CancelResearch(int type)
	{
		// Uses the indexer directly, so a type that is not present throws KeyNotFoundException
		// instead of being ignored as in Research.
		ArmoryTechnologies[type].IsResearching = false;
		ArmoryTechnologies[type].BeginReseachTime = 0;
		NetworkDataAcquisition.LogonUserJson.Version++;
	}


	/// <summary>
	/// 完成科技
	/// </summary>
	internal void CompeteResearch()
	{
		// Finishes the first researching entry found: it clears the flag and the start time and
		// raises its level by exactly one.
		var researchingKV = ArmoryTechnologies.FirstOrDefault(a => a.Value.IsResearching);
		if (researchingKV.Value != null)
		{
			researchingKV.Value.IsResearching = false;
			researchingKV.Value.BeginReseachTime = 0;
			researchingKV.Value.Level++;
			NetworkDataAcquisition.LogonUserJson.Version++;
		}
	}

	/// <summary>
	/// 完成注入
	/// </summary>
	internal void CompeteGemstone()
	{
		// Credits the gem at the head of the production line and removes that entry, so later
		// entries shift forward. An empty line, or an Id missing from GemstoneInfos, throws.
		GemstoneInfos[NetworkDataAcquisition.LogonUserJson.ProductGemstoneLine[0].Id]++;
        ProductGemstoneLine.RemoveAt(0);
	}
	/// <summary>
	/// 获取金矿增益
	/// </summary>
	/// <returns></returns>
	internal float GetGoldGain()
	{
		// Looks up the current level and then indexes the config by type and level; for example,
		// level 3 reads GemTechnologyConfigs[5000001][3].Gain. A missing type or level throws.
		var level = IdolTechnologyInfos[5000001];
		return NetworkDataAcquisition.GemTechnologyConfigs[5000001][level].Gain;
	}
	/// <summary>
	/// 获取木材增益
	/// </summary>
	/// <returns></returns>
	internal float GetWoodGain()
	{
		var level = IdolTechnologyInfos[5000002];
		return NetworkDataAcquisition.GemTechnologyConfigs[5000002][level].Gain;
	}

	internal float GetStoneGain()
	{
		var level = IdolTechnologyInfos[5000003];
		return NetworkDataAcquisition.GemTechnologyConfigs[5000003][level].Gain;
	}

	internal float GetIronGain()
	{
		var level = IdolTechnologyInfos[5000004];
		return NetworkDataAcquisition.GemTechnologyConfigs[5000004][level].Gain;
	}

	/// <summary>
	/// 获取个偶像科技的用于士兵战斗增益
	/// </summary>
	/// <param name="type"></param>
	/// <returns></returns>
	internal float GetIdolTechnologyGain(int type)
	{
		// General form of the four resource gain getters, for any idol technology type held in
		// IdolTechnologyInfos.
		var level = IdolTechnologyInfos[type];
		return NetworkDataAcquisition.GemTechnologyConfigs[type][level].Gain;
	}

	private uint _version;
	public uint Version
	{
		get { return _version; }
		set
		{
			_version = value;
		}
	}
	/// <summary>
	/// _uploadingVersion is nonzero while a request is in flight, _localVersion is the last version
	/// the server confirmed, and _trytime counts calls skipped while waiting.
	/// </summary>
	private uint _uploadingVersion;
	private uint _localVersion;
	private int _trytime;
	internal void Upload()
	{
		// A zero confirmed version is first set to the current version, so such a call only
		// records a baseline and uploads nothing.
		if(this._localVersion==0)
		this._localVersion=this._version;
		if (this._localVersion >= this._version)
		{
			return;
		}
		// While a request is pending, two further calls are skipped. Traced: _trytime goes 0→1,
		// then 1→2, and the third call (2 is not below 2) sends a new request anyway.
		if (_uploadingVersion != 0 && _trytime < 2)
		{
			_trytime++;
			return;
		}
		_trytime = 0;
		// Captures the version being sent, so the callback knows which version it confirms even if
		// _version rises meanwhile.
		var uploadingVersion = _version;
		_uploadingVersion = uploadingVersion;
		NetworkDataAcquisition.UploadUserInfo(s =>
		{
			// The result is handled on the main thread. On success, _localVersion only moves
			// forward, so a late older reply cannot lower it. On failure it stays behind, so the
			// next Upload retries.
			Loom.QueueOnMainThread(() =>
			{
				if (s)
				{
					if (uploadingVersion > this._localVersion)
						this._localVersion = uploadingVersion;
					this.UserBase.UpdatePlayerInfo();
				}
				else
				{
					AEDebugger.Info("提交数据出错");
				}
				// Clears the in-flight marker only if no newer request has replaced it since this
				// one was sent.
				if (_uploadingVersion == uploadingVersion)
					_uploadingVersion = 0;
			});
		});
	}
}

public class GemProductLine
{
    public int Id;
    public int EndTime;

}
public class DownloadIslandHelper {
	private static DownloadIslandData downloadIslandData;
	
	private const String saveKey = "_downloadIslandHelper_1_0_0";
	
	//存储从服务器取得的数据
	internal static Dictionary<String,UserAllInfo> UserAllInfos;

    public static void DownloadUserBase(String id, Action<bool> callBack)
    {
    }

	public static void DownloadUserBase(int id)
	{
		
	}
	
	public static void DownloadBuildsJsonHelper(String id, Action<bool> callBack) {
	}
	
	public static void DownloadArmysJsonHelper(String id, Action<bool> callBack) {
	}

    /// <summary>
    /// Loads the cache if needed and returns null for an id it does not hold.
    /// </summary>
    public static UserAllInfo getIslandData(string id)
    {
        read();
        if (UserAllInfos.ContainsKey(id))
            return UserAllInfos[id];
        else
            return null;
    }

    /// <summary>
    /// Loads once. Empty stored JSON, or a parse that yields null, falls back to an empty island
    /// list. Dictionary.Add throws if two stored islands share a UserId.
    /// </summary>
    private static void read()
    {
        if (downloadIslandData == null)
        {
            String dataJson = PlayerPrefs.GetString(saveKey);

            if (!String.IsNullOrEmpty(dataJson))
            {
                downloadIslandData = JsonHelper.ToObjects<DownloadIslandData>(dataJson);
            }

            if (downloadIslandData == null)
            {
                downloadIslandData = new DownloadIslandData();
                downloadIslandData.islands = new List<UserAllInfo>();
            }
        }
        if (UserAllInfos == null)
        {
            UserAllInfos = new Dictionary<string, UserAllInfo>();
            foreach (var dub in downloadIslandData.islands)
            {
                UserAllInfos.Add(dub.UserId, dub);
            }
        }
    }

    /// <summary>
    /// Without reset, an existing island is returned unchanged. With reset, it is removed from both
    /// the list and the dictionary so they stay in step, and it is replaced by a new object with
    /// only UserId set. Nothing is written until Save.
    /// </summary>
    public static UserAllInfo createIsland(string id, bool reset)
    {
        read();

        if (UserAllInfos.ContainsKey(id))
        {
            if (reset)
            {
                downloadIslandData.islands.Remove(UserAllInfos[id]);
                UserAllInfos.Remove(id);
            }
            else
            {
                return UserAllInfos[id];
            }
        }


        UserAllInfo userAllInfo = new UserAllInfo();

        userAllInfo.UserId = id;
        UserAllInfos.Add(id, userAllInfo);
        downloadIslandData.islands.Add(userAllInfo);

        return userAllInfo;
    }
	
	/// <summary>
	/// Does nothing if the cache was never read, so it cannot overwrite stored data with an empty
	/// list.
	/// </summary>
	public static void Save() {
		if (downloadIslandData == null) {
			return;
		}
		PlayerPrefs.SetString(saveKey, JsonHelper.ToString(downloadIslandData));
		PlayerPrefs.Save();
	}
}

public class DownloadIslandData {

    public List<UserAllInfo> islands { get; set; }
}
public class SettingsData {
	
	private const String saveKey = "settingsdata";
	private static SettingsData current;

	/// <summary>
	/// 获取所有设置
	/// </summary>
	public static SettingsData Get {
		// Reads PlayerPrefs only once. If nothing is stored or it cannot be parsed, the private
		// constructor makes an instance with sound on, whereas the public constructor leaves every
		// flag false.
		get {
			if (current == null) {
				String dataJson = PlayerPrefs.GetString(saveKey);
				if (!String.IsNullOrEmpty(dataJson)) {
					current = JsonHelper.ToObjects<SettingsData>(dataJson);
				}
			}
			if (current == null) {

				current = new SettingsData(1);
			}
			return current;
		}
	}
	public SettingsData() {
	}
	private SettingsData(int date) {
		this.IsPlaySound = true;
	}

    public string Country { get; set; }

    bool _isPlayMusic;
	public bool IsPlaySound
    {
        get;
        set;
    }

    public bool IsVibrate { get; set; }

	/// <summary>
	/// Always serializes the shared current instance, not this object, so changes to any other
	/// instance are not saved.
	/// </summary>
	public void Save() {
		PlayerPrefs.SetString(saveKey, JsonHelper.ToString(current));
		PlayerPrefs.Save();
	}
}
