using System.Linq;

namespace OfficeSuite.Organizer.Core.Interfaces
{
    /// <summary>
    /// Represents a calendar event attendee.
    /// </summary>
    public interface IAttendee
    {
        /// <summary>
        /// Gets or sets the common name of the attendee.
        /// </summary>
        string CommonName { get; set; }

        /// <summary>
        /// Gets or sets whether the organizer has requested a response from this attendee.
        /// </summary>
        bool Rsvp { get; set; }

        /// <summary>
        /// Gets or sets the participation status of the attendee e.g. NEEDS-ACTION.
        /// </summary>
        string ParticipationStatus { get; set; }

        /// <summary>
        /// Indicates whether the attendee's reply is sent by email.
        /// </summary>
        bool RespondByEmail { get; }

        /// <summary>
        /// The attendee's email address.
        /// </summary>
        string Email { get; }

        /// <summary>
        /// The attendee's role in the event.
        /// </summary>
        string Role { get; }
    }
}
