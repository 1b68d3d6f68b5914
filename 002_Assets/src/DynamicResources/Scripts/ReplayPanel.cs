/*
 * An overlay for watching a battle replay. Load takes the replay data, shows the two players'
 * names and starts a whole-second countdown of the replay's length. Update ticks that countdown
 * down on the battle clock from FrameManager until PlayToEnd switches to the end view. OnPlay
 * copies the replay's attacker and defender data into the static state read by Islands,
 * NetworkDataAcquisition and AttackScene, then loads the replay's scene through LoadingCloud.
 * OnExit loads "WorldMap2D" instead.
 */
using UnityEngine;
using Messages;

/// <summary>
/// 录像回放Panel
/// </summary>
public class ReplayPanel : MonoBehaviour
{
    public static ReplayPanel Instance;

    public UILabel OverTimeLabel;
    public UILabel TimeLabel;
    public UILabel PlayerInfo;

    public UILabel BtnExitLabel;
    public UILabel BtnSpeedLabel;

    public GameObject PlayBaseInfo;
    public GameObject EndBaseInfo;

    float startTime;
    int totalTime;

    BattleReplayData replayData;

    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        // Ticks at most once per frame, only when at least one second of battle time has passed
        // since the last tick and time remains; a frame that lags by more than one second still
        // subtracts only one.
        if (FrameManager.Instance.TimeSinceBattleStartUp - startTime >= 1 && totalTime > 0 )
        {
            startTime = FrameManager.Instance.TimeSinceBattleStartUp;
            totalTime--;

            TimeLabel.text = totalTime.ToString();

            if (totalTime <= 0)
            {
                PlayToEnd();
            }
        }
    }

    public void Load(BattleReplayData data)
    {
        OverTimeLabel.text = DDayLocalization.GetString("Replay ends in:");
        BtnExitLabel.text = DDayLocalization.GetString("Exit");
        BtnSpeedLabel.text = "1";

        replayData = data;

        startTime = FrameManager.Instance.TimeSinceBattleStartUp;
        // The length is taken in whole seconds, rounded down: a span of 95.7 becomes 95. A span
        // below one second gives 0, so Update never ticks and PlayToEnd is never reached.
        totalTime = Mathf.FloorToInt(replayData.endTime - replayData.startTime);
        PlayerInfo.text = replayData.battleData.attackerData.name + " VS " + replayData.battleData.defencerData.name;

        PlayBaseInfo.SetActive(true);
        EndBaseInfo.SetActive(false);
    }

    void PlayToEnd()
    {
        PlayBaseInfo.SetActive(false);
        EndBaseInfo.SetActive(true);
    }

    public void OnPlay()
    {
        Islands.CurrentLanding = LandingType.Replay;
        Islands.ReplayBuildings = replayData.battleData.attackerData.buildings;
        // The shown-user objects are created if they are absent, so that the defender's buildings,
        // id, level and name can be written into them.
        if (NetworkDataAcquisition.ShowUserJson == null)
        {
            NetworkDataAcquisition.ShowUserJson = new UserAllInfo();
        }
        if (NetworkDataAcquisition.ShowUserJson.UserBase == null)
        {
            NetworkDataAcquisition.ShowUserJson.UserBase = new UserBase();
        }
        NetworkDataAcquisition.ShowUserJson.Buildings = replayData.battleData.defencerData.buildings;
        NetworkDataAcquisition.ShowUserJson.UserId = replayData.battleData.defencerData.id;
        NetworkDataAcquisition.ShowUserJson.UserBase.Level = replayData.battleData.defencerData.level;
        NetworkDataAcquisition.ShowUserJson.UserBase.UserName = replayData.battleData.defencerData.name;
        LoadingCloud.callback = new System.Action(AttackScene.LoadingCompleteCallBack);
        AttackScene.battleReplayData = this.replayData;
        LoadingCloud.NextScene = replayData.battleData.sceneName;
        Application.LoadLevelAsync("LoadingCloud");
    }

    public void OnExit()
    {
        LoadingCloud.NextScene = "WorldMap2D";
        Application.LoadLevelAsync("LoadingCloud");
    }

    public void OnSpeed()
    {

    }
}
