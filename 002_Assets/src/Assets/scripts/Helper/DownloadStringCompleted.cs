using System;

namespace SolneLia.Utilities.Silverlight
{
    /// <summary>
    /// Called when Http.DownloadString ends: error is null on success, content is the response text.
    /// </summary>
    public delegate void DownloadStringCompleted(Exception error, string content, object state);
}
