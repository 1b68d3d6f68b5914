/*
 * Holds ten independent settable boolean flags; the empty constructor leaves each one false, and
 * nothing here ties them together or enforces an order for setting them.
 */
using UnityEngine;

public class LeaderInfo
{
    public LeaderInfo()
    {
    }
    public bool FirtLogin { get; set; }
    public bool BuildTower { get; set; }

    public bool BuildArmy { get; set; }

    public bool BuildShip { get; set; }

    public bool LoadArmy { get; set; }

    public bool LeadWar { get; set; }

    public bool LeadInWar { get; set; }

    public bool LeadFinishWar { get; set; }

    public bool LeadBackIsland { get; set; }

    public bool FinishNewer { get; set; }
}
