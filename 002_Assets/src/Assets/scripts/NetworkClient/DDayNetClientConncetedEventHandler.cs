/*
 * Delegate type for handlers receiving the sender and an Exception value.
 */
using System;

namespace GameServer
{
    public delegate void DDayNetClientConncetedEventHandler(object sender, Exception error);
}
