/*
 * Gem workshop panel with a production tab and a compound tab. The production queue is
 * `LogonUserJson.ProductGemstoneLine`, a list of entries with absolute EndTimes chained end to
 * end, whose head is the gem in progress. `Update` redraws the head's countdown, progress bar and
 * diamond price every frame, and hands it to `CompeteGemstone` once it is due. The buttons queue a
 * gem, pay diamonds to finish the head, or cancel the head. Every change is made locally first and
 * then reported through `OnlineActionHelper`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class GemstonePanel : PanelCommon
{
    public static GemstonePanel Instance;

    public GameObject ProductLayer;     //生产
    public GameObject CompoundLayer;        //合成

    //产出层
    public UILabel ProductLeftTime;     //剩余时间
    public UILabel CostLb;			//消耗

    //徽章层
    public UILabel TitleLb;			// 标题
    public UILabel ProductBtnLb;			// 生产按钮
    public UILabel CompoundBtnLb;			//合成按钮

    public UISprite ProgressBarFront;

    /// <summary>
    /// `InitCompoundLayer` indexes this list in `GemConfigs` enumeration order, so it needs at
    /// least as many entries as `GemConfigs` has.
    /// </summary>
    public List<GameObject> GemstoneBtns;

    private List<GemstoneShowCard> ShowCards;   //生产卡片列表

    public UIButton ProductBtn;     //生产标签按钮
    public UIButton CompoundBtn;        //合成标签按钮

    void Awake()
    {
        Instance = this;
    }

    public override void Init()
    {
        Init(0);
    }

    /// <summary>
    /// Mode 0 opens the production tab; any other value opens the compound tab.
    /// </summary>
    public void Init(int mode)
    {
        TitleLb.text = DDayLocalization.GetString("GemWorkShop");
        ProductBtnLb.text = DDayLocalization.GetString("Produce");
        CompoundBtnLb.text = DDayLocalization.GetString("Compound");

        if (mode == 0)
        {
            OnProductBtnClick();
        }
        else
        {
            OnCompoundBtnClick();
        }

        // On the first `Init`, `ShowCards` is still null, so the refresh inside
        // `OnCompoundBtnClick` returns early. The cards are filled here instead.
        InitCompoundLayer();
        RefreshProductLayer();
        Show();
    }

    /// <summary>
    /// 初始化合成区域
    /// </summary>
    private void InitCompoundLayer()
    {
        // The card list is rebuilt on every `Init`; card i receives the i-th key/value pair of
        // `GemConfigs`.
        ShowCards = new List<GemstoneShowCard>();

        int i = 0;
        foreach (var item in NetworkDataAcquisition.GemConfigs)
        {
            var card = GemstoneBtns[i].GetComponent<GemstoneShowCard>();
            card.Init(item.Key, item.Value);
            ShowCards.Add(card);
            i++;
        }
    }

    private void RefreshCompoundLayer()
    {
        if (ShowCards == null || ShowCards.Count <= 0)
        {
            return;
        }

        for (int i = 0; i < ShowCards.Count; i++)
        {
            ShowCards[i].Refresh();
        }
    }

    /// <summary>
    /// 刷新生产界面数据
    /// </summary>
    private void RefreshProductLayer()
    {
        if (NetworkDataAcquisition.LogonUserJson.ProductGemstoneLine.Count > 0)
        {
            // Example: EndTime 1000 and server time 940 give leftTime 60. With a ProductTime of
            // 300, the bar fill is 1 - 60/300 = 0.8.
            int leftTime = NetworkDataAcquisition.LogonUserJson.ProductGemstoneLine[0].EndTime -
                           GlobalContext.ServerTime.UtcTimestamp;
            // When the head is due, `CompeteGemstone` runs and the cards refresh; the labels keep
            // their previous values for that frame.
            if (leftTime <= 0)
            {
                NetworkDataAcquisition.LogonUserJson.CompeteGemstone();
                RefreshCompoundLayer();
            }
            else
            {
                this.ProductLeftTime.text = Formatter.TimeToStringHms(leftTime);
                // The float cast keeps the division from being an integer division, which would
                // make 60/300 equal 0 and the bar full.
                this.ProgressBarFront.fillAmount = 1f - leftTime / (float)NetworkDataAcquisition.GemConfigs[NetworkDataAcquisition.LogonUserJson.ProductGemstoneLine[0].Id].ProductTime;
                this.CostLb.text = Expression.TimeExchangeDiamonds(leftTime).ToString();
            }
        }
        else
        {
            this.ProductLeftTime.text = Formatter.TimeToStringHms(0);
            this.ProgressBarFront.fillAmount = 0;
            this.CostLb.text = "0";
        }
    }

    private void Update()
    {
        RefreshProductLayer();
    }

    /// <summary>
    /// 按下生产按钮
    /// </summary>
    public void OnProductBtnClick()
    {
        ProductLayer.SetActive(true);
        CompoundLayer.SetActive(false);

        // The active tab gets "Btn_Rank_Tab" and the inactive one gets "Btn_Rank_Tab_Select";
        // `OnCompoundBtnClick` swaps them.
        ProductBtn.normalSprite = @"Btn_Rank_Tab";
        CompoundBtn.normalSprite = @"Btn_Rank_Tab_Select";
    }

    /// <summary>
    /// 按下合成按钮
    /// </summary>
    public void OnCompoundBtnClick()
    {
        ProductLayer.SetActive(false);
        CompoundLayer.SetActive(true);

        RefreshCompoundLayer();

        ProductBtn.normalSprite = @"Btn_Rank_Tab_Select";
        CompoundBtn.normalSprite = @"Btn_Rank_Tab";
    }

    /// <summary>
    /// 生产宝石
    /// </summary>
    public void OnFirstGemBtnClick()
    {
        // Each of the five gem buttons passes one fixed id, which must be a key of `GemConfigs`.
        OnProductGem(4000001);
    }

    public void OnSecondGemBtnClick()
    {
        OnProductGem(4000011);
    }

    public void OnThridGemBtnClick()
    {
        OnProductGem(4000021);
    }

    public void OnForthGemBtnClick()
    {
        OnProductGem(4000031);
    }

    public void OnFifthGemBtnClick()
    {
        OnProductGem(4000041);
    }

    private void OnProductGem(int id)
    {
        // The queue length is capped at `GemstoneOpenCount`; clicks beyond the cap are ignored.
        if (NetworkDataAcquisition.LogonUserJson.ProductGemstoneLine.Count >=
            NetworkDataAcquisition.LogonUserJson.GemstoneOpenCount)
        {
            return;
        }

        int endTime = 0;
        // Example: with an empty queue at server time 1000 and a ProductTime of 300, the EndTime
        // is 1300. A second gem with ProductTime 200 then ends at 1500, because each entry starts
        // when the previous one ends.
        if (NetworkDataAcquisition.LogonUserJson.ProductGemstoneLine.Count == 0)
        {
            endTime = GlobalContext.ServerTime.UtcTimestamp + NetworkDataAcquisition.GemConfigs[id].ProductTime;
            NetworkDataAcquisition.LogonUserJson.ProductGemstoneLine.Add(
                new GemProductLine { Id = id, EndTime = endTime });
        }
        else
        {
            endTime =
                NetworkDataAcquisition.LogonUserJson.ProductGemstoneLine[
                    NetworkDataAcquisition.LogonUserJson.ProductGemstoneLine.Count - 1].EndTime +
                NetworkDataAcquisition.GemConfigs[id].ProductTime;
            NetworkDataAcquisition.LogonUserJson.ProductGemstoneLine.Add(
                new GemProductLine { Id = id, EndTime = endTime });
        }
        // Only the new id and its computed end time are sent.
        OnlineActionHelper.ProductGem(id, endTime);
    }

    /// <summary>
    /// 完成消息
    /// </summary>
    public void OnCompleteBtnClick()
    {
        if (NetworkDataAcquisition.LogonUserJson.ProductGemstoneLine.Count <= 0)
        {
            return;
        }

        // This price is only for the dialog text. The closure recomputes it, since time passes
        // while the dialog is open.
        int leftTime = NetworkDataAcquisition.LogonUserJson.ProductGemstoneLine[0].EndTime -
                       GlobalContext.ServerTime.UtcTimestamp;
        int diamond = Expression.TimeExchangeDiamonds(leftTime);

        if (ConfirmPanel.Instance == null)
        {
            DynamicPanelController.Instance.CreatePanel("ConfirmPanel", CommonRoot.Instance.transform);
        }

        System.Action todo = delegate
        {
            leftTime = NetworkDataAcquisition.LogonUserJson.ProductGemstoneLine[0].EndTime -
                       GlobalContext.ServerTime.UtcTimestamp;
            diamond = Expression.TimeExchangeDiamonds(leftTime);
            // A price of zero or less charges nothing and leaves the queue untouched.
            if (diamond <= 0)
            {
                return;
            }
            if (NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds >= diamond)
            {
                NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds -= diamond;
                Menu.Refresh();
                // The finished gem is credited by the head's Id before the head is removed.
                NetworkDataAcquisition.LogonUserJson.GemstoneInfos[
                    NetworkDataAcquisition.LogonUserJson.ProductGemstoneLine[0].Id]++;
                OnlineActionHelper.ImmediateProductGem(
                    NetworkDataAcquisition.LogonUserJson.ProductGemstoneLine[0].EndTime,
                    GlobalContext.ServerTime.UtcTimestamp, diamond);
                // This runs after `ImmediateProductGem`, which still reads the head's EndTime.
                GemstoneLineChange();
                RefreshCompoundLayer();
            }
            else
            {
                GlobalContext.WaringMessager.NewMessage(DDayLocalization.GetString("Not enough Diamonds!"));
            }
        };

        string tilte = DDayLocalization.GetString("Finish it?");
        string des = string.Format(DDayLocalization.GetString("Do you want to use {0} diamonds to complete it?"),
            diamond);
        (ConfirmPanel.Instance).Load(tilte, des, todo, null);
    }

    /// <summary>
    /// 取消按钮
    /// </summary>
    public void OnCancelBtnClick()
    {
        if (ConfirmPanel.Instance == null)
        {
            DynamicPanelController.Instance.CreatePanel("ConfirmPanel", CommonRoot.Instance.transform);
        }

        // Cancelling removes the head without crediting a gem or changing diamonds locally.
        System.Action todo = delegate
        {
            if (NetworkDataAcquisition.LogonUserJson.ProductGemstoneLine.Count <= 0)
            {
                return;
            }
            OnlineActionHelper.CancelProductGem(
                NetworkDataAcquisition.LogonUserJson.ProductGemstoneLine[0].EndTime,
                GlobalContext.ServerTime.UtcTimestamp);
            GemstoneLineChange();
        };

        string tilte = DDayLocalization.GetString("Stop product?");
        string des = DDayLocalization.GetString("Do you really want to stop product it?");
        (ConfirmPanel.Instance).Load(tilte, des, todo, null);
    }

    /// <summary>
    /// Removing the head moves every remaining EndTime earlier by the head's remaining time, so the
    /// queue continues from now. Example: now 1100, head 1300, next 1500 gives a shift of 200, so
    /// the next entry ends at 1300.
    /// </summary>
    private void GemstoneLineChange()
    {
        if (NetworkDataAcquisition.LogonUserJson.ProductGemstoneLine.Count > 0)
        {
            int removeLeftTime =
                NetworkDataAcquisition.LogonUserJson.ProductGemstoneLine[0].EndTime -
                GlobalContext.ServerTime.UtcTimestamp;

            NetworkDataAcquisition.LogonUserJson.ProductGemstoneLine.RemoveAt(0);

            for (int i = 0; i < NetworkDataAcquisition.LogonUserJson.ProductGemstoneLine.Count; i++)
            {
                NetworkDataAcquisition.LogonUserJson.ProductGemstoneLine[i].EndTime -= removeLeftTime;
            }
        }
    }
}
