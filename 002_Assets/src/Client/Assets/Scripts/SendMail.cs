/*
 * Event arguments carrying an exception and its stack trace text.
 */
using UnityEngine;
using System;
using System.Net.Mail;

public class SendEmailEventArgs : EventArgs
{
    public Exception Error;
    public string stackTrace;

}
