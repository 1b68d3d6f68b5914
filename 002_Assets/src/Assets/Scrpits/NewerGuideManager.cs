/*
 * Drives the new-player guide overlay and pointers. While CommonRoot exists, each frame shows a
 * grey layer if a leader is chosen and the logged-on user has not finished the guide, and hides it
 * otherwise. Each public entry point creates its panel under CommonRoot through
 * DynamicPanelController when that panel's singleton is missing, then delegates to it. The three
 * start methods also set Islands.IslandsGestureDisabled so island gestures stop while a guide
 * runs. StopGuide leaves that flag unchanged.
 */
using UnityEngine;

public class NewerGuideManager : MonoBehaviour
{
	public static NewerGuideManager Instance;
		
	void Awake(){
		// The last instance to wake becomes the shared singleton used by other scripts.
		Instance = this;
	}

	// Update is called once per frame
	void Update ()
	{
		// Skipped until CommonRoot exists, since the grey and guide panels are parented to its
		// transform.
		if(CommonRoot.Instance != null)
		{
			if(GlobalContext.Current.currentLeader != LeaderType.None && NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.FinishNewer == false)
			{
				ShowGreyLayer(true);
			}
			else
			{
				ShowGreyLayer(false);
			}
		}
	}
	
	public void ShowGreyLayer(bool tag)
	{
		if(GreyPanel.Instance == null)
		{
			DynamicPanelController.Instance.CreatePanel("GreyPanel",CommonRoot.Instance.transform);
		}
		
		if(tag)
		{
			GreyPanel.Instance.Show();
		}
		else
		{
			GreyPanel.Instance.Hide();
		}
	}
	
	public void Start3DGuide(GameObject target, Vector3 offset)
	{
		if(NewerGuidePanel.Instance == null)
		{
			DynamicPanelController.Instance.CreatePanel("NewerGuidePanel",CommonRoot.Instance.transform);
		}

		NewerGuidePanel.Instance.Start3DGuide(target, offset);
		Islands.IslandsGestureDisabled = true;
	}
	
	public void StartGuide(GameObject target, Vector3 offset)
	{
		if(NewerGuidePanel.Instance == null)
		{
			DynamicPanelController.Instance.CreatePanel("NewerGuidePanel",CommonRoot.Instance.transform);
		}

		NewerGuidePanel.Instance.StartGuide(target, offset);
		Islands.IslandsGestureDisabled = true;
	}
	
	public void StartGuideOnlyForPos(GameObject target, Vector3 offset)
	{
		if(NewerGuidePanel.Instance == null)
		{
			DynamicPanelController.Instance.CreatePanel("NewerGuidePanel",CommonRoot.Instance.transform);
		}
		NewerGuidePanel.Instance.StartGuideOnlyForPos(target, offset);
		Islands.IslandsGestureDisabled = true;
	}
	
	public void StopGuide()
	{
		if(NewerGuidePanel.Instance == null)
		{
			DynamicPanelController.Instance.CreatePanel("NewerGuidePanel",CommonRoot.Instance.transform);
		}
		NewerGuidePanel.Instance.StopBeforeGuide();
	}
}
