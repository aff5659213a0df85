/*
 * Exposes a calendar as an enumerable sequence of ICalendarEvent items.
 */
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Common.Interfaces
{
    public interface ICalendar
    {
        IEnumerable<ICalendarEvent> Events { get; }
    }
}
