using System;

namespace OfficeSuite.BrivoVia.Conversions;

/// <summary>
/// Unix timestamps in seconds, as the service sends them, to UTC times and back.
/// </summary>
public static class UnixTimeConverter
{
    private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Throws ArgumentOutOfRangeException for a timestamp outside DateTime's range.
    /// </summary>
    public static DateTime FromUnixTimestamp(long unixTimestamp) => Epoch.AddSeconds(unixTimestamp);

    /// <summary>
    /// Whole seconds since 1970 of a time, read as UTC.
    /// </summary>
    public static long ToUnixTimestamp(DateTime time) => (long)(time.ToUniversalTime() - Epoch).TotalSeconds;
}
