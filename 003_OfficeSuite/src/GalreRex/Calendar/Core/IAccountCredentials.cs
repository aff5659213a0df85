namespace OfficeSuite.Calendar.Core
{
    /// <summary>
    ///     Provides credentials management for a calendar account.
    /// </summary>
    public interface IAccountCredentials
    {
        /// <summary>
        ///     Username for the credentials of the account.
        /// </summary>
        string Username { get; }

        /// <summary>
        ///     Password for the credentials of the account.
        /// </summary>
        string Password { get; }

        /// <summary>
        ///     Save the credentials of an account.
        /// </summary>
        /// <param name="incomingUsername">Username to save.</param>
        /// <param name="incomingPassword">Password to save.</param>
        void SaveCredentials(string incomingUsername, string incomingPassword);

        /// <summary>
        ///     Delete the credentials of an account.
        /// </summary>
        void DeleteCredentials();
    }
}
