/*
 * Change-password dialog for an email-bound account. It fills its labels with localized text and
 * checks the old, new and confirmation passwords locally before sending AELoginHelper.ChangePwd.
 * The reply is queued onto the main thread through Loom before any UI is touched. Success closes
 * the panel and posts a message, and failure shows the localized error. While a request is
 * pending, _netConnection keeps the panel from being destroyed. selectpwd makes Root rise only
 * once for each focused field.
 */
using UnityEngine;

public class AEChangePwdPanel : MonoBehaviour {
	public static AEChangePwdPanel Instance;
	
	public UILabel titleLabel;
	public UILabel oldPwdLabel;
	public UILabel pwdLabel;
	public UILabel confirmLabel;
	public UILabel changeBtnLabel;

	public UILabel ErrorText;
    public UIInput OldPwdText;
    public UIInput PwdText;
    public UIInput PwdVerifyText;
    public GameObject Root;
	
	/// <summary>
	/// True from sending the request until its callback runs; while it is set, OnBgBtnClick will
	/// not destroy the panel.
	/// </summary>
	bool _netConnection = false;
	
	/// <summary>
	/// Tracks whether Root is currently raised, so repeated select events do not stack offsets.
	/// </summary>
	bool selectpwd = false;
	
	void Awake()
	{
		Instance = this;
		ErrorText.gameObject.SetActive(false);
	}
		
	public void OnChangepwdBtnClick()
	{
        // Both the old and new passwords must be 3 to 8 characters, so a 9-character old password
        // stops here before any request is made.
        if (string.IsNullOrEmpty(OldPwdText.value) || OldPwdText.value.Length > 8 || OldPwdText.value.Length < 3)
        {
            ErrorText.gameObject.SetActive(true);
            ErrorText.text = DDayLocalization.GetString("Password length should be 3 to 8 characters");
            return;
        }
        if (string.IsNullOrEmpty(PwdText.value) || PwdText.value.Length > 8 || PwdText.value.Length < 3)
        {
            ErrorText.gameObject.SetActive(true);
            ErrorText.text = DDayLocalization.GetString("Password length should be 3 to 8 characters");
            return;
        }

        // The confirmation must equal the new password exactly, using an ordinal, case-sensitive
        // comparison.
        if (string.IsNullOrEmpty(PwdVerifyText.value) || !string.Equals(PwdText.value, PwdVerifyText.value))
        {
            ErrorText.gameObject.SetActive(true);
            ErrorText.text = DDayLocalization.GetString("The passwords must be the same");
            return;
        }
        _netConnection = true;
		AELoginHelper.ChangePwd(GlobalContext.Current.UserBindState.BindAccount, OldPwdText.value, PwdText.value, ls => Loom.QueueOnMainThread(() => ChangePwdCallBack(ls)));
	}
	
	private void ChangePwdCallBack(LoginState ls){
		_netConnection = false;
        ErrorText.gameObject.SetActive(true);
        if (string.IsNullOrEmpty(ls.Error))
        {
			OnBgBtnClick();
			GlobalContext.WaringMessager.NewMessage(DDayLocalization.GetString("Password has been changed successfully."), false);
            
        }
        else
        {
            ErrorText.text = DDayLocalization.GetString(ls.Error);
        }
	}
	
	public void Load(){
		titleLabel.text = DDayLocalization.GetString("Change Password");
		oldPwdLabel.text = DDayLocalization.GetString("Enter your password");
		pwdLabel.text = DDayLocalization.GetString("Enter a password");
		confirmLabel.text = DDayLocalization.GetString("Verify the password");
		changeBtnLabel.text = DDayLocalization.GetString("Ok");
        Islands.IslandsGestureDisabled = true;
		
		// A bind account without an '@' is not treated as an email account, so the panel closes
		// right after loading.
		if(!GlobalContext.Current.UserBindState.BindAccount.Contains("@"))
		{
			AEDebugger.Info("绑定信息非AE账号");
			OnBgBtnClick();
		}
		
	}
	
	public void OnBgBtnClick()
	{
		if(DisablePanel.Instance != null)
		{
			DisablePanel.Instance.Hide();
		}
		
        if (_netConnection) return;
        GameObject.Destroy(gameObject);
		Instance = null;
		Islands.IslandsGestureDisabled = false;
	}
	
	public void OnTextSelect(GameObject fouce)
	{
		int up = 70;
		if(fouce.name == "ConfirmPassword")
		{
			up = 140;
		}
		
		if(selectpwd)
		{
			return;
		}
		Root.transform.position += new Vector3(0,up,0);
		selectpwd = true;
	}
	
	public void OnTextUnSelect(GameObject fouce)
	{
		// The offset is chosen per field, 140 for ConfirmPassword and 70 otherwise, matching what
		// OnTextSelect added for the same field.
		int up = 70;
		if(fouce.name == "ConfirmPassword")
		{
			up = 140;
		}
		if(selectpwd)
		{
			Root.transform.position -= new Vector3(0,up,0);
		}
		selectpwd = false;
	}
}
