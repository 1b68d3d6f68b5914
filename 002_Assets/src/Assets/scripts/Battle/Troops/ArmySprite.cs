/*
 * Init instantiates the prefab mapped to Type as a child named Body, placed on the parent's
 * origin, and passes the type on to the prefab's ArmyAnimation. Type must be set before Init and
 * must be a key of armyPaths, otherwise the dictionary lookup throws. Calling Init again adds
 * another Body.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 部队的外观：按兵种实例化动画预制体（Animations/Armys/...）作为子物体
/// </summary>
public class ArmySprite : MonoBehaviour
{
    private static readonly Dictionary<int, string> armyPaths = new Dictionary<int, string>
    {
        { TypeManager.Infantry, "Animations/Armys/FootSoldier" },
        { TypeManager.Shield, "Animations/Armys/HeavyGunSoldier" },
        { TypeManager.Miss1, "Animations/Armys/RocketGunSoldier" },
        { TypeManager.Hammer, "Animations/Armys/AboriginesSoldier" },
        { TypeManager.Sherman, "Animations/Armys/TankSoldier" },
        { TypeManager.Medic, "Animations/Armys/MedicalSoldier" }
    };

    public int Type { get; set; }

    public ArmyAnimation ArmyAnimation { get; private set; }

    public void Init()
    {
        GameObject body = (GameObject)Instantiate(Resources.Load<GameObject>(armyPaths[Type]));
        body.name = "Body";
        body.transform.parent = transform;
        body.transform.localPosition = Vector3.zero;
        body.transform.localRotation = Quaternion.identity;
        body.transform.localScale = Vector3.one;

        // ArmyAnimation is taken from the instance's root object, not from its children.
        ArmyAnimation = body.GetComponent<ArmyAnimation>();
        ArmyAnimation.ArmyType = Type;
    }
}
