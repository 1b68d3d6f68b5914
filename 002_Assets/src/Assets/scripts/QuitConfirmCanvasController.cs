/*
 * Drives a quit-confirmation dialog: the close button raises Closed and destroys the dialog, while
 * OK logs out when a network client exists, raises QuitEvent, then quits.
 */
using System;


using UnityEngine;

public class QuitConfirmCanvasController : MonoBehaviour
{
    public event EventHandler QuitEvent;
    public event EventHandler Closed;

    public void OnButtonCloseClick()
    {
        if (Closed != null)
            Closed(this, EventArgs.Empty);
        gameObject.SetActive(false);
        Destroy(gameObject);
    }

    public void OnButtonOkClick()
    {
        if (GlobalContext.DDayNetClient != null)
        {
            OnlineActionHelper.Logout();
        }

        if (QuitEvent != null)
            QuitEvent(null, EventArgs.Empty);
        Application.Quit();
    }
}
