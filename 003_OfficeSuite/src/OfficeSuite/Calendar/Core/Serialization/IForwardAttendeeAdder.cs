/*
 * Adds forward recipients as attendees to iCalendar text and returns the resulting text.
 */
namespace OfficeSuite.Calendar.Core.Serialization;

public interface IForwardAttendeeAdder
{
    string AddAttendees(string iCalendar, IReadOnlyCollection<ForwardAttendee> recipients);
}
