/*
 * Fills a shop tile for a diamond product from a GoodsModel and forwards a purchase of that
 * product to the global context. SetInfo stores the product id, picks an icon from AllSpriteList
 * by that id, and writes the count, name and price texts. Checkout later reuses the stored id, so
 * SetInfo must run first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DiamondBoardController : MonoBehaviour {
    /// <summary>
    /// Set by SetInfo and read by Checkout; it stays null until SetInfo has run.
    /// </summary>
    string _productId;

    /// <summary>
    /// Needs at least six entries for any id the switch matches; index 5 serves both 1228 and 1229.
    /// </summary>
    public List<Sprite> AllSpriteList = new List<Sprite>();
    public Image Icon;
    public Text Count;
    public Text Name;
    public Text Price;
    public Text Haved;

    public void SetInfo(GoodsModel goodsModel) {
        _productId = goodsModel.ProductId;
        string count = goodsModel.Count.ToString();
        string name = DDayLocalization.GetString(goodsModel.Name);
        // Each diamond tier is matched by four ids, two numeric and two named. An id matching no
        // case leaves Icon's current sprite unchanged.
        switch (_productId) {
            case "1223":
            case "dday_500_diamonds":
            case "1305":
            case "herowar_500_diamonds":
                Icon.sprite = AllSpriteList[0];
                break;
            case "1224":
            case "dday_1200_diamonds":
            case "1306":
            case "herowar_1200_diamonds":
                Icon.sprite = AllSpriteList[1];
                break;
            case "1225":
            case "dday_2500_diamonds":
            case "1307":
            case "herowar_2500_diamonds":
                Icon.sprite = AllSpriteList[2];
                break;
            case "1226":
            case "dday_6500_diamonds":
            case "1308":
            case "herowar_6500_diamonds":
                Icon.sprite = AllSpriteList[3];
                break;
            case "1227":
            case "dday_14000_diamonds":
            case "1309":
            case "herowar_14000_diamonds":
                Icon.sprite = AllSpriteList[4];
                break;
            // For these two ids, the localized fixed strings replace the model's count and name.
            case "1228":
                Icon.sprite = AllSpriteList[5];
                count = DDayLocalization.GetString("Engineer");
                name = DDayLocalization.GetString("Upgrades simultaneously");
                break;
            case "1229":
                Icon.sprite = AllSpriteList[5];
                count = DDayLocalization.GetString("Engineer");
                name = DDayLocalization.GetString("Upgrades simultaneously");
                break;
        }
        Count.text = count;
        Name.text = name;
        Price.text = DDayLocalization.GetString(goodsModel.Price);
    }

    public void Checkout() {
        GlobalContext.Current.OnCheckout(_productId, null);
    }
}
