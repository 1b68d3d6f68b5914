/*
 * Runs a shop panel with two sections, one for buying an extra worker and one for buying diamond
 * products, and shows only the one that was asked for. Both entry points first call Load, which
 * hides both sections, caches the logged-on user, hooks the products-loaded event and shows the
 * panel. Cards for both sections come from the same prefab and are placed in their own grid and
 * scroll view. The diamond cards are built when product data exists, either when the section is
 * opened or when the ProductsLoaded event fires.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WorldMapShopPanel : PanelCommon
{
    /// <summary>
    /// Set in Awake and cleared in Delete, so it points at this panel only between those two calls.
    /// </summary>
    public static WorldMapShopPanel Instance;
    public GameObject Farmer;
    public GameObject Diamond;
    public GameObject farmerView;
    public GameObject farmerGrid;
    public GameObject farmerPrefab;
    public GameObject diamondView;
    public GameObject diamondGrid;
    UserAllInfo logonUser;
    
    List<GameObject> farmers;
    List<WorldFarmerCard> diamonds;
    /// <summary>
    /// Records whether a product-details request has already been made because the diamond list was
    /// empty; it is set once and nothing here resets it.
    /// </summary>
    bool isFirst;
	// Use this for initialization
	void Awake ()
    {
        this.isFirst = false;
         WorldMapShopPanel.Instance = this;
	}

    public override void Delete()
    {
        base.Delete();
        WorldMapShopPanel.Instance = null;
    }

    public override void OnClose()
    {
        this.Hide();
        this.Farmer.SetActive(false);
        this.Diamond.SetActive(false);
    }

    public void Load()
    {
        this.Farmer.SetActive(false);
        this.Diamond.SetActive(false);
        

        // Removing the handler before adding it keeps a single subscription, however many times
        // Load runs.
        GlobalContext.Current.ProductsLoaded -= new EventHandler(Current_ProductsLoaded);
        GlobalContext.Current.ProductsLoaded += new EventHandler(Current_ProductsLoaded);
        logonUser = NetworkDataAcquisition.LogonUserJson;

        this.Show();
    }
    
    public void LoadBuyFarmer()
    {
        this.Load();

        // The cap is three workers; once reached, a warning is shown and the panel closes without
        // showing the farmer section.
        if (logonUser.UserBase.MaxVillagers >= 3)
        {
            GlobalContext.WaringMessager.NewMessage(DDayLocalization.GetString("You've purchased all the engineers"), false);
            this.OnClose();
            return;
        }
        this.Farmer.SetActive(true);

        // The farmer card is built only once; later calls reuse the first card and refresh its
        // price and count.
        if (farmers == null)
        {
            this.CreateWorkersListFromJson();
        }
        else
        {
            WorldFarmerCard card = farmers[0].GetComponent<WorldFarmerCard>();
            // The price index is the owned count minus one. For example, with MaxVillagers at 2
            // this shows WorkerPrice[1] and "Own:2/3".
            card.Diamonds.text = UnityConfig.WorkerPrice[logonUser.UserBase.MaxVillagers-1].ToString();
            card.Count.text = DDayLocalization.GetString("Own:") + String.Format("{0}/{1}", logonUser.UserBase.MaxVillagers, 3);
        }
        GlobalContext.Current.PopupButton(this.farmers, 1f);
        this.Farmer.SetActive(true);
    }

    public void LoadBuyDiamonds()
    {
        this.Load();

        this.Farmer.SetActive(false);

        // If an object named AchieveCanvas exists, this stops with the panel shown but both
        // sections hidden.
        if (GameObject.Find("AchieveCanvas") != null)
            return;

        if (GlobalContext.Current.Diamonds == null || GlobalContext.Current.Diamonds.Length == 0)
        {
            // Only the first call with no products asks for product details; later calls only show
            // a wait message. The panel closes in both cases.
            if (!this.isFirst)
            {
                this.isFirst = true;
                AndroidManager.Instance.GetProductDetails();
            }
            else
            {
                GlobalContext.WaringMessager.NewMessage(DDayLocalization.GetString("Retrieving products information from server, please try again later."), false);
            }
            this.OnClose();
            return;
        }

        if (diamonds == null)
        {
            this.CreateDiamondListFromJson();
        }
        
        this.PopupButton();
        this.Diamond.SetActive(true);
    }

    /// <summary>
    /// Each diamond card is refreshed before its object is passed to the shared popup animation
    /// with a factor of 1.
    /// </summary>
    void PopupButton()
    {
        List<GameObject> gos = new List<GameObject>();
        for (int i = 0; i < diamonds.Count; i++)
        {
            diamonds[i].Refresh();
            gos.Add(diamonds[i].gameObject);
        }
        GlobalContext.Current.PopupButton(gos, 1f);
    }

    void Current_ProductsLoaded(object sender, EventArgs e)
    {
        this.CreateDiamondListFromJson();
    }

    void CreateWorkersListFromJson()
    {
        if (logonUser == null)
        {
            logonUser = NetworkDataAcquisition.LogonUserJson;
        }

        int i = 0;
        farmers = new List<GameObject>();
        List<GoodsModel> tmp = new List<GoodsModel>();

        // At most one card is made: the Workers entry at index MaxVillagers-1, and only when the
        // array is that long; otherwise the farmer list stays empty.
        if (GlobalContext.Current.Workers.Length >= logonUser.UserBase.MaxVillagers)
        {
            tmp.Add(GlobalContext.Current.Workers[logonUser.UserBase.MaxVillagers-1]);
        }
        foreach (GoodsModel item in tmp)
        {
            GameObject go = GameObject.Instantiate(farmerPrefab) as GameObject;
            go.transform.parent = farmerGrid.transform;
            go.transform.localScale = new Vector3(1, 1, 1);
            go.GetComponent<UIDragScrollView>().scrollView = farmerView.GetComponent<UIScrollView>();

            WorldFarmerCard w = go.GetComponent<WorldFarmerCard>();
            // The card gets the owned count and the cap of 3 for its display.
            w.Load(item, logonUser.UserBase.MaxVillagers, 3);
            farmers.Add(go);
            i++;
        }

        farmerGrid.GetComponent<UIGrid>().Reposition();
    }

    void CreateDiamondListFromJson()
    {
        // With no product array this returns early, so the diamonds list can stay null.
        if (GlobalContext.Current.Diamonds == null)
        {
            return;
        }

        if (logonUser == null)
        {
            logonUser = NetworkDataAcquisition.LogonUserJson;
        }

        int i = 0;
        diamonds = new List<WorldFarmerCard>();
        List<GoodsModel> tmp = new List<GoodsModel>();

        if (GlobalContext.Current.Diamonds != null && GlobalContext.Current.Diamonds.Length > 0)
            tmp.AddRange(GlobalContext.Current.Diamonds);

        foreach (GoodsModel item in tmp)
        {
            GameObject go = GameObject.Instantiate(farmerPrefab) as GameObject;
            go.transform.parent = diamondGrid.transform;
            go.transform.localScale = new Vector3(1, 1, 1);
            go.GetComponent<UIDragScrollView>().scrollView = diamondView.GetComponent<UIScrollView>();

            WorldFarmerCard w = go.GetComponent<WorldFarmerCard>();
            // Diamond products get zero for both count and cap.
            w.Load(item, 0, 0);
            diamonds.Add(w);
            i++;
        }

        // Reposition lays the newly added children out in the grid.
        diamondGrid.GetComponent<UIGrid>().Reposition();
    }

	
}
