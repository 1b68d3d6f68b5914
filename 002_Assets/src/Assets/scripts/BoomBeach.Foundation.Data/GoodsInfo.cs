/// <summary>
/// 登录前完成的购买，保存为 "BuyDiamond"，登录后兑现
/// </summary>
public class GoodsInfo
{
    /// <summary>
    /// Kept until login so that the purchase can be redeemed then.
    /// </summary>
    public string ProductId { get; set; }

    public int Count { get; set; }

    public string Payment { get; set; }
}
