/*
 * Plain data: an active flag and a point or building target.
 */
using UnityEngine;

/// <summary>
/// 信号弹引导：部队前往的位置或建筑
/// </summary>
public class DeployGuideSkill
{
    public bool isActive;
    public bool isBuilding;
    public Vector3 pos;
    public FacilityBehavior building;
}
