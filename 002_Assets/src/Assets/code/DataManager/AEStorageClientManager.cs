using System;
using System.Text;

/// <summary>
///     Client of the storage server: texts kept by directory and name,
///     read with GET {StorageDownloadUrl}{dir}/{name} and written with POST {StorageUploadUrl}{dir}/{name} (the text is the body).
///     When the named address fails, the Ip address is tried.
/// </summary>
public static class AEStorageClientManager
{
    public static void Download(DirType dir, string name, Action<bool, string> callback)
    {
        var address = GlobalContext.Current.NetAddress;
        var path = FilePath(dir, name);
        Http.DownloadString(new Uri(address.StorageDownloadUrl + path), (e, content, state) =>
        {
            if (e == null)
            {
                callback(true, content);
                return;
            }

            Http.DownloadString(new Uri(address.StorageDownloadIpUrl + path), (e1, content1, state1) =>
            {
                callback(e1 == null, e1 == null ? content1 : null);
            });
        });
    }

    public static void Upload(DirType dir, string name, string text, Action<bool> callback)
    {
        var address = GlobalContext.Current.NetAddress;
        var path = FilePath(dir, name);
        var data = Encoding.UTF8.GetBytes(text);
        Http.UploadFile(new Uri(address.StorageUploadUrl + path), "POST", data, (e, state) =>
        {
            if (e == null)
            {
                callback(true);
                return;
            }

            Http.UploadFile(new Uri(address.StorageUploadIpUrl + path), "POST", data, (e1, state1) =>
            {
                callback(e1 == null);
            });
        });
    }

    /// <summary>
    ///     Makes the file of a user's resource island, UserData/{userId}_{islandId}, empty;
    ///     the callback gets whether it was made and the island id, so that the caller can fill it.
    /// </summary>
    public static void MakeFile(string userId, string islandId, Action<bool, string> callback)
    {
        var name = userId.Trim() + "_" + islandId.Trim();
        Upload(DirType.UserData, name, string.Empty, success =>
        {
            if (callback != null)
            {
                callback.Invoke(success, islandId);
            }
        });
    }

    private static string FilePath(DirType dir, string name)
    {
        return dir + "/" + Uri.EscapeDataString(name);
    }
}
