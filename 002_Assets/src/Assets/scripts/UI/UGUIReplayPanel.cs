/*
 * Runs the overlay for a battle replay. Load records the start time, computes the replay length in
 * whole seconds and shows the attacker's level and name. Update counts that length down once per
 * second of battle time and shows the play button when it reaches zero. OnPlay parses the stored
 * replay string again, writes the island, defender and attack-scene state for a replay, and loads
 * the LoadingCloud scene. OnExit loads LoadingCloud toward the world map instead, and does so only
 * once per Load.
 */
using UnityEngine;
using UnityEngine.UI;

public class UGUIReplayPanel : MonoBehaviour
{
    public static UGUIReplayPanel Instance;

    public Text TimeLabel;

    public GameObject playBtn;

    public Text LevelText;

    public Text NameText;

    private float startTime;

    private int totalTime;

    private Messages.BattleReplayData replayData;

    private bool isExit;

    private string ReplayString = string.Empty;

    // Use this for initialization
    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        // startTime is reset to the current time, so even a long frame takes off just one second;
        // the countdown can fall behind battle time but never skips a value.
        if (FrameManager.Instance.TimeSinceBattleStartUp - startTime >= 1)
        {
            if (totalTime > 0)
            {
                startTime = FrameManager.Instance.TimeSinceBattleStartUp;
                this.totalTime--;
                TimeLabel.text = this.totalTime.ToString() + DDayLocalization.GetString("s");
                if (totalTime <= 0)
                {
                    // This runs once, when totalTime first reaches zero; after that the totalTime
                    // > 0 check fails and Update does nothing.
                    PlayToEnd();
                }
            }
        }
    }

    public void Load(Messages.BattleReplayData data, string replaystring)
    {
        isExit = false;
        replayData = data;
        startTime = FrameManager.Instance.TimeSinceBattleStartUp;
        // Example: endTime 95.7, startTime 10.2 and facilityBombTime 3 give 88.5, which floors to
        // 88 seconds.
        totalTime = Mathf.FloorToInt(replayData.endTime - replayData.startTime + replayData.facilityBombTime);
        // The play button stays hidden until the countdown ends.
        playBtn.SetActive(false);
        LevelText.text = replayData.battleData.attackerData.level.ToString();
        NameText.text = replayData.battleData.attackerData.name;
        ReplayString = replaystring;
    }

    /// <summary>
    /// 回放进行完成
    /// </summary>
    void PlayToEnd()
    {
        this.playBtn.SetActive(true);
    }

    public void OnPlay()
    {
        // The replay is rebuilt from the saved string passed to Load, not from the replayData
        // field.
        Messages.SaveReplayData tempdata = JsonHelper.ToObjects<Messages.SaveReplayData>(ReplayString);
        Messages.BattleReplayData replaydata = Messages.BattleReplayData.Deserialize(tempdata.data);

        Islands.CurrentLanding = LandingType.Replay;
        Islands.ReplayBuildings = replaydata.battleData.attackerData.buildings;

        // ShowUserJson and its UserBase are created when missing so the defender fields below can
        // be written.
        if (NetworkDataAcquisition.ShowUserJson == null)
        {
            NetworkDataAcquisition.ShowUserJson = new UserAllInfo();
        }
        if (NetworkDataAcquisition.ShowUserJson.UserBase == null)
        {
            NetworkDataAcquisition.ShowUserJson.UserBase = new UserBase();
        }
        NetworkDataAcquisition.ShowUserJson.Buildings = replaydata.battleData.defencerData.buildings;
        NetworkDataAcquisition.ShowUserJson.UserId = replaydata.battleData.defencerData.id;
        NetworkDataAcquisition.ShowUserJson.UserBase.Level = replaydata.battleData.defencerData.level;
        NetworkDataAcquisition.ShowUserJson.UserBase.UserName = replaydata.battleData.defencerData.name;

        AttackScene.battledatastring = ReplayString;
        // LoadingCloud takes its target scene and completion callback from static fields, so they
        // are set before the load starts.
        LoadingCloud.callback = AttackScene.LoadingCompleteCallBack;
        AttackScene.battleReplayData = replaydata;
        LoadingCloud.NextScene = replaydata.battleData.sceneName;
        Application.LoadLevelAsync("LoadingCloud");
    }

    public void OnExit()
    {
        // This stops a second tap from starting another scene load; Load resets the flag.
        if (isExit)
        {
            return;  
        }
        isExit = true;
        LoadingCloud.NextScene = "WorldMap2D";
        Application.LoadLevelAsync("LoadingCloud");
    }

    public void OnSpeed()
    {

    }

    void OnDisable()
    {

    }
}
