/*
 * Gives one account read, save and delete access to its stored credential, keyed by the account's
 * Guid through the injected manager. Each read of Username or Password asks the manager again, and
 * a missing credential gives empty strings.
 */
using OfficeSuite.Organizer.Storage.Entities;

namespace OfficeSuite.Calendar.Core
{
    public class AccountCredentials : IAccountCredentials
    {
        private Account account;
        private ICredentialsManager credentialsManager;

        public AccountCredentials(Account account, ICredentialsManager credentialsManager)
        {
            this.account = account;
            this.credentialsManager = credentialsManager;
        }

        public string Username => credentialsManager.GetCredential(account.Guid)?.UserName ?? string.Empty;

        public string Password => credentialsManager.GetCredential(account.Guid)?.Password ?? string.Empty;

        public void SaveCredentials(string incomingUsername, string incomingPassword)
        {
            credentialsManager.SaveCredential(account.Guid, incomingUsername, incomingPassword);
        }

        public void DeleteCredentials()
        {
            credentialsManager.DeleteCredentials(account.Guid);
        }
    }
}
