/*
 * Client-side account helper: Login, Register, ForgetPwd and ChangePwd each validate their input
 * locally, build a query string and send it with a GET through Http.DownloadString. The endpoint
 * depends on the device's system language, and the JSON reply's ERROR field decides which
 * LoginState goes back to the caller. If validation fails, the callback is invoked right away and
 * the method returns before any request is made. Login, Register and ChangePwd encrypt the query
 * with Encrypt, keyed on the first 16 characters of the device identifier, while ForgetPwd sends
 * the email unencrypted. GetBindStatus and Binding go through OnlineActionHelper instead, keeping
 * the caller's callback in a static field until the reply is handled in a Loom.QueueOnMainThread
 * action.
 */
using System;

using UnityEngine;
using System.Text;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;

public class AELoginHelper
{

	/// <summary>
	/// Base address used unless the system language is Simplified Chinese; the four request methods
	/// append an action name such as aeuserLogin to it.
	/// </summary>
	private static string LoginUrl = "http://login.example/Social/";
    private static string LoginUrl_CN = "http://login-cn.example/Social/";

    /// <summary>
    /// Calls callback with a LoginState whose Error holds a user-facing message on failure, or is
    /// empty with Email set to the given address on success; this is the only method that fills in
    /// Email.
    /// </summary>
    public static void Login(string email, string pwd, Action<LoginState> callback)
	{
		LoginState ls = new LoginState{ Email = string.Empty, Error = string.Empty };

        if (string.IsNullOrEmpty(email) || !Regex.Match(email, @"^[a-z0-9A-Z\._\-]+@[a-z0-9A-Z\._\-]+\.[a-zA-Z]{2,3}$").Success)
        {
            ls.Error = "Please enter a valid e-mail account";
            if (callback != null)
                callback(ls);
            return;
        }

        // Length counts UTF-16 chars and 3 to 8 inclusive are accepted: "abc" passes, "ab" and the
        // 9-character "abcdefghi" are rejected.
        if (string.IsNullOrEmpty(pwd) || pwd.Length > 8 || pwd.Length < 3)
        {
            ls.Error = "Password length should be 3 to 8 characters";
            if (callback != null)
                callback(ls);
            return;
        }

        // The server receives only the encrypted form of this string, sent as the single message
        // parameter, so the device identifier travels inside the cipher text.
        string data = "account=" + email + "&password=" + pwd + "&name=" + "&appId=YOUR_APP_ID"
			+ "&t=" + "email"
			+ "&versionId=660"
			+ "&device=" + SystemInfo.deviceUniqueIdentifier;

        // Substring(0, 16) needs a device identifier of at least 16 characters, otherwise it
        // throws before any request is sent; the 16 characters give the 16-byte AES key only when
        // each is one byte in UTF-8.
        string key = SystemInfo.deviceUniqueIdentifier.Substring(0, 16);
        string message = Encrypt(key, data);

        message = "message=" + message;
        // A non-null error from the download is reported as no server response; otherwise the
        // reply body is parsed as JSON.
        Http.DownloadString(new Uri((Application.systemLanguage == SystemLanguage.ChineseSimplified ? LoginUrl_CN : LoginUrl) + "aeuserLogin"), "GET", message, delegate(Exception error, string content, object state)
        {
            if (error != null)
            {
                ls.Error = "No response from server,please try again";
                if (callback != null)
                    callback(ls);
            }
            else
            {
                JObject json = JObject.Parse(content);
                // Success means an empty ERROR value. Parsing here is not inside a try/catch, so
                // malformed JSON or a missing ERROR key throws out of this delegate instead of
                // reaching callback.
                if (string.IsNullOrEmpty(json["ERROR"].ToString()))
                {
                    ls.Error = string.Empty;
                    ls.Email = email;
                    if (callback != null)
                        callback(ls);
                }
                else
                {
                    // Any non-empty ERROR, whatever its code, is reported as a wrong account or
                    // password.
                    ls.Error = "Login fail,The account or password is wrong";
                    if (callback != null)
                        callback(ls);
                }
            }
        });

    }

    /// <summary>
    /// Uses the same validation, key and transport as Login, but the query uses email= instead of
    /// account=, has no t or device fields, and goes to aeuserRegister; Email in the result stays
    /// empty even on success.
    /// </summary>
    public static void Register(string email, string pwd, Action<LoginState> callback)
    {
        LoginState ls = new LoginState { Error = string.Empty, Email = string.Empty };

        if (string.IsNullOrEmpty(email) || !Regex.Match(email, @"^[a-z0-9A-Z\._\-]+@[a-z0-9A-Z\._\-]+\.[a-zA-Z]{2,3}$").Success)
        {
            ls.Error = "Please enter a valid e-mail account";
            if (callback != null)
                callback(ls);
            return;
        }

        if (string.IsNullOrEmpty(pwd) || pwd.Length > 8 || pwd.Length < 3)
        {
            ls.Error = "Password length should be 3 to 8 characters";
            if (callback != null)
                callback(ls);
            return;
        }

        string data = "email=" + email
            + "&password=" + pwd
            + "&name=" + ""
            + "&appId=YOUR_APP_ID"
            + "&versionId=660"
            ;
        string key = SystemInfo.deviceUniqueIdentifier.Substring(0, 16);
        string message = Encrypt(key, data);

        message = "message=" + message;

        Http.DownloadString(new Uri((Application.systemLanguage == SystemLanguage.ChineseSimplified ? LoginUrl_CN : LoginUrl) + "aeuserRegister"), "GET", message, delegate (Exception error, string content, object state)
        {
            if (error != null)
            {
                ls.Error = "No response from server,please try again";
                if (callback != null)
                    callback(ls);
            }
            else
            {
                // Parse and lookup failures are caught here and reported as no server response.
                try
                {
                    JObject json = JObject.Parse(content);
                    if (json["ERROR"].ToString() == string.Empty)
                    {
                        ls.Error = string.Empty;
                        if (callback != null)
                            callback(ls);
                    }
                    else if (json["ERRORCODE"].ToString() == "4002")
                    {
                        // ERRORCODE 4002 is the only code mapped to a specific message; it is
                        // compared as the string form of the JSON value.
                        ls.Error = "The email address is already registered,please check!";
                        if (callback != null)
                            callback(ls);
                    }
                    else
                    {
                        // Any other error code falls back to the generic no-response message.
                        ls.Error = "No response from server,please try again";
                        if (callback != null)
                            callback(ls);
                    }
                }
                catch
                {
                    ls.Error = "No response from server,please try again";
                    if (callback != null)
                        callback(ls);
                }
            }

        });

    }

    /// <summary>
    /// Validates only the email and sends it unencrypted as email=...; an empty ERROR gives an
    /// empty Error, and any non-empty ERROR is reported as an unknown account.
    /// </summary>
    public static void ForgetPwd(string email, Action<LoginState> callback)
    {
        LoginState ls = new LoginState { Error = string.Empty, Email = string.Empty };
        if (string.IsNullOrEmpty(email) || !Regex.Match(email, @"^[a-z0-9A-Z\._\-]+@[a-z0-9A-Z\._\-]+\.[a-zA-Z]{2,3}$").Success)
        {
            ls.Error = "Please enter a valid e-mail account";
            if (callback != null)
                callback(ls);
            return;
        }

        string message = "email=" + email;

        Http.DownloadString(new Uri((Application.systemLanguage == SystemLanguage.ChineseSimplified ? LoginUrl_CN : LoginUrl) + "aeuserPassword"), "GET", message, delegate (Exception error, string content, object state)
        {
            if (error != null)
            {
                ls.Error = "No response from server,please try again";
                if (callback != null)
                    callback(ls);
            }
            else
            {
                JObject json = JObject.Parse(content);
                if (json["ERROR"].ToString() == string.Empty)
                {
                    ls.Error = string.Empty;
                    if (callback != null)
                        callback(ls);
                }
                else
                {
                    ls.Error = "Account doesn't exist, please enter the correct account!";
                    if (callback != null)
                        callback(ls);
                }
            }
        });
    }

    /// <summary>
    /// Both the old and new password must pass the same 3 to 8 length check, and both failures
    /// produce the same message, so the user is not told which one failed.
    /// </summary>
    public static void ChangePwd(string email, string oldpwd, string newpwd, Action<LoginState> callback)
    {
        LoginState ls = new LoginState { Error = string.Empty, Email = string.Empty };

        if (string.IsNullOrEmpty(email) || !Regex.Match(email, @"^[a-z0-9A-Z\._\-]+@[a-z0-9A-Z\._\-]+\.[a-zA-Z]{2,3}$").Success)
        {
            ls.Error = "Please enter a valid e-mail account";
            if (callback != null)
                callback(ls);
            return;
        }

        if (string.IsNullOrEmpty(oldpwd) || oldpwd.Length > 8 || oldpwd.Length < 3)
        {
            ls.Error = "Password length should be 3 to 8 characters";
            if (callback != null)
                callback(ls);
            return;
        }

        if (string.IsNullOrEmpty(newpwd) || newpwd.Length > 8 || newpwd.Length < 3)
        {
            ls.Error = "Password length should be 3 to 8 characters";
            if (callback != null)
                callback(ls);
            return;
        }

        // Field names here are oldpw and newpw, and unlike Login and Register the query carries no
        // appId or versionId.
        string data = "email=" + email
            + "&oldpw=" + oldpwd
            + "&newpw=" + newpwd;

        string key = SystemInfo.deviceUniqueIdentifier.Substring(0, 16);
        string message = Encrypt(key, data);

        message = "message=" + message;

        Http.DownloadString(new Uri((Application.systemLanguage == SystemLanguage.ChineseSimplified ? LoginUrl_CN : LoginUrl) + "aeuserChangePass"), "GET", message, delegate (Exception error, string content, object state)
        {
            if (error != null)
            {
                ls.Error = "No response from server,please try again";
                if (callback != null)
                    callback(ls);
            }
            else
            {
                JObject json = JObject.Parse(content);
                if (json["ERROR"].ToString() == string.Empty)
                {
                    ls.Error = string.Empty;
                    if (callback != null)
                        callback(ls);
                }
                else
                {
                    // ERRORCODE 4003 is mapped to a wrong-original-password message; other codes
                    // fall back to the generic message.
                    if (json["ERRORCODE"].ToString() == "4003")
                    {
                        ls.Error = "The original password is incorrect!";
                        if (callback != null)
                            callback(ls);
                    }
                    else
                    {
                        ls.Error = "No response from server,please try again";
                        if (callback != null)
                            callback(ls);
                    }
                }
            }
        });
    }


    /// <summary>
    /// Encrypts input with AES, using the UTF-8 bytes of key as both key and IV, with AesManaged's
    /// default CBC mode and PKCS7 padding. It Base64-encodes the cipher text, splices the plain key
    /// into it at index Length % 16, and percent-escapes the result for use as a query value.
    /// Example: 32 cipher bytes give 44 Base64 characters, 44 % 16 = 12, so the key goes in after
    /// the 12th character, making 60 characters before escaping.
    /// </summary>
    private static string Encrypt(string key, string input)
    {
        using (AesManaged aes = new AesManaged())
        {
            byte[] byteInput = Encoding.UTF8.GetBytes(input);
            byte[] byteKey = Encoding.UTF8.GetBytes(key);
            ICryptoTransform encrytor = aes.CreateEncryptor(byteKey, byteKey);
            byte[] encrytoBytes = encrytor.TransformFinalBlock(byteInput, 0, byteInput.Length);
            string base64String = Convert.ToBase64String(encrytoBytes);
            // insertLength is always 0 to 15; a 64-character Base64 string gives 0, so the key is
            // simply prepended.
            int insertLength = base64String.Length % 16;
            base64String = base64String.Substring(0, insertLength) + key + base64String.Substring(insertLength);
            return Uri.EscapeDataString(base64String);
        }
    }

    /// <summary>
    /// Single slot for the GetBindStatus caller: a second call before the reply replaces it, and
    /// the first reply to be handled notifies the latest caller and clears the slot.
    /// </summary>
    private static Action<BindState> BindStatusCallBack;
    public static void GetBindStatus(string account,string deviceId, Action<BindState> callback)
    {
        BindStatusCallBack = callback;
        OnlineActionHelper.GetBindStatus(account, deviceId, GetBindStatusCallBack);  
    }

    /// <summary>
    /// Parsing and the callback both happen inside a Loom.QueueOnMainThread action, not directly in
    /// this handler.
    /// </summary>
    private static void GetBindStatusCallBack(string content)
    {
        Loom.QueueOnMainThread(() =>
        {
            BindState bs = new BindState { Error = string.Empty, BindDeviceId = string.Empty, BindAccount = string.Empty };
            // Parse sits outside the try, so malformed content throws inside the queued action,
            // and BindStatusCallBack is then neither invoked nor cleared.
            JObject json = JObject.Parse(content);
            try
            {
                // Success requires ErrorCode to have the string form "0"; values are read from
                // Result.BindAccount and Result.BindDeviceId.
                if (json["ErrorCode"].ToString() == "0")
                {
                    bs.BindAccount = json["Result"]["BindAccount"].ToString();
                    bs.BindDeviceId = json["Result"]["BindDeviceId"].ToString();
                }
                else
                    bs.Error = "Error";
            }
            catch
            {
                bs.Error = "Error";
            }
            if (string.IsNullOrEmpty(bs.Error))
            {
				
                if (BindStatusCallBack != null)
                    BindStatusCallBack(bs);
            }
            else
            {
                // Only this failure branch trims the fields, while on success they are passed on
                // exactly as read; the internal "Error" marker is replaced by the user-facing
                // message.
                bs.BindAccount = bs.BindAccount.Trim();
                bs.BindDeviceId = bs.BindDeviceId.Trim();
                bs.Error = "No response from server,please try again";
                if (BindStatusCallBack != null)
                    BindStatusCallBack(bs);
            }
            BindStatusCallBack = null;
        });
    }

    /// <summary>
    /// Same single-slot pattern as BindStatusCallBack, used by Binding and BindingCallBack.
    /// </summary>
    private static Action<BindState> BindCallBack;
    /// <summary>
    /// Sends the bind request with the country from GlobalContext.Current.Country; the reply is
    /// handled by BindingCallBack.
    /// </summary>
    public static void Binding(string account, string deviceId, Action<BindState> callback)
    {
        BindCallBack = callback;
        string country = string.Empty;
        country = GlobalContext.Current.Country;
        OnlineActionHelper.Bind(account, deviceId, country, BindingCallBack);
    }

    private static void BindingCallBack(string content)
    {
        Loom.QueueOnMainThread(() =>
        {
            BindState bs = new BindState { Error = string.Empty, BindDeviceId = string.Empty, BindAccount = string.Empty };
            JObject json = JObject.Parse(content);
            try
            {
                if (json["ErrorCode"].ToString() == "0")
                {
                    // Bind replies use the keys Result.Account and Result.DeviceId, not the
                    // BindAccount and BindDeviceId keys of the status reply.
                    bs.BindAccount = json["Result"]["Account"].ToString();
                    bs.BindDeviceId = json["Result"]["DeviceId"].ToString();
                }
                else
                    bs.Error = "Error";
            }
            catch
            {
                bs.Error = "Error";
            }
            // Here trimming happens on success, the opposite of GetBindStatusCallBack; the
            // callback is invoked in both cases and then cleared.
            if (string.IsNullOrEmpty(bs.Error))
            {
                bs.BindAccount = bs.BindAccount.Trim();
                bs.BindDeviceId = bs.BindDeviceId.Trim();
            }
            else
            {
                bs.Error = "No response from server,please try again";
            }
            if (BindCallBack != null)
                BindCallBack(bs);
            BindCallBack = null;
        });
    }
}

/// <summary>
/// Result handed to the bind callbacks: Error is empty on success and holds a user-facing message
/// otherwise, and the other two fields hold what the server returned.
/// </summary>
public class BindState
{
    public string Error;
    public string BindDeviceId;
    public string BindAccount;
}
