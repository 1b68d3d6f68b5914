// Stand-in for the Unity engine's platform parts: the Android activity behind AndroidJavaClass/AndroidJavaObject,
// and WWW. The activity answers as a device without a store account would: the country of this machine's
// region, no products and no purchase (unpaid), Facebook sign-in refused, mail written to the log, and on the game's
// quit the notifications it left for the device to schedule written to the log with their due times.
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private readonly string className;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public void Dispose() { }

        public ReturnType GetStatic<ReturnType>(string fieldName)
        {
            if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
                return (ReturnType)(object)new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
            throw new InvalidOperationException("no static field " + fieldName + " on " + className);
        }

        public void Call(string methodName, params object[] args)
        {
            if (className != "com.unity3d.player.UnityPlayerActivity")
                throw new InvalidOperationException("no method " + methodName + " on " + className);
            switch (methodName)
            {
                case "OnGetLocalCountry":
                    UnitySendMessage("GetLocalCountryCallback", RegionInfo.CurrentRegion.TwoLetterISORegionName);
                    break;
                case "OnGotProductDetails":
                    UnitySendMessage("GetProductDetailsCallback", string.Empty);
                    break;
                case "OnBtnBuy":
                    UnitySendMessage("ErrorLog", "The purchase of " + args[0] + " was not paid.");
                    break;
                case "OnBtnFbLogin":
                    UnitySendMessage("ErrorLog", "Facebook sign-in is not available.");
                    break;
                case "OnBtnMail":
                    Debug.Log("Mail to support: " + args[0] + Environment.NewLine + args[1]);
                    break;
                default:
                    throw new InvalidOperationException("no method " + methodName + " on the activity");
            }
        }

        /// <summary>
        /// The activity stops with the game and schedules the notifications the game left in its PeriodicMessage
        /// preference (title_text_ticks/1000, separated by '-'): here each is written to the log with its due time.
        /// </summary>
        internal static void Stop()
        {
            foreach (string message in PlayerPrefs.GetString("PeriodicMessage").Split('-', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = message.Split('_');
                if (parts.Length == 3)
                    Debug.Log("Notification due " + new DateTime(long.Parse(parts[2]) * 1000).ToString("yyyy-MM-dd HH:mm:ss") + ": " + parts[0] + ": " + parts[1]);
            }
        }

        /// <summary>Java's UnityPlayer.UnitySendMessage: delivered on the main thread to the script that has the method.</summary>
        private static void UnitySendMessage(string method, string message)
        {
            Engine.Post(() =>
            {
                MonoBehaviour receiver = Engine.ActiveBehaviours()
                    .FirstOrDefault(b => Engine.FindMethod(b.GetType(), method) != null);
                if (receiver != null) receiver.SendMessage(method, message);
            });
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    /// <summary>An HTTP request over System.Net (it honours http_proxy); POST when it has a body.</summary>
    public sealed class WWW : IDisposable
    {
        private static readonly HttpClient client = new HttpClient();

        public WWW(string url) : this(url, null) { }

        public WWW(string url, byte[] postData)
        {
            this.url = url;
            Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage response = postData == null
                        ? await client.GetAsync(url)
                        : await client.PostAsync(url, new ByteArrayContent(postData));
                    bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) error = ((int)response.StatusCode) + " " + response.ReasonPhrase;
                }
                catch (Exception e)
                {
                    error = e.Message;
                    bytes = new byte[0];
                }
                isDone = true;
            });
        }

        public string url { get; }
        public bool isDone { get; private set; }
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public string text { get { return bytes == null ? null : System.Text.Encoding.UTF8.GetString(bytes); } }

        public void Dispose() { }
    }
}
