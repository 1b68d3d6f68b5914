/*
 * A password-reset dialog that checks an email address and sends a reset request. The button
 * handler validates the format, marks a request as pending and calls AELoginHelper.ForgetPwd,
 * whose reply is queued through Loom to the main thread before ForgetPwdCallBack updates the UI.
 * Load localizes the labels and disables island gestures, and OnBgBtnClick closes the dialog and
 * restores gestures unless a request is still pending.
 */
using UnityEngine;

public class AEForgetPwdPanel : MonoBehaviour {
	public static AEForgetPwdPanel Instance;
	
	public UILabel ErrorText;
    public UIInput EmailField;
	public UILabel emaiLabel;
	public UILabel titleLabel;
	public UILabel forgetBtnLabel;
	
	bool _netConnection = false;
	
	void Awake()
	{
        Instance = this;
	}
	
	public void OnForgetpwdBtnClick()
	{
        if (string.IsNullOrEmpty(EmailField.value) || !System.Text.RegularExpressions.Regex.Match(EmailField.value, @"^[a-z0-9A-Z\._\-]+@[a-z0-9A-Z\._\-]+\.[a-zA-Z]{2,3}$").Success)
        {
            ErrorText.gameObject.SetActive(true);
            ErrorText.text = DDayLocalization.GetString("Please enter a valid e-mail account");
            return;
        }
        _netConnection = true;
        AELoginHelper.ForgetPwd(EmailField.value, ls => Loom.QueueOnMainThread(() => ForgetPwdCallBack(ls)));
	}
	
	private void ForgetPwdCallBack(LoginState ls){
		// Cleared first so the OnBgBtnClick call below is not blocked on success.
		_netConnection = false;
        ErrorText.gameObject.SetActive(true);
        if (string.IsNullOrEmpty(ls.Error))
        {
			OnBgBtnClick();
			GlobalContext.WaringMessager.NewMessage(DDayLocalization.GetString("Password reset successfully. Please check your email.")+DDayLocalization.GetString("If you don't receive an email, please contact us"), true);
            
        }
        else
        {
            // The server error text is used as a localization key.
            ErrorText.text = DDayLocalization.GetString(ls.Error);
        }
	}
	
	public void Load(){
		titleLabel.text = DDayLocalization.GetString("Reset Password");
		emaiLabel.text = DDayLocalization.GetString("Enter an email address");
		forgetBtnLabel.text = DDayLocalization.GetString("Ok");
        Islands.IslandsGestureDisabled = true;
		ErrorText.gameObject.SetActive(false);
	}
	
	public void OnBgBtnClick()
	{
		// While a reset request is pending, the dialog cannot be closed.
		if(_netConnection)
		{
			return;
		}
		
		if(DisablePanel.Instance != null)
		{
			DisablePanel.Instance.Hide();
		}
		
		GameObject.Destroy(gameObject);
		Instance = null;
        Islands.IslandsGestureDisabled = false;
	}
}
