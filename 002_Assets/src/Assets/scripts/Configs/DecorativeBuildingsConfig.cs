/// <summary>
/// Holds hit points and a prefab name, with no per-level table.
/// </summary>
public class DecorativeBuildingsConfig
{
    public float HitPoints { get; set; }

    public string Prefab { get; set; }
}
