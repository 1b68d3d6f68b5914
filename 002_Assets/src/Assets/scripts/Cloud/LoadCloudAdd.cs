using UnityEngine;
using UnityEngine.UI;

public class LoadCloudAdd : MonoBehaviour {

	// Use this for initialization
	public GameObject lc;
	void Start () {
		lc = (GameObject)Instantiate(Resources.Load("Prefabs/Cloud/Canvas"));
	}
	
	// Update is called once per frame
	void Update () {
	}
}
