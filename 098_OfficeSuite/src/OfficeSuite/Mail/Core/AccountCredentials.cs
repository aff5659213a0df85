using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Mail.Core
{
    /// <summary>
    /// The user names and passwords of an account's incoming and outgoing servers, kept by the credentials manager
    /// under the account's guid.
    /// </summary>
    internal class AccountCredentials : IAccountCredentials
    {
        private readonly Account account;
        private readonly IMailCredentialsManager credentialsManager;

        public AccountCredentials(Account account, IMailCredentialsManager credentialsManager)
        {
            this.account = account;
            this.credentialsManager = credentialsManager;
        }

        public string IncomingUsername => Get(MailConnectionDirection.Incoming)?.UserName ?? string.Empty;

        public string IncomingPassword => Get(MailConnectionDirection.Incoming)?.Password ?? string.Empty;

        public string OutgoingUsername => Get(MailConnectionDirection.Outgoing)?.UserName ?? string.Empty;

        public string OutgoingPassword => Get(MailConnectionDirection.Outgoing)?.Password ?? string.Empty;

        public void SaveIncomingCredentials(string incomingUsername, string incomingPassword) =>
            credentialsManager.SaveCredentials(account.Guid, MailConnectionDirection.Incoming, incomingUsername, incomingPassword);

        public void SaveOutgoingCredentials(string outgoingUsername, string outgoingPassword) =>
            credentialsManager.SaveCredentials(account.Guid, MailConnectionDirection.Outgoing, outgoingUsername, outgoingPassword);

        public void DeleteIncomingCredentials() => credentialsManager.DeleteCredentials(account.Guid, MailConnectionDirection.Incoming);

        public void DeleteOutgoingCredentials() => credentialsManager.DeleteCredentials(account.Guid, MailConnectionDirection.Outgoing);

        private System.Net.NetworkCredential Get(MailConnectionDirection direction) => credentialsManager.GetCredentials(account.Guid, direction);
    }
}
