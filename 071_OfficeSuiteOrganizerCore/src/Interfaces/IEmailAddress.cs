namespace OfficeSuite.Organizer.Core.Interfaces
{
    /// <summary>
    /// Represents an email address.
    /// </summary>
    public interface IEmailAddress
    {
        /// <summary>
        /// The address part, with Name holding the display name.
        /// </summary>
        string Address { get; set; }

        string Name { get; set; }
    }
}
