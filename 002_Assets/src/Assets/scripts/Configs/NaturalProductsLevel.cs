/// <summary>
/// Per-level gold cost, wood and stone gained, the required headquarters level, and a prefab name.
/// </summary>
public class NaturalProductLevel
{
    public int Level { get; set; }

    public int GoldCost { get; set; }

    public int GainedWood { get; set; }

    public int GainedStone { get; set; }

    public int Headquarters { get; set; }

    public string Prefab { get; set; }
}
