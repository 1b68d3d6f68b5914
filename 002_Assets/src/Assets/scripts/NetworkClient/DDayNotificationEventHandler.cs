/*
 * Delegate type for handlers receiving the sender and a string content.
 */
namespace GameServer
{
    public delegate void DDayNotificationEventHandler(object sender, string content);
}
