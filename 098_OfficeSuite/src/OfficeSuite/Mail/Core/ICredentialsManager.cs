using System.Net;
using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Mail.Core;

/// <summary>
/// The interface used to communicate with the Windows Credentials Manager 
/// and store/retrieve credentials for an email account.
/// </summary>
public interface ICredentialsManager
{
    NetworkCredential GetCredential(string accountGuid, MailConnectionDirection direction);
    /// <summary>
    /// Credentials are keyed by account and direction, so one account can hold separate entries per
    /// direction.
    /// </summary>
    bool SaveCredential(string accountGuid, MailConnectionDirection direction, string userName, string password);
    bool DeleteCredentials(string accountGuid, MailConnectionDirection direction);
}
