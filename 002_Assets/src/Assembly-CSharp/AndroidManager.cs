/*
 * Bridges the game and the Android activity: each request method calls a named method on the
 * current Unity activity, and the native side answers by calling a matching method here with one
 * string. Answers are parsed into GlobalContext.Current: country, product list and login id. Buy
 * remembers the chosen good. OnBuySecondConsume then posts the signed receipt to the server from a
 * coroutine and grants that remembered good at most once per order id.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
public class AndroidManager : MonoBehaviour
{
    public string url = "http://paycert.example";

    public string AppId = "dday_android";

    public static AndroidManager Instance;
    /// <summary>
    /// Good from the latest Buy call; completion grants this good's ProductId, not an id read from
    /// the server reply.
    /// </summary>
    private GoodsModel curGood;

    private List<GoodsModel> goods = new List<GoodsModel>();
    void Awake()
    {
        Instance = this;
        curGood = new GoodsModel();
    }

    public void GetLocalCountry()
    {
        Debug.Log(" on touch buy farmer ");
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("OnGetLocalCountry");
            }
        }
    }

    public void GetLocalCountryCallback(string info)
    {
        GlobalContext.Current.Country = info;
    }

    public void GetProductDetails()
    {
        // Asks the native side only while Diamonds is null; GetProductDetailsCallback fills it, so
        // later calls do nothing.
        if (GlobalContext.Current.Diamonds == null)
        {
            Debug.Log(" on touch buy farmer ");
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    jo.Call("OnGotProductDetails");
                }
            }
        }
    }

    /// <summary>
    /// Entries are separated by ';' and fields by ':' as id:name:count:price. The loop skips the
    /// last piece, which a trailing ';' leaves empty, so 'a:Gems (x):100:1;b:Pile:5:2;' yields two
    /// goods, the first named 'Gems ' with its trailing space kept. Without that trailing separator
    /// the last real entry is lost.
    /// </summary>
    public void GetProductDetailsCallback(string info)
    {
        goods.Clear();
        string[] goodsInfo = info.Split(';');
        for (int i = 0; i < goodsInfo.Length - 1; i++)
        {
            string[] ss = goodsInfo[i].Split(':');
            GoodsModel good = new GoodsModel();
            good.ProductId = ss[0];
            good.Name = ss[1].Split('(')[0];
            // int.Parse throws on a non-integer count, which stops the whole callback before
            // Diamonds is set.
            good.Count = int.Parse(ss[2], CultureInfo.InvariantCulture);
            good.Price = ss[3];
            goods.Add(good);
        }

        // ToArray hands out a copy, so the next callback's Clear leaves this published array
        // intact.
        GlobalContext.Current.Diamonds = goods.ToArray();

    }

    public void Buy(string productId, GoodsModel good)
    {
        curGood = good;
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                Debug.Log(" user buy productId : " + productId);
                // Set to true before the native call and back to false when the signed receipt
                // arrives.
                GlobalContext.Current.isPurchase = true;
                jo.Call("OnBtnBuy", productId);
            }
        }
    }

    public void OnBuySecondConsume(string signatureInfo)
    {
        string[] spearatorInfo = Regex.Split(signatureInfo, "@@%%@@", RegexOptions.IgnoreCase);
        Debug.Log(" signature info : " + signatureInfo);
        GlobalContext.Current.isPurchase = false;
        Messages.PurchaseSignatureData message = new Messages.PurchaseSignatureData();
        message.PurchaseInfo = spearatorInfo[0];
        message.Signature = spearatorInfo[1];
        message.AppId = "DDayAndroid";
        message.Provider = "Google";
        StartCoroutine(StartSecondConsume(message));
    }

    /// <summary>
    /// Posts the message as UTF-8 JSON. On a reply without a transport error, it reads a wrapper
    /// whose Result string is itself JSON for the purchase result.
    /// </summary>
    IEnumerator StartSecondConsume(Messages.PurchaseSignatureData message)
    {
         string jsonMessage = JsonHelper.ToString(message);
         WWW www = new WWW(url, Encoding.UTF8.GetBytes(jsonMessage)); 
        yield return www;

        if (String.IsNullOrEmpty(www.error))
        {
            string sr = Encoding.UTF8.GetString(www.bytes);
            Messages.RePurchaseSignatureData reMessage = new Messages.RePurchaseSignatureData();
            reMessage = JsonHelper.ToObjects<Messages.RePurchaseSignatureData>(sr);
            Messages.PurchaseSignatureResult result = JsonHelper.ToObjects<Messages.PurchaseSignatureResult>(reMessage.Result);

            // A PlayerPrefs key per order id records the grant, so a repeated reply for the same
            // order adds nothing.
            if (result.Result && !PlayerPrefs.HasKey(result.OrderId))
            {
                PlayerPrefs.SetInt(result.OrderId, 1);
                GlobalContext.Current.OnTransactionCompleted(curGood.ProductId, "GooglePlay");
            }
            else if (result.Error != null)
            {
                string error = result.Error.ToString();
                int errorCode = 0;
                // A non-numeric error leaves errorCode at 0, so only exactly -10001 still grants;
                // other errors and transport failures end without any message.
                int.TryParse(error, out errorCode);
                if (errorCode == -10001)
                {
                    if (!PlayerPrefs.HasKey(result.OrderId))
                    {
                        PlayerPrefs.SetInt(result.OrderId, 1);
                        GlobalContext.Current.OnTransactionCompleted(curGood.ProductId, "GooglePlay");
                    }
                }
            }
        }
    }


    public void OnFbLogin()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("OnBtnFbLogin");
            }
        }
    }

    public void OnFbLoginCallback(string message)
    {
        Debug.Log(" fb login ");
        // The text after 'token=' is URL-unescaped and parsed as JSON. The id passed on is the
        // part of user.userId after its prefix, and a missing user or userId passes an empty
        // string.
        string[] fbInfo = Regex.Split(message, "token=", RegexOptions.IgnoreCase);
        string token = Uri.UnescapeDataString(fbInfo[1]);
        var jObj = JObject.Parse(token);
        if (jObj["user"] != null)
        {
            if (jObj["user"]["userId"] != null)
            {
                string[] id = Regex.Split(jObj["user"]["userId"].ToString(), "Facebook:", RegexOptions.IgnoreCase);
                Debug.Log("id : " + id[1]);
                GlobalContext.Current.OnFBLoginCallBack(id[1]);
                return;
            }

            GlobalContext.Current.OnFBLoginCallBack(string.Empty);
            return;

        }
        GlobalContext.Current.OnFBLoginCallBack(string.Empty);
    }


    public void OnBtnMail(string report = "")
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {

                // The bound device id, when present, replaces the raw identifier in the mail title
                // only; the body's Id line always uses the raw identifier.
                string deviceId = SystemInfo.deviceUniqueIdentifier;

                if (GlobalContext.Current != null && GlobalContext.Current.UserBindState != null
                    && !string.IsNullOrEmpty(GlobalContext.Current.UserBindState.BindDeviceId))
                {
                    deviceId = GlobalContext.Current.UserBindState.BindDeviceId;
                }


                string title = string.Format(DDayLocalization.GetString("DDay-Device:{0}-OS:{1}-Version:{2}-UserID:{3}"),
                    SystemInfo.deviceName, SystemInfo.operatingSystem, "1.2.4.0", deviceId);

                string str = report + "\n\n\n\n";
                if (GlobalContext.Current != null && GlobalContext.Current.UserBindState != null
                    && !string.IsNullOrEmpty(GlobalContext.Current.UserBindState.BindAccount))
                {
                    str = str + "\n\n" + GlobalContext.Current.UserBindState.BindAccount;
                }
                str = str + "\n\n GameId:" + AppId;
                str = str + "\n Id:" + SystemInfo.deviceUniqueIdentifier;

                jo.Call("OnBtnMail", title, str);
            }
        }
    }

    /// <summary>
    /// Shows text from the native side through the global WaringMessager.
    /// </summary>
    public void ErrorLog(string info)
    {
        GlobalContext.WaringMessager.NewMessage(info, false);
    }

}
