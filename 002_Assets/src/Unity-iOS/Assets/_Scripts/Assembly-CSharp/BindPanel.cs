/*
 * Shows a popup for linking the player's account, or for changing login when an account is already
 * linked. Load sets the text from the bind state and turns off island gestures. Every button
 * closes the panel through OnBgButtonClick, which destroys it, clears Instance and turns gestures
 * back on. The AE button also opens the AE login panel, or reuses an open one, and passes 2 to it
 * when an account is bound, otherwise 1.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class BindPanel : MonoBehaviour
{
    /// <summary>
    /// Holds the open panel and is set back to null when the panel closes.
    /// </summary>
    public static BindPanel Instance = null;

    public UnityEngine.UI.Button FBButton;
    public UnityEngine.UI.Button AEButton;
    public UnityEngine.UI.Button GuestButton;
    public UnityEngine.UI.Text TitleText;
    public UnityEngine.UI.Text DescText;
    
    private void Awake()
    {
        Instance = this;
    }

    public void Load()
    {
        if (!string.IsNullOrEmpty(GlobalContext.Current.UserBindState.BindAccount))
        {
            // The guest option is hidden only when an account is already bound.
            GuestButton.gameObject.SetActive(false);
            TitleText.text = DDayLocalization.GetString("Change Login");
            DescText.text = string.Empty;
        }
        else
        {
            TitleText.text = DDayLocalization.GetString("Bind Account");
            DescText.text = DDayLocalization.GetString("You are also not bound an account, suggest you bind the account so that you can always replace equipment landing the game.");
        }

        Islands.IslandsGestureDisabled = true;
    }

    public void OnBgButtonClick()
    {
        Destroy(gameObject);
        Instance = null;

        Islands.IslandsGestureDisabled = false;
    }

    public void OnFbButtonClick()
    {
        GlobalContext.Current.OnFBLogin();
        OnBgButtonClick();
    }

    public void OnAEButtonClick()
    {
        if (AELoginPanel.Instance == null)
        {
            DynamicPanelController.Instance.CreatePanel("AELoginPanel", CommonRoot.Instance.gameObject.transform);
        }

        // This panel closes first, and the AE login panel is then set up through its Instance, so
        // the creation step above must leave that Instance set.
        this.OnBgButtonClick();

        if (!string.IsNullOrEmpty(GlobalContext.Current.UserBindState.BindAccount))
        {
            AELoginPanel.Instance.ChangeAccount = 2;
        }
        else
        {
            AELoginPanel.Instance.ChangeAccount = 1;
        }

        AELoginPanel.Instance.Load();
    }

    public void OnGuestButtonClick()
    {
        OnBgButtonClick();
    }
}
