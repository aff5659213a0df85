/*
 * Calendar whose ICalendar view lists only the events that implement ICalendarEvent.
 */
using Ical.Net;
using OfficeSuite.Organizer.Core.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Calendar.Core.Serialization;

public class OsmCalendar : Ical.Net.Calendar, ICalendar
{
    IEnumerable<ICalendarEvent> ICalendar.Events => Events.OfType<ICalendarEvent>();
}
