using System;

namespace SolneLia.Utilities.Silverlight
{
    /// <summary>
    /// Called when Http.DownloadFile ends: error is null on success, data is the response body.
    /// </summary>
    public delegate void DownloadFileCompleted(Exception error, byte[] data, object state);
}
