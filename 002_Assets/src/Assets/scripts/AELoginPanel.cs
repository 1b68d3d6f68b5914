/*
 * Email login dialog. After validating input it calls AELoginHelper.Login and routes the result by
 * ChangeAccount. Modes 0 and 2 save the account and reload the Loading scene, and mode 2 logs out
 * first. Any other value asks for the account's bind status on this device, then binds, rebinds or
 * closes depending on the reply. A successful bind also saves the account and reloads Loading.
 * _netConnection blocks closing and repeated logins while a request is in flight. The panel can
 * also hand off to the register or forgot-password panels.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

public class AELoginPanel : MonoBehaviour {
	public UILabel Title;
	public UILabel EmailTitle;
	public UILabel PwdTitle;
	public UILabel LoginLabel;
	public UILabel RegisterLabel;
	public UILabel ForgetLabel;
	public static AELoginPanel Instance;
	public UILabel ErrorText;
    public UIButton LoginButton;
    public UIInput EmailText;
    public UIInput PwdText;
    public GameObject Root;
	
	bool _netConnection = false;
	/// <summary>
	/// Any value other than 0 or 2 takes the bind-status path in LoginCallBack.
	/// </summary>
	public int ChangeAccount = 1; // 0 从setting选择账号，1 首次更改账号，2更改账号 
	
	bool selectpwd = false;
	/// <summary>
	/// Holds the email returned by a successful login, for the bind-status and binding steps that
	/// follow.
	/// </summary>
	string email = string.Empty;
	
	void Awake()
	{
        Instance = this;
		ErrorText.gameObject.SetActive(false);
	}
	
	public void Load(){
		Title.text = DDayLocalization.GetString("ALTEVEL login");
		EmailTitle.text = DDayLocalization.GetString("Enter an email address");
		PwdTitle.text = DDayLocalization.GetString("Enter a password");
		LoginLabel.text = DDayLocalization.GetString("Login");
		RegisterLabel.text = DDayLocalization.GetString("Register");
		ForgetLabel.text = DDayLocalization.GetString("Forget password?");
        Islands.IslandsGestureDisabled = true;
	}
	
	public void OnBgButtonClick()
	{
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
	
	public void OnLoginClick()
	{
		if(_netConnection)
		{
			return;
		}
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
        // Set before the request, so further clicks or background taps are ignored until a
        // callback clears it.
        _netConnection = true;

        AELoginHelper.Login(EmailText.value, PwdText.value, LoginCallBack);
	}
	
	private void LoginCallBack(LoginState ls){
		
		// The login reply is moved to the main thread before it touches UI, Persistence or scene
		// loading.
		Loom.QueueOnMainThread(()=>{
			if (string.IsNullOrEmpty(ls.Error)) {
				email = ls.Email;
				
				if(ChangeAccount == 2)
				{
					OnlineActionHelper.Logout();
				}
					
				if(ChangeAccount == 2 || ChangeAccount == 0) // 改变账号后，进入load login画面，会重新再获得bind 信息
				{
					_netConnection = false;
					GlobalContext.Current.kickOutUser = true;
					Persistence.Save("Account", ls.Email);
					NetworkDataAcquisition.Progress = 0;
					Application.LoadLevel("Loading");
				}
				else
				{
					AELoginHelper.GetBindStatus(ls.Email, SystemInfo.deviceUniqueIdentifier, GetBindStatusCallBack);
				}
					
			}
	        else
	        {
				_netConnection = false;
	            ErrorText.gameObject.SetActive(true);
	            ErrorText.text = DDayLocalization.GetString(ls.Error);
	        }
		});
	}
	
	private void GetBindStatusCallBack(BindState bs){
		if (string.IsNullOrEmpty(bs.Error)) {
			// A non-empty BindDeviceId counts as already bound. Only settings mode 0 continues
			// with loading; other modes show an error.
			if(!string.IsNullOrEmpty(bs.BindDeviceId))
			{
				_netConnection = false;
				if(ChangeAccount == 0) // 从设置进入
				{
					Persistence.Save("Account", email);
					NetworkDataAcquisition.Progress = 0;
					Application.LoadLevel("Loading");
				}
				else
				{
	            	ErrorText.gameObject.SetActive(true);
	            	ErrorText.text = DDayLocalization.GetString("The account has been bound, please use the other account");
				}
			}
			else
			{
				// The reply decides the next step. An empty or whitespace BindAccount binds this
				// email to the device id. A different account rebinds with an empty device id. The
				// same account just closes the panel.
				if(string.IsNullOrEmpty(bs.BindAccount.Trim())) // 账号没绑定
				{
					AELoginHelper.Binding(email, SystemInfo.deviceUniqueIdentifier, BindCallBack);
					return;
				}else if(bs.BindAccount != email)
				{
					AELoginHelper.Binding(email, string.Empty, BindCallBack);  //改绑账号
					return;
				}
				else  // 账号已经绑定
				{
					_netConnection = false;
					// _netConnection is cleared first because OnBgButtonClick returns early while
					// it is set.
					OnBgButtonClick();
					return;
				}
				
			}
				
		}
        else
        {
			_netConnection = false;
            ErrorText.gameObject.SetActive(true);
            ErrorText.text = DDayLocalization.GetString(bs.Error);
        }
	}
	
	private void BindCallBack(BindState bs){
		Loom.QueueOnMainThread(()=>{
			_netConnection = false;
			if (string.IsNullOrEmpty(bs.Error)) {
				// The saved account is the one echoed back in the bind reply, not the text typed
				// in the email field.
				Persistence.Save("Account", bs.BindAccount);
				NetworkDataAcquisition.Progress = 0;
				Application.LoadLevel("Loading");
			}
	        else
	        {
	            ErrorText.gameObject.SetActive(true);
	            ErrorText.text = DDayLocalization.GetString(bs.Error);
	        }
		});
	}
	
	
	
	public void OnRegisterClick()
	{
		
		if(AERegisterPanel.Instance == null)
		{
			if(CommonRoot.Instance == null)
				DynamicPanelController.Instance.CreatePanel("AERegisterPanel",null);
			else
            	DynamicPanelController.Instance.CreatePanel("AERegisterPanel",CommonRoot.Instance.gameObject.transform);
		}

		// This panel closes itself, unless a request is pending, before the register panel loads
		// its localized labels.
		OnBgButtonClick();
		AERegisterPanel.Instance.Load();
	}
	
	public void OnForgetPwClick()
	{
		
		if(AEForgetPwdPanel.Instance == null)
		{
			if(CommonRoot.Instance == null)
				DynamicPanelController.Instance.CreatePanel("AEForgetPwdPanel",null);
			else
            	DynamicPanelController.Instance.CreatePanel("AEForgetPwdPanel",CommonRoot.Instance.gameObject.transform);
		}

		OnBgButtonClick();
		AEForgetPwdPanel.Instance.Load();
	}
	
	/// <summary>
	/// Raises Root once by up units (default 70) to make room for the keyboard. Further calls are
	/// ignored until OnTextUnSelect runs.
	/// </summary>
	public void OnTextSelect(int up = 70)
	{
		
		if(selectpwd)
		{
			return;
		}
		Root.transform.position += new Vector3(0,up,0);
		selectpwd = true;
	}
	
	/// <summary>
	/// Lowering uses this call's up value, so it undoes the raise only when the same amount is
	/// passed.
	/// </summary>
	public void OnTextUnSelect(int up = 70)
	{
		if(selectpwd)
		{
			Root.transform.position -= new Vector3(0,up,0);
		}
		selectpwd = false;
	}
}
