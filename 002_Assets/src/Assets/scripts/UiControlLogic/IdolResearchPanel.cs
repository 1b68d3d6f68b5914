/*
 * Research screen for the idol technology selected by `Id`, whose level comes from
 * `IdolTechnologyInfos`. A negative level is shown as 0% and level 10 is the top. `configs` is
 * indexed by level; the entry at nowLevel+1 holds the requirements for the next upgrade. Upgrade
 * spends owned gems and, after confirmation, diamonds for any shortfall, while Immediate pays the
 * whole requirement in diamonds. Each change is applied locally, sent via
 * `OnlineActionHelper.UpgradeIdol`, and redrawn by `Refresh`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class IdolResearchPanel : PanelCommon
{
    public static IdolResearchPanel Instance;

    public UILabel DiamondCostLb;		//钻石消耗
    public UILabel CurrentLevelDesc;	//当前等级
    public UILabel NextLevelDesc;     //下一级等级

    public UILabel TitleLb;     //标题
    public UILabel ResearchDescLb;  //研究描述
    public UILabel RequireCount1;   //要求数量1
    public UILabel RequireCount2;       //要求数量2

    public UILabel CompleteBtnLb;       //立即完成标签
    public UILabel UpgradeBtnLb;        //升级标签

    public IdolTechnologyItem Item;

    public int Id;

    /// <summary>
    /// `Refresh` reads `configs[nowLevel + 1]` up to level 9, so the list needs indices 0 through
    /// 10.
    /// </summary>
    private List<GemTechnologyConfig> configs;

    public UIButton ResearchBtn;    //研究按钮
    public UIButton ImmediateBtn;       //立即按钮

    public GemstoneShowCard RequireItem1;   //宝石列表1
    public GemstoneShowCard RequireItem2;   //宝石列表2

    void Awake()
    {
        Instance = this;
    }

    public void Init(int id)
    {
        Id = id;
        TitleLb.text = DDayLocalization.GetString("Research");
        configs = NetworkDataAcquisition.GemTechnologyConfigs[Id];

        CompleteBtnLb.text = DDayLocalization.GetString("Instant");
        UpgradeBtnLb.text = DDayLocalization.GetString("Upgrade");

        Item.Init(id);

        Refresh();

        Show();
    }

    private void Refresh()
    {
        int nowLevel = NetworkDataAcquisition.LogonUserJson.IdolTechnologyInfos[Id];
        // `Mathf.Max` clamps a negative level to index 0 for the description key.
        string key = configs[Mathf.Max(nowLevel, 0)].Desc;
        ResearchDescLb.text = DDayLocalization.GetString(key);

        // At level 10 both buttons are disabled and the counts show X0; the gem icons fall back to
        // `configs[0]`.
        if (nowLevel >= 10)
        {
            DiamondCostLb.text = "0";
            ImmediateBtn.isEnabled = false;
            ResearchBtn.isEnabled = false;

            List<GemTechnologyRequire> requires = configs[0].Requires;
            RequireCount1.text = "X0";
            RequireCount2.text = "X0";

            // This assumes every requirement list has at least two entries.
            RequireItem1.Init(requires[0].GemId);
            RequireItem2.Init(requires[1].GemId);
        }
        else
        {
            ImmediateBtn.isEnabled = true;
            ResearchBtn.isEnabled = true;

            List<GemTechnologyRequire> requires = configs[nowLevel + 1].Requires;
            RequireCount1.text = @"X" + requires[0].Count;
            RequireCount2.text = @"X" + requires[1].Count;

            RequireItem1.Init(requires[0].GemId);
            RequireItem2.Init(requires[1].GemId);

            // The shown price charges every required gem at DiamondCost, ignoring owned gems,
            // which matches `OnImmediateBtnClick`. Example: 3 gems at cost 5 plus 2 gems at cost
            // 10 gives 35.
            int sum = requires.Sum(require => require.Count*NetworkDataAcquisition.GemConfigs[require.GemId].DiamondCost);
            DiamondCostLb.text = sum.ToString();
        }

        if (nowLevel < 0)
        {
            CurrentLevelDesc.text = DDayLocalization.GetString("Current level:") + "0%";
        }
        else
        {
            // The label shows the level's Gain multiplied by 100, followed by a percent sign.
            CurrentLevelDesc.text = string.Format(DDayLocalization.GetString("Level {0}"),nowLevel)+ @":" + configs[nowLevel].Gain*100 + @"%";
        }

        if (nowLevel + 1 > 10)
        {
            NextLevelDesc.text = DDayLocalization.GetString("Next level:") + "Max";
        }
        else
        {
            NextLevelDesc.text = string.Format(DDayLocalization.GetString("Level {0}"), nowLevel + 1) + @":" + configs[nowLevel + 1].Gain * 100 + @"%";
        }

        Menu.Refresh();
        Item.Refresh();
    }

    public void OnBackBtnClick()
    {
        // The list panel is created and initialised on first use, or just shown again. `Hide` then
        // refreshes it.
        if (IdolTechnologyPanel.Instance == null)
        {
            DynamicPanelController.Instance.CreatePanel("IdolTechnologyPanel", CommonRoot.Instance.transform);
            IdolTechnologyPanel.Instance.Init();
        }
        else
        {
            IdolTechnologyPanel.Instance.Show();
        }

        Hide();
    }

    /// <summary>
    /// 立即完成
    /// </summary>
    public void OnImmediateBtnClick()
    {
        int nowLevel = NetworkDataAcquisition.LogonUserJson.IdolTechnologyInfos[Id];
        if (nowLevel + 1 > 10)
        {
            GlobalContext.WaringMessager.NewMessage(DDayLocalization.GetString("Max Level"));
            Refresh();
            return;
        }

        // Immediate completion ignores owned gems: it pays the full diamond price and leaves gem
        // counts unchanged.
        List<GemTechnologyRequire> requires = configs[nowLevel + 1].Requires;

        int diamondCost = 0;
        for (int i = 0; i < requires.Count; i++)
        {
            GemTechnologyRequire require = requires[i];
            diamondCost += require.Count * NetworkDataAcquisition.GemConfigs[require.GemId].DiamondCost;
        }

        if (NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds >= diamondCost)
        {
            NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds -= diamondCost;
            NetworkDataAcquisition.LogonUserJson.IdolTechnologyInfos[Id] += 1;
            OnlineActionHelper.UpgradeIdol(Id, NetworkDataAcquisition.LogonUserJson.IdolTechnologyInfos[Id], true, diamondCost);
            Refresh();
        }
        else
        {
            GlobalContext.WaringMessager.NewMessage(DDayLocalization.GetString("Not enough Diamonds!"));
        }
    }

    /// <summary>
    /// 升级按钮
    /// </summary>
    public void OnUpgradeBtnClick()
    {
        int nowLevel = NetworkDataAcquisition.LogonUserJson.IdolTechnologyInfos[Id];
        if (nowLevel + 1 > 10)
        {
            GlobalContext.WaringMessager.NewMessage(DDayLocalization.GetString("Max Level"));
            Refresh();
            return;
        }

        int diamondCost = 0;
        List<GemTechnologyRequire> requires = configs[nowLevel + 1].Requires;
        Dictionary<int,int> costGem = new Dictionary<int, int>();
        for (int i = 0; i < requires.Count; i++)
        {
            GemTechnologyRequire require = requires[i];
            // `costGem` records the gems actually taken, min(owned, required), and the diamonds
            // cover the shortfall. Example: need 5, own 3, cost 10 each gives costGem 3 and
            // diamondCost 20.
            costGem[require.GemId] = Mathf.Min(NetworkDataAcquisition.LogonUserJson.GemstoneInfos[require.GemId], require.Count);
            if (NetworkDataAcquisition.LogonUserJson.GemstoneInfos[require.GemId] < require.Count)
            {
                diamondCost += (require.Count - NetworkDataAcquisition.LogonUserJson.GemstoneInfos[require.GemId]) * NetworkDataAcquisition.GemConfigs[require.GemId].DiamondCost;
            }
        }

        // With no shortfall, the full counts are subtracted and the level rises without any
        // confirmation; the request reports a cost of 0.
        if (diamondCost <= 0)
        {
            diamondCost = 0;
            for (int i = 0; i < requires.Count; i++)
            {
                GemTechnologyRequire require = requires[i];
                NetworkDataAcquisition.LogonUserJson.GemstoneInfos[require.GemId] -= require.Count;
            }
            NetworkDataAcquisition.LogonUserJson.IdolTechnologyInfos[Id] += 1;
            OnlineActionHelper.UpgradeIdol(Id, NetworkDataAcquisition.LogonUserJson.IdolTechnologyInfos[Id], false, diamondCost, costGem);
        }
        else
        {
            if (ConfirmPanel.Instance == null)
            {
                DynamicPanelController.Instance.CreatePanel("ConfirmPanel", CommonRoot.Instance.transform);
            }

            // The closure captures `requires`, `costGem` and `diamondCost` as computed now; gem
            // counts are not checked again when it runs.
            System.Action todo = delegate
            {
                if (diamondCost<=0)
                {
                    return;
                }
                if (NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds >= diamondCost)
                {
                    NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds -= diamondCost;
                    Menu.Refresh();
                    for (int i = 0; i < requires.Count; i++)
                    {
                        GemTechnologyRequire require = requires[i];
                        // Only the `costGem` amounts are subtracted, so a gem that was short drops
                        // to zero.
                        NetworkDataAcquisition.LogonUserJson.GemstoneInfos[require.GemId] -= costGem[require.GemId];
                    }
                    NetworkDataAcquisition.LogonUserJson.IdolTechnologyInfos[Id] += 1;
                    OnlineActionHelper.UpgradeIdol(Id, NetworkDataAcquisition.LogonUserJson.IdolTechnologyInfos[Id], true, diamondCost, costGem);
                    Refresh();
                }
                else
                {
                    GlobalContext.WaringMessager.NewMessage(DDayLocalization.GetString("Not enough Diamonds!"));
                }
            };

            string tilte =  DDayLocalization.GetString("Finish it?");
            string des = DDayLocalization.GetString("Not enough resources.") + "\n\n" + string.Format(DDayLocalization.GetString("Do you want to use {0} diamonds to buy resources and complete it?"),
                diamondCost);
            (ConfirmPanel.Instance).Load(tilte, des, todo, null);
        }

        // This runs at once in both branches, before any confirmation; the closure refreshes again
        // on success.
        Refresh();
    }

    /// <summary>
    /// An active technology list is refreshed before hiding, so it shows the new levels.
    /// </summary>
    public override void Hide()
    {
        if (IdolTechnologyPanel.Instance != null && IdolTechnologyPanel.Instance.gameObject.activeSelf)
        {
            IdolTechnologyPanel.Instance.Refresh();
        }

        base.Hide();
    }
}
