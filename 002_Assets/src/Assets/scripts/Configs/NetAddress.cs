/*
 * Holds network endpoints as paired Url and IpUrl strings for the time service, storage download,
 * storage upload and the game server, plus the server port. The file also has a small serializable
 * vector that converts to Unity's Vector3. The constructor fills every endpoint with built-in
 * defaults. CheckNetAddress takes a possibly partial instance and fills only its blank members
 * with those same defaults.
 */
using System;

using UnityEngine;

[Serializable]
public class AEVector3
{
    public float x;
    public float y;
    public float z;

    /// <summary>
    /// The parameterless constructor lets serializers create the object before they set x, y and z.
    /// </summary>
    public AEVector3() { }
    public AEVector3(float p1,float p2,float p3)
    {
        this.x=p1;
        this.y=p2;
        this.z=p3;
    }
        
    public Vector3 toVector3()
    {
        return new Vector3(x, y, z);
    }
}

public class NetAddress
{
    public string TimeUrl;
    public string TimeIpUrl; 

    public string StorageDownloadUrl;
    public string StorageDownloadIpUrl;
    public string StorageUploadUrl;
    public string StorageUploadIpUrl;

    public string ServerUrl;
    public string ServerIpUrl;
    public int ServerPort;

    public NetAddress()
    {
        TimeUrl = "http://files.example/time";
        TimeIpUrl = "http://203.0.113.10/time";
        StorageDownloadUrl = "http://blobs.example/game/";
        StorageDownloadIpUrl = "http://blobs.example/game/";
        StorageUploadUrl = "http://files.example/v2/game/";
        StorageUploadIpUrl = "http://203.0.113.10/v2/game/";
        ServerUrl = "gamehost.example";
        ServerIpUrl = "203.0.113.20";
        ServerPort = 8777;
    }

    /// <summary>
    /// A null input returns a new default instance. Otherwise the given object is changed in place
    /// and returned, and every non-empty value is kept. The default values repeat those in the
    /// constructor, so a changed default must be edited in both places.
    /// </summary>
    public static NetAddress CheckNetAddress(NetAddress netAddress)
    {
        if (netAddress == null)
        {
            return new NetAddress();
        }


        if (string.IsNullOrEmpty(netAddress.TimeUrl))
        {
            netAddress.TimeUrl = "http://files.example/time";
        }

        if (string.IsNullOrEmpty(netAddress.TimeIpUrl))
        {
            netAddress.TimeIpUrl = "http://203.0.113.10/time";
        }

        if (string.IsNullOrEmpty(netAddress.StorageDownloadUrl))
        {
            netAddress.StorageDownloadUrl = "http://blobs.example/game/";
        }

        if (string.IsNullOrEmpty(netAddress.StorageDownloadIpUrl))
        {
            netAddress.StorageDownloadIpUrl = "http://blobs.example/game/";
        }

        if (string.IsNullOrEmpty(netAddress.StorageUploadUrl))
        {
            netAddress.StorageUploadUrl = "http://files.example/v2/game/";
        }

        if (string.IsNullOrEmpty(netAddress.StorageUploadIpUrl))
        {
            netAddress.StorageUploadIpUrl = "http://203.0.113.10/v2/game/";
        }

        if (string.IsNullOrEmpty(netAddress.ServerUrl))
        {
            netAddress.ServerUrl = "gamehost.example";
        }

        if (string.IsNullOrEmpty(netAddress.ServerIpUrl))
        {
            netAddress.ServerIpUrl = "203.0.113.20";
        }

        // default(int) is 0, so a port of 0 is always replaced by the default, and no other port
        // value is checked.
        if (netAddress.ServerPort == default(int))
        {
            netAddress.ServerPort = 8777;
        }

        return netAddress;
    }

}
