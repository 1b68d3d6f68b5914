using UnityEngine;

/// <summary>
/// 建筑周围的攻击位
/// </summary>
public class Slot
{
    public Vector2 slot;
    public bool isStand;
    public GameObject finder;
}
