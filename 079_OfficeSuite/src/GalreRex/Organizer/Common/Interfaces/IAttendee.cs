/*
 * Describes an event attendee by common name, RSVP flag and participation status text.
 */
namespace OfficeSuite.Organizer.Common.Interfaces
{
    public interface IAttendee
    {
        string CommonName { get; set; }
        bool Rsvp { get; set; }
        string ParticipationStatus { get; set; }
    }
}
