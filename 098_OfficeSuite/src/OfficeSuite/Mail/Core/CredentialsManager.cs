/*
 * Stores, reads and removes a mail account's user name and password through a Credential object,
 * with one entry per account and connection direction. All three public methods build the same
 * target key with GetTarget, so save, load and delete address the same entry.
 */
using OfficeSuite.Mail.Common.Enums;
using System;
using System.Net;

namespace OfficeSuite.Mail.Core
{
    class CredentialsManager : ICredentialsManager
    {
        public NetworkCredential GetCredential(string accountGuid, MailConnectionDirection direction)
        {
            Credential credential = new Credential
            {
                Target = GetTarget(accountGuid, direction)
            };

            credential.Load();

            // A null user name after Load counts as no stored entry, so callers get null rather
            // than an empty credential.
            if (credential.Username == null) return null;

            return new NetworkCredential(credential.Username, credential.Password);
        }

        public bool SaveCredential(string accountGuid, MailConnectionDirection direction, string userName, string password)
        {
            Credential credential = new Credential
            {
                Username = userName,
                Password = password,
                Target = GetTarget(accountGuid, direction),
                Type = CredentialType.Generic,
                PersistenceType = PersistenceType.LocalComputer
            };

            return credential.Save();
        }

        public bool DeleteCredentials(string accountGuid, MailConnectionDirection direction)
        {
            Credential credential = new Credential
            {
                Target = GetTarget(accountGuid, direction),
                Type = CredentialType.Generic,
                PersistenceType = PersistenceType.LocalComputer
            };

            return credential.Delete();
        }

        private string GetTarget(string accountGuid, MailConnectionDirection direction)
        {
            // The enum formats as its member name, so account "abc" gives "OfficeSuiteMail_abc_"
            // followed by that name.
            return String.Format("OfficeSuiteMail_{0}_{1}", accountGuid, direction);
        }
    }
}
