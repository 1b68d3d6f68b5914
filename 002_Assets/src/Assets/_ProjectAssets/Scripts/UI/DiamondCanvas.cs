/*
 * Drives a shop panel with two lists: diamond products, and a single engineer purchase board, both
 * built from prefabs placed under each list's first child. Start hides both panels and builds the
 * diamond boards, and the ProductsLoaded event, subscribed only while enabled, builds them again.
 * Each open handler closes the home buildings panel, disables island gestures, shows one panel and
 * passes its boards to PopupButton; the close handler re-enables gestures and hides both. A
 * diamond purchase is handed to the board's own Checkout, while an engineer purchase asks for
 * confirmation, then raises the user's villager count and uploads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class DiamondCanvas : MonoBehaviour
{
    /// <summary>
    /// Captured in OnEnable and fetched again by the list builders if still null.
    /// </summary>
    private UserAllInfo _logonUser;
    private bool _isLoaded;

    public GameObject DiamondList;
    public GameObject WorkerList;
    /// <summary>
    /// Stays null until the first build, which is how OnButtonBuildingsClick decides to build
    /// lazily.
    /// </summary>
    private List<GameObject> _allDiamond;
    private List<GameObject> _allWorker;

    void OnEnable()
    {
        GlobalContext.Current.ProductsLoaded += Current_ProductsLoaded;
        _logonUser = NetworkDataAcquisition.LogonUserJson;
    }

    /// <summary>
    /// At three villagers both panels are hidden; otherwise the first board in the diamond
    /// container is refreshed with the worker at index MaxVillagers - 1, e.g. MaxVillagers 2 shows
    /// Workers[1].
    /// </summary>
    void Current_BuyWorkerSucceed(object sender, System.EventArgs e)
    {
        if (_logonUser.UserBase.MaxVillagers == 3)
            ShowWorker_DiamondList(0);
        else
        {
            if (DiamondList.transform.GetChild(0).transform.childCount > 0)
            {
                var controller = DiamondList.transform.GetChild(0).transform.GetChild(0).GetComponent<DiamondBoardController>();
                controller.SetInfo(GlobalContext.Current.Workers[_logonUser.UserBase.MaxVillagers - 1]);
            }
        }
    }

    void OnDisable()
    {
        GlobalContext.Current.ProductsLoaded -= Current_ProductsLoaded;
    }

    void Current_ProductsLoaded(object sender, System.EventArgs e)
    {
        CreateDiamondListFromJson();
    }

    // Use this for initialization
    void Start()
    {
        ShowWorker_DiamondList(0);
        CreateDiamondListFromJson();
    }

    /// <summary>
    /// Flag 0 hides both panels, 1 shows only the diamond panel, and any other value shows only the
    /// worker panel.
    /// </summary>
    private void ShowWorker_DiamondList(int flag)
    {
        if (flag == 0)
        {
            DiamondList.transform.parent.gameObject.SetActive(false);
            WorkerList.transform.parent.gameObject.SetActive(false);
        }
        else if (flag == 1)
        {
            DiamondList.transform.parent.gameObject.SetActive(true);
            WorkerList.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            DiamondList.transform.parent.gameObject.SetActive(false);
            WorkerList.transform.parent.gameObject.SetActive(true);
        }
    }


    public void OnButtonBuildingsClick()
    {
        // Opening is refused while an object named AchieveCanvas exists in the scene.
        if(GameObject.Find("AchieveCanvas") != null)
        {
            return;
        }

        // Until products arrive there is nothing to show, so the user gets a retry message instead
        // of an empty panel.
        if (GlobalContext.Current.Diamonds == null || GlobalContext.Current.Diamonds.Length == 0)
        {
            GlobalContext.WaringMessager.NewMessage(DDayLocalization.GetString("Retrieving products information from server, please try again later."));
            return;
        }

        if (_allDiamond == null)
            CreateDiamondListFromJson();

        Menu menu = FindObjectOfType<Menu>();
        if (menu != null)
        {
            menu.DiamondWorkerCanvas.SetActive(true);
        }

        HomeIslands home = FindObjectOfType<HomeIslands>();
        if (home != null) //是在家园
        {
            home.OnButtonBuildingsCloseClick();
        }

        Islands.IslandsGestureDisabled = true;
        ShowWorker_DiamondList(1);
        GlobalContext.Current.PopupButton(_allDiamond);
    }

    public void OnButtonBuyWorker()
    {
        // Three is the engineer cap used throughout this class; the same message is also shown
        // while AchieveCanvas is open.
        if (_logonUser.UserBase.MaxVillagers == 3 || GameObject.Find("AchieveCanvas") != null)
        {
            GlobalContext.WaringMessager.NewMessage(DDayLocalization.GetString("You've purchased all the engineers"));
            return;
        }

        // The board is built once; later opens only update its price and ownership text, e.g.
        // MaxVillagers 2 shows WorkerPrice[1] and "2/3".
        if (_allWorker == null)
            CreateWorkersListFromJson();
        else
        {
            var controller = _allWorker[0].GetComponent<DiamondBoardController>();
            controller.Price.text = UnityConfig.WorkerPrice[_logonUser.UserBase.MaxVillagers - 1].ToString();
            controller.Haved.text = DDayLocalization.GetString("Own:") + string.Format("{0}/{1}", _logonUser.UserBase.MaxVillagers, 3);
        }

        Menu menu = FindObjectOfType<Menu>();
        if (menu != null)
        {
            menu.DiamondWorkerCanvas.SetActive(true);
        }

        HomeIslands home = FindObjectOfType<HomeIslands>();
        if (home != null) //是在家园
        {
            home.OnButtonBuildingsCloseClick();
        }

        Islands.IslandsGestureDisabled = true;
        GlobalContext.Current.PopupButton(_allWorker);
        ShowWorker_DiamondList(2);
    }


    public void OnButtonBuildingsCloseClick()
    {
        Islands.IslandsGestureDisabled = false;
        ShowWorker_DiamondList(0);
    }

    private void CreateDiamondListFromJson()
    {
        if (GlobalContext.Current.Diamonds == null)
            return;

        if (_logonUser == null)
            _logonUser = NetworkDataAcquisition.LogonUserJson;
        var j = 0;

        // Each call replaces the list reference and appends a fresh set of boards under the
        // container.
        _allDiamond = new List<GameObject>();
        List<GoodsModel> diamonds = new List<GoodsModel>();
        if (GlobalContext.Current.Diamonds != null && GlobalContext.Current.Diamonds.Length > 0)
            diamonds.AddRange(GlobalContext.Current.Diamonds);
        foreach (var diamond in diamonds)
        {
            var obj = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/New/DiamondBoard"), Vector3.zero, Quaternion.identity);

            obj.transform.localScale = Vector3.one;
            // SetParent keeps world transform by default, so the local scale is reset to one again
            // afterwards.
            obj.transform.SetParent(DiamondList.transform.GetChild(0).transform);
            obj.transform.localScale = new Vector3(1f, 1f, 1f);

            var controller = obj.GetComponent<DiamondBoardController>();
            controller.SetInfo(diamond);

            obj.GetComponent<Button>().onClick.AddListener(OnBuyClick);
            _allDiamond.Add(obj);
            j++;
        }
        // The container is sized to 199 units per board by 253 high, e.g. four diamonds give a
        // width of 796.
        DiamondList.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(199 * j, 253);
    }

    private void CreateWorkersListFromJson()
    {
        if (_logonUser == null)
            _logonUser = NetworkDataAcquisition.LogonUserJson;
        var j = 0;

        _allWorker = new List<GameObject>();
        List<GoodsModel> diamonds = new List<GoodsModel>();
        // Only one board is offered, the next engineer at index MaxVillagers - 1, and only when
        // the Workers array is long enough to hold it.
        if (GlobalContext.Current.Workers.Length >= _logonUser.UserBase.MaxVillagers)
            diamonds.Add(GlobalContext.Current.Workers[_logonUser.UserBase.MaxVillagers - 1]);
        foreach (var diamond in diamonds)
        {
            var obj = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/New/WorkerBoard"), Vector3.zero, Quaternion.identity);

            obj.transform.localScale = Vector3.one;
            obj.transform.SetParent(WorkerList.transform.GetChild(0).transform);
            obj.transform.localScale = new Vector3(1f, 1f, 1f);

            var controller = obj.GetComponent<DiamondBoardController>();
            controller.SetInfo(diamond);
            controller.Haved.gameObject.SetActive(true);
            controller.Haved.text = DDayLocalization.GetString("Own:") + string.Format(" {0}/{1}", _logonUser.UserBase.MaxVillagers, 3);

            obj.GetComponent<Button>().onClick.AddListener(OnBuyWorker);
            _allWorker.Add(obj);
            j++;
        }
        WorkerList.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(199 * j, 253);
    }

    public void OnBuyWorker()
    {
        ShowWorker_DiamondList(0);
        // The price is read before the count changes, so it matches the engineer being bought.
        var price = UnityConfig.WorkerPrice[_logonUser.UserBase.MaxVillagers - 1];
        ConfirmCanvasController.ConfirmBuyWorker(ConfirmAction.BuyWorker, price, result =>
        {
            // A result of "1" means the purchase was confirmed; the local count is raised first so
            // BuyWorkers and the upload receive the new value.
            if (result == "1")
            {
                _logonUser.UserBase.MaxVillagers += 1;
                OnlineActionHelper.BuyWorkers(_logonUser.UserBase.MaxVillagers);
                GlobalContext.Current.UploadDataImmediately();
                Menu.Refresh();
            }
        });
    }

    public void OnBuyClick()
    {
        // All diamond boards share this listener, which gets no argument, so the clicked board is
        // found through the currently selected object.
        Button button = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
        if (button == null)
            return;
        var diamondBoardController = button.GetComponent<DiamondBoardController>();
        if (diamondBoardController == null)
            return;

        diamondBoardController.Checkout();
    }
}
