/*
 * Keeps a global handle to the upgrade bar canvas; once Init runs, it indexes the sprites by name
 * and renders the canvas through the camera on the scene object named "Camera".
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class BuildingUpgradeBarController : MonoBehaviour
{
	public static BuildingUpgradeBarController Instance;
	public List<Sprite> spriteList = new List<Sprite>();
	public Dictionary<string, Sprite> spriteInfo;
	public Canvas canvas;

	void Awake()
	{
		Instance = this;
	}

	public void Init()
	{
		spriteInfo = new Dictionary<string, Sprite>();
		for (int i = 0; i < spriteList.Count; i++)
		{
			// Sprite names become keys, so two sprites with the same name make Add throw.
			spriteInfo.Add(spriteList[i].name, spriteList[i]);
		}
		canvas = gameObject.GetComponent<Canvas>();
		canvas.renderMode = RenderMode.ScreenSpaceCamera;
		canvas.worldCamera = GameObject.Find("Camera").GetComponent<Camera>();
	}
}
