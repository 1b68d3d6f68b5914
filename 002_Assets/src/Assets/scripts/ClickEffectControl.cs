using UnityEngine;
using System.Collections.Generic;

public class ClickEffectControl : MonoBehaviour
{
    public GameObject Model;
    Dictionary<GameObject, float> _moveSpeed = new Dictionary<GameObject, float>();
    Vector3 _moveDirection;
    void Update()
    {
        if (_moveSpeed.Count > 0)
        {
            GameObject key = null;
            foreach (var item in _moveSpeed.Keys)
            {
                key = item;
                item.transform.localPosition += _moveDirection * _moveSpeed[key] * Time.deltaTime;
                break;
            }
            if (Vector3.Distance(key.transform.localPosition, Vector3.zero) > 0.15f)
            {
                DestroyImmediate(key);
                this._moveSpeed.Remove(key);
            }
        }

    }

    internal void AddMoveObject(Vector3 direction)
    {
        _moveDirection = direction;
        var moveObject = Instantiate(Model) as GameObject;
        _moveSpeed.Add(moveObject, Random.Range(1.0f, 3f));
        moveObject.transform.parent = transform;
        moveObject.transform.localRotation = Quaternion.identity;
        moveObject.transform.localPosition = Vector3.zero;
        moveObject.transform.localScale = Helper.GetRandomVector3();
        moveObject.gameObject.SetActive(true);
    }
}
