using System.Net;

namespace OfficeSuite.Calendar.Core
{
    /// <summary>
    ///     Provides methods to get and set credentials for a remote account
    /// </summary>
    public interface ICredentialsManager
    {
        /// <summary>
        ///     Get the credentials for a remote account.
        /// </summary>
        /// <remarks>
        ///     This method determines the account host and adjusts the username accordingly
        /// </remarks>
        /// <param name="accountGuid">
        ///     The unique identifier for the owner (remote or local) of the calendars contained in the
        ///     account
        /// </param>
        NetworkCredential GetCredential(string accountGuid);

        /// <summary>
        ///     Save the credentials for a remote account.
        /// </summary>
        /// <param name="accountGuid">
        ///     The unique identifier for the owner (remote or local) of the calendars contained in the
        ///     account.
        /// </param>
        /// <returns>A boolean indicating success</returns>
        bool SaveCredential(string accountGuid, string userName, string password);

        /// <summary>
        ///     Remove the credentials for a remote account.
        /// </summary>
        /// <param name="accountGuid">
        ///     The unique identifier for the owner (remote or local) of the calendars contained in the
        ///     account.
        /// </param>
        /// <returns>A boolean indicating success</returns>
        bool DeleteCredentials(string accountGuid);
    }
}
