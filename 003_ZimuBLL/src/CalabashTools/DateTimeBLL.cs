/*
 * Gives the current Unix time in seconds or milliseconds, both taken from UTC so the local time
 * zone has no effect.
 */
using System;

namespace CalabashTools
{
    /// <summary>
    /// Unix time stamps.
    /// </summary>
    public class DateTimeBLL
    {
        public static long CurrentSecondStamp()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        public static long CurrentMillisStamp()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }
}
