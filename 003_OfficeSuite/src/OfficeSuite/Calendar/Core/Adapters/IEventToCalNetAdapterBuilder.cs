/*
 * Declares the options callback target that adapter callers use to set or remove the organizer and
 * to set the attendees and the method.
 */
using OfficeSuite.Calendar.Storage.Entities;

namespace OfficeSuite.Calendar.Core.Adapters;

public interface IEventToCalNetAdapterBuilder
{
    void SetOrganizer(string organizerAddress, string organizerDisplayName);
    void RemoveOrganizer();
    void SetAttendees(IEnumerable<CalendarAttendee> calendarAttendees);
    void SetMethod(string method);
}
