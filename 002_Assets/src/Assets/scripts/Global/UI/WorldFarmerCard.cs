/*
 * A shop card that shows either a worker bought with diamonds or a diamond pack. Load stores the
 * goods and counts and fills the labels through Refresh. OnBtnBuy sends a diamond pack to the
 * checkout, or closes the shop and asks to confirm a worker, whose price depends on the current
 * worker count.
 */
using System;
using UnityEngine;

/// <summary>
/// 商店卡片：工人（用钻石买）或钻石（通过商店付费）
/// </summary>
public class WorldFarmerCard : MonoBehaviour
{
    public UILabel Diamonds;
    public UILabel Count;

    GoodsModel good;
    int own;
    int max;

    /// <summary>
    /// max 为 0 表示钻石商品，否则是工人：已有 own 个，最多 max 个
    /// </summary>
    public void Load(GoodsModel item, int own, int max)
    {
        this.good = item;
        this.own = own;
        this.max = max;
        Refresh();
    }

    public void Refresh()
    {
        if (max > 0)
        {
            Diamonds.text = good.Price;
            Count.text = DDayLocalization.GetString("Own:") + String.Format("{0}/{1}", own, max);
        }
        else
        {
            Diamonds.text = DDayLocalization.GetString(good.Price);
            Count.text = good.Count.ToString();
        }
    }

    /// <summary>
    /// 购买按钮
    /// </summary>
    public void OnBtnBuy()
    {
        AudioManager.Current.PlayButtonClickSound();
        if (max == 0)
        {
            GlobalContext.Current.OnCheckout(good.ProductId, good);
            return;
        }

        UserAllInfo logonUser = NetworkDataAcquisition.LogonUserJson;
        WorldMapShopPanel.Instance.OnClose();
        // The price table is indexed by the workers the user already has minus one: with
        // MaxVillagers 2 the price is WorkerPrice[1].
        ConfirmCanvasController.ConfirmBuyWorker(ConfirmAction.BuyWorker, UnityConfig.WorkerPrice[logonUser.UserBase.MaxVillagers - 1], result =>
        {
            // Only the answer "1" confirms; the raised count is sent and uploaded before the menu
            // is redrawn.
            if (result == "1")
            {
                logonUser.UserBase.MaxVillagers += 1;
                OnlineActionHelper.BuyWorkers(logonUser.UserBase.MaxVillagers);
                GlobalContext.Current.UploadDataImmediately();
                Menu.Refresh();
            }
        });
    }
}
