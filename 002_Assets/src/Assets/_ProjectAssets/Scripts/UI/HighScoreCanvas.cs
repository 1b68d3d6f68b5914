/*
 * Shows a paged high-score panel with Global and Local tabs, drawing its rows from rank arrays
 * held in GlobalContext.Current. Tab clicks and page buttons set the tab type and page index, then
 * RefreshHighScoreBoard clamps the page, rebuilds seven rows per page from a prefab and appends
 * the user's own rank row. Each other player's row has a visit button whose handler reads the
 * player id from the row name and, after the server lookup succeeds, switches to the loading
 * scene. Enabling the panel opens the Global tab, and disabling it destroys the panel object and
 * unloads unused resources.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Newtonsoft.Json.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class HighScoreCanvas : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDisable, so it holds this panel only until the panel is first
    /// disabled.
    /// </summary>
    public static HighScoreCanvas Instance;
    private GameServer.DDayRankType _currenType = GameServer.DDayRankType.Global;
    public Text Title;
    public GameObject BuildingList;
    public GameObject GlobalListGrid;
    public GameObject LocalListGrid;
    public Button Btn_Global;
    public Button Btn_Local;
    public Button LeftButton;
    public Button RightButton;
    private List<HighScoreController> _highScoreControllers;
    /// <summary>
    /// Zero-based page index; the page buttons change it freely, and it is clamped into range only
    /// inside RefreshHighScoreBoard.
    /// </summary>
    private int page;

    private static Action<bool> vu;
    /// <summary>
    /// Cleared by the first visit click and not set back anywhere in this class, so later clicks
    /// are ignored while this panel exists.
    /// </summary>
    private bool canVisitPlayer = true;

    void Awake()
    {
        Instance = this;
    }

    void OnEnable()
    {
        // Opening the panel always starts on the Global tab at page zero and redraws it.
        OnButtonGlobalClick();
        _currenType = GameServer.DDayRankType.Global;
    }

    void OnDisable()
    {
        // Disabling destroys the whole panel object, so showing it again needs a new instance.
        Destroy(Instance.gameObject);
        Instance = null;

        Resources.UnloadUnusedAssets();
    }

    void Start()
    {

    }

    /// <summary>
    /// Listeners are added on every call, so calling Load twice would make each click turn two
    /// pages.
    /// </summary>
    public void Load()
    {
        Title.text = DDayLocalization.GetString("HIGH SCORES");
        Btn_Global.GetComponentInChildren<Text>().text = DDayLocalization.GetString("Global");
        Btn_Local.GetComponentInChildren<Text>().text = DDayLocalization.GetString("Local");
        CreateHighScoreListFromNet();
        LeftButton.onClick.AddListener(LeftPage);
        RightButton.onClick.AddListener(RightPage);
    }

    /// <summary>
    /// Turns island gestures back on after OnButtonAttack turned them off while the panel was open.
    /// </summary>
    public void OnButtonHighScoreOffClick()
    {
        Islands.IslandsGestureDisabled = false;
        gameObject.SetActive(false);
    }

    public void RightPage()
    {
        page++;
        RefreshHighScoreBoard();
    }

    public void LeftPage()
    {
        page--;
        RefreshHighScoreBoard();
    }

    public void OnButtonGlobalClick()
    {
        // The active tab's button is made non-interactable to mark it as selected, and switching
        // tabs resets to the first page.
        page = 0;
        Btn_Global.interactable = false;
        Btn_Local.interactable = true;
        GlobalListGrid.SetActive(true);
        LocalListGrid.SetActive(false);
        _currenType = GameServer.DDayRankType.Global;
        RefreshHighScoreBoard();
    }

    public void OnButtonLocalClick()
    {
        page = 0;
        Btn_Global.interactable = true;
        Btn_Local.interactable = false;
        GlobalListGrid.SetActive(false);
        LocalListGrid.SetActive(true);
        _currenType = GameServer.DDayRankType.Local;
        RefreshHighScoreBoard();
    }

    void Update()
    {
    }

    public void OnButtonAttack()
    {
        Islands.IslandsGestureDisabled = true;
        gameObject.SetActive(true);
    }

    public void OnButtonAttackClose()
    {
        Islands.IslandsGestureDisabled = false;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Redraws the current tab from the cached rank list; if that list is null, nothing changes,
    /// not even the old rows.
    /// </summary>
    private void RefreshHighScoreBoard()
    {
        Transform parentTransform = null;
        GameServer.DataObjects.PlayerData[] rankList = null;
        switch (_currenType)
        {
            case GameServer.DDayRankType.Local:
                rankList = GlobalContext.Current.LocalRankList;
                if (rankList != null && rankList.Length > 0)
                {
                    // The header under the panel's fifth child shows the country of the first
                    // local entry.
                    transform.GetChild(0).GetChild(4).GetChild(0).GetComponent<Text>().text = DDayLocalization.GetString("Local") + " - " + rankList[0].Country;
                }

                parentTransform = LocalListGrid.transform;
                break;
            case GameServer.DDayRankType.Global:
                rankList = GlobalContext.Current.GlobalRankList;

                parentTransform = GlobalListGrid.transform;
                break;
        }

        if (rankList == null)
            return;

        // Seven rows per page: 15 entries give ceil(15/7f) = 3 pages, so page is clamped to 0..2;
        // on page 2 the check page+1 >= 3 enables Left and disables Right.
        var totalPage = Mathf.CeilToInt(rankList.Length / 7f);
        if (totalPage == 0)
        {
            LeftButton.interactable = false;
            RightButton.interactable = false;
        }
        else
        {
            if (page < 0)
            {
                page = 0;
            }
            else if (page >= totalPage)
            {
                page = totalPage - 1;
            }

            if (page == 0)
            {
                LeftButton.interactable = false;
                RightButton.interactable = true;
            }
            else if (page + 1 >= totalPage)
            {
                LeftButton.interactable = true;
                RightButton.interactable = false;
            }
            else
            {
                LeftButton.interactable = true;
                RightButton.interactable = true;
            }
        }

        // Old rows are destroyed first; Destroy takes effect at the end of the frame, so the new
        // rows are appended after them within this frame.
        for (int i = parentTransform.childCount - 1; i >= 0; i--)
        {
            Destroy(parentTransform.GetChild(i).gameObject);
        }

        UnityEngine.Object higScoreBoard = Resources.Load("Prefabs/New/HighScoreBoard");

        // For page 1 this draws indices 7 through 13, stopping early at the end of the list.
        for (int i = page * 7; i >= 0 && i < 7 + page * 7 && i < rankList.Length; i++)
        {
            GameObject go = (GameObject)Instantiate(higScoreBoard, Vector3.one, Quaternion.identity);

            // Even-index rows get a transparent background, giving alternating stripes; the user's
            // own row is then painted green over that.
            if (i % 2 == 0)
            {
                go.transform.GetChild(0).GetComponent<Image>().color = new Color32(255, 255, 255, 0);
            }

            if (rankList[i].PlayerId == NetworkDataAcquisition.LogonUserJson.UserId)
            {
                go.transform.GetChild(0).GetComponent<Image>().color = new Color32(158, 236, 84, 255);
            }

            // The row is named after the player id, which VisitOtherPlayer reads back from this
            // name.
            go.name = rankList[i].PlayerId.ToString();

            go.transform.SetParent(parentTransform);
            // SetParent keeps world scale by default, so local scale is reset to one after
            // parenting.
            go.transform.localScale = Vector3.one;
            go.transform.GetChild(1).GetComponent<Text>().text = rankList[i].Rank.ToString();
            go.transform.GetChild(2).GetChild(0).GetComponent<Text>().text = rankList[i].Level.ToString();
            go.transform.GetChild(3).GetComponent<Text>().text = rankList[i].Name.ToString();
            go.transform.GetChild(5).GetComponent<Text>().text = rankList[i].Medal.ToString();
            // The user's own row hides its visit button, while every other row routes that button
            // to VisitOtherPlayer.
            if (rankList[i].PlayerId == NetworkDataAcquisition.LogonUserJson.UserId)
            {
                go.transform.GetChild(6).gameObject.SetActive(false);
            }
            else
            {
                go.transform.GetChild(6).GetComponent<Button>().onClick.AddListener(VisitOtherPlayer);
            }
        }

        //推动自己的那名

        if (GlobalContext.Current.MyRank.ContainsKey(_currenType))
        {
            // An extra green row with the user's own rank is appended after the page whether or
            // not that rank already appears on it, and its visit button is hidden.
            GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/New/HighScoreBoard"), Vector3.one, Quaternion.identity);

            go.transform.GetChild(0).GetComponent<Image>().color = new Color32(158, 236, 84, 255);

            go.name = GlobalContext.Current.MyRank[_currenType].PlayerId.ToString();

            go.transform.SetParent(parentTransform);
            go.transform.localScale = Vector3.one;
            go.transform.GetChild(1).GetComponent<Text>().text = GlobalContext.Current.MyRank[_currenType].Rank.ToString();
            go.transform.GetChild(2).GetChild(0).GetComponent<Text>().text = GlobalContext.Current.MyRank[_currenType].Level.ToString();
            go.transform.GetChild(3).GetComponent<Text>().text = GlobalContext.Current.MyRank[_currenType].Name.ToString();
            go.transform.GetChild(5).GetComponent<Text>().text = GlobalContext.Current.MyRank[_currenType].Medal.ToString();

            go.transform.GetChild(6).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Finds the clicked button through the event system's selected object, so it must be triggered
    /// from a button click.
    /// </summary>
    public void VisitOtherPlayer()
    {
        if (!canVisitPlayer)
        {
            return;
        }
        // The latch closes before the lookup, so repeated taps while a request is pending send
        // only one request.
        canVisitPlayer = false;

        Button button = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
        if (button == null)
            return;
        var playerId = button.transform.parent.name;
        if (playerId == null)
            return;

        AEDebugger.Info("访问玩家:" + playerId);

        // On success the context is flagged for a scouting visit and LoadingCloud loads
        // asynchronously, with newplayerbase set as its next scene; on failure nothing happens.
        NetworkDataAcquisition.GetOtherUserInfo(playerId, result =>
        {
            if (result)
            {
                GlobalContext.Current.IsIsland = true;
                GlobalContext.Current.LoadName = "Scout";
                AttackScene.IsVisitOtherUser = true;
                Islands.CurrentLanding = LandingType.Detect;
                LoadingCloud.NextScene = "newplayerbase";
                Application.LoadLevelAsync("LoadingCloud");
            }
        });
    }

    private void CreateHighScoreListFromNet()
    {
    }
}
