namespace GameServer
{
    /// <summary>
    /// Outcome of a combat (an int on the wire). Win is the name some callers give to Success: one outcome, one value.
    /// </summary>
    public enum DDayCombatResult
    {
        Unknown = 0,
        Success = 1,
        Win = Success,
        Fail = 2,
        Terminate = 3
    }
}
