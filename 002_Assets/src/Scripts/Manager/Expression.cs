using System;
using System.Linq;

/// <summary>
/// What missing resources and remaining time cost in diamonds, from VariableConfig.ExpressionTable.
/// Each kind's curve runs through its points, starting at 0 -> 0: linear between two points, continued
/// past the last point with the last slope, rounded up to whole diamonds.
/// </summary>
public static class Expression
{
    public static int GoldExchangeDiamonds(int gold)
    {
        return Exchange("Gold", gold);
    }

    public static int WoodExchangeDiamonds(int wood)
    {
        return Exchange("Wood", wood);
    }

    public static int StoneExchangeDiamonds(int stone)
    {
        return Exchange("Stone", stone);
    }

    public static int IronExchangeDiamonds(int iron)
    {
        return Exchange("Iron", iron);
    }

    public static int TimeExchangeDiamonds(int seconds)
    {
        return Exchange("Time", seconds);
    }

    private static int Exchange(string name, int amount)
    {
        if (amount <= 0)
        {
            return 0;
        }
        var points = NetworkDataAcquisition.VariableConfigs.ExpressionTable
            .Where(item => item.Name == name && item.Amount > 0)
            .OrderBy(item => item.Amount)
            .ToList();
        if (points.Count == 0)
        {
            throw new InvalidOperationException("VariableConfig.ExpressionTable has no " + name + " points");
        }
        double fromAmount = 0, fromDiamonds = 0;
        double toAmount = 0, toDiamonds = 0;
        foreach (var point in points)
        {
            fromAmount = toAmount;
            fromDiamonds = toDiamonds;
            toAmount = point.Amount;
            toDiamonds = point.Diamonds;
            if (amount <= toAmount)
            {
                break;
            }
        }
        double diamonds = fromDiamonds + (amount - fromAmount) * (toDiamonds - fromDiamonds) / (toAmount - fromAmount);
        return (int)Math.Ceiling(diamonds);
    }
}
