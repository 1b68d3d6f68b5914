/*
 * Shows the global or the local ranking, each in its own scroll view and grid. The scrollView and
 * grid fields point at the currently selected pair. Refresh instantiates one card per PlayerData
 * into that grid, plus one extra card for the player when the player ranks beyond the list. The
 * isGlobalActive and isLocalActive flags record which grid has been filled, so switching back to a
 * filled list only shows it again. OnClose destroys the current grid's cards, and Hide re-enables
 * island gestures.
 */
using UnityEngine;
using System;
using GameServer.DataObjects;
using System.Collections.Generic;
using System.Linq;
using GameServer;

/// <summary>
/// Ranking Panel
/// 响应排行榜相关操作
/// </summary>
public class RankPanel : PanelCommon
{
    public static RankPanel Instance;

    public UILabel TitleLabel;
    public UILabel BtnGlobalLabel;
    public UILabel BtnLocalLabel;

    public GameObject GlobalScrollView;
    public GameObject GlobalGrid;
    public GameObject LocalScrollView;
    public GameObject LocalGrid;
    public GameObject Prefab;


    /// <summary>
    /// These point at the selected list's view and grid; Awake selects the global pair.
    /// </summary>
    GameObject scrollView = null;
    GameObject grid = null;

    /// <summary>
    /// Each flag becomes true once its grid has been filled. Global starts as true because Load
    /// refreshes the global list first.
    /// </summary>
    bool isGlobalActive;
    bool isLocalActive;

    DDayRankType type = DDayRankType.Global;

    void Awake()
    {
        Instance = this;

        isGlobalActive = true;
        isLocalActive = false;

        type = DDayRankType.Global;
        scrollView = GlobalScrollView;
        grid = GlobalGrid;
    }

    public override void Delete()
    {
        base.Delete();
        Instance = null;
    }

    public override void Show()
    {
        base.Show();
    }

    public override void Hide()
    {
        // Re-enables the gestures that the main panel's rank button disabled.
        Islands.IslandsGestureDisabled = false;
        base.Hide();
    }

    /// <summary>
    /// 隐藏排行榜并清空列表缓存
    /// </summary>
    public override void OnClose()
    {
        // Children are destroyed from the last index down, and only the currently selected grid is
        // emptied.
        for (int i = grid.transform.childCount - 1; i >= 0; i--)
        {
            GameObject.Destroy(grid.transform.GetChild(i).gameObject);
        }
        Hide();
    }

    /// <summary>
    /// 切换到全球排行榜
    /// 若无缓存则重新请求
    /// </summary>
    public void OnBtnGlobal()
    {
        // The old list is hidden before scrollView is repointed; swapping these lines would hide
        // the newly selected list instead.
        scrollView.SetActive(false);
        type = DDayRankType.Global;
        scrollView = GlobalScrollView;
        grid = GlobalGrid;

        // If the grid is not yet filled, Refresh builds the cards and activates the view; if it is
        // already filled, the view is just shown again.
        if (!isGlobalActive)
        {
            isGlobalActive = true;
            Refresh();
        }
        else
        {
            scrollView.SetActive(true);
        }
    }

    /// <summary>
    /// 切换到本地排行榜
    /// 若无缓存则重新请求
    /// </summary>
    public void OnBtnLocal()
    {
        scrollView.SetActive(false);
        type = DDayRankType.Local;
        scrollView = LocalScrollView;
        grid = LocalGrid;

        if (!isLocalActive)
        {
            isLocalActive = true;
            Refresh();
        }
        else
        {
            scrollView.SetActive(true);
        }
    }

    /// <summary>
    /// 加载排行榜数据
    /// </summary>
    public void Load()
    {
        TitleLabel.text = DDayLocalization.GetString("High scores");
        BtnGlobalLabel.text = DDayLocalization.GetString("Global");
        if (GlobalContext.Current.LocalRankList != null && GlobalContext.Current.LocalRankList.Length > 0)
        {
            // With local data, the button reads "Local - " followed by the Country of the first
            // entry.
            BtnLocalLabel.text = DDayLocalization.GetString("Local") + " - " + GlobalContext.Current.LocalRankList[0].Country;
        }
        else
        {
            BtnLocalLabel.text = DDayLocalization.GetString("Local");
        }

        Refresh();
        Show();
    }

    /// <summary>
    /// 刷新当前排行榜，并实例化排行榜列表
    /// </summary>
    public void Refresh()
    {
        // 获取当前排行榜
        PlayerData[] list = null;
        int num = 0;
        // The 1-based position shown on each card, independent of the PlayerData's Rank, which is
        // used for the object name.
        int count = 1; // 列表项序号

        switch (type)
        {
            case DDayRankType.Local:
                list = GlobalContext.Current.LocalRankList;
                break;
            case DDayRankType.Global:
                list = GlobalContext.Current.GlobalRankList;
                break;
        }
        // With no data, the method returns before activating scrollView, so a list hidden by a tab
        // switch stays hidden.
        if (list == null)
        {
            return;
        }

        // 实例化玩家列表项
        num = list.Length;
        // Cards are appended to the grid without removing existing ones; clearing happens only in
        // OnClose.
        for (int i = 0; i < num; i++)
        {
            PlayerData p = list[i];
            GameObject rankCard = (GameObject)Instantiate(Prefab);
            rankCard.transform.name = p.Rank.ToString();
            rankCard.transform.parent = grid.transform;
            rankCard.transform.localPosition = new Vector3(0, 0, 0);
            rankCard.transform.localScale = new Vector3(1, 1, 1);
            rankCard.GetComponent<UIDragScrollView>().scrollView = scrollView.GetComponent<UIScrollView>();
            
            // The lambdas read the grid field when they run, not when they are created, so they
            // act on whichever grid is selected at press time. While any card is pressed, every
            // card in that grid has IsCanVisit set to false; release sets it back to true.
            Action pressCallback = () =>
            {
                List<RankCard> cards = grid.GetComponentsInChildren<RankCard>().ToList();
                foreach (RankCard card in cards)
                {
                    card.IsCanVisit = false;
                }
            };
            Action unpressCallback = () =>
            {
                List<RankCard> cards = grid.GetComponentsInChildren<RankCard>().ToList();
                foreach (RankCard card in cards)
                {
                    card.IsCanVisit = true;
                }
            };
            rankCard.GetComponent<RankCard>().Load(p, count, pressCallback, unpressCallback);

            count++;
        }

        // 自己不在列表中时追加自己的排名
        if (GlobalContext.Current.MyRank.ContainsKey(type) && GlobalContext.Current.MyRank[type].Rank > num)
        {
            // The extra card is added only when the player's Rank exceeds the list length. For
            // example, with 50 players listed and Rank 120, a 51st card is added, named "120" and
            // shown at position 51.
            PlayerData pd = GlobalContext.Current.MyRank[type];

            GameObject rankCard = (GameObject)Instantiate(Prefab);
            rankCard.transform.name = pd.Rank.ToString();
            rankCard.transform.parent = grid.transform;
            rankCard.transform.localPosition = new Vector3(0, 0, 0);
            rankCard.transform.localScale = new Vector3(1, 1, 1);
            rankCard.GetComponent<UIDragScrollView>().scrollView = scrollView.GetComponent<UIScrollView>();
            Action pressCallback = () =>
            {
                List<RankCard> cards = grid.GetComponentsInChildren<RankCard>().ToList();
                foreach (RankCard card in cards)
                {
                    card.IsCanVisit = false;
                }
            };
            Action unpressCallback = () =>
            {
                List<RankCard> cards = grid.GetComponentsInChildren<RankCard>().ToList();
                foreach (RankCard card in cards)
                {
                    card.IsCanVisit = true;
                }
            };
            rankCard.GetComponent<RankCard>().Load(pd, count, pressCallback, unpressCallback);
        }

        // Reposition runs once, after every card has been added, so the grid is laid out in a
        // single pass.
        grid.GetComponent<UIGrid>().Reposition();

        scrollView.SetActive(true);
    }
}
