/*
 * Drives a settings window. Load fills its labels with localized text, blocks island gestures,
 * then calls Refresh and Show. Refresh is where stored state becomes visible state: it seeds the
 * music and sound flags in Persistence, mirrors them onto the "off" markers, and picks which
 * account buttons appear from the bound account. The sound and music buttons flip a stored flag
 * and call Refresh again. The language, account and password buttons hide this window and load
 * another panel, creating that panel first when its static Instance is null.
 */
using UnityEngine;
using System;

public class SettingPanel : PanelCommon
{

    /// <summary>
    /// UI层只区分窗口，不区分页面
    /// </summary>
    public static SettingPanel Instance;

    /// <summary>
    /// new hides the base class Title, so this label is the one Load writes to.
    /// </summary>
    public new UILabel Title;

    /// <summary>
    /// 声音label
    /// </summary>
    public UILabel SoundLabel;

    /// <summary>
    /// 音乐Label
    /// </summary>
    public UILabel MusicLabel;


    /// <summary>
    /// 语言label
    /// </summary>
    public UILabel LanguageLabel;

    // 绑定账户label
    public UILabel AccountLabel;

    // 联系邮件label
    public UILabel MailLabel;

    // 联系电话label
    public UILabel PhoneLabel;

    // 更换账号label
    public UILabel ChangeAccountLabel;

    //修改密码
    public UILabel ChangePwdLabel;

    /// <summary>
    /// 版本label
    /// </summary>
    public UILabel VersionLabel;

    // 声音开关
    public GameObject BtnSound;

    // 声音未打开标记
    public GameObject SoundUnSelected;

    // 音乐开关
    public GameObject BtnMusic;

    // 音乐未打开标记
    public GameObject MusicUnSelected;

    // 绑定账户
    public GameObject BtnAccount;

    // 更换账户
    public GameObject BtnChangeAccount;

    //修改密码
    public GameObject BtnChangePwd;
    /// <summary>
    /// ui面板加载层初始化
    /// </summary>
    void Awake()
    {
        // Other panels reach this window through Instance, so it is set when the object wakes and
        // cleared again in Delete.
        Instance = this;
    }

    /// <summary>
    /// 删除窗口
    /// </summary>
    public override void Delete()
    {
        base.Delete();
        Instance = null;
    }

    /// <summary>
    /// 显示窗口内容
    /// </summary>
    public override void Show()
    {
        base.Show();
    }
    /// <summary>
    /// 隐藏窗口内容
    /// </summary>
    public override void Hide()
    {
        base.Hide();
    }

    /// <summary>
    /// 关闭面板
    /// </summary>
    public override void OnClose()
    {
        // Load disables island gestures while the window is open, and this undoes that before
        // hiding.
        Islands.IslandsGestureDisabled = false;
        Hide();
    }

    /// <summary>
    /// 声音开关按钮回调
    /// </summary>
    public void OnBtnSound()
    {
        // Refresh seeds this flag to true, so the first tap after Load turns sound off.
        bool inSound = Persistence.Get<bool>("IsPlaySound");
        inSound = !inSound;
        Persistence.Save("IsPlaySound", inSound);
        Refresh();
    }

    /// <summary>
    /// 音乐开关按钮
    /// </summary>
    public void OnBtnMusic()
    {
        bool inMusic = Persistence.Get<bool>("IsPlayMusic");
        inMusic = !inMusic;
        Persistence.Save("IsPlayMusic", inMusic);
        Refresh();
    }

    /// <summary>
    /// 语言按钮
    /// </summary>
    public void OnBtnLanguage()
    {
        Hide();
        if (SelectLanguagePanel.Instance == null)
        {
            // Instance is read directly after CreatePanel, so the created panel must have set its
            // own Instance by then.
            DynamicPanelController.Instance.CreatePanel("SelectLanguagePanel", CommonRoot.Instance.transform);
        }
        SelectLanguagePanel.Instance.Load();
    }

    /// <summary>
    /// 绑定账户按钮
    /// </summary>
    public void OnBtnAccount()
    {
        Hide();
        if (AccountPanel.Instance == null)
        {
            DynamicPanelController.Instance.CreatePanel("AccountPanel", CommonRoot.Instance.transform);
        }
        // The same AccountPanel serves both binding and changing the login. Only the operate type
        // differs: BING here, CHANGE in OnBtnChangeAccount.
        AccountPanel.Instance.Load(AccountPanel.ACCOUNT_OPERATE_TYPE.BING);
    }

    /// <summary>
    /// 联系邮件按钮
    /// </summary>
    public void OnBtnMail()
    {
        if (ConnectToUsPanel.Instance == null)
        {
            DynamicPanelController.Instance.CreatePanel("ConnectToUsPanel", CommonRoot.Instance.gameObject.transform);
        }
        ConnectToUsPanel.Instance.Load();
        // Unlike the other buttons, this goes through OnClose, so island gestures are enabled
        // again while the contact panel is shown.
        OnClose();
    }

    /// <summary>
    /// 联系电话按钮
    /// </summary>
    public void OnBtnPhone()
    {

    }

    /// <summary>
    /// 更换账户按钮
    /// </summary>
    public void OnBtnChangeAccount()
    {
        Hide();
        if (AccountPanel.Instance == null)
        {
            DynamicPanelController.Instance.CreatePanel("AccountPanel", CommonRoot.Instance.transform);
        }
        AccountPanel.Instance.Load(AccountPanel.ACCOUNT_OPERATE_TYPE.CHANGE);
    }

    /// <summary>
    /// 修改密码按钮
    /// </summary>
    public void OnBtnChangePwd() {
        if (AEChangePwdPanel.Instance == null)
        {
            DynamicPanelController.Instance.CreatePanel("AEChangePwdPanel", CommonRoot.Instance.gameObject.transform);
        }
        Hide();
        AEChangePwdPanel.Instance.Load();
    }


    /// <summary>
    /// 按钮回调，开启关闭
    /// </summary>
    public void Load()
    {
        // 初始化各个文本框数据
        Title.text               = DDayLocalization.GetString("SETTINGS");
        // The current language code is looked up as a localization key. When that lookup yields
        // "en-US", the label reads "English"; otherwise it shows the looked-up text itself.
        LanguageLabel.text       = "en-US".Equals(DDayLocalization.GetString(DDayLocalization.GetLanguage())) ? "English" : DDayLocalization.GetString(DDayLocalization.GetLanguage());
        SoundLabel.text          = DDayLocalization.GetString("Sound");
        MusicLabel.text          = DDayLocalization.GetString("Music"); ;

        AccountLabel.text        = DDayLocalization.GetString("Bind");
        MailLabel.text           = DDayLocalization.GetString("Contact Us");
        ChangeAccountLabel.text  = DDayLocalization.GetString("Change Login");
        ChangePwdLabel.text      = DDayLocalization.GetString("Change Pwd");
        VersionLabel.text        = DDayLocalization.GetString("Version:") + "1.2.4.0";
        // Gestures stay disabled until OnClose. Refresh runs before Show so the markers and
        // account buttons are already right when the window appears.
        Islands.IslandsGestureDisabled = true;
        Refresh();
        Show();
    }

    /// <summary>
    /// 刷新界面显示
    /// </summary>
    private void Refresh()
    {
        // Missing flags default to on, so a first run shows both "off" markers hidden.
        if (!Persistence.ExistKey("IsPlayMusic"))
        {
            Persistence.Save("IsPlayMusic", true);
        }
        if (!Persistence.ExistKey("IsPlaySound"))
        {
            Persistence.Save("IsPlaySound", true);
        }
        // A marker is active only when its feature is off; for example, IsPlayMusic false makes
        // MusicUnSelected visible.
        MusicUnSelected.SetActive(!Persistence.Get<bool>("IsPlayMusic"));
        SoundUnSelected.SetActive(!Persistence.Get<bool>("IsPlaySound"));

        NetworkDataAcquisition.LogonUserJson.UserBase.LoginUserId = string.Empty;
        // 判断是否绑定账号
        if (!string.IsNullOrEmpty(GlobalContext.Current.UserBindState.BindAccount.Trim()))
        {
            BtnAccount.SetActive(false);
            BtnChangeAccount.SetActive(true);
            if (GlobalContext.Current.UserBindState.BindAccount.Contains("@"))
            {
                BtnChangePwd.SetActive(true);
            }
            else
            {
                BtnChangePwd.SetActive(false);
            }
        }
        else
        {
            BtnAccount.gameObject.SetActive(true);
            BtnChangeAccount.SetActive(false);
            BtnChangePwd.SetActive(false);
        }
    }
}
