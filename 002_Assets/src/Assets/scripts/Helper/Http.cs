/*
 * Queues HTTP GET or POST requests on the thread pool and reports each result to a completion
 * delegate. The DownloadString, DownloadFile and UploadFile overloads fill in defaults (GET, 30000
 * ms, null state) and turn parameter dictionaries into a name=value&... string. Each family ends
 * in one overload that wraps the user delegate in an Action<bool, object, object> and builds an
 * HttpRequest. HttpRequest.Send adds GET parameters to the URL or writes a POST body
 * asynchronously, starts a one-shot timer that aborts the request, and hands text, bytes or an
 * exception to that callback. EndRequestStream and EndResponse do this through
 * Loom.QueueOnMainThread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using SolneLia.Utilities.Silverlight;

/// <summary>
/// Class used to provide access to performing http get/post requests
/// to json and xml type endpoints.
/// </summary>
public class Http
{
    /// <summary>
    /// Determines if the url passed is an absolute Uri.
    /// </summary>
    /// <param name="url">Url string to check.</param>
    /// <returns>Flag indicating whether the url is absolute.</returns>
    public static bool IsAbsoluteUri(string url)
    {
        bool result = url != null && Regex.IsMatch(url.ToLower(), @"^https?://");
        return result;
    }
    public static void DownloadString(Uri uri, string method, string parameters, DownloadStringCompleted completed, object state, int timeout, string trakingXKey = "", bool ifTrackingUpLoad = false)
    {
        // Adapts the generic request callback to DownloadStringCompleted: success turns the
        // response into text with ToString, failure casts it to Exception, and a null completed
        // drops the result.
        Action<bool, object, object> callback = (success, response, userState) =>
        {
            if (success)
            {
                if (completed != null)
                {
                    completed(null, response.ToString(), userState);
                }
            }
            else
            {
                if (completed != null)
                {
                    completed(response as Exception, null, userState);
                }
            }
        };
        // false selects text mode, so EndResponse decodes the body as a UTF-8 string; fileData is
        // null, so a POST body can only come from parameters.
        var request = new HttpRequest(false, uri, method, parameters, null, callback, state, timeout);
        if(ifTrackingUpLoad)
        {
            // Makes Send add an x-version header of "preview", but only on the POST branch.
            request.ifTrackingUpLoad = ifTrackingUpLoad;
        }
        if(!string.IsNullOrEmpty(trakingXKey))
        {
            // Sent as the x-key header, again only when the request is a POST.
            request.xKey_Tranking = trakingXKey;
        }
        // Returns at once; DoHttpRequest runs the request on a thread-pool thread, and completed
        // is called later.
        ThreadPool.QueueUserWorkItem(DoHttpRequest, request);
    }

    public static void DownloadString(Uri uri, string method, Dictionary<string, string> parameters, DownloadStringCompleted completed, object state, int timeout)
    {
        if (parameters != null && parameters.Count > 0)
        {
            string trakingXKey = string.Empty;
            bool ifTrackingUpLoad = false;
            // These two keys are control values, not form fields, so they are removed from the
            // caller's own dictionary before encoding; passing the same dictionary again no longer
            // carries them.
            if(parameters.ContainsKey("xKey_Tracking"))
            {
                trakingXKey = parameters["xKey_Tracking"];
                parameters.Remove("xKey_Tracking");
            }

            // Only the presence of TrackingUpload matters; its value is ignored.
            if(parameters.ContainsKey("TrackingUpload"))
            {
                parameters.Remove("TrackingUpload");
                ifTrackingUpLoad = true;
            }

            string[] pairs = new string[parameters.Count];
            int index = 0;
            foreach (var item in parameters)
            {
                // Key and value are both percent-escaped, and a null value becomes empty, e.g. key
                // "a b" with a null value gives "a%20b=".
                pairs[index] = string.Format("{0}={1}", Uri.EscapeDataString(item.Key), Uri.EscapeDataString(item.Value ?? string.Empty));
                index++;
            }
            // If the tracking keys were the only entries, parms is an empty string, yet the
            // tracking values are still passed on.
            string parms = string.Join("&", pairs);
            DownloadString(uri, method, parms, completed, state, timeout, trakingXKey, ifTrackingUpLoad);
        }
        else
            DownloadString(uri, method, string.Empty, completed, state, timeout);
    }

    public static void DownloadString(Uri uri, string method, string parameters, DownloadStringCompleted completed, object state)
    {
        // 30000 ms equals HttpRequest.DefaultTimeout.
        DownloadString(uri, method, parameters, completed, state, 30000);
    }

    public static void DownloadString(Uri uri, string method, Dictionary<string, string> parameters, DownloadStringCompleted completed, object state)
    {
        DownloadString(uri, method, parameters, completed, state, 30000);
    }

    public static void DownloadString(Uri uri, string method, string parameters, DownloadStringCompleted completed, int timeout)
    {
        // With a null state, the callback later receives the HttpWebRequest as user state, because
        // EndResponse passes _state ?? result.AsyncState.
        DownloadString(uri, method, parameters, completed, null, timeout);
    }

    public static void DownloadString(Uri uri, string method, Dictionary<string, string> parameters, DownloadStringCompleted completed, int timeout)
    {
        DownloadString(uri, method, parameters, completed, null, timeout);
    }
    public static void DownloadString(Uri uri, string method, string parameters, DownloadStringCompleted completed)
    {
        DownloadString(uri, method, parameters, completed, 30000);
    }

    public static void DownloadString(Uri uri, string method, Dictionary<string, string> parameters, DownloadStringCompleted completed)
    {
        DownloadString(uri, method, parameters, completed, 30000);
    }

    public static void DownloadString(Uri uri, string parameters, DownloadStringCompleted completed, int timeout)
    {
        // No method given means GET, so parameters are appended to the URL query.
        DownloadString(uri, "GET", parameters, completed, timeout);
    }
    /// <summary>
    /// xKey_Tracking参数作为x-key请求头发送，ifTracking为true时使用POST请求
    /// </summary>
    /// <param name="uri">Uri.</param>
    /// <param name="parameters">Parameters.</param>
    /// <param name="completed">Completed.</param>
    /// <param name="timeout">Timeout.</param>
    /// <param name="ifTracking">If set to <c>true</c> if tracking.</param>
    public static void DownloadString(Uri uri, Dictionary<string, string> parameters, DownloadStringCompleted completed, int timeout,bool ifTracking = false)
    {
        // Send attaches the x-key and x-version headers only on POST, so the tracking keys in the
        // dictionary become headers only when ifTracking is true.
        if(ifTracking)
        {
            DownloadString(uri, "POST", parameters, completed, timeout);
        }
        else
        {
            DownloadString(uri, "GET", parameters, completed, timeout);
        }
    }
    public static void DownloadString(Uri uri, string parameters, DownloadStringCompleted completed)
    {
        DownloadString(uri, parameters, completed, 30000);
    }
    public static void DownloadString(Uri uri, Dictionary<string, string> parameters, DownloadStringCompleted completed)
    {
        DownloadString(uri, parameters, completed, 30000,false);
    }
    public static void DownloadString(Uri uri, DownloadStringCompleted completed, int timeout)
    {
        // An empty parameter string leaves the URL's own query unchanged.
        DownloadString(uri, string.Empty, completed, timeout);
    }
    public static void DownloadString(Uri uri, DownloadStringCompleted completed)
    {
        DownloadString(uri, completed, 30000);
    }

    public static void DownloadFile(Uri uri, string method, string parameters, DownloadFileCompleted completed, object state, int timeout)
    {
        // Same adapter as for strings, except a successful response is cast to byte[], since a
        // file request makes EndResponse deliver the raw body bytes.
        Action<bool, object, object> callback = (success, response, userState) =>
        {
            if (success)
            {
                if (completed != null)
                {
                    completed(null, response as byte[], userState);
                }
            }
            else
            {
                if (completed != null)
                {
                    completed(response as Exception, null, userState);
                }
            }
        };

        // true selects byte mode in EndResponse.
        var request = new HttpRequest(true, uri, method, parameters, null, callback, state, timeout);
        ThreadPool.QueueUserWorkItem(DoHttpRequest, request);
    }
    public static void DownloadFile(Uri uri, string method, Dictionary<string, string> parameters, DownloadFileCompleted completed, object state, int timeout)
    {
        if (parameters != null && parameters.Count > 0)
        {
            string[] pairs = new string[parameters.Count];
            int index = 0;
            foreach (var item in parameters)
            {
                // Keys and values are joined as given; string.Format prints a null value as empty,
                // giving "key=", and tracking keys get no special handling here.
                pairs[index] = string.Format("{0}={1}", item.Key, item.Value);
                index++;
            }

            string parms = string.Join("&", pairs);
            DownloadFile(uri, method, parms, completed, state, timeout);
        }
        else
            DownloadFile(uri, method, string.Empty, completed, state, timeout);
    }
    public static void DownloadFile(Uri uri, string method, string parameters, DownloadFileCompleted completed, object state)
    {
        DownloadFile(uri, method, parameters, completed, state, 30000);
    }
    public static void DownloadFile(Uri uri, string method, Dictionary<string, string> parameters, DownloadFileCompleted completed, object state)
    {
        DownloadFile(uri, method, parameters, completed, state, 30000);
    }
    public static void DownloadFile(Uri uri, string method, string parameters, DownloadFileCompleted completed, int timeout)
    {
        DownloadFile(uri, method, parameters, completed, null, timeout);
    }
    public static void DownloadFile(Uri uri, string method, Dictionary<string, string> parameters, DownloadFileCompleted completed, int timeout)
    {
        DownloadFile(uri, method, parameters, completed, null, timeout);
    }
    public static void DownloadFile(Uri uri, string method, string parameters, DownloadFileCompleted completed)
    {
        DownloadFile(uri, method, parameters, completed, 30000);
    }
    public static void DownloadFile(Uri uri, string method, Dictionary<string, string> parameters, DownloadFileCompleted completed)
    {
        DownloadFile(uri, method, parameters, completed, 30000);
    }
    public static void DownloadFile(Uri uri, string parameters, DownloadFileCompleted completed, int timeout)
    {
        DownloadFile(uri, "GET", parameters, completed, timeout);
    }
    public static void DownloadFile(Uri uri, Dictionary<string, string> parameters, DownloadFileCompleted completed, int timeout)
    {
        DownloadFile(uri, "GET", parameters, completed, timeout);
    }
    public static void DownloadFile(Uri uri, string parameters, DownloadFileCompleted completed)
    {
        DownloadFile(uri, parameters, completed, 30000);
    }
    public static void DownloadFile(Uri uri, Dictionary<string, string> parameters, DownloadFileCompleted completed)
    {
        DownloadFile(uri, parameters, completed, 30000);
    }
    public static void DownloadFile(Uri uri, DownloadFileCompleted completed, int timeout)
    {
        DownloadFile(uri, string.Empty, completed, timeout);
    }
    public static void DownloadFile(Uri uri, DownloadFileCompleted completed)
    {
        DownloadFile(uri, completed, 30000);
    }
    public static void UploadFile(Uri uri, string method, byte[] fileData, UploadFileCompleted completed, object state, int timeout)
    {
        // An upload reports no response body; completed receives only the exception (null on
        // success) and the user state.
        Action<bool, object, object> callback = (success, response, userState) =>
        {
            if (success)
            {
                if (completed != null)
                {
                    completed(null, userState);
                }
            }
            else
            {
                if (completed != null)
                {
                    completed(response as Exception, userState);
                }
            }
        };

        // Parameters are null, so EndRequestStream writes fileData as the body; only POST sends
        // it, because the GET path skips the request stream.
        var request = new HttpRequest(false, uri, method, null, fileData, callback, state, timeout);
        ThreadPool.QueueUserWorkItem(DoHttpRequest, request);
    }
    public static void UploadFile(Uri uri, string method, byte[] fileData, UploadFileCompleted completed, int timeout)
    {
        UploadFile(uri, method, fileData, completed, null, timeout);
    }
    public static void UploadFile(Uri uri, string method, byte[] fileData, UploadFileCompleted completed)
    {
        UploadFile(uri, method, fileData, completed, null, 30000);
    }
    private static void DoHttpRequest(object state)
    {
        // Any state that is not an HttpRequest is ignored.
        var req = state as HttpRequest;
        if (req != null)
            req.Send();
    }

}


/// <summary>
/// Holds one request's settings and its in-flight HttpWebRequest; Send rewrites _method and _uri in
/// place, so each instance serves one send.
/// </summary>
internal class HttpRequest
{
    public const int DefaultTimeout = 30000; // ms
    /// <summary>
    /// One-shot timer created in Send; when it fires it aborts _request if that is still set.
    /// </summary>
    private Timer _timer;
    /// <summary>
    /// Cleared in EndResponse once a response arrives, so the timer no longer aborts a finished
    /// request.
    /// </summary>
    private HttpWebRequest _request;

    private Uri _uri;
    private string _method;
    private readonly string _parameters;
    private readonly object _state;
    private readonly Action<bool, object, object> _callback;
    private byte[] _fileData;
    private bool _fileRequest;
    private int _timeout;
    /// <summary>
    /// Public fields filled after construction and read by Send for the POST headers.
    /// </summary>
    public string xKey_Tranking;
    public bool ifTrackingUpLoad;
    public HttpRequest(bool fileRequest, Uri uri, string method, string parameters, byte[] fileData, Action<bool, object, object> callback, object state)
        : this(fileRequest, uri, method, parameters, fileData, callback, state, DefaultTimeout)
    {
    }

    public HttpRequest(bool fileRequest, Uri uri, string method, string parameters, byte[] fileData, Action<bool, object, object> callback, object state, int timeout)
    {
        _fileRequest = fileRequest;
        _uri = uri;
        _method = method;
        _parameters = parameters;
        _state = state;
        _callback = callback;
        _fileData = fileData;
        _timeout = timeout;
    }

    public void Send()
    {
        // Timeout.Infinite as the period makes the timer fire once, _timeout ms after Send starts,
        // covering body upload and response together.
        _timer = new Timer(TimerCallback, null, _timeout, Timeout.Infinite);

        string[] methods = new string[] { "GET", "POST" };
        // Uppercasing accepts "get" or "Post"; any other method fails through the callback here,
        // before any request is created.
        _method = _method.ToUpper();

        if (!methods.Contains(_method))
        {
            if(_callback != null)
                _callback(false, new Exception(string.Format("{0} is not a valid method.", _method)), _state);
            return;
        }

        UriBuilder ub = new UriBuilder(_uri);
        string query = _uri.Query;

        if (_method == "GET" && !string.IsNullOrEmpty(_parameters))
        {
            if (string.IsNullOrEmpty(query))
                query += _parameters;
            else
                query = query + "&" + _parameters;
        }
        if (query.StartsWith("?"))
        {
            query = query.Substring(1);
        }

        ub.Query = query;          
        _uri = ub.Uri;
        _request = WebRequest.Create(_uri) as HttpWebRequest;
        _request.Method = _method;

        try
        {
            // GET has no body and goes straight to the response; POST first opens the request
            // stream.
            if (_method == "GET")
            {
                _request.BeginGetResponse(EndResponse, _request);
            }
            else
            {
                // Form content type matches the name=value&... strings built by the dictionary
                // overloads; uploaded file data is sent with this type too.
                _request.ContentType = "application/x-www-form-urlencoded";
                if(!string.IsNullOrEmpty(xKey_Tranking))
                {
                    _request.Headers["x-key"] = xKey_Tranking;
                }

                if(ifTrackingUpLoad)
                {
                    _request.Headers["x-version"] = "preview";
                }
                _request.BeginGetRequestStream(EndRequestStream, _request);
            }
        }
        catch(Exception ex)
        {
            // Only errors thrown while starting the request land here, and the callback is then
            // invoked directly on this thread, with the HttpWebRequest as fallback state.
            if (_callback != null)
                _callback(false, ex, _state ?? _request);
        }        
    }

    private void EndRequestStream(IAsyncResult result)
    {
        try
        {
            HttpWebRequest req = result.AsyncState as HttpWebRequest;
            Stream postStream = req.EndGetRequestStream(result);
            using (postStream)
            {
                // Parameters take precedence over file data; with both empty, the POST is sent
                // with an empty body.
                if (!string.IsNullOrEmpty(_parameters))
                {
                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(_parameters);
                    postStream.Write(bytes, 0, bytes.Length);
                }
                else if (_fileData != null)
                {
                    postStream.Write(_fileData, 0, _fileData.Length);
                }
            }

            // The response is requested only after the using block has disposed the stream, which
            // finishes the body.
            req.BeginGetResponse(EndResponse, req);
        }
        catch (Exception ex)
        {
            // Failures opening or writing the stream, including a timer abort, are reported as
            // unsuccessful through Loom.
            Loom.QueueOnMainThread(() =>
            {
                if (_callback != null)
                    _callback(false, ex, _state ?? result.AsyncState);
            });
        }
    }
    private void EndResponse(IAsyncResult result)
    {
        try
        {
            WebResponse response = ((HttpWebRequest)result.AsyncState).EndGetResponse(result);
            // Clearing _request before reading the body means a timer firing during the read
            // aborts nothing.
            _request = null;

            if (!_fileRequest)
            {
                string content;
                // Text mode always decodes as UTF-8, whatever charset the response declares.
                using (StreamReader stream = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8))
                {
                    content = stream.ReadToEnd();
                }
                Loom.QueueOnMainThread(() =>
                {
                    if (_callback != null)
                        _callback(true, content, _state ?? result.AsyncState);
                });
            }
            else
            {
                byte[] fileData;
                using (response)
                using (Stream stream = response.GetResponseStream())
                using (MemoryStream memory = new MemoryStream())
                {
                    // Copies the body in 4096-byte chunks until Read returns 0, so the whole file
                    // is held in memory.
                    byte[] buffer = new byte[4096];
                    int read;
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        memory.Write(buffer, 0, read);
                    }
                    fileData = memory.ToArray();
                }
                Loom.QueueOnMainThread(() =>
                {
                    if (_callback != null)
                        _callback(true, fileData, _state ?? result.AsyncState);
                });
            }
        }
        catch (Exception ex)
        {
            // Reached on HTTP error statuses, since EndGetResponse throws WebException for them,
            // on timer aborts and on read errors.
            Loom.QueueOnMainThread(() =>
            {
                if (_callback != null)
                    _callback(false, ex, _state ?? result.AsyncState);
            });
        }
    }

    private void TimerCallback(object state)
    {
        // _request is null before Send creates it and after EndResponse receives a response; then
        // there is nothing to abort.
        if (_request == null)
            return;
        // Abort makes the pending Begin call complete with an exception, which EndRequestStream or
        // EndResponse reports as a failure.
        _request.Abort();
    }
}
