/// <summary>
/// Per-level figures for an attack tool: damage, research cost and time, Armory value, experience
/// gain and duration.
/// </summary>
public class AttackToolsLevel
{
    public AttackToolsLevel() { }

    public int Level { get; set; }

    public float Damage { get; set; }

    public int ResearchCost { get; set; }

    public int ResearchTime { get; set; }

    public int Armory { get; set; }

    public int XpGain { get; set; }

    public float Duration { get; set; }
}
