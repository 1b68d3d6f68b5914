/*
 * Shows one achievement's three-level progress board and pays out its diamond rewards. SetInfo
 * stores the config key and type, and Refresh reads the user's record for that type (FinishStep
 * levels reached, GetStep rewards claimed, Count progress) to draw stars, description, progress
 * bar and the claim button. OnGetClick grants the next unclaimed reward, advances GetStep locally
 * and refreshes, so several finished levels can be claimed in a row.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AchieveBoardController : MonoBehaviour
{
    public Image Star1, Star2, Star3;
    public Image Process;
    public Text Name;
    public Text Count;
    public Text Description;
    public Text Tips;
    public Text Jindu;
    public Text ProcessPercent;
    public Button ButtonGet;

    /// <summary>
    /// Set by SetInfo; the user record is indexed by this type's integer value.
    /// </summary>
    private AchieveType _currentType;
    private string _currentKey;
    /// <summary>
    /// Reward for the claim button, set in Refresh from the level GetStep points at.
    /// </summary>
    private int _currentReward;

    public void SetInfo(AchievementsConfig achievementsConfig, string key)
    {
        _currentKey = key;
        _currentType = achievementsConfig.Level1Type;
        // Refresh's argument is the same type; it reads _currentType directly for the record.
        Refresh((int)_currentType);
    }

    public void UpdateStatus()
    {
        Refresh((int)_currentType);
    }

    private void Refresh(int type)
    {
        var detail = NetworkDataAcquisition.LogonUserJson.UserAchievement.AllUserAchievementInfos[(int) _currentType];
        var config = NetworkDataAcquisition.AchievementsConfigs[_currentKey];

        Name.text = DDayLocalization.GetString(config.Name);
        Star1.gameObject.SetActive(false);
        Star2.gameObject.SetActive(false);
        Star3.gameObject.SetActive(false);

        var nextStepCount = 0;

        // Stars lit equal FinishStep, 0 to 3; at 3 the target stays Level3Count.
        switch (detail.FinishStep)
        {
            case 0:
                nextStepCount = config.Level1Count;
                break;
            case 1:
                nextStepCount = config.Level2Count;
                Star1.gameObject.SetActive(true);
                break;
            case 2:
                nextStepCount = config.Level3Count;
                Star1.gameObject.SetActive(true);
                Star2.gameObject.SetActive(true);
                break;
            case 3:
                nextStepCount = config.Level3Count;
                Star1.gameObject.SetActive(true);
                Star2.gameObject.SetActive(true);
                Star3.gameObject.SetActive(true);
                break;
        }
        // The GetStep switch overrides the target, so the text and bar follow the next reward to
        // claim rather than the last level reached; other GetStep values keep the target from the
        // switch above.
        switch (detail.GetStep)
        {
            case 0:
                Count.text = config.Reward1.ToString();
                nextStepCount = config.Level1Count;
                // This type formats Level1Des with fixed numbers per step instead of the
                // configured counts.
                if (type ==(int)AchieveType.BarrarsteggrabIcecream)
                {
                    Description.text = string.Format(DDayLocalization.GetString(config.Level1Des), 10);
                }
                else
                {
                    Description.text = string.Format(DDayLocalization.GetString(config.Level1Des), config.Level1Count);               
                }
                ProcessPercent.text = detail.Count + "/" + config.Level1Count;
                break;
            case 1:
                Count.text = config.Reward2.ToString();
                nextStepCount = config.Level2Count;
                if (type == (int)AchieveType.BarrarsteggrabIcecream)
                {
                    Description.text = string.Format(DDayLocalization.GetString(config.Level1Des), 20);
                }
                else
                {
                    Description.text = string.Format(DDayLocalization.GetString(config.Level2Des), config.Level2Count);      
                }
                ProcessPercent.text = detail.Count + "/" + config.Level2Count;
                break;
            case 2:
                Count.text = config.Reward3.ToString();
                nextStepCount = config.Level3Count;
                if (type == (int)AchieveType.BarrarsteggrabIcecream)
                {
                    Description.text = string.Format(DDayLocalization.GetString(config.Level1Des), 50);
                }
                else
                {
                    Description.text = string.Format(DDayLocalization.GetString(config.Level3Des), config.Level3Count);               
                }
                ProcessPercent.text = detail.Count + "/" + config.Level3Count;
                break;
            case 3:
                Count.text = config.Reward3.ToString();
                nextStepCount = config.Level3Count;
                if (type == (int)AchieveType.BarrarsteggrabIcecream)
                {
                    Description.text = string.Format(DDayLocalization.GetString(config.Level1Des),50);
                }
                else
                {
                    Description.text = string.Format(DDayLocalization.GetString(config.Level3Des), config.Level3Count);
                }
                // Once all rewards are claimed the progress text shows full, whatever Count holds.
                ProcessPercent.text = config.Level3Count + "/" + config.Level3Count;
                break;
        }

        // Example: Count 7 with target 10 fills 0.7; Count 12 gives 1.2, clamped below to 1.
        Process.fillAmount = (float)detail.Count/nextStepCount;

        if (detail.GetStep == 3)
        {
            Process.fillAmount = 1f;
        }

        if (Process.fillAmount > 1f)
        {
            Process.fillAmount = 1;
        }

        Jindu.text = DDayLocalization.GetString("Progress");
        Tips.text = DDayLocalization.GetString("Reward");
        ButtonGet.transform.Find("Text").GetComponent<Text>().text = DDayLocalization.GetString("Claim Reward");
        ButtonGet.gameObject.SetActive(false);

        // The button shows only when a level is reached but unpaid: FinishStep 2 with GetStep 0
        // offers Reward1, and after that claim Reward2.
        if (detail.FinishStep > detail.GetStep)
        {
            ButtonGet.gameObject.SetActive(true);
            switch (detail.GetStep)
            {
                case 0:
                    _currentReward = NetworkDataAcquisition.AchievementsConfigs[_currentKey].Reward1;
                    
                    break;
                case 1:
                    _currentReward = NetworkDataAcquisition.AchievementsConfigs[_currentKey].Reward2;
                    break;
                case 2:
                    _currentReward = NetworkDataAcquisition.AchievementsConfigs[_currentKey].Reward3;
                    break;
            }
            // Clearing listeners first keeps repeated refreshes from stacking OnGetClick, which
            // would pay out more than once per click.
            ButtonGet.onClick.RemoveAllListeners();
            ButtonGet.onClick.AddListener(OnGetClick);
            ButtonGet.onClick.AddListener(() =>
            {
                AudioManager.Current.PlayButtonClickSound();
            });
        }
    }

    void OnGetClick()
    {
        // Diamonds are granted and GetStep advanced on the local record; the tracking call logs
        // the amount negated.
        Menu.AddRecource(AwardsType.Diamonds, _currentReward, ButtonGet.transform.position, true, null);
        NetworkDataAcquisition.LogonUserJson.UserAchievement.AllUserAchievementInfos[(int) _currentType]
            .GetStep++;

        TrackingHelper.DiamondCost("24", -_currentReward);

        // VictoryNoLost restarts its Count at 0 after each claim, or sets it to 1 once all three
        // rewards are claimed.
        if (_currentType == AchieveType.VictoryNoLost)
        {
            NetworkDataAcquisition.LogonUserJson.UserAchievement.AllUserAchievementInfos[(int)_currentType]
            .Count=0;

            if(NetworkDataAcquisition.LogonUserJson.UserAchievement.AllUserAchievementInfos[(int)_currentType]
            .GetStep==3)
            {
            NetworkDataAcquisition.LogonUserJson.UserAchievement.AllUserAchievementInfos[(int)_currentType]
            .Count=1;
            }
        }
        // Redraws after the step change, which may show the button again for the next pending
        // reward.
        Refresh((int) _currentType);

        GlobalContext.Current.AchievementShowRefresh = true;
    }
}
