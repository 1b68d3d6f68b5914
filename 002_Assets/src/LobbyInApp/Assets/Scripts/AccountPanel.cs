/*
 * A singleton-style account panel. Load fills the localized button labels and stores the mode,
 * then hides both button groups so SelectAccount can reveal one of them before the panel is shown.
 * Mode 0 shows the change-account group; any other value shows the bind group, which hides the
 * guest button once the user has a bound account. The Facebook button starts Facebook login and
 * closes the panel. The mobile button opens the AE login panel, creating it if needed, and tells
 * it whether an account is already bound.
 */
using UnityEngine;
using Newtonsoft.Json;

public class AccountPanel : PanelCommon {

    public static class ACCOUNT_OPERATE_TYPE
    {
        /// <summary>
        /// CHANGE matches the value 0 that SelectAccount treats as the change-account view.
        /// </summary>
        public const int CHANGE = 0;
        public const int BING = 1;
    }

    /// <summary>
    /// Set in Awake and cleared in Delete, so it is null whenever no panel is alive.
    /// </summary>
    public static AccountPanel Instance;
    public GameObject BindAccount;
    public GameObject ChangeAccount;

    public UILabel BindFacebookLabel;
    public UILabel BindAEMobileLabel;
    public UILabel BindGuestLabel;

    public UILabel ChangeFacebookLabel;
    public UILabel ChangeAEMobileLabel;

    public UILabel Title;    
    public UILabel Description;

    /// <summary>
    /// Mode passed to Load; 0 selects the change group and any other value selects the bind group.
    /// </summary>
    private int type;
    
    void Awake() {
        Instance = this;
    }

    public override void Delete ()
    {
        base.Delete ();
        Instance = null;
    }

    public override void Show ()
    {
        base.Show ();
    }

    public override void Hide ()
    {
        base.Hide ();
    }

    public override void OnClose ()
    {             
        // Lets island gestures work again before the panel hides.
        Islands.IslandsGestureDisabled = false;
        Hide ();
    }  

    public void OnBtnFacebook()
    {
        GlobalContext.Current.OnFBLogin();
        OnClose ();        
    }

    public void OnBtnAEMobile()
    {
        // Creates the AE login panel under the common root only when its Instance is null, because
        // the lines below use that Instance.
        if (AELoginPanel.Instance == null) {
			DynamicPanelController.Instance.CreatePanel("AELoginPanel", CommonRoot.Instance.gameObject.transform);
        }

        // A non-empty BindAccount gives ChangeAccount 2; null or empty gives 1.
        if (!string.IsNullOrEmpty(GlobalContext.Current.UserBindState.BindAccount))
			AELoginPanel.Instance.ChangeAccount = 2;
		else
           AELoginPanel.Instance.ChangeAccount = 1;

        // This panel closes before the AE login panel's Load runs.
        OnClose ();
        AELoginPanel.Instance.Load ();        
    }
    public void OnBtnGuest()
    {
        OnClose();
    }

    /// <summary>
    /// 0: change account, otherwise: bind account
    /// </summary>
    public void Load(int _type)
    {
        BindFacebookLabel.text = ChangeFacebookLabel.text = DDayLocalization.GetString("Facebook");
        BindAEMobileLabel.text = ChangeAEMobileLabel.text = DDayLocalization.GetString("AEMobile");
        BindGuestLabel.text = DDayLocalization.GetString("Guest");

        type = _type;
        // Both groups are hidden first, so a repeated Load with a different mode leaves only one
        // group visible.
        BindAccount.SetActive (false);
        ChangeAccount.SetActive (false);

        SelectAccount ();
        Show ();
    }

    private void SelectAccount()
    {
        if (type == 0)
        {
            ChangeAccount.SetActive(true);
        }
        else
        {
            BindAccount.SetActive(true);

            if (!string.IsNullOrEmpty(GlobalContext.Current.UserBindState.BindAccount))
            {
                // The whole guest button (the label's parent) is hidden when an account is already
                // bound.
                BindGuestLabel.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                BindGuestLabel.transform.parent.gameObject.SetActive(true);
            }
        }
    }
}
