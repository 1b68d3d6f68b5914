/*
 * Plain data classes in the Messages namespace for battle setup, results, replays, purchase
 * verification and replay diagnostics, with public fields and no behavior. Attacker and defender
 * data share id, name, level and IdolTechnologyInfos through BattleUserData. Collections on the
 * attacker and replay-test types start empty, so callers can add to them without null checks. The
 * other collection fields stay null until assigned.
 */
using System.Collections.Generic;

namespace Messages
{
	public class BattleReplaySerializedData
	{
		public BattleReplayMetaData metaData;
		public string serializedData;
	}

	/// <summary>
	/// One recorded command: the frame it applies at, a type string and its serialized payload.
	/// </summary>
	public class BattleCommondData
	{
		public int frame;
		public string type;
		public string serializedCommond;
	}

	public class BattleData
	{
		public string sceneName;
		public BattleAttackerData attackerData;
		public BattleDefencerData defencerData;
		public Dictionary<int, AEVector3> ArmyReachFlagPosition;
	}

	public class BattleUserData
	{
		public string id;
		public string name;
		public int level;
		public Dictionary<int, int> IdolTechnologyInfos;
	}

	public class BattleDefencerData : BattleUserData
	{
		public UserBuildings buildings;
		public int boomLevel;
		public int bigBoomLevel;
	}

	public class BattleAttackerData : BattleUserData
	{
		public int HeadquartersLevel;
		public Dictionary<int, TroopsData> deployTroops = new Dictionary<int, TroopsData>();
		public Dictionary<int, int> deployTroopLevel = new Dictionary<int, int>();
		public Dictionary<int, int> deploySkillLevel = new Dictionary<int, int>();
		public List<FacilityJson> buildings = new List<FacilityJson>();
	}

	public class ResultData
	{
		public bool isAttackerWin;
		/// <summary>
		/// These result dictionaries use string keys, unlike the int-keyed deploy maps on
		/// BattleAttackerData.
		/// </summary>
		public Dictionary<string, int> deployTroops;
		public Dictionary<string, int> deployTroopLevel;
		public Dictionary<string, int> deploySkills;
		public Dictionary<string, int> deploySkillLevel;
	}

	/// <summary>
	/// Adds no fields and has the same shape as ResultData.
	/// </summary>
	public class BattleResultData : ResultData
	{
	}

	public class PurchaseSignatureData
	{
		public string PurchaseInfo;
		public string Signature;
		public string AppId;
		public string Provider;
	}

	public class PurchaseSignatureResult
	{
		public string OrderId;
		public bool Result;
		public string Error;
	}

	public class RePurchaseSignatureData
	{
		public string Result;
		public string Signature;
	}

	public class SaveReplayData
	{
		public BattleReplaySerializedData data;
	}

	public class TroopPath
	{
		public float x;
		public float y;
		public float z;
		public float time;
		public int step;
		public string troopId;
	}

	public class CreateTroop
	{
		public string name;
		public float x;
		public float y;
		public float z;
		public float time;
	}

	public class TroopDamageLog
	{
		public string id;
		public string killer;
		public float damage;
		public AEVector3 position;
		public float time;
		public int frame;
	}

	public class ReplayTestData
	{
		/// <summary>
		/// Holds path and spawn lists grouped by string key, plus a flat damage log and a flat list
		/// of all path samples.
		/// </summary>
		public Dictionary<string, List<TroopPath>> troopPaths = new Dictionary<string, List<TroopPath>>();
		public Dictionary<string, List<CreateTroop>> troopBorn = new Dictionary<string, List<CreateTroop>>();
		public List<TroopDamageLog> troopDamageLog = new List<TroopDamageLog>();
		public List<TroopPath> allTroopPaths = new List<TroopPath>();
	}
}
