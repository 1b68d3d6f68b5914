/// <summary>
/// One entry with id, step, level and name, plus reward amounts in four resources and a details
/// string.
/// </summary>
public class DoctorConfig
{
    public int Id { get; set; }

    public int Step { get; set; }

    public int Level { get; set; }

    public string Name { get; set; }

    public int RewardGold { get; set; }
    public int RewardStone { get; set; }
    public int RewardWood { get; set; }
    public int RewardIron { get; set; }
    public string Details { get; set; }
}
