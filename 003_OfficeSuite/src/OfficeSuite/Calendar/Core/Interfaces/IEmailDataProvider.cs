/*
 * Builds the email payloads for meeting traffic: requests, replies, cancellations of a whole
 * event, an occurrence or one attendee, counter-proposals and their declines.
 */
using OfficeSuite.Organizer.Core;
using Ical.Net.CalendarComponents;
using OfficeSuite.Calendar.Storage.Data;
using Attendee = OfficeSuite.Calendar.Storage.Entities.CalendarAttendee;
using CalendarEvent = OfficeSuite.Calendar.Storage.Entities.CalendarEvent;

namespace OfficeSuite.Calendar.Core.Interfaces;

public interface IEmailDataProvider
{
    EmailData CreateRequestEmailData(EventDataset dataset, bool isReply = false);
    EmailData CreateReplyEmailData(EventDataset dataset, string updatedAttendeeEmail);
    /// <summary>
    /// May yield several emails for one dataset, unlike the single-attendee overload, which returns
    /// one.
    /// </summary>
    IEnumerable<EmailData> CreateCancelEmailData(EventDataset dataset);
    EmailData CreateCancelOccurrenceEmailData(CalendarEvent calendarEvent, long recurrenceId);
    EmailData CreateCancelEmailData(EventDataset dataset, Attendee attendee, string organizerAddress, string organizerDisplayName);
    EmailData CreateDeclineCounter(Ical.Net.CalendarComponents.CalendarEvent iCalEvent, string comment, string proposerEmail, string proposerDisplayName, string accountEmail);
    /// <summary>
    /// Times and the recurrence id are passed as long values. The flag decides whether the
    /// recurrence id is handled as zoned time.
    /// </summary>
    EmailData CreateCounterEmailData(CalendarEvent calendarEvent, long newStartTime, long newEndTime, long recurrenceId, bool convertRecurrenceIdToZonedTime);
}
