/// <summary>
/// Shared settings for one troop kind, with one TroopLevel entry per level in Levels.
/// </summary>
public class TroopsConfig
{
    public int UnitSize { get; set; }

    public int TrainingTime { get; set; }

    public float MovementSpeed { get; set; }

    public float AttackRange { get; set; }

    public float AttackSpeed { get; set; }

    public int Headquarters { get; set; }

    public TroopLevel[] Levels { get; set; }
}
