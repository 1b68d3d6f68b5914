/*
 * Holds the state of one battle in a scene-wide singleton. It builds attacker and defender data
 * from two user records and starts either a live battle or a replay. It also sends troop
 * deployment, skill deployment, retreat and battle end through ReplayRecord. Player deployments
 * are passed as command objects to ReplayRecord.Instance.RecordAndApply and are also applied
 * straight to the AttackScene found in StartBattle. Retreat is staged: TroopRetreat orders the
 * living troops back, TroopRetreatCallback counts their reports until GameOver, and RetreatBattle
 * records a single StartRetreat command. Every random draw goes through the shared RandomManager
 * table.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Linq;


using Messages;


using BattleCommond;

public class BattleManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it points at the most recently awakened manager in the scene.
    /// </summary>
    public static BattleManager Instance;
    /// <summary>
    /// Cleared by InitializeBattleData. The retreat, end and death handlers below all walk this
    /// list and skip troops whose IsDead is true.
    /// </summary>
    public List<TroopProperties> DeployTroops = new List<TroopProperties>();

    public int timeStamp;
    public BattleData battleData;
    public BattleResultData battleResultData;
    public BattleReplayData replayData;

    public LandingType mode;
    public int troopId;
    public int AllTroopsCount;
    public bool isRetreat;
    private AttackScene attackScene;
    /// <summary>
    /// Counts TroopRetreatCallback reports since the last reset in TroopRetreat or
    /// ApplyStartRetreat.
    /// </summary>
    private int retreatTroopCount;
    /// <summary>
    /// Guards RetreatBattle so that StartRetreat is recorded only once. It is cleared only in
    /// Awake.
    /// </summary>
    private bool isRecordRetreat;

    public DeployGuideSkill CurGuideSkill = new DeployGuideSkill();

    public float deltaTime = 1.0f / 60.0f;

	public System.Random Random
	{ 
		get; 
		set; 
	}

	void Awake()
	{
        Instance = this;
        troopId = 0;
        retreatTroopCount = 0;
        this.isRetreat = false;
        isRecordRetreat = false;
	}

    /// <summary>
    /// Order matters here. battleData is replaced first so that InitAttacker and InitDefencer fill
    /// the new object. The ArmyReachFlagPosition dictionary created last is what SetArmyReachFlag
    /// writes into, so this call must come before SetArmyReachFlag.
    /// </summary>
    public void InitializeBattleData(UserAllInfo attacker, UserAllInfo defencer)
    {
        battleData = new BattleData();
        DeployTroops.Clear();
        InitAttacker(attacker);
        InitDefencer(defencer);
        battleData.ArmyReachFlagPosition = new Dictionary<int, AEVector3>();
    }

    /// <summary>
    /// Only Attack and Detect modes build data from the logged-on and shown users. In any other
    /// mode battleData is left as it was.
    /// </summary>
    public void InitializeBattleData()
    {
        if (mode == LandingType.Attack || mode == LandingType.Detect)
        {
            InitializeBattleData(NetworkDataAcquisition.LogonUserJson, NetworkDataAcquisition.ShowUserJson);
        }
    }

    /// <summary>
    /// If "Main" is missing, GameObject.Find returns null and GetComponent throws. The catch then
    /// returns before the scheduler, the mode branch or the random reset run.
    /// </summary>
    public void StartBattle()
    {
        try
        {
            attackScene = GameObject.Find("Main").GetComponent<AttackScene>();
        }
        catch
        {
            return;
        }

        BattleScheduler.Instance.SchedulerAfterDelay(null, 0);

        // Attack starts recording a new battle and Replay plays replayData. In both cases the
        // RandomManager index reset below happens after this branch.
        if (Instance.mode == LandingType.Attack)
        {
            BeginBattle();
        }
        else if (Instance.mode == LandingType.Replay)
        {
            ReplayManager.Instance.PlayReplay(replayData);
        }

		if (RandomManager.Instance == null)
		{
			RandomManager.Instance = new RandomManager();
		}
		RandomManager.Instance.Init();

        // Fixes Unity's own generator to the same seed at every battle start, separate from the
        // RandomManager table.
        UnityEngine.Random.seed = 100;
    }

    /// <summary>
    /// 战斗开始
    /// </summary>
    public void BeginBattle()
    {
        // Each call discards any previous result data. The server's UTC timestamp becomes the key
        // passed to the recorder with battleData.
        battleResultData = new BattleResultData();
        int key = GlobalContext.ServerTime.UtcTimestamp;
        ReplayRecord.Instance.BeginBattle(battleData, key);        
    }

    /// <summary>
    /// Reached through BeginBattle.Apply. It needs attackScene to have been found by StartBattle.
    /// </summary>
    public void ApplyBeginBattle(int randSeed)
    {
        attackScene.ReplayStart(randSeed);
    }

    /// <summary>
    /// Setting isRetreat makes a later EndBattle skip deactivating and breaking troops. Only living
    /// troops get TroopStopRetreat.
    /// </summary>
    public void ApplyBattleRetreat()
    {
        this.isRetreat = true;
        for (int i = 0; i < DeployTroops.Count; i++)
        {
            TroopProperties lTroop = DeployTroops[i];
            if (!lTroop.IsDead)
            {
                lTroop.TroopStopRetreat();
            }
        }
    }

    /// <summary>
    /// Applied through the StartRetreat command. Resetting the counter lets TroopRetreatCallback
    /// start counting reports from zero.
    /// </summary>
    public void ApplyStartRetreat()
    {
        this.retreatTroopCount = 0;
        for (int i = 0; i < DeployTroops.Count; i++)
        {
            TroopProperties lTroop = DeployTroops[i];
            if (!lTroop.IsDead)
            {
                lTroop.TroopUnStopRetreat();
            }
        }
    }
     

    /// <summary>
    /// Counts the living troops while ordering each one to retreat. With no survivors, for example
    /// three deployed and all dead, it goes straight to RetreatBattle because no callback would
    /// ever arrive.
    /// </summary>
    public void TroopRetreat()
    {
        this.retreatTroopCount = 0;

        int i = 0;
        for (int j = 0; j < DeployTroops.Count; j++)
        {
            TroopProperties lTroop = DeployTroops[j];
            if (!lTroop.IsDead)
            {
                i++;
                lTroop.TroopRetreat();
            }
            

        }

        if (i <= 0)
        {
            RetreatBattle(); 
        }
		
    }

    /// <summary>
    /// The target is recomputed on every report from the troops still alive. Example: three living
    /// troops, and the third report triggers GameOver(false). If one dies first, the second report
    /// already matches.
    /// </summary>
    public void TroopRetreatCallback()
    {
        retreatTroopCount++;

        if (retreatTroopCount == DeployTroops.Where<TroopProperties>(c => !c.IsDead).Count())
        {
            attackScene.GameOver(false);
        }
    }

    /// <summary>
    /// Records a StartRetreat stamped with the current frame since battle start. Later calls do
    /// nothing because of isRecordRetreat.
    /// </summary>
    public void RetreatBattle()
    {
        if (!this.isRecordRetreat)
        {
            this.isRecordRetreat = true;
            StartRetreat lCmd = new StartRetreat();
            ReplayRecord.Instance.RecordAndApply(lCmd, FrameManager.Instance.FrameSinceBattleStartUp);
        }
    }

	/// <summary>
	/// Unless a retreat was applied, every living troop is made inactive and broken before the
	/// recorder closes with the result data. facilityBombTime defaults to 0.
	/// </summary>
	public void EndBattle(float facilityBombTime = 0)
	{
        if (!this.isRetreat)
        {
            for (int i = 0; i < DeployTroops.Count; i++)
            {
                TroopProperties troop = DeployTroops[i];
                if (!troop.IsDead)
                {
                    troop.IsActive = false;
                    troop.Break();
                }
            }
        }

        ReplayRecord.Instance.EndRecord(battleResultData, facilityBombTime);
	}

	/// <summary>
	/// CreateTroop.Apply calls back into this method with its stored fields. The command is
	/// recorded with frame -1 before the collider lookup, so it is recorded even when the object or
	/// scene is missing and nothing is placed.
	/// </summary>
	public void DeployTroop(string collider, Vector3 point, int index)
	{
        BattleCommond.CreateTroop lcmd = new BattleCommond.CreateTroop()
        {
            index = index,
            x = point.x,
            y = point.y,
            z = point.z,
            collider = collider
        };
        ReplayRecord.Instance.RecordAndApply(lcmd,-1);

        GameObject lGO = GameObject.Find(collider);
        if (lGO == null || attackScene == null)
        {
            return;
        }

        attackScene.DeployTroop(lGO, point, index);

	}

	/// <summary>
	/// Records a CraeteSkill command with frame -1, then deploys on attackScene. That field must
	/// already have been set by StartBattle.
	/// </summary>
	public void DeploySkill(Vector3 point, int index)
	{
		ReplayRecord.Instance.RecordAndApply(new CraeteSkill { index = index, x = point.x, y = point.y, z = point.z },-1);
        attackScene.DeploySkill(point, index);
	}

	/// <summary>
	/// Compares by reference and stops at the first match, so the dead-event handler runs at most
	/// once per call, and only for troops in DeployTroops.
	/// </summary>
	public void OnTroopDead(TroopProperties troop)
	{
		for (int i = 0; i < DeployTroops.Count; i++)
		{
            if (DeployTroops[i] == troop)
			{
                AttackScene.Current.Troop_DeadEventHandler(troop, new TroopDeadEventArgs(troop));
				break;
			}
		}
	}
    
    /// <summary>
    /// The building is removed and terrain bounds are regenerated before any troop AI is told.
    /// GetComponentsInChildren without arguments returns only active troops under the root.
    /// </summary>
    public void OnBuildingDead(FacilityBehavior building) 
    {
        BuildingManager.Instance.RemoveBuilding(building);

        TerrainGenerator.Instance.GenerateBounds();

        var troops = SpecialGameObjects.Instance.troopRoot.GetComponentsInChildren<TroopBattleAI>();

        foreach (var troop in troops)
        {
            troop.OnBuildingDead(building);
        }
    }

	/// <summary>
	/// Buildings come straight from the defender record. The two armory levels are read by fixed
	/// keys only when ArmoryTechnologies is not null.
	/// </summary>
	private void InitDefencer(UserAllInfo defencer)
	{
        battleData.defencerData = new BattleDefencerData();
        battleData.defencerData.buildings = defencer.Buildings;

        if (defencer.ArmoryTechnologies != null)
        {
            battleData.defencerData.bigBoomLevel = defencer.ArmoryTechnologies[12000001].Level;
            battleData.defencerData.boomLevel = defencer.ArmoryTechnologies[12000000].Level;
        }

        // Idol technology comes from the global context, not from the defender record. Without it,
        // each key in GemTechnologyConfigs gets level 0.
        if (GlobalContext.Current.IdolTechnologyInfos != null)
        {
            battleData.defencerData.IdolTechnologyInfos = GlobalContext.Current.IdolTechnologyInfos;
        }
        else
        {
            battleData.defencerData.IdolTechnologyInfos = new Dictionary<int,int>();
            
            foreach (var item in NetworkDataAcquisition.GemTechnologyConfigs)
            {     
                battleData.defencerData.IdolTechnologyInfos.Add(item.Key, 0);
            }
        }

        battleData.defencerData.id = defencer.UserId;

        // Without a UserBase, name and level come from the invade fields of the currently selected
        // base user.
        if (defencer.UserBase != null)
        {
            battleData.defencerData.name = defencer.UserBase.UserName;
            battleData.defencerData.level = defencer.UserBase.Level;
        }
        else
        {
            battleData.defencerData.name = GlobalContext.Current.CurrentSelectedBaseUser.InvadeName;
            battleData.defencerData.level = GlobalContext.Current.CurrentSelectedBaseUser.InvadeLevel;
        }
	}

	/// <summary>
	/// Fills attacker data: available troops, idol technology (with the same zero-level fallback as
	/// the defender), armory levels, selected buildings and identity.
	/// </summary>
	private void InitAttacker(UserAllInfo attacker)
	{
        battleData.attackerData = new BattleAttackerData();
        battleData.attackerData.deployTroops = attacker.Troops.AvailableTroops;

        if (attacker.IdolTechnologyInfos != null)
        {
            battleData.attackerData.IdolTechnologyInfos = attacker.IdolTechnologyInfos;
        }
        else
        {
            battleData.attackerData.IdolTechnologyInfos = new Dictionary<int, int>();
            foreach (var item in NetworkDataAcquisition.GemTechnologyConfigs)
            {
                battleData.attackerData.IdolTechnologyInfos.Add(item.Key, 0);
            }
        }
        

        // Sorts armory technologies by their Type. Types 3000001 to 3000006 go into
        // deploySkillLevel and 2000001 to 2000006 into deployTroopLevel. Every other type is
        // ignored.
        foreach (int keys in attacker.ArmoryTechnologies.Keys)
        {
            switch (attacker.ArmoryTechnologies[keys].Type)
            {
                case 3000001:
                case 3000002:
                case 3000003:
                case 3000004:
                case 3000005:
                case 3000006:
                    battleData.attackerData.deploySkillLevel.Add(attacker.ArmoryTechnologies[keys].Type, attacker.ArmoryTechnologies[keys].Level);
                    break;
                case 2000001:
                case 2000002:
                case 2000003:
                case 2000004:
                case 2000005:
                case 2000006:
                    battleData.attackerData.deployTroopLevel.Add(attacker.ArmoryTechnologies[keys].Type, attacker.ArmoryTechnologies[keys].Level);
                    break;
                default:
                    break;
            }
        }
        // A facility of type 1000000 sets HeadquartersLevel, and the last such facility wins.
        // Types 1000017 and 1000015 are added to the attacker's buildings.
        for (int i = 0; i < attacker.Buildings.Facilitys.Count; i++)
        {
            if (attacker.Buildings.Facilitys[i].Type == 1000000)
            {
                battleData.attackerData.HeadquartersLevel = attacker.Buildings.Facilitys[i].Level;
            }
            else if (attacker.Buildings.Facilitys[i].Type == 1000017 || attacker.Buildings.Facilitys[i].Type == 1000015)
            {
                battleData.attackerData.buildings.Add(attacker.Buildings.Facilitys[i]);
            }
        }
        // Falls back to level 1 when no facility set a nonzero headquarters level.
        if (battleData.attackerData.HeadquartersLevel == 0)
        {
            battleData.attackerData.HeadquartersLevel = 1;
        }
        battleData.attackerData.id = attacker.UserId;
        battleData.attackerData.name = attacker.UserBase.UserName;
        battleData.attackerData.level = attacker.UserBase.Level;
	}

    /// <summary>
    /// Outside Replay mode, the position for an id is stored or overwritten. This requires the
    /// dictionary created in InitializeBattleData.
    /// </summary>
    public void SetArmyReachFlag(int id, Vector3 position)
    {
        if (this.mode != LandingType.Replay)
        {
            battleData.ArmyReachFlagPosition[id] = new AEVector3(position.x, position.y, position.z);
        }
    }

    /// <summary>
    /// The file, line and sum arguments are accepted but not used. The call goes straight to the
    /// two-argument overload.
    /// </summary>
    public int RandomInt(int mixvalue, int maxvalue, string filename, int line, string sum = "")
    {
        return RandomInt(mixvalue, maxvalue);
        
    }

	/// <summary>
	/// Returns minvalue without consuming a table entry when the bounds are equal. Otherwise it
	/// returns the table-based float, truncated toward zero by the cast.
	/// </summary>
	public int RandomInt(int minvalue, int maxvalue)
	{
		int value = RandomManager.Instance.Random(minvalue, maxvalue);
		return value;
	}

	/// <summary>
	/// Takes the absolute value of the next table entry and rounds it to 4 decimal places.
	/// </summary>
	public float RandomFloat()
	{
		float value = RandomManager.Instance.Random();
        value = (float)Math.Round(value, 4);
		return value;
	}

	/// <summary>
	/// Scales both bounds to integers and draws an int between them. Example: 0.5 and 1.25 with
	/// base 10000 become 5000 and 12500. A draw of 8000 then returns 0.8. Results are therefore
	/// multiples of 1/baseNumble.
	/// </summary>
	public float RandomFloat(float mixvalue, float maxvalue, float baseNumble = 10000.0f, string filename = "", int line = 0)
	{
        int _mixvalue = (int)(Math.Round(mixvalue, 4) * baseNumble);
        int _maxvalue = (int)(Math.Round(maxvalue, 4) * baseNumble);

        float value = (float)this.RandomInt(_mixvalue, _maxvalue) / baseNumble;
        value = (float)Math.Round(value, 4);
        return value;
	}


}
