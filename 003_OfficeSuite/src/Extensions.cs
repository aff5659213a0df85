/*
 * Converts DateTime values between UTC and either the machine's local zone or a zone named by IANA
 * id. IANA ids are turned into Windows zones through NodaTime's bundled Windows mapping, and null
 * or unmapped ids fall back to UTC. A reverse lookup turns a Windows id into its first IANA id.
 */
using System;
using System.Linq;
using NodaTime;
using NodaTime.TimeZones;

public static partial class Extensions
{
    public static DateTime FromUtc(this DateTime dateTime, string timeZoneId)
    {
        // The ticks are relabelled as UTC whatever Kind came in, so ConvertTimeFromUtc reads them
        // as UTC and does not reject a Local value; no shift is applied.
        dateTime = new DateTime(dateTime.Ticks, DateTimeKind.Utc);
        var timeZone =  GetWindowsTimeZoneFromId(timeZoneId);
        return TimeZoneInfo.ConvertTimeFromUtc(dateTime, timeZone);
    }

    public static DateTime ToUtc(this DateTime dateTime, string timeZoneId) 
    {
        // With a null or unmapped id the zone is UTC, so the value comes back with the same clock
        // time.
        var timeZone = GetWindowsTimeZoneFromId(timeZoneId);
        return TimeZoneInfo.ConvertTimeToUtc(dateTime, timeZone);
    }

    public static DateTime FromLocalToUtcTimeZone(this DateTime datetime)
    {
        return TimeZoneInfo.ConvertTimeToUtc(datetime, TimeZoneInfo.Local);
    }

    public static DateTime FromUtcToLocalTimeZone(this DateTime datetime)
    {
        return TimeZoneInfo.ConvertTimeFromUtc(datetime, TimeZoneInfo.Local);
    }

    public static string GetIanaTimeZoneFromWindowsTimeZoneId(this string windowsTimeZoneId)
    {
        // A null Windows id is looked up as the id of the UTC zone.
        var desiredTimeZone = windowsTimeZoneId ?? TimeZoneInfo.Utc.Id;
        var mapZone = TzdbDateTimeZoneSource.Default.WindowsMapping.MapZones.FirstOrDefault(x => x.WindowsId == desiredTimeZone);

        // Gives null when no mapping has that Windows id; otherwise gives the first tzdb id listed
        // for it.
        return mapZone?.TzdbIds.FirstOrDefault();
    }

    public static TimeZoneInfo GetWindowsTimeZoneFromId(this string timeZoneId)
    {
        if (timeZoneId == null)
        {
            return TimeZoneInfo.Utc;
        }

        // Takes the first mapping whose tzdb id list contains the id exactly, using case-sensitive
        // string equality.
        var mapZone = TzdbDateTimeZoneSource.Default.WindowsMapping.MapZones.FirstOrDefault(x => x.TzdbIds.Any(z => z.Equals(timeZoneId)));

        if (mapZone == null)
        {
            return TimeZoneInfo.Utc;
        }

        return TimeZoneInfo.FindSystemTimeZoneById(mapZone.WindowsId);
    }
}
