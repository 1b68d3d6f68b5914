using System;

namespace SolneLia.Utilities.Silverlight
{
    /// <summary>
    /// Called when Http.UploadFile ends: error is null on success.
    /// </summary>
    public delegate void UploadFileCompleted(Exception error, object state);
}
