namespace OfficeSuite.Mail.Core
{
    /// <summary>
    /// Represents a set of credentials supplied for a mail account.
    /// </summary>
    public interface IAccountCredentials
    {
        /// <summary>
        /// Gets the user name for this account to use when authenticating the incoming connection.
        /// </summary>
        public string IncomingUsername { get; }

        /// <summary>
        /// Gets the password for this account to use when authenticating the incoming connection.
        /// </summary>
        public string IncomingPassword { get; }

        /// <summary>
        /// Gets the user name for this account to use when authenticating the outgoing connection.
        /// </summary>
        public string OutgoingUsername { get; }

        /// <summary>
        /// Gets the password for this account to use when authenticating the outgoing connection.
        /// </summary>
        public string OutgoingPassword { get; }

        /// <summary>
        /// Incoming and outgoing credentials are saved separately, so one pair can change without
        /// touching the other.
        /// </summary>
        void SaveIncomingCredentials(string incomingUsername, string incomingPassword);

        /// <summary>
        /// Replaces the outgoing pair alone; the incoming username and password are left as they
        /// are.
        /// </summary>
        void SaveOutgoingCredentials(string outgoingUsername, string outgoingPassword);

        /// <summary>
        /// Removes the incoming pair alone, so the outgoing pair survives when only one side is
        /// reset.
        /// </summary>
        void DeleteIncomingCredentials();

        void DeleteOutgoingCredentials();
    }
}
