/*
 * Resolves a recurring pattern's start and end time zone ids to NodaTime zones and turns BCL tick
 * counts into zoned ticks. Ids are tried in the Tzdb provider, then the BCL provider, and a null
 * or unknown id falls back to UTC.
 */
using NodaTime;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;

namespace OfficeSuite.Calendar.RecurrenceCalculations;

public static class NodaTimeExtensions
{
    private static DateTimeZone GetDateTimeZoneFromId(this string? timeZoneId)
    {
        var dateTimeZone = DateTimeZoneProviders.Bcl["UTC"];
        if (timeZoneId is not null)
        {
            dateTimeZone = DateTimeZoneProviders.Tzdb.GetZoneOrNull(timeZoneId)
                           ?? DateTimeZoneProviders.Bcl.GetZoneOrNull(timeZoneId)
                           ?? dateTimeZone;
        }
        return dateTimeZone;
    }

    public static DateTimeZone GetStartDateTimeZone(this RecurringPattern pattern)
    {
        return pattern.StartTimeZone.GetDateTimeZoneFromId();
    }

    public static DateTimeZone GetEndDateTimeZone(this RecurringPattern pattern)
    {
        return pattern.EndTimeZone.GetDateTimeZoneFromId();
    }

    public static long GetZonedStartTicks(this RecurringPattern pattern)
    {
        // Treats the start ticks as a UTC instant and adds the zone's offset at that instant; e.g.
        // a +02:00 zone adds 72,000,000,000 ticks.
        var zonedTicksDifference = GetStartDateTimeZone(pattern).GetUtcOffsetTicks(pattern.Start.Ticks);
        return pattern.Start.Ticks + zonedTicksDifference;
    }

    public static long GetUtcOffsetTicks(this DateTimeZone dateTimeZone, long ticks)
    {
        // BCL ticks count from year 1, NodaTime's BclEpoch.
        return dateTimeZone.GetUtcOffset(NodaConstants.BclEpoch.PlusTicks(ticks)).Ticks;
    }
}
