using UnityEngine;

/// <summary>
/// 拖动镜头的一次采样
/// </summary>
public class MoveData
{
    /// <summary>
    /// A plain data holder. Its fields default to zero and are not validated.
    /// </summary>
    public Vector3 delta;
    public float deltaTime;
    public float time;
}
