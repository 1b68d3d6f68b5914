/*
 * Drives the world HUD panel: a toggle that flips between the home islands and the world map, an
 * Escape shortcut to it, and a badge counting new log entries. Awake publishes the static Instance
 * and Delete clears it; both scene changes load the LoadingCloud scene after setting
 * LoadingCloud.NextScene.
 */
using System;
using UnityEngine;
using System.Linq;

public class WorldUIPanel : PanelCommon
{

    public static WorldUIPanel Instance;

    public UILabel EventsLog;

    public GameObject BtnClose;

		public GameObject BtnMap;
		public GameObject MapArrow;
		public UISprite mapSprite;
		public UILabel mapNews;

    void Awake()
    {
        Instance = this;
        SetClose(false);
    }

    void Update()
    {
        // Escape acts only when currentLeader is Invalid, FinishNewer is set and no AFK canvas
        // exists; it closes an open Diamond or Farmer shop pane first, one per press, and
        // otherwise toggles the map.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (GlobalContext.Current.currentLeader == LeaderType.Invalid &&
                NetworkDataAcquisition.LogonUserJson.UserBase.LeaderInfo.FinishNewer &&
                GameObject.Find("AFKCanvas") == null)
            {
                if (WorldMapShopPanel.Instance != null)
                {
                    if (WorldMapShopPanel.Instance.Diamond.activeSelf)
                    {
                        WorldMapShopPanel.Instance.Diamond.SetActive(false);
                        return;
                    }

                    if (WorldMapShopPanel.Instance.Farmer.activeSelf)
                    {
                        WorldMapShopPanel.Instance.Farmer.SetActive(false);
                        return;
                    }
                }

                OnBtnMap();
            }
        }
    }

    public override void Delete()
    {
        base.Delete();

        Instance = null;
    }

    public void Load()
    {
        MapArrow.SetActive(false);
    }

    public void OnEventsLog()
    {
        // The log panel is created on demand, then both log and map panels are cleared before
        // showing events.
        if (WorldLogPanel.Instance == null)
        {
            DynamicPanelController.Instance.CreatePanel("WorldLogPanel", CommonRoot.Instance.transform);
        }

        if (WorldLogPanel.Instance != null)
        {
            WorldLogPanel.Instance.ClearUI();
        }

        if (WorldMapUIPanel.Instance != null)
        {
            WorldMapUIPanel.Instance.ClearUI();
        }

        WorldLogPanel.Instance.OnEventsLog();
    }

    public void OnBtnMap()
    {
        // Does nothing while an achievement canvas is open.
        if(GameObject.Find("AchieveCanvas")!=null)
        {
            return;
        }
        // Leaving a detect landing, unless visiting another user, bumps the user data Version and
        // marks the landing WorldMap.
        if (Islands.CurrentLanding == LandingType.Detect && !AttackScene.IsVisitOtherUser)
        {
            NetworkDataAcquisition.LogonUserJson.Version++;
            Islands.CurrentLanding = LandingType.WorldMap;
        }
        // A player visit forces IsIsland false, so the else branch below sends the view to the
        // world map.
        if (Islands.CurrentLanding == LandingType.VisitPlayer)
        {
            GlobalContext.Current.IsIsland = false;
        }

        // With IsIsland set, the code returns home: it clears load state, sets the Home landing
        // and queues HomeIslands, flipping IsIsland back to false.
        if (GlobalContext.Current.IsIsland)
        {
            GlobalContext.Current.LoadName = string.Empty;
            GlobalContext.LastSelectIsland = "Island_1";
            Islands.CurrentLanding = LandingType.Home;
            GlobalContext.Current.IsIsland = false;

            if (AttackScene.IsVisitOtherUser)
            {
                AttackScene.IsVisitOtherUser = false;
            }

            Islands.IsLoad = false;
            LoadingCloud.NextScene = "HomeIslands";
            Application.LoadLevelAsync("LoadingCloud");
            // A leader guide waiting for the return home is continued after the load starts.
            if(GlobalContext.Current.ShowLeaderType==LeaderType.LeadBackIsland)
            {
                GlobalContext.Current.GoonLeader();
            }
        }
        else
        {
            GlobalContext.Current.IsIsland = true;
            GlobalContext.Current.LoadName = string.Empty;
            LoadingCloud.NextScene = "WorldMap2D";
            Islands.CurrentLanding = LandingType.WorldMap;
            Application.LoadLevelAsync("LoadingCloud");
        }
    }

    public void CheckNewMessage()
    {
        if(NetworkDataAcquisition.LogonUserJson == null ||
            NetworkDataAcquisition.LogonUserJson.UserBase == null ||
            NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox == null)
        {
            return;
        }
        if(EventsLog == null)
        {
            return;
        }

        // Counts entries flagged isNew; zero hides the badge instead of showing 0.
        var newCount = NetworkDataAcquisition.LogonUserJson.UserBase.ActiveLogBox.Where(a => a.isNew).ToList().Count;
        if(newCount > 0)
        {
            EventsLog.text = newCount.ToString();
            EventsLog.gameObject.SetActive(true);
        }
        else
        {
            EventsLog.gameObject.SetActive(false);
        }
    }

    public void SetClose(bool tag)
    {
        BtnClose.SetActive(tag);
    }

    public void NewerGuideBackHome()
    {
        MapArrow.SetActive(true);
        BtnMap.GetComponent<DisabledAlways>().SetColliderEnabled(true);
    }
}
