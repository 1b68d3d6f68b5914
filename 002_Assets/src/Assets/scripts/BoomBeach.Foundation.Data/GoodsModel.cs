/// <summary>
/// 商店商品（钻石、工人）
/// </summary>
public class GoodsModel
{
    public string ProductId { get; set; }

    public string Name { get; set; }

    public int Count { get; set; }

    /// <summary>
    /// The price is kept as display text, not as a number.
    /// </summary>
    public string Price { get; set; }
}
