/// <summary>
/// Kinds of rewards (daily VP rewards, resources flying to the HUD). The gems carry their gem ids
/// (TypeManager.RubyGem1 ...), the index of GemstoneInfos.
/// </summary>
public enum AwardsType
{
    Diamonds = 0,
    Gold = 1,
    Wood = 2,
    Stone = 3,
    Iron = 4,
    Exp = 5,
    RubyGem1 = TypeManager.RubyGem1,
    SapphireGem1 = TypeManager.SapphireGem1,
    EemeraldGem1 = TypeManager.EemeraldGem1,
    TopazGem1 = TypeManager.TopazGem1,
    FraiarGem1 = TypeManager.FraiarGem1
}
