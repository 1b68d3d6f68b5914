/*
 * Sends UserId, Version, Country and Platform in that order; the read side fills in defaults for
 * null strings.
 */
using System;
using GameServer.Network;

using Newtonsoft.Json;
using UnityEngine;

namespace GameServer.Requests
{
    internal class LoginRequest : NetworkEntity
    {
        public string UserId;
        public string Version;
        public string Country;
        public int Platform;

        public LoginRequest()
        {
        }

        public override void WriteToStream(NetworkEntityStream stream)
        {
            stream.WriteString(UserId);
            stream.WriteString(Version);
            stream.WriteString(Country);
            stream.WriteInt(Platform);
        }

        public override void ReadFromStream(NetworkEntityStream stream)
        {
            UserId = stream.ReadString();
            // ReadString returns null only for the -1 marker, so these defaults apply to null
            // strings, not empty ones.
            Version = stream.ReadString() ?? "1.0.0.0";
            Country = stream.ReadString() ?? "US";
            // Platform is always set to Android; the int written for it is left unread.
            Platform = (int)PlatformType.Android;
        }
    }
}
