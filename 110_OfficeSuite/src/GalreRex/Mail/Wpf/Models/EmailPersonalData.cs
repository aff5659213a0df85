
namespace GalreRex.Mail.Wpf.Models
{
    /// <summary>
    /// Account setup data. The passwords are held as plain strings.
    /// </summary>
    public class EmailPersonalData
    {
        /// <summary>
        /// Account address.
        /// </summary>
        public string EmailAddress { get; set; }

        /// <summary>
        /// Incoming account username.
        /// </summary>
        public string IncomingUsername { get; set; }

        /// <summary>
        /// Incoming account password.
        /// </summary>
        public string IncomingPassword { get; set; }

        /// <summary>
        /// Outgoing account username.
        /// </summary>
        public string OutgoingUsername { get; set; }

        /// <summary>
        /// Outgoing account password.
        /// </summary>
        public string OutgoingPassword { get; set; }

        /// <summary>
        /// Account display name.
        /// </summary>
        public string DisplayName { get; set; }
    }
}
