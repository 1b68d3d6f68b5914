/*
 * Serializes a combat-start request as the Target string, the ResourceIsland int and the Revenge
 * byte, and ReadFromStream reads them back in the same order.
 */
using GameServer.Network;

using Newtonsoft.Json;
using UnityEngine;

namespace GameServer.Requests
{
    internal class BeginCombatRequest : NetworkEntity
    {
        public string Target;
        /// <summary>
        /// Stays -1 unless the caller sets an island index.
        /// </summary>
        public int ResourceIsland = -1; //对方资源岛索引
        public byte Revenge; //是否是复仇，是为1，不然为0，服务器用来记录

        public BeginCombatRequest()
        {
        }

        public override void WriteToStream(NetworkEntityStream stream)
        {
            stream.WriteString(Target);
            stream.WriteInt(ResourceIsland);
            
            // Both operands are constant strings, and ordinally '2' sorts after '0' at the third
            // character, so this is always true and Revenge is always written.
            if (string.CompareOrdinal("1.2.4.0", "1.0.6.0") >= 0)
            {
                stream.WriteByte(Revenge);
            }
        }

        public override void ReadFromStream(NetworkEntityStream stream)
        {
            Target = stream.ReadString();
            ResourceIsland = stream.ReadInt();
            
            if (string.CompareOrdinal("1.2.4.0", "1.0.6.0") >= 0)
            {
                Revenge = stream.ReadByte();
            }
        }
    }
}
