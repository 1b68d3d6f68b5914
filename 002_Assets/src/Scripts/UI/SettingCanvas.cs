/*
 * Drives a settings canvas. Load shows it, hides the language list, blocks island gestures and
 * calls _changeButtonStatus, which every toggle also calls to redraw. The music, sound and
 * vibration flags live in Persistence, default to on when missing, and choose between two sprites.
 * Choosing a different language asks for confirmation through PopupPanel: confirming stores the
 * language and reloads the Loading scene, while cancelling only touches the gesture flag. The bind
 * and password buttons close this canvas and then load other panels.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SettingCanvas : MonoBehaviour
{
	public static SettingCanvas Instance;

	//设置按钮
	public Button ButtonMusic;

	public Button ButtonSound;

	public Button ButtonShock;

	public Button ButtonLangue;

	public Button ButtonSendEmail;

	/// <summary>
	/// _changeButtonStatus uses this sprite when a flag is true and the next one when it is false.
	/// </summary>
	public Sprite _buttonSmallSettingsBackground;

	public Sprite _buttonSmallSettingsBackgroundOn;

	public Text VersionText;

	// 语言选项
	public GameObject LanguageCanvas;

	// 绑定设置按钮
	public Button ButtonBind;

	// 更换账号按钮
	public Button ButtonChangeAccount;

	//修改密码按钮
	public Button ButtonChangePwd;

	private void Awake()
	{
		Instance = this;
	}

	public void Load()
	{
		this.gameObject.SetActive(true);
		if (LanguageCanvas.activeSelf)
		{
			LanguageCanvas.SetActive(false);
		}
		// The current language code is looked up as a localization key; a result of "en-US" is
		// shown as "English".
		ButtonLangue.transform.Find("TextOn").GetComponent<Text>().text = "en-US".Equals(DDayLocalization.GetString(DDayLocalization.GetLanguage())) ? "English" : DDayLocalization.GetString(DDayLocalization.GetLanguage());
		Islands.IslandsGestureDisabled = true;
		_changeButtonStatus();
	}

	/// <summary>
	/// 点击关闭按钮
	/// </summary>
	public void OnClose()
	{
		this.gameObject.SetActive(false);
		Islands.IslandsGestureDisabled = false;
	}
	/// <summary>
	/// 点击背景音乐按钮
	/// </summary>
	public void OnMusic()
	{
		bool inMusic = Persistence.Get<bool>("IsPlayMusic");
		inMusic = !inMusic;
		Persistence.Save("IsPlayMusic", inMusic);
		_changeButtonStatus();
	}

	/// <summary>
	/// 点击音效按钮
	/// </summary>
	public void OnSound()
	{
		bool Sound = Persistence.Get<bool>("IsPlaySound");
		Sound = !Sound;
		Persistence.Save("IsPlaySound", Sound);
		_changeButtonStatus();
	}
	/// <summary>
	/// 点击震动按钮
	/// </summary>
	public void OnShock()
	{
		// Vibration uses the IsShock key, which _changeButtonStatus seeds to true when it is
		// missing.
		bool Shock = Persistence.Get<bool>("IsShock");
		Shock = !Shock;
		Persistence.Save("IsShock", Shock);
		_changeButtonStatus();
	}

	/// <summary>
	/// 点击开发者按钮
	/// </summary>
	public void OnSendEmail()
	{
		GlobalContext.Current.OnSendEmail();
	}

	/// <summary>
	/// 点击选择语言按钮
	/// </summary>
	public void OnLanguage()
	{
		LanguageCanvas.SetActive(true);
		_changeButtonStatus();
	}

	/// <summary>
	/// 选择语言
	/// </summary>
	/// <param name="language"></param>
	public void OnSelectLanguage(string language)
	{
		string _languageName = string.Empty;
		_languageName = DDayLocalization.GetLanguage();
		// Picking the current language only closes the list and redraws; any other choice goes
		// through a confirm popup.
		if (_languageName != language)
		{
			if (PopupPanel.Instance == null)
			{
				// The popup canvas prefab is instantiated only when no PopupPanel exists.
				// PopupPanel.Instance is then read directly, so the new object must have set it.
				var go = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Panel/PopupCanvas") as GameObject);
				go.transform.localPosition = new Vector3(0,0,0);
				go.transform.localScale = new Vector3(1,1,1);
			}
			// The lambda captures the variable, not its value. Because of the assignment to
			// language below, confirm receives the newly picked language, not the old one.
			Action _confirm = () => {
				OnConfirmSelect(_languageName);
			};
			Action _cancel = () => {
				OnCancelSelect();
			};
			PopupPanel.Instance.Load(_confirm, _cancel);
			LanguageCanvas.SetActive(false);
			_languageName = language;
			// OnClose enables island gestures right away, and OnCancelSelect later writes the same
			// value again.
			this.OnClose();
		}
		else
		{
			LanguageCanvas.SetActive(false);
			_changeButtonStatus();
		}
	}

	private void OnConfirmSelect(string _languageName)
	{
		DDayLocalization.SetLanguage(_languageName);
		// The key is spelled LocalLanguague, so any read of the saved language needs that exact
		// spelling.
		Persistence.Save("LocalLanguague", _languageName);
		NetworkDataAcquisition.Progress = (float)0.85;
		Application.LoadLevel("Loading");
	}

	private void OnCancelSelect()
	{
		Islands.IslandsGestureDisabled = false;
	}

	/// <summary>
	/// 选择语言返回按钮
	/// </summary>
	public void OnBack()
	{
		LanguageCanvas.SetActive(false);
	}

	/// <summary>
	/// 绑定账号按钮
	/// </summary>
	public void OnBindButton()
	{
		// BindPanel.Instance is read right after the prefab is instantiated, so the new object
		// must set it during creation.
		GameObject.Instantiate(Resources.Load("Prefabs/Panel/BindCanvas"));
		OnClose();
		BindPanel.Instance.Load();
	}

	/// <summary>
	/// 点击修改密码按钮
	/// </summary>
	public void OnChangePwdClick()
	{
		if (AEChangePwdPanel.Instance == null)
		{
			DynamicPanelController.Instance.CreatePanel("AEChangePwdPanel", CommonRoot.Instance.gameObject.transform);
		}
		// The canvas is closed first, which enables island gestures again before the password
		// panel loads.
		OnClose();
		AEChangePwdPanel.Instance.Load();
	}


	/// <summary>
	/// 根据设置改变按钮图片状态
	/// </summary>
	private void _changeButtonStatus()
	{
		// Each missing flag is saved as true first, so a first run shows all three as on.
		if (!Persistence.ExistKey("IsPlayMusic"))
		{
			Persistence.Save("IsPlayMusic",true);
		}
		if (Persistence.Get<bool>("IsPlayMusic"))
		{
			ButtonMusic.image.sprite = _buttonSmallSettingsBackground;
		}
		else
		{
			ButtonMusic.image.sprite = _buttonSmallSettingsBackgroundOn;
		}
		if (!Persistence.ExistKey("IsPlaySound"))
		{
			Persistence.Save("IsPlaySound",true);
		}
		if (Persistence.Get<bool>("IsPlaySound"))
		{
			ButtonSound.image.sprite = _buttonSmallSettingsBackground;
		}
		else
		{
			ButtonSound.image.sprite = _buttonSmallSettingsBackgroundOn;
		}
		if (!Persistence.ExistKey("IsShock"))
		{
			Persistence.Save("IsShock",true);
		}
		if (Persistence.Get<bool>("IsShock"))
		{
			ButtonShock.image.sprite = _buttonSmallSettingsBackground;
			// Only the vibration button also swaps its TextOn label, between the localized "On"
			// and "Off".
			ButtonShock.transform.Find("TextOn").GetComponent<Text>().text = DDayLocalization.GetString("On");
		}
		else
		{
			ButtonShock.image.sprite = _buttonSmallSettingsBackgroundOn;
			ButtonShock.transform.Find("TextOn").GetComponent<Text>().text = DDayLocalization.GetString("Off");
		}
		ButtonLangue.transform.Find("TextOn").GetComponent<Text>().text = "en-US".Equals(DDayLocalization.GetString(DDayLocalization.GetLanguage())) ? "English" : DDayLocalization.GetString(DDayLocalization.GetLanguage());

		NetworkDataAcquisition.LogonUserJson.UserBase.LoginUserId = string.Empty;
		// 判断是否绑定账号
		if (!string.IsNullOrEmpty(GlobalContext.Current.UserBindState.BindAccount.Trim()))
		{
			ButtonBind.gameObject.SetActive(false);
			ButtonChangeAccount.gameObject.SetActive(true);
			if (GlobalContext.Current.UserBindState.BindAccount.Contains("@"))
			{
				ButtonChangePwd.gameObject.SetActive(true);
			}
			else
			{
				ButtonChangePwd.gameObject.SetActive(false);
			}
		}
		else
		{
			ButtonBind.gameObject.SetActive(true);
			ButtonChangeAccount.gameObject.SetActive(false);
			ButtonChangePwd.gameObject.SetActive(false);
		}
		VersionText.text = DDayLocalization.GetString("Version:") + "1.2.4.0";
	}
}
