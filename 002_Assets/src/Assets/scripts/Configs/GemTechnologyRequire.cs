/// <summary>
/// Pairs a gem id with how many of that gem are needed.
/// </summary>
public class GemTechnologyRequire
{
    public int GemId;
    public int Count;
}
