/*
 * On start, hides the LevelBG, Username and ButtonMedal children when the current landing is
 * Detect or VisitPlayer, and leaves them as they are for any other landing; each child must exist.
 */
using UnityEngine;

public class MenuHide : MonoBehaviour {

	// Use this for initialization
	void Start () {
        if (Islands.CurrentLanding == LandingType.Detect || Islands.CurrentLanding == LandingType.VisitPlayer)
        {
            this.gameObject.transform.Find("LevelBG").gameObject.SetActive(false);
            this.gameObject.transform.Find("Username").gameObject.SetActive(false);
            this.gameObject.transform.Find("ButtonMedal").gameObject.SetActive(false);
        }
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
