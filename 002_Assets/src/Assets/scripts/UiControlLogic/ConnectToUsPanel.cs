/*
 * Contact panel that Load shows and OnClose hides; its mail button is handed to AndroidManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConnectToUsPanel : PanelCommon
{
    public static ConnectToUsPanel Instance;

    void Awake()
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

    public void Load()
    {
        Show();
    }

    public void OnClose()
    {
        Hide();
    }

    /// <summary>
    /// 发送邮件
    /// </summary>
    public void OnBtnMail()
    {
        // Sending the mail is left entirely to AndroidManager.Instance, which must exist when the
        // button is pressed.
        Debug.Log(" start android mail... ");
        AndroidManager.Instance.OnBtnMail();
    }
}
