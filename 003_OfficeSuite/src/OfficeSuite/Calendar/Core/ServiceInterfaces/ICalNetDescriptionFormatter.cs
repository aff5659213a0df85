/*
 * Filters raw description text and builds a formatted description from an Ical.Net event.
 */
using Ical.Net.CalendarComponents;

namespace OfficeSuite.Calendar.Core.ServiceInterfaces;

public interface ICalNetDescriptionFormatter
{
	string FilterEventDescription(string eventDescription);
	string GetFormattedDescription(CalendarEvent calendarEvent);
}
