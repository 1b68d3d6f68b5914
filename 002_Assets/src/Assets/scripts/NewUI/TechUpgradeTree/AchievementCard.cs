/*
 * Shows one achievement's name, earned stars, current tier goal, progress and diamond reward, and
 * lets the player claim a finished tier. Load binds the config and the fixed labels, then calls
 * Refresh. Refresh reads the logged-in user's record for the achievement, indexed by Level1Type,
 * and fills the widgets from FinishStep (tiers completed) and GetStep (tiers claimed). Claiming
 * adds the diamonds locally, sends the claim to the server, advances GetStep and redraws.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class AchievementCard : MonoBehaviour
{
	public UILabel NameLabel;
	public UILabel ProgressLabel;
	public UIProgressBar Progress;
	public UILabel ProgressValue;
	public UILabel RewardLabel;
	public UILabel RewardCount;
	public UILabel Description;
	public List<GameObject> Stars;
	public GameObject BtnGetReward;
	public UILabel BtnGetRewardLabel;

	/// <summary>
	/// Set by Load; Refresh and claiming both read it, so Load must come first.
	/// </summary>
	AchievementsConfig data;
	/// <summary>
	/// Diamonds for the next unclaimed tier, set by Refresh only while the claim button is shown.
	/// </summary>
	int currentReward;

	public void Load(AchievementsConfig config)
	{
		data = config;
		ProgressLabel.text = DDayLocalization.GetString("Progress");
		RewardLabel.text = DDayLocalization.GetString("Reward");
		BtnGetRewardLabel.text = DDayLocalization.GetString("Claim Reward");
		Refresh();
	}

	public void Refresh()
	{
		UserAllInfo user = NetworkDataAcquisition.LogonUserJson;
		UserAchievementDetail userdata = user.UserAchievement.AllUserAchievementInfos[(int)data.Level1Type];
		AchievementsConfig config = data;
		NameLabel.text = DDayLocalization.GetString(config.Name);

		foreach (var star in Stars)
		{
			star.SetActive(false);
		}

		var totalCount = 0;
		// FinishStep 0 to 3 lights that many stars.
		switch (userdata.FinishStep)
		{
			case 0:
				totalCount = config.Level1Count;
				break;
			case 1:
				totalCount = config.Level2Count;
				Stars[0].gameObject.SetActive(true);
				break;
			case 2:
				totalCount = config.Level3Count;
				Stars[0].gameObject.SetActive(true);
				Stars[1].gameObject.SetActive(true);
				break;
			case 3:
				totalCount = config.Level3Count;
				Stars[0].gameObject.SetActive(true);
				Stars[1].gameObject.SetActive(true);
				Stars[2].gameObject.SetActive(true);
				break;
		}

		int count = 0;

		// GetStep picks the tier shown and overrides the totalCount set above. Every VictoryNoLost
		// case formats Level1Des with the fixed targets 10, 20 and 50. The count is clamped to the
		// goal, e.g. FinishStep 2 and GetStep 1 show two stars, Reward2 and Level2 progress.
		switch (userdata.GetStep)
		{
			case 0:
				RewardCount.text = config.Reward1.ToString();
				totalCount = config.Level1Count;
				if (data.Level1Type == AchieveType.VictoryNoLost)
				{
					Description.text = string.Format(DDayLocalization.GetString(config.Level1Des), 10);
				}
				else
				{
					Description.text = string.Format(DDayLocalization.GetString(config.Level1Des), config.Level1Count);
				}
				count = Mathf.Min(userdata.Count, config.Level1Count);
				ProgressValue.text = count + "/" + config.Level1Count;
				break;
			case 1:
				RewardCount.text = config.Reward2.ToString();
				totalCount = config.Level2Count;
				if (data.Level1Type == AchieveType.VictoryNoLost)
				{
					Description.text = string.Format(DDayLocalization.GetString(config.Level1Des), 20);
				}
				else
				{
					Description.text = string.Format(DDayLocalization.GetString(config.Level2Des), config.Level2Count);
				}
				count = Mathf.Min(userdata.Count, config.Level2Count);
				ProgressValue.text = count + "/" + config.Level2Count;
				break;
			case 2:
				RewardCount.text = config.Reward3.ToString();
				totalCount = config.Level3Count;
				if (data.Level1Type == AchieveType.VictoryNoLost)
				{
					Description.text = string.Format(DDayLocalization.GetString(config.Level1Des), 50);
				}
				else
				{
					Description.text = string.Format(DDayLocalization.GetString(config.Level3Des), config.Level3Count);
				}
				count = Mathf.Min(userdata.Count, config.Level3Count);
				ProgressValue.text = count + "/" + config.Level3Count;
				break;
			case 3:
				RewardCount.text = config.Reward3.ToString();
				totalCount = config.Level3Count;
				if (data.Level1Type == AchieveType.VictoryNoLost)
				{
					Description.text = string.Format(DDayLocalization.GetString(config.Level1Des), 50);
				}
				else
				{
					Description.text = string.Format(DDayLocalization.GetString(config.Level3Des), config.Level3Count);
				}
				count = Mathf.Min(userdata.Count, config.Level3Count);
				ProgressValue.text = count + "/" + config.Level3Count;
				break;
		}

		// Float division; once all tiers are claimed the bar is forced full, and any overshoot is
		// capped at 1.
		Progress.value = count / (float)totalCount;

		if (userdata.GetStep == 3)
		{
			Progress.value = 1.0f;
		}

		if (Progress.value > 1)
		{
			Progress.value = 1;
		}

		BtnGetReward.SetActive(false);
		// A tier is claimable when more tiers are finished than claimed.
		if (userdata.FinishStep > userdata.GetStep)
		{
			BtnGetReward.SetActive(true);
			switch (userdata.GetStep)
			{
				case 0:
					currentReward = data.Reward1;
					break;
				case 1:
					currentReward = data.Reward2;
					break;
				case 2:
					currentReward = data.Reward3;
					break;
			}
		}
	}

	public void OnBtnGetReward()
	{
		AudioManager.Current.PlayButtonClickSound();
        TrackingHelper.DiamondCost("24", -currentReward);
		Menu.AddRecource(AwardsType.Diamonds, currentReward, UICamera.mainCamera.WorldToScreenPoint(BtnGetReward.transform.position), true);
		// The request carries GetStep before the increment below, which is the tier being claimed;
		// the diamonds are already added locally before any reply arrives.
		CollectAchievementRewardAction((int)data.Level1Type, NetworkDataAcquisition.LogonUserJson.UserAchievement.AllUserAchievementInfos[(int)data.Level1Type].GetStep);

		NetworkDataAcquisition.LogonUserJson.UserAchievement.AllUserAchievementInfos[(int)data.Level1Type].GetStep++;

		// For VictoryNoLost the local counter restarts after each claim, at 1 once the third tier
		// is claimed.
		if (data.Level1Type == AchieveType.VictoryNoLost)
		{
			NetworkDataAcquisition.LogonUserJson.UserAchievement.AllUserAchievementInfos[(int)data.Level1Type].Count = 0;
			if (NetworkDataAcquisition.LogonUserJson.UserAchievement.AllUserAchievementInfos[(int)data.Level1Type].GetStep == 3)
			{
				NetworkDataAcquisition.LogonUserJson.UserAchievement.AllUserAchievementInfos[(int)data.Level1Type].Count = 1;
			}
		}

		Refresh();

		// Flags other achievement views to redraw.
		GlobalContext.Current.AchievementShowRefresh = true;
	}

	void CollectAchievementRewardAction(int id, int stepIndex)
	{
		OnlineActionHelper.CollectAchievementReward(id, stepIndex, CollectAchievementRewardActionCallback);
	}

	void CollectAchievementRewardActionCallback(string content)
	{
		// Parsing and error handling are queued onto Unity's main thread, where game objects may
		// be touched.
		Loom.QueueOnMainThread(() =>
		{
			JObject json = JObject.Parse(content);
			// Any ErrorCode other than "0" is logged with the full reply and passed to
			// DelayTimeOut.
			if (json["ErrorCode"].ToString() != "0")
			{
				AEDebugger.Error(content);
				GlobalContext.Current.DelayTimeOut();
            }
		});
	}
}
