/*
 * Converts between Unix seconds and DateTime, measured from the UTC epoch.
 */
using System;

namespace Core.Utils;

public static class DateTimeConverter
{
    public static readonly DateTime StartUnixDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static DateTime ToDateTime(this long unixTimestamp)
    {
        return StartUnixDateTime.AddSeconds(unixTimestamp);
    }
    
    /// <summary>
    /// Kind is not checked, so a local DateTime is subtracted as if it were UTC. The integer
    /// division truncates toward zero; for example, -1.5 seconds becomes -1.
    /// </summary>
    public static long ToUnixTimestamp(this DateTime dateTime)
    {
        return (dateTime - StartUnixDateTime).Ticks / TimeSpan.TicksPerSecond;
    }

    /// <summary>
    /// Drops every sub-second tick, not only the milliseconds, and keeps the original Kind.
    /// </summary>
    public static DateTime TrimMilliseconds(this DateTime dateTime)
    {
        return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second, 0, dateTime.Kind);
    }
}
