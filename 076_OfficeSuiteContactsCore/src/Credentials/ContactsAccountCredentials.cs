/*
 * Exposes one account's stored username and password by passing every read, save and delete to the
 * credentials manager, keyed by the account's Guid.
 */
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core.Credentials;

namespace OfficeSuite.Contacts.Core.Credentials
{
    internal class ContactsAccountCredentials : IContactsAccountCredentials
    {
        private readonly Account account;
        private readonly IContactsCredentialsManager credentialsManager;

        public ContactsAccountCredentials(Account account, IContactsCredentialsManager credentialsManager)
        {
            this.account = account;
            this.credentialsManager = credentialsManager;
        }

        /// <summary>
        /// Credentials are fetched from the manager on each read with no caching. When none are
        /// stored, Username and Password both read as an empty string rather than null.
        /// </summary>
        public string Username => credentialsManager.GetCredentials(account.Guid)?.UserName ?? string.Empty;

        public string Password => credentialsManager.GetCredentials(account.Guid)?.Password ?? string.Empty;

        public void SaveCredentials(string incomingUsername, string incomingPassword)
        {
            credentialsManager.SaveCredentials(account.Guid, incomingUsername, incomingPassword);
        }

        public void DeleteCredentials()
        {
            credentialsManager.DeleteCredentials(account.Guid);
        }
    }
}
