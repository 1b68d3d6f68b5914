/// <summary>
/// One point of an exchange curve of VariableConfig.ExpressionTable: Amount of Name
/// ("Gold", "Wood", "Stone", "Iron", or "Time" in seconds) costs Diamonds.
/// </summary>
public class ExpressionItem
{
    public string Name { get; set; }

    public int Amount { get; set; }

    public int Diamonds { get; set; }
}
