/*
 * Converts recurrence data between a stored CalendarEvent and a RecurrencePattern, and computes an
 * event's duration. ToRecurrencePattern reads the event's collection fields by casting them to
 * single-column collection types. ApplyRecurrencePattern goes the other way and writes each
 * pattern collection back as the serialized string built by ConvertPatternCollectionToString.
 */
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Collections;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Storage.Collections;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Calendar.Core
{
    public static class CalendarEventExtensions
    {
        public static TimeSpan Duration(this CalendarEvent calendarEvent)
        {
            // The result uses only the two DateTime values; the time zone ids are not consulted.
            // For example, a start of 09:00 and an end of 10:30 give 1:30:00, and an end earlier
            // than the start gives a negative span.
            return calendarEvent.EndDateTime - calendarEvent.StartDateTime;
        }
        
        public static RecurrencePattern ToRecurrencePattern(this CalendarEvent calendarEvent)
        {
            // Each cast rebuilds a collection from the field's stored value, which
            // ApplyRecurrencePattern writes from the collection's SerializedValue.
            return new RecurrencePattern(
                calendarEvent.StartDateTime,
                calendarEvent.EndDateTime,
                calendarEvent.StartDateTimeZoneId,
                calendarEvent.EndDateTimeZoneId,
                calendarEvent.Frequency,
                (SingleDayOfWeekCollection)calendarEvent.ByDay,
                calendarEvent.WeekStart,
                (SingleColumnIntCollection)calendarEvent.ByMonthDay,
                (SingleColumnIntCollection)calendarEvent.ByMonth,
                (SingleColumnIntCollection)calendarEvent.BySetPos,
                calendarEvent.RecurrenceInterval,
                calendarEvent.Until,
                calendarEvent.RecurrenceCount,
                (SingleColumnLongCollection)calendarEvent.DeletedOcurrences);
        }
        
        /// <summary>
        /// Copies the pattern onto the event, including both start and end time zones.
        /// </summary>
        public static void ApplyRecurrencePattern(this CalendarEvent calendarEvent, RecurrencePattern pattern)
        {
            // Only the tick count is stored in the long field, so the DateTime's Kind is not kept
            // by this assignment.
            calendarEvent.StartDate = pattern.StartDateTime.Ticks;
            calendarEvent.EndDate = pattern.EndDateTime.Ticks;
            calendarEvent.StartDateTimeZoneId = pattern.StartDateTimeZoneId;
            calendarEvent.EndDateTimeZoneId = pattern.EndDateTimeZoneId;
            calendarEvent.Frequency = pattern.Frequency;
            calendarEvent.ByDay = ConvertPatternCollectionToString<WeekDay, SingleDayOfWeekCollection>(pattern.ByDay);
            calendarEvent.WeekStart = pattern.WeekStart;
            calendarEvent.ByMonthDay = ConvertPatternCollectionToString<int, SingleColumnIntCollection>(pattern.ByMonthDay);
            calendarEvent.ByMonth = ConvertPatternCollectionToString<int, SingleColumnIntCollection>(pattern.ByMonth);
            calendarEvent.BySetPos = ConvertPatternCollectionToString<int, SingleColumnIntCollection>(pattern.BySetPos);
            calendarEvent.RecurrenceInterval = pattern.RecurrenceInterval;
            calendarEvent.Until = pattern.Until;
            calendarEvent.RecurrenceCount = pattern.RecurrenceCount;
            calendarEvent.DeletedOcurrences = ConvertPatternCollectionToString<long, SingleColumnLongCollection>(pattern.DeletedOccurrences);
        }
        
        /// <summary>
        /// Builds a fresh TCollection, fills it with the items and returns its serialized form. The
        /// new() constraint is what allows the empty collection to be created here.
        /// </summary>
        internal static string? ConvertPatternCollectionToString<TData, TCollection>(IEnumerable<TData>? patternCollection)
            where TCollection : SingleColumnCollection<TData>, new()
        {
            // A null collection clears the event field to null instead of storing the serialized
            // form of an empty collection.
            if (patternCollection is null)
                return null;
            
            var tCol = new TCollection();
            
            tCol.AddRange(patternCollection);
            
            // For example, a ByMonth of {1, 6} is stored as whatever string
            // SingleColumnIntCollection serializes those two values to.
            return tCol.SerializedValue;
        }
    }
}
