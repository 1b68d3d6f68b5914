/*
 * Represents one slot of the gem production queue. Slot Id shows the icon and cancel button for
 * entry Id of ProductGemstoneLine, and hides both when the queue is shorter than that. Update
 * polls the shared logon user data every frame, so the slot follows queue changes without being
 * told about them. Cancelling removes the entry, reports it through OnlineActionHelper and moves
 * the end times of later entries earlier by the time freed. Unlocking spends diamonds, after a
 * confirmation panel, to raise GemstoneOpenCount.
 */
using UnityEngine;

public class GemstoneProductCard : MonoBehaviour
{
    /// <summary>
    /// Index of this slot in the production queue, also compared against GemstoneOpenCount. It is
    /// set by Init.
    /// </summary>
    public int Id;

    public UIButton BackgroundBtn;
    public UIButton CancelBtn;
    public UISprite ProductIcon;

    public void Init(int id)
    {
        Id = id;
    }

    void RefreshLine()
    {
        // Slot Id counts as opened once GemstoneOpenCount exceeds Id, so a count of 2 opens slots
        // 0 and 1. The sprite check makes the swap, and the clearing of the button's click
        // handlers, happen only once.
        if (NetworkDataAcquisition.LogonUserJson.GemstoneOpenCount >= Id + 1
            && BackgroundBtn.normalSprite != "Bg_Crystal_1")
        {
            BackgroundBtn.normalSprite = "Bg_Crystal_1";
            BackgroundBtn.onClick.Clear();
        }

        if (NetworkDataAcquisition.LogonUserJson.ProductGemstoneLine.Count > Id)
        {
            // The queued entry's Id is a key into GemConfigs, and the icon comes from that config.
            ProductIcon.spriteName = NetworkDataAcquisition.GemConfigs[NetworkDataAcquisition.LogonUserJson.ProductGemstoneLine[Id].Id].IconName;

            if (!CancelBtn.gameObject.activeSelf)
            {
                CancelBtn.gameObject.SetActive(true);
            }

            if (!ProductIcon.gameObject.activeSelf)
            {
                ProductIcon.gameObject.SetActive(true);
            }
        }
        else
        {
            if (CancelBtn.gameObject.activeSelf)
            {
                CancelBtn.gameObject.SetActive(false);
            }

            if (ProductIcon.gameObject.activeSelf)
            {
                ProductIcon.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Calls RefreshLine every frame, so nothing has to notify this card when the queue changes.
    /// </summary>
    void Update()
    {
        RefreshLine();
    }

    public void OnCancelBtnClick()
    {
        if (NetworkDataAcquisition.LogonUserJson.ProductGemstoneLine.Count > Id)
        {
            int leftTime = 0;
            // Slot 0 is the entry currently in production, so its freed time is what remains until
            // its EndTime at the current server time.
            if (Id == 0)
            {
                leftTime = NetworkDataAcquisition.LogonUserJson.ProductGemstoneLine[Id].EndTime - GlobalContext.ServerTime.UtcTimestamp;
                // When the gemstone panel is open, it handles the cancel itself. Otherwise this
                // card asks through ConfirmPanel and creates that panel first if none exists.
                if (GemstonePanel.Instance != null)
                {
                    GemstonePanel.Instance.OnCancelBtnClick();
                }
                else
                {
                    if (ConfirmPanel.Instance == null)
                    {
                        DynamicPanelController.Instance.CreatePanel("ConfirmPanel", CommonRoot.Instance.transform);
                    }

                    // Runs only on confirm. It reports the end time and current server time,
                    // removes the entry, then moves every later entry's EndTime earlier by
                    // leftTime, because those entries were queued behind it.
                    System.Action confirm = () =>
                    {
                        OnlineActionHelper.CancelProductGem(NetworkDataAcquisition.LogonUserJson.ProductGemstoneLine[Id].EndTime, GlobalContext.ServerTime.UtcTimestamp);
                        NetworkDataAcquisition.LogonUserJson.ProductGemstoneLine.RemoveAt(Id);
                        for (int i = Id; i < NetworkDataAcquisition.LogonUserJson.ProductGemstoneLine.Count; i++)
                        {
                            NetworkDataAcquisition.LogonUserJson.ProductGemstoneLine[i].EndTime -= leftTime;
                        }
                    };

                    string title = DDayLocalization.GetString("Stop product?");
                    string subtitle = DDayLocalization.GetString("Do you really want to stop product it?");
                    ConfirmPanel.Instance.Load(title, subtitle, confirm, null);
                }
            }
            else
            {
                // Entries after slot 0 have not started, so the freed time is the full ProductTime
                // of the entry's gem config. For example, cancelling a gem with ProductTime 300 in
                // slot 2 moves slots 3 and later earlier by 300.
                int time = NetworkDataAcquisition.LogonUserJson.ProductGemstoneLine[Id].Id;
                time = NetworkDataAcquisition.GemConfigs[time].ProductTime;
                leftTime = time;
                // This path cancels at once, with no confirmation, and passes -1 where slot 0
                // passes the server time.
                OnlineActionHelper.CancelProductGem(NetworkDataAcquisition.LogonUserJson.ProductGemstoneLine[Id].EndTime, -1);
                NetworkDataAcquisition.LogonUserJson.ProductGemstoneLine.RemoveAt(Id);
                for (int i = Id; i < NetworkDataAcquisition.LogonUserJson.ProductGemstoneLine.Count; i++)
                {
                    NetworkDataAcquisition.LogonUserJson.ProductGemstoneLine[i].EndTime -= leftTime;
                }
            }
        }
    }

    public void OnUnlockBtnClick()
    {
        // The price is indexed by the current open count, which is the index of the next slot to
        // open. The lambda uses this value as it was read when the dialog opened.
        int needDiamond = Constants.GemProductPrice[NetworkDataAcquisition.LogonUserJson.GemstoneOpenCount];
        if (ConfirmPanel.Instance == null)
        {
            DynamicPanelController.Instance.CreatePanel("ConfirmPanel", CommonRoot.Instance.transform);
        }

        System.Action confirm = () =>
        {
            // Diamonds are checked at confirm time, not when the dialog opened. Local state is
            // updated before OpenGemstone reports the spend, and then Menu.Refresh is called.
            if (NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds >= needDiamond)
            {
                NetworkDataAcquisition.LogonUserJson.UserBase.Diamonds -= needDiamond;
                NetworkDataAcquisition.LogonUserJson.GemstoneOpenCount += 1;

                OnlineActionHelper.OpenGemstone(needDiamond);

                Menu.Refresh();
            }
            else
            {
                GlobalContext.WaringMessager.NewMessage(DDayLocalization.GetString("Not enough Diamonds!"), false);
            }
        };

        string title = DDayLocalization.GetString("Unlocks:");
        string subtitle = string.Format(DDayLocalization.GetString("Do you want to use {0} diamonds to unlock?"), needDiamond);
        ConfirmPanel.Instance.Load(title, subtitle, confirm, null);
    }
}
