using System;
using System.Linq;
using NodaTime;
using NodaTime.TimeZones;
using NodaTime.TimeZones.Cldr;

namespace OfficeSuite.Organizer.Core;

public static class DateTimeExtensions
{
    public static DateTime FromUtc(this DateTime dateTime, string timeZoneId)
    {
        // Instant.FromDateTimeUtc throws unless the input Kind is Utc, so callers must pass a UTC
        // value.
        var instant = Instant.FromDateTimeUtc(dateTime);
        var tz = timeZoneId.GetDateTimeZoneFromId();

        // The result carries Kind Unspecified because it is wall-clock time in the target zone,
        // not the system zone.
        return instant.InZone(tz).ToDateTimeUnspecified();
    }

    public static DateTime ToLocal(this DateTime dateTime, string timeZoneId)
    {
        // Goes through UTC: the input is read as wall time in timeZoneId, then shown in the
        // system's local zone.
        return dateTime.ToUtc(timeZoneId).FromUtcToLocalTimeZone();
    }

    /// <summary>
    /// Converts a <see cref="DateTime"/> in the system's local timezone to the local <see cref="DateTime"/> in the specified timezone.
    /// </summary>
    /// <param name="dateTime">The <see cref="DateTime"/> in the system's local time</param>
    /// <param name="timeZoneId">The identifier of the timezone to convert to</param>
    /// <returns>The input <see cref="DateTime"/> converted to the local time of the specified timezone</returns>
    public static DateTime FromLocal(this DateTime dateTime, string timeZoneId)
    {
        return dateTime.FromLocalToUtcTimeZone().FromUtc(timeZoneId);
    }

    public static DateTime ToUtc(this DateTime dateTime, string timeZoneId)
    {
        var tz = timeZoneId.GetDateTimeZoneFromId();
        var localDateTime = LocalDateTime.FromDateTime(dateTime);

        // AtLeniently never throws: a skipped wall time (spring gap) moves forward by the gap, and
        // an ambiguous one (autumn overlap) takes the earlier offset.
        return tz.AtLeniently(localDateTime).ToDateTimeUtc();
    }

    public static DateTime FromLocalToUtcTimeZone(this DateTime datetime)
    {
        // A Utc value is returned unchanged; both Local and Unspecified are treated as system
        // local time.
        if (datetime.Kind != DateTimeKind.Utc)
        {
            var localDatetime = LocalDateTime.FromDateTime(datetime);
            return DateTimeZoneProviders.Bcl.GetSystemDefault().AtLeniently(localDatetime).ToDateTimeUtc();
        }

        return datetime;
    }

    public static DateTime FromUtcToLocalTimeZone(this DateTime dateTime)
    {
        // Throws unless Kind is Utc; the result has Kind Local.
        var instant = Instant.FromDateTimeUtc(dateTime);
        var tz = DateTimeZoneProviders.Bcl.GetSystemDefault();

        return instant.InZone(tz).ToDateTimeOffset().LocalDateTime;
    }

    /// <summary>
    /// Accepts either a Windows id, which maps to its first IANA id, or an IANA id, which is
    /// returned as is. The output is null when neither matches.
    /// </summary>
    public static bool TryGetIanaTimeZoneFromWindowsTimeZoneId(this string timeZoneId, out string ianaTimeZone)
    {
        var mapZones = TzdbDateTimeZoneSource.Default.WindowsMapping.MapZones;

        ianaTimeZone = null;

        foreach (MapZone mapZone in mapZones)
        {
            if (mapZone.WindowsId == timeZoneId)
            {
                ianaTimeZone = mapZone.TzdbIds.FirstOrDefault();
                break;
            }

            if (mapZone.TzdbIds.Contains(timeZoneId))
            {
                ianaTimeZone = timeZoneId;
                break;
            }
        }

        return ianaTimeZone != null;
    }

    public static DateTimeZone GetDateTimeZoneFromId(this string timeZoneId)
    {
        // Null or unknown ids fall back to UTC instead of failing, so a bad id silently converts
        // as UTC.
        var utcTimeZone = DateTimeZoneProviders.Bcl["UTC"];

        if (timeZoneId != null)
        {
            // IANA ids are tried first, then system (BCL) ids.
            utcTimeZone = DateTimeZoneProviders.Tzdb.GetZoneOrNull(timeZoneId) ??
                          DateTimeZoneProviders.Bcl.GetZoneOrNull(timeZoneId) ?? utcTimeZone;
        }

        return utcTimeZone;
    }

    public static TimeZoneInfo GetWindowsTimeZoneFromId(this string timeZoneId)
    {
        timeZoneId.TryGetWindowsTimeZoneFromId(out var timeZone);

        return timeZone;
    }

    /// <summary>
    /// Tries to find the Windows time zone for an IANA or Windows time zone identifier
    /// </summary>
    /// <param name="timeZoneId">The IANA or Windows timezone identifier (e.g., "America/New_York")</param>
    /// <param name="timeZone">The corresponding Windows time zone, or UTC if not found</param>
    /// <returns>True if a corresponding Windows time zone was found, otherwise false</returns>
    public static bool TryGetWindowsTimeZoneFromId(this string timeZoneId, out TimeZoneInfo timeZone)
    {
        bool found = false;

        // The out value is UTC even when nothing is found, so callers should check the return
        // value.
        timeZone = TimeZoneInfo.Utc;

        if (timeZoneId != null)
        {
            var mapZone =
                TzdbDateTimeZoneSource.Default.WindowsMapping.MapZones.FirstOrDefault(x =>
                    x.TzdbIds.Any(z => z.Equals(timeZoneId)) || (x.WindowsId == timeZoneId));

            if (mapZone != null)
            {
                // Throws TimeZoneNotFoundException if the mapped Windows id is missing on this
                // system.
                timeZone = TimeZoneInfo.FindSystemTimeZoneById(mapZone.WindowsId);
                found = timeZone != null;
            }
        }

        return found;
    }

    public static DateTime FloorTicks(this DateTime dateTime, long ticks)
    {
        // Rounds down to a multiple of ticks since year 1, e.g. 10:07:30 with a 5-minute span
        // gives 10:05:00. A zero span throws DivideByZeroException.
        return dateTime.AddTicks(-(dateTime.Ticks % ticks));
    }

    public static DateTime FloorTimespan(this DateTime dateTime, TimeSpan timeSpan)
    {
        var ticks = timeSpan.Ticks;

        return dateTime.FloorTicks(ticks);
    }
}
