/*
 * Spawns projectiles from the ship's muzzle toward a target point, fitting each one with a
 * behavior chosen by its type id, and logs each launch so a replay can repeat it. OnInit must run
 * before Launch, since it caches the muzzle object and the multi-barrel rocket gun's spread radius
 * and shot count from the network config. In a live battle, Launch both fires and records. During
 * replay, FrameUpdate reads the recorded actions in time order and sends them back through Launch.
 * For the multi-barrel gun, it instead rebuilds the exact recorded spread.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;
using System.Diagnostics;
using System.Linq;


public class WarShipBehavior : FacilityBehavior
{
    /// <summary>
    /// Type ids mapped to Resources prefab paths; both Launch and the replay branch index this
    /// directly, so an id with no entry throws KeyNotFoundException.
    /// </summary>
    private static Dictionary<int, string> _bulletPaths = new Dictionary<int, string>() { { 3000001, "Prefabs/Bullet/BulletMissilePreb" }, { 3000002, "Prefabs/Bullet/BulletFlarePreb" }, { 3000003, "Prefabs/Bullet/BulletMedkitPreb" }, { 3000004, "Prefabs/Bullet/BulletShockBombPreb" }, { 3000005, "Prefabs/Bullet/BulletMultiBarrelRocketGun" }, {3000006,"Prefabs/Bullet/BulletSmokeBombPreb"}};

    private float _multiBarrelRocketGunRadius;
    private int _multiBarrelRocketGunShoots;
    private GameObject _muzzle;

    public override void OnInit()
    {
        base.OnInit();
        // Config radius is stored in hundredths, e.g. a ShootingRadius of 250 becomes 2.5 world
        // units on each side of the target.
        _multiBarrelRocketGunRadius = NetworkDataAcquisition.AttackToolsConfigs[3000005].ShootingRadius * 1.0f / 100.0f;
        _multiBarrelRocketGunShoots = NetworkDataAcquisition.AttackToolsConfigs[3000005].Shoots;
        // FindChild only searches direct children of the prefab root; every bullet, live or
        // replayed, spawns at this object's position.
        _muzzle = Controller.Prefab.transform.FindChild("Muzzle").gameObject;
    }

    public void Launch(Vector3 target, int type)
    {
        GameObject model = (GameObject)Resources.Load(WarShipBehavior._bulletPaths[type]);

        List<Vector3> multiBarrelRocketGundestination = new List<Vector3>();
        // The multi-barrel gun fires _multiBarrelRocketGunShoots rounds, each at its own random
        // point around the target, instead of one round at the target.
        if (type == 3000005)
        {
            for (int i = 0; i < _multiBarrelRocketGunShoots; i ++)
            {
                //生成随机坐标
                int tarx = BattleManager.Instance.RandomInt((int)(target.x - _multiBarrelRocketGunRadius), (int)(target.x + _multiBarrelRocketGunRadius),
                    "WarShipBehavior", 56, string.Empty);
                // Both bounds are cast to int, which truncates them, e.g. target.x 5.7 with radius
                // 2.5 gives bounds 3 (from 3.2) and 8 (from 8.2); y is kept from the target.
                int tarz = BattleManager.Instance.RandomInt((int)(target.z - _multiBarrelRocketGunRadius), (int)(target.z + _multiBarrelRocketGunRadius),
                    "WarShipBehavior", 57, string.Empty);
                Vector3 tar = new Vector3(tarx, target.y, tarz);
                // The rolled point is kept so the log stores the real destinations, not the
                // centre, and replay can skip the random rolls.
                multiBarrelRocketGundestination.Add(tar);
                GameObject bullet = (GameObject)Instantiate(model, _muzzle.transform.position, Quaternion.identity);
                // Parenting to the ship's parent rather than the ship keeps the bullet from
                // inheriting the ship's later movement; the layer is copied to the bullet and to
                // each child returned by getChildAll.
                bullet.transform.parent = gameObject.transform.parent;
                bullet.gameObject.layer = gameObject.layer;
                GameObject[] objs = GameObjectHelper.getChildAll(bullet);
                foreach (GameObject obj in objs)
                {
                    obj.gameObject.layer = gameObject.layer;
                    if (obj.name == "BulletMissile")
                    {
                        // Children named BulletMissile are reset to unit local scale after
                        // spawning.
                        obj.transform.localScale = new Vector3(1,1,1);
                    }
                }
                // Setup order matters: the behavior is added and initialized, given this ship as
                // parent and a delay, and only then told to fire.
                WarShipAidArmyBehavior bu = AddBulletBehavior(bullet.gameObject, type);
                bu.Initialize();
                bu.ParentBehavior = this;
                // Rounds are staggered by 0.3 per index, e.g. the fourth round (i = 3) waits 0.9
                // while the first leaves at once.
                bu.DelayTime = 0.3f * i;
                bu.Fire(tar, type);
            }
        }
        else
        {
            GameObject bullet = (GameObject)Instantiate(model, _muzzle.transform.position, Quaternion.identity);
            bullet.transform.parent = gameObject.transform.parent;
            bullet.gameObject.layer = gameObject.layer;
            // A single-shot bullet is turned to face the main camera before it fires.
            bullet.transform.LookAt(Camera.main.transform);
            GameObject[] objs = GameObjectHelper.getChildAll(bullet);
            foreach (GameObject obj in objs)
            {
                obj.gameObject.layer = gameObject.layer;
                if (obj.name == "BulletMissile")
                {
                    obj.transform.localScale = new Vector3(1, 1, 1);
                }
            }
            WarShipAidArmyBehavior bu = AddBulletBehavior(bullet.gameObject, type);
            bu.Initialize();
            bu.ParentBehavior = this;
            bu.Fire(target, type);
        }

        #region Record Process
        // Logging is skipped during replay, so actions replayed through Launch are not written a
        // second time; single-shot types log the target, the multi-barrel gun logs all rolled
        // destinations.
        if (!PublicData.IsReplay)
        {
            switch (type)
            {
                case 3000001:
                    PublicData.LogBattleFacilityProcess(ID, 1000015, ElementActionType.LaunchMissile, Helper.Vector3ToString(target));
                    break;
                case 3000003:
                    PublicData.LogBattleFacilityProcess(ID, 1000015, ElementActionType.LaunchMedikit, Helper.Vector3ToString(target));
                    break;
                case 3000002:
                    PublicData.LogBattleFacilityProcess(ID, 1000015, ElementActionType.LaunchGuideBullet, Helper.Vector3ToString(target));
                    break;
                case 3000004:
                    PublicData.LogBattleFacilityProcess(ID, 1000015, ElementActionType.LaunchStunGrenades, Helper.Vector3ToString(target));
                    break;
                case 3000005:
                    PublicData.LogBattleFacilityProcess(ID, 1000015, ElementActionType.LaunchMultiBarrelRocketGun, Vector3List2String(multiBarrelRocketGundestination));
                    break;
            }
        }
        #endregion
    }
    /// <summary>
    /// Maps a type id to the component to attach and returns it; 3000001 and 3000005 share
    /// WarShipMissileBehavior, and any id without a case gets the base WarShipAidArmyBehavior.
    /// </summary>
    private WarShipAidArmyBehavior AddBulletBehavior(GameObject obj, int type)
    {
        switch (type)
        {
            case 3000001:
                {
                    return obj.AddComponent<WarShipMissileBehavior>();
                }
            case 3000002:
                {
                    return obj.AddComponent<GuideBulletBehavior>();
                }
            case 3000003:
                {
                    return obj.AddComponent<MedikitBehavior>();
                }
            case 3000004:
                {
                    return obj.AddComponent<StunGrenadesBehavior>();
                }
            case 3000005:
                {
                    return obj.AddComponent<WarShipMissileBehavior>();
                }
            case 3000006:
                {
                    return obj.AddComponent<SmokeGrenadeBehavior>();
                }
            default:
                {
                    return obj.AddComponent<WarShipAidArmyBehavior>();
                }
        }
    }

    /// <summary>
    /// Replays recorded launches. Only the head of the action list is looked at, and it fires once
    /// PublicData.WarTime reaches its time. After it fires it is removed, so each frame handles at
    /// most one action.
    /// </summary>
    public override void FrameUpdate()
    {
        if (PublicData.IsReplay && ReplayProcessData != null && ReplayProcessData.Actions != null && ReplayProcessData.Actions.Count > 0)
        {
            if (PublicData.WarTime >= ReplayProcessData.Actions[0].time)
            {
                switch (ReplayProcessData.Actions[0].type)
                {
                    case ElementActionType.LaunchMissile:
                        {
                            Launch(Helper.Vector3FromString(ReplayProcessData.Actions[0].tag), 3000001);
                            ReplayProcessData.Actions.RemoveAt(0);
                            break;
                        }
                    case ElementActionType.LaunchMedikit:
                        {
                            Launch(Helper.Vector3FromString(ReplayProcessData.Actions[0].tag), 3000003);
                            ReplayProcessData.Actions.RemoveAt(0);
                            break;
                        }
                    case ElementActionType.LaunchGuideBullet:
                        {
                            Launch(Helper.Vector3FromString(ReplayProcessData.Actions[0].tag), 3000002);
                            ReplayProcessData.Actions.RemoveAt(0);
                            break;
                        }
                    case ElementActionType.LaunchStunGrenades:
                        {
                            Launch(Helper.Vector3FromString(ReplayProcessData.Actions[0].tag), 3000004);
                            ReplayProcessData.Actions.RemoveAt(0);
                            break;
                        }
                    // Rebuilds the volley from the stored destinations and the same 0.3 stagger
                    // without calling Launch, so no random numbers are drawn and the spread
                    // matches the live battle.
                    case ElementActionType.LaunchMultiBarrelRocketGun:
                        {
                            List<Vector3> destination= Vector3ListFromString(ReplayProcessData.Actions[0].tag);
                            GameObject model = (GameObject)Resources.Load(WarShipBehavior._bulletPaths[3000005]);
                            for (int i = 0; i < destination.Count; i ++)
                            {
                                GameObject bullet = (GameObject)Instantiate(model, _muzzle.transform.position, Quaternion.identity);
                                bullet.transform.parent = gameObject.transform.parent;
                                WarShipAidArmyBehavior bu = AddBulletBehavior(bullet, 3000005);
                                bu.Initialize();
                                bu.ParentBehavior = this;
                                bu.DelayTime = 0.3f * i;
                                bu.Fire(destination[i], 3000005);
                            }
                            ReplayProcessData.Actions.RemoveAt(0);
                            break;
                        }
                }
            }
        }
    }

    /// <summary>
    /// Writes each vector as "x,y,z;", e.g. (1,0,2) and (3,0,4) become "1,0,2;3,0,4;"; an empty
    /// list gives an empty string.
    /// </summary>
    private string Vector3List2String(List<Vector3> vectors)
    {
        StringBuilder sb=new StringBuilder();
        foreach (Vector3 v3 in vectors)
        {
            sb.Append(v3.x);
            sb.Append(",");
            sb.Append(v3.y);
            sb.Append(",");
            sb.Append(v3.z);
            sb.Append(";");
        }
        return sb.ToString();

    }
    private List<Vector3> Vector3ListFromString(string str)
    {
        List<Vector3> vectors=new List<Vector3>();
        // RemoveEmptyEntries drops the empty piece after the trailing semicolon, so "1,0,2;3,0,4;"
        // yields exactly two vectors and an empty string yields none.
        string[] buffs=str.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string s in buffs)
        {
            vectors.Add(Helper.Vector3FromString(s));
        }

        return vectors;
    }
}
