/*
 * Builds the achievements panel. Init makes one board for each configured achievement except
 * Achievement14, then shows the panel. Load shows the panel again and refreshes each board's
 * status, so it updates only the boards Init made. Closing hides the panel and turns island
 * gestures back on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 成就界面（Prefabs/Panel/AchievementCanvas），每个成就一个 AchieveBoardController
/// </summary>
public class AchieveCanvas : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null while no panel exists.
	/// </summary>
	public static AchieveCanvas Instance;

	public Text Title;
	public GameObject AchieveList;

	private List<AchieveBoardController> _boards = new List<AchieveBoardController>();

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		Instance = null;
	}

	public void Init()
	{
		Title.text = DDayLocalization.GetString("ACHIEVEMENTS");
		foreach (var config in NetworkDataAcquisition.AchievementsConfigs)
		{
			//与 AchievementPanel 相同，不显示第 14 个成就
			if (config.Key == "Achievement14")
			{
				continue;
			}
			GameObject board = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/New/AchieveBoard"), Vector3.zero, Quaternion.identity);
			board.transform.SetParent(AchieveList.transform);
			board.transform.localScale = Vector3.one;
			AchieveBoardController controller = board.GetComponent<AchieveBoardController>();
			controller.SetInfo(config.Value, config.Key);
			_boards.Add(controller);
		}
		gameObject.SetActive(true);
	}

	public void Load()
	{
		gameObject.SetActive(true);
		foreach (var board in _boards)
		{
			board.UpdateStatus();
		}
	}

	public void OnButtonCloseClick()
	{
		Islands.IslandsGestureDisabled = false;
		gameObject.SetActive(false);
	}
}
