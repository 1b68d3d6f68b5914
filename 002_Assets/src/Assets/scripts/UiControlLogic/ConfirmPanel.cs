/*
 * Generic two-button dialog: Load sets the title, the text and the two actions, then shows the
 * panel. Each button runs its action when one was given and then hides the panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmPanel : PanelCommon
{
    public static ConfirmPanel Instance;

    public UILabel Title;
    public UILabel Description;

    public UILabel ConfirmLabel;
    public UILabel CancelLabel;

    /// <summary>
    /// These actions are kept after use until the next Load replaces them.
    /// </summary>
    Action confirmCallback;
    Action cancelCallback;

    void Awake()
    {
        Instance = this;
    }

    public override void Delete()
    {
        base.Delete();
        Instance = null;
    }

    public override void Show()
    {
        base.Show();
    }

    public override void Hide()
    {
        base.Hide();
    }

    public override void OnClose()
    {
        Hide();
    }

    public void OnBtnConfirm()
    {
        if(confirmCallback != null)
        {
            confirmCallback();
        }
        // Hides after the callback runs, so the panel is still shown while the callback executes.
        Hide();
    }

    public void OnBtnCancel()
    {
        if (cancelCallback != null)
        {
            cancelCallback();
        }
        Hide();
    }

    public void Load(string title, string des, Action confirm, Action cancel)
    {
        confirmCallback = confirm;
        cancelCallback = cancel;

        Title.text = title;
        Description.text = des;

        ConfirmLabel.text = DDayLocalization.GetString("Okay");
        CancelLabel.text = DDayLocalization.GetString("Cancel");

        Show();
    }
}
