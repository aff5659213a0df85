using OfficeSuite.Organizer.Common;
using System;

namespace OfficeSuite.Organizer.Core.Interfaces
{
    /// <summary>
    /// Builds readable descriptions of an event's time and recurrence.
    /// </summary>
    public interface ICalendarEventDescriptor
    {
        /// <summary>
        /// Gets when is the event
        /// </summary>
        string GetWhenDescription(ICalendarEvent calendarEvent);

        /// <summary>
        /// Gets when is the event
        /// </summary>
        string GetWhenDescriptionShort(DateTime? startDateTime, DateTime? endDateTime, bool isAllDay, bool fixAllDay);

        /// <summary>
        /// Gets the description of recurrence
        /// </summary>
        string GetRecurrenceDescription(ICalendarEvent calendarEvent);

        /// <summary>
        /// Gets the recurrence translated
        /// </summary>
        string GetRecurrenceDescriptionLocalized(ICalendarEvent calendarEvent);
    }
}
