/*
 * Lets the player choose English or Chinese. Each button passes a culture code to
 * OnSelectLanguage, which compares it with the current DDayLocalization language. If the two
 * differ, it opens a ConfirmPanel, creating it first when its Instance is null, and hides this
 * panel. Confirming saves the language under LocalLanguague and reloads the Loading scene.
 * Choosing the current language just returns to SettingPanel.
 */
using System;
using UnityEngine;

public class SelectLanguagePanel : PanelCommon
{
	public static SelectLanguagePanel Instance;

	public UILabel Title;

	public UILabel EnglishLabel;

	public UILabel ChinaLabel;

	private string language;

	public SelectLanguagePanel()
	{
	}

	private void Awake()
	{
		Instance = this;
	}

	public override void Delete()
	{
		base.Delete();
		Instance = null;
	}

	public override void Hide()
	{
		base.Hide();
	}

	public override void Show()
	{
		base.Show();
	}

	public override void OnClose()
	{
		this.Hide();
		Islands.IslandsGestureDisabled = false;
	}

	public void OnBtnBack()
	{
		this.Hide();
		SettingPanel.Instance.Show();
	}

	public void OnBtnEnglish()
	{
		this.language = "en-US";
		this.OnSelectLanguage(this.language);
	}

	public void OnBtnChina()
	{
		this.language = "zh-CN";
		this.OnSelectLanguage(this.language);
	}

	public void Load()
	{
		// Only the title and the Chinese label are localized here; EnglishLabel keeps whatever
		// text it already has.
		this.Title.text = DDayLocalization.GetString("Select language");
		this.ChinaLabel.text = DDayLocalization.GetString("zh-CN");
		this.Show();
	}

	private void OnSelectLanguage(string language)
	{
		string _languageName = string.Empty;
		_languageName = DDayLocalization.GetLanguage();
		if (_languageName != language)
		{
			if (ConfirmPanel.Instance == null)
			{
				DynamicPanelController.Instance.CreatePanel("ConfirmPanel", CommonRoot.Instance.transform);
			}
			Action onYes = delegate()
			{
				this.OnConfirmSelect(_languageName);
			};
			Action onNo = delegate()
			{
				this.OnCancelSelect();
			};
			string title = DDayLocalization.GetString("SETTINGS");
			string description = DDayLocalization.GetString("Are you sure you want to change the language settings?");
			ConfirmPanel.Instance.Load(title, description, onYes, onNo);
			this.Hide();
			// The onYes closure captures this variable, not its value, so reassigning it here
			// makes a later confirmation apply the chosen language rather than the old one.
			_languageName = language;
			this.OnClose();
		}
		else
		{
			this.OnBtnBack();
		}
	}

	private void OnConfirmSelect(string _languageName)
	{
		GlobalContext.Current.kickOutUser = true;
		DDayLocalization.SetLanguage(_languageName);
		Persistence.Save("LocalLanguague", _languageName);
		NetworkDataAcquisition.Progress = 0.85f;
		Application.LoadLevel("Loading");
	}

	private void OnCancelSelect()
	{
		Islands.IslandsGestureDisabled = false;
	}
}
