namespace OfficeSuite.Organizer.Core.Interfaces
{
    /// <summary>
    /// Represents the organizer of a calendar event or a meeting.
    /// </summary>
    public interface IOrganizer
    {
        /// <summary>
        /// Gets or sets the common name of the organizer.
        /// </summary>
        string CommonName { get; set; }

        /// <summary>
        /// The organizer's email address.
        /// </summary>
        string Email { get; }
    }
}
