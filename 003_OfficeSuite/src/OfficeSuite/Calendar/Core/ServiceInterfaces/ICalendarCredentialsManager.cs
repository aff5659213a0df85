using OfficeSuite.Credentials;
using System.Net;

namespace OfficeSuite.Calendar.Core.ServiceInterfaces;

/// <summary>
/// Represents an API for a calendar credentials manager.
/// </summary>
public interface ICalendarCredentialsManager
{
    /// <summary>
    /// Retrieves the given account's credentials using the specified GUID.
    /// </summary>
    /// <param name="accountGuid">The account GUID to retrieve.</param>
    /// <returns>The credentials if retrieval was successful; otherwise <see langword="null"/>.</returns>
    NetworkCredential? GetCredentials(string accountGuid);

    /// <summary>
	/// Save account credentials.
	/// </summary>
    /// <param name="accountGuid">The account GUID.</param>
    /// <param name="userName">Account user name.</param>
    /// <param name="password">Account password.</param>
    /// <returns><see langword="true"/> if the credentials were saved successfully; otherwise <see langword="false"/>.</returns>
    bool SaveCredentials(string accountGuid, string userName, string password);

    /// <summary>
    /// Deletes the given account's credentials using the GUID.
    /// </summary>
    /// <param name="accountGuid">The account GUID.</param>
    /// <returns><see langword="true"/> if deletion was successful; otherwise <see langword="false"/>.</returns>
    bool DeleteCredentials(string accountGuid);
}
