/// <summary>
/// The four kinds of crystal fragments, in the order of UserFaneConfig.CrystalFragments
/// (index = kind * 3 + FragmentSize). The statue code names them 金 木 水 火, the battle code Life Ice Magma Dark.
/// </summary>
public enum FragmentType
{
    Life = 0,
    Ice = 1,
    Magma = 2,
    Dark = 3,
    金 = Life,
    木 = Ice,
    水 = Magma,
    火 = Dark
}
