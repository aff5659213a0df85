/*
 * Formats a date range, the time left until a date, or a time span as relative-time text.
 */
using System;

namespace OfficeSuite.Organizer.Wpf.ServiceInterfaces
{
    public interface IDateTimeFormatterService
    {
        string GetRelativeTimeOfRange(DateTime start, DateTime end);
        string GetRelativeTimeRemainingToDate(DateTime value);
        string GetRelativeTime(TimeSpan value);
    }
}
