using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Mail.Core
{
    /// <summary>
    /// Stores credentials by account guid and direction, so incoming and outgoing sign-ins stay
    /// separate.
    /// </summary>
    public interface IMailCredentialsManager
    {
        /// <summary>
        /// Returns the credential for one direction of one account.
        /// </summary>
        System.Net.NetworkCredential GetCredentials(string accountGuid, MailConnectionDirection direction);

        /// <summary>
        /// The bool reports whether the save succeeded.
        /// </summary>
        bool SaveCredentials(string accountGuid, MailConnectionDirection direction, string userName, string password);

        bool DeleteCredentials(string accountGuid, MailConnectionDirection direction);
    }
}
