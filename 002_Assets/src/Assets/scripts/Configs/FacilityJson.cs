/*
 * Field-only record of one placed facility: id, type, level, position, upgrade state and collect
 * time.
 */
using System;

public class FacilityJson
{
    public string Id;

    public int Type;

    public int Level;

    public Point Position;

    public int BeginUpgradeTime;

    public bool IsBuilding;

    public bool IsUpgrading;

    public int LastCollectTime;
}
