/*
 * Shows achievements in a scrollable grid. Init sets the localized title, builds one card for each
 * achievement config, and shows the panel. Load does not rebuild anything: it only refreshes the
 * cards kept in achievementList and shows the panel. Instance is set in Awake and cleared in
 * Delete.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;

public class AchievementPanel : PanelCommon {
       
    public static AchievementPanel Instance;
    public UILabel NameLabel;
    public GameObject ScrollView;
	public GameObject Grid;
	public GameObject Prefab;
	/// <summary>
	/// Holds the cards built by CreateAchieveListFromJson so that Refresh can update them in place.
	/// </summary>
	private List<AchievementCard> achievementList=new List<AchievementCard>();

    void Awake()
    {
        Instance = this;
    }

    public override void Delete ()
    {
        base.Delete ();
        Instance = null;
    }

    public override void Show ()
    {
        base.Show ();
    }

    public override void Hide ()
    {
        base.Hide ();
    }
    
    public override void OnClose()
    {
        Islands.IslandsGestureDisabled = false;        
        Hide();
    }
    
    public override void Init()
    {
        base.Init ();
        NameLabel.text = DDayLocalization.GetString("ACHIEVEMENTS");
		CreateAchieveListFromJson ();
        Show();
    }

    public void Load()
    {       
		// If Init has not run yet, the list is empty and nothing is refreshed.
		Refresh ();
        Show();
    }

	public void Refresh(){

		if (achievementList != null) {
			foreach (AchievementCard pa in achievementList) {
				pa.Refresh ();
			}
		}
	}

	private void CreateAchieveListFromJson(){
        int i = 0;
        // Empties the list before the new cards are added.
        achievementList.Clear ();
        // When the configs are null, no cards are built and the grid is not repositioned.
        if (NetworkDataAcquisition.AchievementsConfigs != null)
        {
            foreach (var key in NetworkDataAcquisition.AchievementsConfigs)
            {
                // The entry keyed "Achievement14" gets no card.
                if (key.Key == "Achievement14")
                    continue;    
                
			    GameObject go = (GameObject)GameObject.Instantiate (Prefab);
			    go.transform.name = key.Value.Name;
			    go.transform.parent = Grid.transform;
			    // Resets the local position and scale so that only the grid decides where the card
			    // goes.
			    go.transform.localPosition = new Vector3 (0, 0, 0);
			    go.transform.localScale = new Vector3 (1, 1, 1);
			    // Links the card's drag to the scroll view, so dragging a card scrolls the list.
			    go.GetComponent<UIDragScrollView> ().scrollView = ScrollView.GetComponent<UIScrollView> ();
			    AchievementCard equip = go.GetComponent<AchievementCard> ();
                equip.Load(key.Value);
			    achievementList.Add (equip);
			    i++;
		    }
		    // Runs once after all the cards are added and lays them out in the grid.
		    Grid.GetComponent<UIGrid> ().Reposition ();

		}
    }
}
