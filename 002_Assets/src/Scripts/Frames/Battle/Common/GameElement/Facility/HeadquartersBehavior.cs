/*
 * Headquarters building that adds fire and smoke effects, each spawned once when the base Hurt
 * reports HP at or below a fifth. It destroys both after the base death handling. It also has a
 * coroutine that spawns four short-lived effects around the building.
 */
using UnityEngine;
using System.Collections;

public class HeadquartersFacilityBehavior : FacilityBehavior
{
    private GameObject _fireeffect;
    private GameObject _smokeeffect;
    /// <summary>
    /// The null check keeps repeated low-HP hits from spawning extra fire effects; the effect is
    /// placed 5 units toward the camera.
    /// </summary>
    public override void Fire()
    {
        if (_fireeffect == null)
        {
            _fireeffect = (GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Effects/Building/jidihouyan"),
            mTransform.position + Helper.GetTwoPositionDirection(Camera.main.transform.position, mTransform.position) * -5, Quaternion.identity)) as GameObject;
        }
    }

    public override void Smoke()
    {
        if (_smokeeffect == null)
        {
            _smokeeffect = (GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Effects/Building/jidiyan"),
            mTransform.position + Helper.GetTwoPositionDirection(Camera.main.transform.position, mTransform.position) * -5, Quaternion.identity)) as GameObject;
        }
    }

    /// <summary>
    /// Runs the shared death handling first, then removes the two effects, which are not parented
    /// to the building.
    /// </summary>
    public override void Dead()
    {
        base.Dead();
        GameObject.Destroy(_fireeffect);
        GameObject.Destroy(_smokeeffect);
    }

    /// <summary>
    /// After 0.3 seconds, spawns four effects at random x/z offsets of up to 10 units, each
    /// destroyed after 2 seconds.
    /// </summary>
    IEnumerator FreeIsland()
    {
        yield return new WaitForSeconds(0.3f);
        for (int i = 0; i < 4; i++)
        {
            var _fireEffect = (GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Effects/shengliyanhua"),
                mTransform.position + new Vector3(UnityEngine.Random.value, 0, UnityEngine.Random.value) * 10
                    + Helper.GetTwoPositionDirection(Camera.main.transform.position, mTransform.position) * -5, Quaternion.identity)) as GameObject;
            GameObject.Destroy(_fireEffect, 2);
        }
    }
}
