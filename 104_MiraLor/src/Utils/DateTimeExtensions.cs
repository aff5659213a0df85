using System;

namespace MiraLor.Utils;

public static class DateTimeExtensions
{
    /// <summary>
    /// The time that has passed from a UTC time until now.
    /// </summary>
    public static TimeSpan SinceUtcNow(this DateTime utcTime)
    {
        return DateTime.UtcNow - utcTime;
    }
}
