/*
 * Publishes the most recent instance and, in Awake, looks up three scene roots by name.
 * GameObject.Find gives null when no active object has that name.
 */
using UnityEngine;

public class SpecialGameObjects : MonoBehaviour {
    public static SpecialGameObjects Instance;

    public GameObject buildingRoot;
    public GameObject troopRoot;
    public GameObject bulletRoot;

    private void Awake() {
        Instance = this;
        buildingRoot = GameObject.Find("BuildingLayer");
        troopRoot = GameObject.Find("TroopRoot");
        bulletRoot = GameObject.Find("BulletRoot");
    }
}
