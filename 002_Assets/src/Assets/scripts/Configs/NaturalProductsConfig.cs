/// <summary>
/// Wraps the per-level table of NaturalProductLevel entries.
/// </summary>
public class NaturalProductsConfig
{
    public NaturalProductLevel[] Levels { get; set; }
}
