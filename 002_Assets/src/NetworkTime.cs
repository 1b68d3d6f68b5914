/*
 * Keeps an approximate Unix-seconds UTC clock. Sync fetches a timestamp as text from the time URL,
 * and if that request fails it falls back to the IP-based URL; UpdateLocalTime then applies the
 * result on the main thread. Between syncs, Update advances UtcTimestamp by whole elapsed
 * real-time seconds and pauses while a Sync is pending. SetUtcTimestamp lets callers inject a
 * value directly.
 */
using System;
using System.Globalization;
using UnityEngine;

public class NetworkTime : MonoBehaviour
{
    private bool _isSearch;
    private float _lastRealtimeSinceStartup;
    private readonly DateTime _baseTime = new DateTime (1970, 1, 1);

    public  DateTime UtcTime
    {
        get { return FromTimestamp(UtcTimestamp); }
    }

    public DateTime LocalTime
    {
        // ToFileTimeUtc treats the Unspecified-kind UtcTime as UTC, and FromFileTime converts it
        // back to local time, so this is the UTC value shifted into the device's time zone.
        get { return DateTime.FromFileTime(UtcTime.ToFileTimeUtc()); }
    }

    public int UtcTimestamp { get; private set; }
    public int LocalTimestamp { get; private set; }

    public void Sync()
    {
        // Freezes the Update tick until one of the two download callbacks reaches UpdateLocalTime.
        _isSearch = true;

        Http.DownloadString(new Uri(GlobalContext.Current.NetAddress.TimeUrl), delegate(Exception e, string text, object o)
        {
            if (e != null)
            {
                Http.DownloadString(new Uri(GlobalContext.Current.NetAddress.TimeIpUrl), delegate (Exception e1, string text1, object o1)
                {
                    AEDebugger.Info("域名对时失败，采用ip地址对时");
                    UpdateLocalTime(e1,text1);
                });
            }
            else
            {
                UpdateLocalTime(e,text);
            }  
        });
        
            
    }

    private void UpdateLocalTime(Exception e,string text)
    {
        Loom.QueueOnMainThread(() =>
        {
            _isSearch = false;
            // The baseline is reset even when the request or parsing fails, so the clock resumes
            // from the old timestamp without counting the seconds spent waiting.
            _lastRealtimeSinceStartup = Time.realtimeSinceStartup;
            if (e == null)
            {
                AEDebugger.Info("对时完成,time:" + text);
                if(!string.IsNullOrEmpty(text))
                {
                    bool t = false;
                    int time;
                    t = int.TryParse(text, out time);
                    if(t)
                    {
                        UtcTimestamp = time;
                    }
                }
            }
        });
        
    }

    public DateTime FromTimestamp(int timestamp)
    {
        return _baseTime.AddSeconds(timestamp);
    }

    public int ToTimestamp(DateTime time)
    {
        return (int) Math.Floor(time.Subtract(_baseTime).TotalSeconds);
    }

    public void SetUtcTimestamp(double time)
    {
        _isSearch = false;
        _lastRealtimeSinceStartup = Time.realtimeSinceStartup;
        // Convert.ToInt32 rounds to the nearest even integer, so 10.5 becomes 10 and 11.5 becomes
        // 12; values outside the int range throw.
        UtcTimestamp = Convert.ToInt32(time, CultureInfo.InvariantCulture);
    }

    private void Update()
    {
        if (_isSearch)
        {
            return;
        }
        // 每秒鐘調整時間
        var time = Time.realtimeSinceStartup - _lastRealtimeSinceStartup;
        if (time >= 1f)
        {
            // Only whole seconds are added, and the baseline moves by the same amount so the
            // fraction carries over: 2.7 s elapsed adds 2 and leaves 0.7 s for a later frame.
            var seconds = Mathf.FloorToInt(time);
            UtcTimestamp += seconds;
            _lastRealtimeSinceStartup += seconds;
        }
    }
}

public class NetworkTimeEventArgs : EventArgs
{
    public NetworkTimeSyncException Error { get; set; }

    public int Timestamp { get; set; }
}
