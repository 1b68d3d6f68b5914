/*
 * Account registration dialog. It checks email format, password length and confirmation locally,
 * sends AELoginHelper.Register, and handles the reply on the main thread through Loom. On success
 * it opens or reuses the login panel, switching it to account-change mode 2 when a bind account
 * already exists, and then closes itself. On failure it shows the localized error. Like the other
 * AE panels, it sets Islands.IslandsGestureDisabled while open and raises Root once while a field
 * is focused.
 */
using UnityEngine;

public class AERegisterPanel : MonoBehaviour {
	public UILabel title;
	public UILabel emaiLabel;
	public UILabel pwdLabel;
	public UILabel confirmpwdLabel;
	public UILabel registerBtnLabel;
    public static AERegisterPanel Instance;
	public UILabel ErrorText;
    public UIInput EmailText;
    public UIInput PwdText;
    public UIInput PwdVerifyText;
    public GameObject Root;

	bool _netConnection = false;
	
	bool selectpwd = false;

    void Awake()
	{
        Instance = this;
	    ErrorText.gameObject.SetActive(false);
	}
	
	public void Load(){
		title.text = DDayLocalization.GetString("Register a new account");
		emaiLabel.text = DDayLocalization.GetString("Enter an email address");
		pwdLabel.text = DDayLocalization.GetString("Enter a password");
		confirmpwdLabel.text = DDayLocalization.GetString("Verify the password");
		registerBtnLabel.text = DDayLocalization.GetString("Register");
        Islands.IslandsGestureDisabled = true;
	}
	
	public void OnBgButtonClick()
	{
       if (_netConnection) return;
		if(DisablePanel.Instance != null)
		{
			DisablePanel.Instance.Hide();
		}
		GameObject.Destroy(gameObject);
        Instance = null;
        Islands.IslandsGestureDisabled = false;
	}

	public void OnRegisterClick()
	{
        ErrorText.gameObject.SetActive(false);
        
        if (string.IsNullOrEmpty(EmailText.value) || !System.Text.RegularExpressions.Regex.Match(EmailText.value, @"^[a-z0-9A-Z\._\-]+@[a-z0-9A-Z\._\-]+\.[a-zA-Z]{2,3}$").Success)
        {
            ErrorText.gameObject.SetActive(true);
            ErrorText.text = DDayLocalization.GetString("Please enter a valid e-mail account");
            return;
        }
        if (string.IsNullOrEmpty(PwdText.value) || PwdText.value.Length > 8 || PwdText.value.Length < 3)
        {
            ErrorText.gameObject.SetActive(true);
            ErrorText.text = DDayLocalization.GetString("Password length should be 3 to 8 characters");
            return;
        }

        if (string.IsNullOrEmpty(PwdVerifyText.value) || !string.Equals(PwdText.value, PwdVerifyText.value))
        {
            ErrorText.gameObject.SetActive(true);
            ErrorText.text = DDayLocalization.GetString("The passwords must be the same");
            return;
        }
		
		_netConnection = true;
		// Only the callback's work is queued to the main thread; the request itself is started
		// here.
		AELoginHelper.Register(EmailText.value, PwdText.value, ls => Loom.QueueOnMainThread(() => RegisterCallBack(ls)));
	}
	
	protected void RegisterCallBack(LoginState ls){
        // Cleared first so the OnBgButtonClick call below can actually close the panel.
        _netConnection = false;
		if (string.IsNullOrEmpty(ls.Error)) 
		{
            if(AELoginPanel.Instance == null)
            {
            	// Without CommonRoot, the login panel is created with no parent.
            	if(CommonRoot.Instance == null)
                	DynamicPanelController.Instance.CreatePanel("AELoginPanel",null);
				else
                	DynamicPanelController.Instance.CreatePanel("AELoginPanel",CommonRoot.Instance.gameObject.transform);
            }
			// An existing bind account means this registration replaces it. Mode 2 makes the later
			// login log out and reload the Loading scene.
			if(!string.IsNullOrEmpty(GlobalContext.Current.UserBindState.BindAccount))
			{
				AELoginPanel.Instance.ChangeAccount = 2;
			}
			
			AELoginPanel.Instance.Load();
            OnBgButtonClick();
		}
        else
        {
			// Any exception raised while showing the error is swallowed, so it never escapes the
			// callback.
			try
			{
				ErrorText.gameObject.SetActive(true);
            	ErrorText.text = DDayLocalization.GetString(ls.Error);
			}
			catch
			{
			}   
			return;
        }
	}
	
	/// <summary>
	/// ConfirmPassword needs the larger 140 lift and other fields need 70. Only the first select
	/// after an unselect moves Root.
	/// </summary>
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
