/// <summary>
/// Holds an expression table and per-level entries pairing required experience with attack cost.
/// </summary>
public class VariableConfig
{    
    public ExpressionItem[] ExpressionTable { get; set; }

    public ExpLevel[] ExpLevels { get; set; }
}

public class ExpLevel
{    
    //升级到当前等级所需的经验
    public int Exp { get; set; }
    //进攻所需的金币
    public int AttackCost { get; set; }
}
