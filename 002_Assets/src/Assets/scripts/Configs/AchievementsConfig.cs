/// <summary>
/// One achievement's config: a type, plus a target count, a description and a reward for each of
/// levels 1 to 3.
/// </summary>
public class AchievementsConfig
{
    public string Name { get; set; }

    public AchieveType Level1Type { get; set; }

    public int Level1Count { get; set; }
    public int Level2Count { get; set; }
    public int Level3Count { get; set; }

    public string Level1Des { get; set; }
    public string Level2Des { get; set; }
    public string Level3Des { get; set; }

    public int Reward1 { get; set; }
    public int Reward2 { get; set; }
    public int Reward3 { get; set; }
}
