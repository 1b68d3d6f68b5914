/// <summary>
///     Directory of a file on the storage server
/// </summary>
public enum DirType
{
    Config,
    UserData,
    Replays
}
