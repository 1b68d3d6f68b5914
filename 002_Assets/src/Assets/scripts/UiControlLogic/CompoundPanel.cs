/*
 * Lets the player merge a lower gem into the target gem chosen in Init and pick how many to make
 * with the left and right buttons. Init caches the target config, which every other method reads,
 * so it must be called first. Refresh works out from the held count how many can be made.
 * OnProductButton then updates the local gem counts, reports the merge through OnlineActionHelper
 * and refreshes the labels.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CompoundPanel : PanelCommon
{
    public static CompoundPanel Instance;

    public UILabel TitleLb;     //标题
    public UILabel RequireCount1;     //宝石1数量
    public UILabel RequireCount2;     //宝石2数量
    public UILabel CompoundTotalCountLb;

    public UILabel RequireName1;  //宝石1名字
    public UILabel RequireNam2;  //宝石2名字
    public UILabel CompoundName; //合成名字
    public UILabel CompoundBtnName;     //按钮文字
    public UILabel CompoundCountLb;     //合成数量

    public UISprite RequireIcon1;
    public UISprite RequireIcon2;
    public UISprite CompoundIcon;

    /// <summary>
    /// Amount chosen to merge; the arrow buttons keep it between 0 and productNum.
    /// </summary>
    private int compoundCount;
    /// <summary>
    /// How many targets the held source gems allow: the held count divided by RequireCount.
    /// </summary>
    private int productNum;

    private int targetId;    //要合成的宝石
    private GemConfig targetConfig;

    void Awake()
    {
        Instance = this;
    }

    public void Init(int targetGemstoneId)
    {
        TitleLb.text = DDayLocalization.GetString("Compound");

        targetId = targetGemstoneId;
        targetConfig = NetworkDataAcquisition.GemConfigs[targetId];

        CompoundIcon.spriteName = targetConfig.IconName;
        RequireIcon1.spriteName = RequireIcon2.spriteName = NetworkDataAcquisition.GemConfigs[targetConfig.RequireId].IconName;

        RequireName1.text = RequireNam2.text = String.Format(DDayLocalization.GetString("Lv{0}"), NetworkDataAcquisition.GemConfigs[targetConfig.RequireId].Level.ToString())
            + DDayLocalization.GetString(NetworkDataAcquisition.GemConfigs[targetConfig.RequireId].Name);
        CompoundName.text = string.Format(DDayLocalization.GetString("Lv{0}"), targetConfig.Level.ToString()) + DDayLocalization.GetString(targetConfig.Name);

        //刷新
        Refresh();

        Show();
    }

    /// <summary>
    /// 刷新数据
    /// </summary>
    private void Refresh()
    {
        // Both requirement slots show the same source gem, so the held amount is split between
        // them: 7 held gives 3 and 4.
        int num1 = NetworkDataAcquisition.LogonUserJson.GemstoneInfos[targetConfig.RequireId] / 2;
        int num2 = NetworkDataAcquisition.LogonUserJson.GemstoneInfos[targetConfig.RequireId] - num1;

        // Uses integer division: 7 held with a RequireCount of 3 allows 2.
        productNum = NetworkDataAcquisition.LogonUserJson.GemstoneInfos[targetConfig.RequireId] / targetConfig.RequireCount;

        RequireCount1.text = num1.ToString();
        RequireCount2.text = num2.ToString();

        // Every refresh resets the chosen amount to 1, or to 0 when nothing can be made.
        if(productNum >= 1)
        {
            compoundCount = 1;
        }
        else
        {
            compoundCount = 0;
        }

        CompoundCountLb.text = compoundCount.ToString() + @"/" + productNum.ToString();
    }

    /// <summary>
    /// 合成
    /// </summary>
    public void OnProductButton()
    {
        if(compoundCount <= 0)
        {
            return;
        }
        // Recomputed from the current counts instead of reusing productNum.
        int canCount = NetworkDataAcquisition.LogonUserJson.GemstoneInfos[targetConfig.RequireId] / targetConfig.RequireCount;
        if (canCount < 0 || compoundCount > canCount)
        {
            GlobalContext.WaringMessager.NewMessage(DDayLocalization.GetString("Not enough amount"));
            return;
        }

        // Local counts change before the request is sent; for example, 7 held, a RequireCount of 3
        // and an amount of 2 leave 1 source gem and add 2 targets, after which Refresh shows 0/0.
        NetworkDataAcquisition.LogonUserJson.GemstoneInfos[targetConfig.RequireId] -= targetConfig.RequireCount * compoundCount;
        NetworkDataAcquisition.LogonUserJson.GemstoneInfos[targetId] += compoundCount;
        OnlineActionHelper.CompoundGem(targetId, compoundCount);

        Refresh();
    }

    /// <summary>
    /// 返回
    /// </summary>
    public void OnBackBtnClick()
    {
        OnClose();

        // The gem panel is created if it is missing, then initialised with 1.
        if (GemstonePanel.Instance == null)
        {
            DynamicPanelController.Instance.CreatePanel("GemstonePanel", CommonRoot.Instance.transform);
        }
        GemstonePanel.Instance.Init(1);
    }

    /// <summary>
    /// 数量-
    /// </summary>
    public void OnLeftBtnClick()
    {
        compoundCount--;
        // Clamped at 0 so repeated presses cannot go negative.
        compoundCount = Mathf.Max(0, compoundCount);
        CompoundCountLb.text = compoundCount.ToString() + @"/" + productNum.ToString();
    }

    /// <summary>
    /// 数量+
    /// </summary>
    public void OnRightBtnClick()
    {
        compoundCount++;
        // Capped at productNum; when productNum is 0 the amount stays 0.
        compoundCount = Mathf.Min(productNum, compoundCount);
        CompoundCountLb.text = compoundCount.ToString() + @"/" + productNum.ToString();
    }
}
