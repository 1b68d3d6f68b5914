/// <summary>
/// Sizes of crystal fragments, smallest first (the offset within a kind in UserFaneConfig.CrystalFragments).
/// </summary>
public enum FragmentSize
{
    Fragment = 0,
    Shard = 1,
    Crystal = 2
}
