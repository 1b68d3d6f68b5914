/*
 * Delegate type for handlers that receive only the object raising the event.
 */
namespace GameServer
{
    public delegate void DDayClientDisconncetedEventHandler(object sender);
}
