/*
 * Filters a raw event description and formats the description of a calendar event.
 */
using OfficeSuite.Organizer.Core.Interfaces;

namespace OfficeSuite.Organizer.Core.ServiceInterfaces
{
    public interface IEventDescriptionFormatter
    {
        string FilterEventDescription(string eventDescription);

        string GetFormattedDescription(
            ICalendarEvent calendarEvent);
    }
}
