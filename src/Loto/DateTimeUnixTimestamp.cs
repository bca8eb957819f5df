/*
 * Converts a DateTime to Unix time in whole seconds.
 */
using System;

namespace Loto
{
    public static class DateTimeUnixTimestamp
    {
        /// <summary>
        /// Whole seconds since 1970-01-01 UTC.
        /// </summary>
        public static long UnixTimestamp(DateTime dateTime)
        {
            // Local and Unspecified kinds are read as local time; the cast truncates fractions
            // toward zero.
            return (long)(dateTime.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }
    }
}
