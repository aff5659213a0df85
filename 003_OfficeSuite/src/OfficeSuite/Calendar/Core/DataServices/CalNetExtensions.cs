/*
 * Reads and writes iCalendar recurrence ids as UTC tick counts, and pulls the organizer, summary,
 * description and comment from a parsed calendar. A recurrence id of 0 marks the master event,
 * which has no RECURRENCE-ID. The private ordering sorts events by that value, so the master comes
 * first when present and otherwise the earliest override does. Every calendar-level getter takes
 * its value from that first event, so an empty calendar yields null.
 */
using Ical.Net;
using Ical.Net.CalendarComponents;
using Ical.Net.DataTypes;
using Ical.Net.Serialization;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.iCalendar;

namespace OfficeSuite.Calendar.Core.DataServices;

public static class CalNetExtensions
{
    //
    // Special case for recurring events - get the recurrence-id from the event which is not the recurrence master (no exdate or rrule components)
    //
    public static long GetRecurrenceId(this CalendarEvent calendarEvent)
    {
        var recurrenceId = 0L;

        if (calendarEvent.RecurrenceId != default)
        {
            // Values with no zone or a UTC zone are taken as they are; a zoned value goes through
            // AsUtc, so 09:00 in a zone at UTC+2 is stored as the ticks of 07:00.
            if (calendarEvent.RecurrenceId.TzId == default || calendarEvent.RecurrenceId.TzId == "UTC")
            {
                recurrenceId = calendarEvent.RecurrenceId.Value.Ticks;
            }
            else
            {
                recurrenceId = calendarEvent.RecurrenceId.AsUtc.Ticks;
            }
        }

        return recurrenceId;
    }

    public static void SetRecurrenceId(this CalendarEvent calendarEvent, Storage.Entities.CalendarEvent entityEvent, long? recurrenceId = default)
    {
        // An explicit recurrenceId wins over the stored one; 0 from either source means no
        // override and leaves the event untouched.
        var overridenRecurrenceId = recurrenceId ?? entityEvent.RecurrenceId;

        if (overridenRecurrenceId != 0)
        {
            var recurrenceIdTimeZoneId = entityEvent.RecurrenceIdTimeZoneId ?? TimeZoneInfo.Utc.Id;
            // The ticks are UTC, so they are rebuilt as a UTC DateTime and shifted into the saved
            // zone before being paired with that zone id; without a saved zone, the UTC id is
            // used.
            var dateTime = new DateTime(overridenRecurrenceId, DateTimeKind.Utc).FromUtc(recurrenceIdTimeZoneId);

            calendarEvent.RecurrenceId = new CalDateTime(dateTime, recurrenceIdTimeZoneId);
        }
    }

    public static bool HasRoot(this Ical.Net.Calendar calendar)
    {
        return calendar.Events.Any(e => e.GetRecurrenceId() == 0);
    }

    private static IEnumerable<CalendarEvent> GetEventsOrderByRoot(this Ical.Net.Calendar calendar)
    {
        return calendar.Events.OrderBy(GetRecurrenceId);
    }

    public static Ical.Net.DataTypes.Organizer GetOrganizer(this Ical.Net.Calendar calendar)
    {
        return GetEventsOrderByRoot(calendar).Select(e => e.Organizer).FirstOrDefault();
    }

    public static string GetSummary(this Ical.Net.Calendar calendar)
    {
        return GetEventsOrderByRoot(calendar).Select(e => e.Summary).FirstOrDefault();
    }

    public static string GetDescription(this Ical.Net.Calendar calendar, ICalNetDescriptionFormatter descriptionFormatter)
    {
        return GetEventsOrderByRoot(calendar).Select(e => descriptionFormatter.GetFormattedDescription(e)).FirstOrDefault();
    }

    public static string GetFormattedComment(this CalendarEvent calendarEvent)
    {
        // NOTE: Prioritize X-ALT-COMMENT over COMMENT
        var result = calendarEvent.Properties["X-ALT-COMMENT"]?.Value?.ToString();

        if (string.IsNullOrEmpty(result))
        {
            // The HTML variant is stored under a key that includes its FMTTYPE parameter, and only
            // its Html text is used.
            result = (calendarEvent.Properties["X-ALT-COMMENT;FMTTYPE=text/html"]?.Value as ExtendedAlternativeDescription)?.Html;

            // Special case for CalDants
            if (string.IsNullOrEmpty(result))
            {
                result = calendarEvent.Comments.FirstOrDefault();
            }
        }

        return result;
    }

    public static string GetComment(this Ical.Net.Calendar calendar)
    {
        return GetEventsOrderByRoot(calendar).Select(e => e.GetFormattedComment()).FirstOrDefault();
    }

    public static string GetSerializedContent(this Ical.Net.Calendar calendar)
    {
        return new ExtendedCalendarSerializer().SerializeToString(calendar);
    }

    public static bool HasComments(this Ical.Net.Calendar calendar)
    {
        // Only COMMENT entries are checked here, so an event carrying only X-ALT-COMMENT does not
        // count.
        return calendar.Events.Any(e => e.Comments.Any());
    }
}
