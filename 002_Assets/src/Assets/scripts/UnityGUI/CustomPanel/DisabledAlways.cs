/*
 * Holds the collider's enabled state at a stored flag, which is false until
 * SetColliderEnabled(true). It reapplies the flag in Awake, on every LateUpdate and on each call,
 * so the collider is reset late in any frame where something else changed it.
 */
using UnityEngine;

/// <summary>
/// 让按钮的碰撞体一直保持关闭（不能点击），直到 SetColliderEnabled(true) 放开
/// </summary>
public class DisabledAlways : MonoBehaviour
{
    private bool _colliderEnabled;

    void Awake()
    {
        ApplyCollider();
    }

    void LateUpdate()
    {
        ApplyCollider();
    }

    public void SetColliderEnabled(bool enabled)
    {
        _colliderEnabled = enabled;
        ApplyCollider();
    }

    private void ApplyCollider()
    {
        Collider buttonCollider = GetComponent<Collider>();
        if (buttonCollider != null)
        {
            buttonCollider.enabled = _colliderEnabled;
        }
    }
}
