using System;

namespace Valtedor.Utils
{
    public static class DateTimeUtils
    {
        /// <summary>The local time of a Unix timestamp in seconds.</summary>
        public static DateTime ParseUnixTimestamp(this long seconds)
        {
            return DateTimeOffset.FromUnixTimeSeconds(seconds).LocalDateTime;
        }

        /// <summary>The Unix timestamp in seconds of a local time.</summary>
        public static long ToUnixTimestamp(DateTime time)
        {
            return new DateTimeOffset(time).ToUnixTimeSeconds();
        }
    }
}
