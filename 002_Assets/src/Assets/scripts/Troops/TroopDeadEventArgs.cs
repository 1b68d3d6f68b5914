/*
 * Event data that carries a troop's TroopProperties to event handlers.
 */
using System;

public class TroopDeadEventArgs : EventArgs
{
    public TroopDeadEventArgs(TroopProperties troopProperties)
    {
        this.TroopProperties = troopProperties;
    }

    public TroopProperties TroopProperties { get; set; }
}
