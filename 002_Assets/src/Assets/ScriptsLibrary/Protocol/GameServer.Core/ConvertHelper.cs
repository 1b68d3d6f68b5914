/*
 * Extension methods that convert between DateTime and whole-second int timestamps counted from
 * 1970-01-01, and that round a timestamp down to the start of its day.
 */
using System;

namespace GameServer
{
    internal static class ConvertHelper
    {
        /// <summary>
        /// Tick count of BaseDateTime, so ToTimestamp measures from the same origin that ToDateTime
        /// adds back to.
        /// </summary>
        private const long BaseTicks = 621355968000000000;

        private static readonly DateTime BaseDateTime = new DateTime(1970, 1, 1);

        public static int ToTimestamp(this DateTime dateTime)
        {
            return (int) ((dateTime.Ticks - BaseTicks) / TimeSpan.TicksPerSecond);
        }

        public static DateTime ToDateTime(this int timestamp)
        {
            return BaseDateTime.AddTicks(timestamp*TimeSpan.TicksPerSecond);
        }

        public static DateTime ToZeroDateTime(this int timestamp)
        {
            var time = timestamp.ToDateTime();
            // Keeps only the date part; for example, 90000 (1970-01-02 01:00) becomes 86400
            // through ToZeroTimestamp.
            return new DateTime(time.Year, time.Month, time.Day);
        }

        public static int ToZeroTimestamp(this int timestamp)
        {
            return ToTimestamp(ToZeroDateTime(timestamp));
        }
    }
}
