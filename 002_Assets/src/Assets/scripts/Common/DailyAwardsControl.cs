/*
 * Shows the daily Victory Point reward choice. Start makes sure a blocking DisablePanel exists and
 * is shown, puts yesterday's highest medal score in the description, and instantiates one reward
 * item per entry of the logged-in user's reward list. While the canvas is active, island gestures
 * stay disabled and item scales are forced back to one each frame. SetInfo links the interaction
 * controller, which OnCloseClick later hides and stamps with the server time when a reward was
 * taken.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class DailyAwardsControl : MonoBehaviour {

	public GameObject AwardsItemParent;
	public GameObject DailyAwardsCanvas;
	public Text DesText;
	public Text TitleText;
	public Sprite[] spriteArray = new Sprite[10];
    private Dictionary<AwardsType, double> awardsList;	
	public bool Geted = false;
	public InteractController _control;	
	//求等级列表中最大的值
	public static int Medal24Max{
		// Read from the logon data on each access, so it follows whatever that data currently
		// holds.
		get{
			return NetworkDataAcquisition.LogonUserJson.UserBase.YesterdayMedalMax;
		}
	}

	void Start()
	{
		// The panel is created under CommonRoot only when no instance exists, so a repeated open
		// reuses it.
		if (DisablePanel.Instance == null)
		{
			DynamicPanelController.Instance.CreatePanel("DisablePanel", CommonRoot.Instance.transform);
		}
		DisablePanel.Instance.Show();
        TitleText.text = DDayLocalization.GetString("VP Reward!");
		float point = 0;
		awardsList = NetworkDataAcquisition.LogonUserJson.UserBase.DaliyRewardItemList;
        var newMedal24Max = Medal24Max;
		var point24 = newMedal24Max;
		DesText.text = string.Format(DDayLocalization.GetString("With your highest Victory Point score of {0} in the last 24 hours, you get to choose one of these rewards:"), point24);
		// One item per reward type; the double amount is converted to int with Convert.ToInt32,
		// which rounds to the nearest whole number.
		foreach (var dic in awardsList)
		{
			var newObj = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/New/DailyAwardsItem"), Vector3.zero, Quaternion.identity);
			DailyAwardsItem item = newObj.GetComponent<DailyAwardsItem>();
			item.spriteArray = spriteArray;
			newObj.transform.localScale = Vector3.one;
			string tPoint = Convert.ToInt32(point).ToString();
			if (tPoint.Length >= 3)
			{
				string point1 = tPoint.Substring(0, 2);
				for (int i = 0; i < tPoint.Length-2; i++)
				{
					point1 += "0";
				}
				tPoint = point1;
			}
			item.SetInfo(dic.Key, Convert.ToInt32(dic.Value));
			item.transform.localScale = Vector3.one;
			newObj.transform.SetParent(AwardsItemParent.transform);

		}
		// Gestures on the islands stay off while the reward choice is open; OnCloseClick turns
		// them back on.
		Islands.IslandsGestureDisabled =  true;

	}

	void Update()
	{
		if (DailyAwardsCanvas.activeSelf)
		{
			Islands.IslandsGestureDisabled = true;
		}
		// Forces each item under the parent back to scale one every frame.
		var count = AwardsItemParent.transform.childCount;
		for (var i = 0;i < count;i++)
		{
			AwardsItemParent.transform.GetChild(i).localScale = Vector3.one;
		}
	}
    
	//点击关闭按钮
	public void OnCloseClick(bool getSuccess)
	{
		if (DisablePanel.Instance != null)
		{
			DisablePanel.Instance.Hide();
		}		
		DailyAwardsCanvas.SetActive(false);
		// Only a successful pick hides the controller and records the collection time; any other
		// close just hides the panel and restores gestures.
		if (getSuccess)
		{
			Geted = true;
			_control.Disappear();
			_control.lastcollectTime =  GlobalContext.ServerTime.UtcTimestamp;
		}
		Islands.IslandsGestureDisabled = false;
	}

	/// <summary>
	/// Shows the blocking panel, creating it first if needed, and keeps the controller that
	/// OnCloseClick acts on after a successful pick.
	/// </summary>
	public void SetInfo(InteractController control)
	{
		if (DisablePanel.Instance == null)
		{
			DynamicPanelController.Instance.CreatePanel("DisablePanel", CommonRoot.Instance.transform);
		}
		DisablePanel.Instance.Show();
		_control = control;
	}
}
