using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ical.Net;
using Ical.Net.CalendarComponents;

namespace OfficeSuite.Calendar.Core.Serialization;

/// <summary>
/// Reads iCalendar text into the suite's own calendar types: each calendar as an OsmCalendar and each event as an
/// OsmCalendarEvent (its attendees and organizer as OsmAttendee and OsmOrganizer), with the Exchange all-day and
/// recurrence-id handling where the deserializer is the Exchange one.
/// </summary>
internal class OsmDeserializer
{
    public static OsmDeserializer Default { get; } = new OsmDeserializer(false);

    public static OsmDeserializer DefaultExchange { get; } = new OsmDeserializer(true);

    private readonly bool isExchange;

    private OsmDeserializer(bool isExchange)
    {
        this.isExchange = isExchange;
    }

    public IEnumerable<object> Deserialize(TextReader reader)
    {
        foreach (Ical.Net.Calendar calendar in CalendarCollection.Load(reader))
        {
            var result = new OsmCalendar();
            foreach (var property in calendar.Properties.ToList())
            {
                result.Properties.Set(property.Name, property.Value);
            }

            foreach (var child in calendar.Children.ToList())
            {
                result.Children.Add(child is CalendarEvent calendarEvent ? new OsmCalendarEvent(calendarEvent, isExchange, 0) : child);
            }

            yield return result;
        }
    }
}
