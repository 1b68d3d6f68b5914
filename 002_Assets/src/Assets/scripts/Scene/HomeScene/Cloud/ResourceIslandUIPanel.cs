/*
 * Handles the back button on the island screen, sending the player either home to the HomeIslands
 * scene or out to the WorldMap2D scene. The choice rests on the landing type and the shared
 * GlobalContext.Current.IsIsland flag. Both routes set LoadingCloud.NextScene and then load the
 * LoadingCloud scene. The static Instance is set in Awake and cleared in Delete.
 */
using System;
using UnityEngine;

public class ResourceIslandUIPanel : PanelCommon
{
	public static ResourceIslandUIPanel Instance;

	public ResourceIslandUIPanel()
	{
	}

	void Awake()
	{
		Instance = this;
	}

	public override void Delete()
	{
		base.Delete();
		Instance = null;
	}

	public override void Init()
	{
	}

	public void OnBtnBackToWorld()
	{
		// Does nothing while an object named AchieveCanvas exists in the scene.
		if (GameObject.Find("AchieveCanvas") != null)
		{
			return;
		}
		if (Islands.CurrentLanding == LandingType.Detect && !AttackScene.IsVisitOtherUser)
		{
			NetworkDataAcquisition.LogonUserJson.Version++;
			Islands.CurrentLanding = LandingType.WorldMap;
		}
		// Visiting a player forces IsIsland false, so the else branch below sends the player to
		// the world map.
		if (Islands.CurrentLanding == LandingType.VisitPlayer)
		{
			GlobalContext.Current.IsIsland = false;
		}
		if (GlobalContext.Current.IsIsland)
		{
			GlobalContext.Current.LoadName = string.Empty;
			GlobalContext.Current.WorldMapCameraPosition = new Vector3(0.3f, 0.49f, -20f);
			iTween.MoveTo(Camera.main.gameObject, GlobalContext.Current.WorldMapCameraPosition, 1f);
			GlobalContext.LastSelectIsland = "Island_1";
			Camera.main.orthographicSize = 1f;
			Islands.CurrentLanding = LandingType.Home;
			GlobalContext.Current.IsIsland = false;
			if (AttackScene.IsVisitOtherUser)
			{
				AttackScene.IsVisitOtherUser = false;
			}
			Islands.IsLoad = false;
			LoadingCloud.NextScene = "HomeIslands";
			Application.LoadLevelAsync("LoadingCloud");
			if (GlobalContext.Current.ShowLeaderType == LeaderType.LeadBackIsland)
			{
				GlobalContext.Current.GoonLeader();
			}
		}
		else
		{
			GlobalContext.Current.InvadeIslands();
			GlobalContext.Current.IsIsland = true;
			GlobalContext.Current.LoadName = string.Empty;
			LoadingCloud.NextScene = "WorldMap2D";
			Islands.CurrentLanding = LandingType.WorldMap;
			Application.LoadLevelAsync("LoadingCloud");
		}
	}
}
