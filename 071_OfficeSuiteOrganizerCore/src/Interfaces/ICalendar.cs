/*
 * Describes a parsed calendar as its events and its method value.
 */
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Core.Interfaces
{
    public interface ICalendar
    {
        IEnumerable<ICalendarEvent> Events { get; }

        string Method { get; }
    }
}
