/// <summary>
/// What a statue boosts. The kinds TypeManager numbers (ProductionGold ... DarkResourceBonus) keep its
/// numbers; the two it lacks follow them.
/// </summary>
public enum StatueType
{
    ProductionGold = TypeManager.ProductionGold,
    ProductionWood = TypeManager.ProductionWood,
    ProductionStone = TypeManager.ProductionStone,
    ProductionIron = TypeManager.ProductionIron,
    DefenceHP = TypeManager.DefenceHP,
    DefenceAttack = TypeManager.DefenceAttack,
    AtkHP = TypeManager.AtkHP,
    AtkDPS = TypeManager.AtkDPS,
    DarkWarshipEnergy = TypeManager.DarkWarshipEnergy,
    DarkResourceBonus = TypeManager.DarkResourceBonus,
    ProductionAllResource = 5000011,
    DarkCrystalProbability = 5000012
}
