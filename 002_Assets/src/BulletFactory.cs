/*
 * Spawns bullets for a troop type. It loads the prefab path mapped to the type from Resources and
 * places the copy at the parent's position under the bullet root. Every child gets the parent's
 * layer, and a behavior component is chosen by type.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BulletFactory : MonoBehaviour
{
    public static BulletFactory Instance;

    private readonly Dictionary<int, string> bulletPaths;

    /// <summary>
    /// The map is filled in the constructor, so it exists before Start. A type missing from it
    /// makes CreateBullet throw KeyNotFoundException.
    /// </summary>
    public BulletFactory()
    {
        bulletPaths = new Dictionary<int, string>()
        {
            {2000001, "Prefabs/Bullet/Bullet"},
            {2000002, "Prefabs/Bullet/Bullet"},
            {2000003, "Prefabs/Bullet/BulletMortar"},
            {2000004, "Prefabs/Bullet/Bullet"},
            {2000005, "Prefabs/Bullet/BulletMortar"},
            {2000006, "Prefabs/Bullet/Bullet"},
        };
    }

    void Start()
    {
        // Instance is assigned in Start rather than Awake, so code running in another object's
        // Awake can still see null.
        Instance = this;
    }

    public ArmyBulletBehavior CreateBullet(Transform parent, int type)
    {
        var bulletObj = Instantiate(Resources.Load(bulletPaths[type]), parent.position, Quaternion.identity) as GameObject;
        // add to root
        bulletObj.transform.parent = SpecialGameObjects.Instance.bulletRoot.transform;

        // set layer
        var objs = GameObjectHelper.getChildAll(bulletObj);
        for (int i = 0; i < objs.Count(); i++)
        {
            // Every child gets the shooter's layer, so layer-based culling and collision treat the
            // bullet like its shooter.
            objs[i].gameObject.layer = parent.gameObject.layer;
        }

        var bullet = AddBulletBehavior(bulletObj, type);
        return bullet;
    }

    private ArmyBulletBehavior AddBulletBehavior(GameObject obj, int type)
    {
        // 2000004 has a prefab path but no case here, so it falls to the plain ArmyBulletBehavior,
        // as does any other type.
        switch (type)
        {
            case 2000001:
            case 2000002:
                return obj.AddComponent<ShieldBulletBehavior>();
            case 2000003:
            case 2000005:
                return obj.AddComponent<ShermanBulletBehavior>();
            case 2000006:
                return obj.AddComponent<MedicBulletBehavior>();
            default:
                return obj.AddComponent<ArmyBulletBehavior>();
        }
    }
}
