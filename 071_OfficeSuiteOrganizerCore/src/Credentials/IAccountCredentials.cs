namespace OfficeSuite.Organizer.Core.Credentials
{
    /// <summary>
    /// Common interface for the account credentials
    /// </summary>
    public interface IAccountCredentials
    {
        /// <summary>
        /// Gets the username of the account.
        /// </summary>
        string Username { get; }

        /// <summary>
        /// Gets the password of the account.
        /// </summary>
        string Password { get; }

        /// <summary>
        /// Saves credentials for later use.
        /// </summary>
        void SaveCredentials(string incomingUsername, string incomingPassword);

        /// <summary>
        /// Deletes the saved account credentials
        /// </summary>
        void DeleteCredentials();
    }
}
