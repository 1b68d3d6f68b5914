/*
 * Sends tracking records over HTTP and keeps failed ones in a queue saved through Persistence
 * under TrackData, so they last across sessions. SendData queues a retry, with its count raised by
 * one, when a send fails. RepeatSendData resends one queued entry per call. The static trackDatas
 * list is loaded lazily by InitTrackData and shared by both paths.
 */
using System.Collections.Generic;

public class TrackingHelper
{

    public const string x_Version = "preview";


    static List<TrackData> trackDatas;
    #region event


    public static void UploadUserInfo()
    {
    }


    public static void BattleInfo(bool result, string otherId, string otherName, int level, int headLevel)
    {
    }


    public static void BuyGoods(string productId, string payment = "")
    {
    }

    public static void LoginData()
    {
    }


    public static void DiamondCost(string action, int usesCount)
    {
    }

    static void SendData(string tablename, Dictionary<string, string> args1, int trytime = 0)
    {
        Http.DownloadString(new System.Uri("http://tracking.example/v1/dday/" + tablename), args1,
            (error, content, state) =>
            {
                var wex = error as System.Net.WebException;
                // An HTTP 500 reply is not queued; any other error, including a WebException with
                // no response, is. For example, a failed send with trytime 9 is queued with
                // tryTime 10; if that resend also fails, it is dropped because 10 < 10 is false.
                if (error != null && (wex == null || !(wex.Response != null && wex.Response is System.Net.HttpWebResponse &&
                    ((System.Net.HttpWebResponse)wex.Response).StatusCode == System.Net.HttpStatusCode.InternalServerError)))
                {
                    if (trytime < 10)
                    {
                        var td = new TrackData() { tableName = tablename, args = args1, tryTime = trytime + 1 };
                        InitTrackData();
                        trackDatas.Add(td);

                        Persistence.Save("TrackData", trackDatas);
                    }
                }
            }, 5000, true);
    }

    public static void RepeatSendData()
    {
        InitTrackData();
        if (trackDatas.Count <= 0) return;

        if (trackDatas[0].tryTime > 10)
        {
            trackDatas.RemoveAt(0);
        }

        if (trackDatas.Count > 0)
        {

            // The entry is removed and the queue saved as soon as the send starts. If the send
            // fails, the callback appends the entry again at the end of the queue.
            SendData(trackDatas[0].tableName, trackDatas[0].args, trackDatas[0].tryTime);

            trackDatas.RemoveAt(0);
            Persistence.Save("TrackData", trackDatas);

        }
    }

    static void InitTrackData()
    {
        // The list is loaded only once; a missing key or a stored null both start an empty queue.
        if (trackDatas != null) return;

        if (Persistence.ExistKey("TrackData"))
        {
            trackDatas = Persistence.Get<List<TrackData>>("TrackData");
            if (trackDatas == null)
            {
                trackDatas = new List<TrackData>();
            }
        }
        else
        {
            trackDatas = new List<TrackData>();
        }
    }

    #endregion
}
