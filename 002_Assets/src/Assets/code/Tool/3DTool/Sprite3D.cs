/*
 * Creates a troop object named with a random GUID and attaches it under a parent. It then adds
 * ArmySprite, sets Type before calling Init, and adds and initialises GridTransform last.
 */
using UnityEngine;


public class Sprite3DFactory
{
    public static ArmySprite CreateArmySprite(GameObject parent, int type)
    {
        GameObject troopObject = new GameObject();
        troopObject.name = System.Guid.NewGuid().ToString();

        // A null parent falls back to the scene object TroopRoot, then to BuildingLayer.
        if (parent == null)
        {
            parent = GameObject.Find("TroopRoot");
        }

        if (parent == null)
        {
            parent = GameObject.Find("BuildingLayer");
        }

        troopObject.transform.parent = parent.transform;

        ArmySprite armySprite = troopObject.AddComponent<ArmySprite>();
        armySprite.Type = type;
        armySprite.Init();

        GridTransform gridTransform = troopObject.AddComponent<GridTransform>();
        gridTransform.Init();

        return armySprite;
    }
}
