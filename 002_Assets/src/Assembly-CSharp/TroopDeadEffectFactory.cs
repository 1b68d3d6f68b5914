/*
 * Spawns the armydead prefab flat at zero height, facing the camera, unparented, and placed 10
 * units toward the camera from the given position.
 */
using System;
using UnityEngine;

public class TroopDeadEffectFactory : MonoBehaviour
{
	public static void ShowDeadEffect(Vector3 position)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Effects/armydead")) as GameObject;
		gameObject.transform.localScale = new Vector3(1f, 0f, 1f);
		gameObject.transform.LookAt(Camera.main.transform);
		gameObject.transform.parent = null;
		gameObject.transform.position = position - Camera.main.transform.forward * 10f;
		gameObject.SetActive(true);
	}
}
