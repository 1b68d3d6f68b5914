/*
 * Records one purchase: when it happened, which product identifier was bought, and a diamond
 * count.
 */
using System;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	// BuyGoodsRecord
	public class BuyGoodsRecord
	{
		// Properties
        public DateTime PurchaseTime { get; set; }
        public string ProductId { get; set; }
        public int Diamonds { get; set; }
	}
}
