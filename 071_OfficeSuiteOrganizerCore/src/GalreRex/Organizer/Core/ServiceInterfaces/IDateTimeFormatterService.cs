/*
 * Contract for turning date ranges, deadlines and durations into readable relative-time text.
 */
using System;

namespace OfficeSuite.Organizer.Core.ServiceInterfaces
{
    public interface IDateTimeFormatterService
    {
        string GetRelativeTimeOfRange(DateTime start, DateTime end);
        string GetRelativeTimeRemainingToDate(DateTime value);
        string GetRelativeTime(TimeSpan value);
    }
}
