/*
 * Gives a read-only view of one calendar event: summary, location, attendees, and local start and
 * end times, either of which may be null.
 */
using System;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Common.Interfaces
{
    public interface ICalendarEvent
    {
        IEnumerable<IAttendee> Attendees { get; }
        string Location { get; }
        DateTime? DtStartLocal { get; }
        DateTime? DtEndLocal { get; }
        string Summary { get; }
    }
}
