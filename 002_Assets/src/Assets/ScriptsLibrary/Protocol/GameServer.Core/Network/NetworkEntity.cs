/*
 * The base for types that write themselves to a NetworkEntityStream and read themselves back from
 * one.
 */
namespace GameServer.Network
{
    abstract public class NetworkEntity
    {
        abstract public void WriteToStream(NetworkEntityStream stream);
        abstract public void ReadFromStream(NetworkEntityStream stream);
    }
}
