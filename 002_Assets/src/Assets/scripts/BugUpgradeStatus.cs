/// <summary>
/// What the progress bar over a building shows: construction, upgrade, troops or research, sculpting.
/// </summary>
public enum BugUpgradeStatus
{
    /// <summary>
    /// Values start at 1, so a default of 0 matches none of them.
    /// </summary>
    Fix = 1,
    Upgrade = 2,
    Pinned = 3,
    HandedUp = 4
}
