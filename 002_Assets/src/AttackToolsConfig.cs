/// <summary>
/// Plain settings holder for an attack tool: damage and shooting radii, shot count, energy costs, a
/// Headquarters value and per-level data.
/// </summary>
public class AttackToolsConfig
{
    public AttackToolsConfig() { }

    public float DamageRadius { get; set; }

    public float DamageTroopsRadius { get; set; }

    public float ShootingRadius { get; set; }

    public int Shoots { get; set; }

    public int EnergyCost { get; set; }

    public int EnergyCostAdd { get; set; }

    public int Headquarters { get; set; }

    public AttackToolsLevel[] Levels { get; set; }
}
