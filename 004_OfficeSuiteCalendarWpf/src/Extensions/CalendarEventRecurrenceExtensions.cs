namespace OfficeSuite.Calendar.Wpf.Extensions
{
    using System;
    using System.Linq;
    using OfficeSuite.Calendar.Storage.Collections;
    using OfficeSuite.Calendar.Storage.Entities;
    using OfficeSuite.Organizer.Common;
    using OfficeSuite.Organizer.Wpf.Enums;

    /// <summary>
    /// Reads the recurrence rule columns of a stored event in the form that the recurrence editor
    /// fills its fields from.
    /// </summary>
    public static class CalendarEventRecurrenceExtensions
    {
        /// <summary>
        /// The rule's end date, or null when the rule has none (Until 0).
        /// </summary>
        public static DateTime? GetRecursUntil(this CalendarEvent calendarEvent) =>
            calendarEvent.Until > 0 ? calendarEvent.UntilDateTime : null;

        /// <summary>
        /// The rule's count of occurrences, or null when it has none (count 0).
        /// </summary>
        public static int? GetMaxOccurrences(this CalendarEvent calendarEvent) =>
            calendarEvent.RecurrenceCount > 0 ? calendarEvent.RecurrenceCount : null;

        /// <summary>
        /// The weekdays of the rule; a rule that names none recurs on the weekday of its start.
        /// </summary>
        public static RecurrenceDays GetDaysOfWeekMask(this CalendarEvent calendarEvent, DateTime startDate)
        {
            var days = ((SingleDayOfWeekCollection)calendarEvent.ByDay).ToList();
            if (days.Count == 0)
            {
                return (RecurrenceDays)(1 << (int)startDate.DayOfWeek);
            }

            return days.Aggregate(RecurrenceDays.None, (mask, day) => mask | (RecurrenceDays)(1 << (int)day.DayOfWeek));
        }

        public static int[] GetDaysOfMonth(this CalendarEvent calendarEvent) =>
            ((SingleColumnIntCollection)calendarEvent.ByMonthDay).ToArray();

        /// <summary>
        /// The week ordinal of the rule's first weekday (2 for the second Monday, -1 for the last),
        /// or null when the rule names no weekday.
        /// </summary>
        public static int? GetDayOrdinal(this CalendarEvent calendarEvent) =>
            ((SingleDayOfWeekCollection)calendarEvent.ByDay).FirstOrDefault()?.Offset;
    }
}
