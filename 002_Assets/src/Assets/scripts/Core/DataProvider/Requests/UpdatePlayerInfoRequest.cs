/*
 * Uploads a player's profile: Name and Country as length-prefixed strings, then seven 4-byte ints
 * for Level, Medal, the four resources and Diamonds. ReadFromStream mirrors WriteToStream field
 * for field, so reordering one side alone shifts every later value.
 */
using GameServer.Network;

using UnityEngine;

namespace GameServer.Requests
{
    internal class UpdatePlayerInfoRequest : NetworkEntity
    {
        public string Name;
        public string Country;

        public int Level;

        public int Medal;

        public int Gold;
        public int Wood;
        public int Stone;
        public int Iron;

        public int Diamonds;

        public UpdatePlayerInfoRequest()
        {
        }

        public override void WriteToStream(NetworkEntityStream stream)
        {
            stream.WriteString(Name);
            stream.WriteString(Country);

            stream.WriteInt(Level);
            stream.WriteInt(Medal);

            // With Name "Bob" and Country "US", Gold starts at byte 4+3+4+2+4+4 = 21 of the
            // payload.
            stream.WriteInt(Gold);
            stream.WriteInt(Wood);
            stream.WriteInt(Stone);
            stream.WriteInt(Iron);

            stream.WriteInt(Diamonds);
        }

        public override void ReadFromStream(NetworkEntityStream stream)
        {
            Name = stream.ReadString();
            Country = stream.ReadString();

            Level = stream.ReadInt();
            Medal = stream.ReadInt();

            Gold = stream.ReadInt();
            Wood = stream.ReadInt();
            Stone = stream.ReadInt();
            Iron = stream.ReadInt();

            Diamonds = stream.ReadInt();
        }
    }
}
