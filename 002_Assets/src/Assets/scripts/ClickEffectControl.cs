/*
 * Spawns copies of the Model template under this transform. Each copy flies from the local origin
 * along a given direction at its own random speed, and Update destroys it once it is more than
 * 0.15 units from the origin.
 */
using UnityEngine;
using System.Collections.Generic;

public class ClickEffectControl : MonoBehaviour
{
    public GameObject Model;
    Dictionary<GameObject, float> _moveSpeed = new Dictionary<GameObject, float>();
    Dictionary<GameObject, Vector3> _moveDirections = new Dictionary<GameObject, Vector3>();
    void Update()
    {
        if (_moveSpeed.Count > 0)
        {
            // Loops over a copy of the keys because entries are removed from both dictionaries
            // inside the loop.
            foreach (var key in new List<GameObject>(_moveSpeed.Keys))
            {
                key.transform.localPosition += _moveDirections[key] * _moveSpeed[key] * Time.deltaTime;
                if (Vector3.Distance(key.transform.localPosition, Vector3.zero) > 0.15f)
                {
                    DestroyImmediate(key);
                    this._moveSpeed.Remove(key);
                    _moveDirections.Remove(key);
                }
            }
        }

    }

    internal void AddMoveObject(Vector3 direction)
    {
        var moveObject = Instantiate(Model) as GameObject;
        // Speed is drawn between 1 and 3 units per second. The direction is used as given, so its
        // length also scales how fast the copy moves.
        _moveSpeed.Add(moveObject, Random.Range(1.0f, 3f));
        _moveDirections.Add(moveObject, direction);
        moveObject.transform.parent = transform;
        moveObject.transform.localRotation = Quaternion.identity;
        moveObject.transform.localPosition = Vector3.zero;
        moveObject.transform.localScale = Helper.GetRandomVector3();
        moveObject.gameObject.SetActive(true);
    }
}
