/*
 * Stores, reads and deletes one generic Windows credential per account. All three address it by
 * the same target name, built from the account Guid. Saves and deletes use local-computer
 * persistence.
 */
namespace OfficeSuite.Calendar.Core
{
    using System.Net;

    public class CredentialsManager : ICredentialsManager
    {
        private string GetTarget(string accountGuid)
        {
            // Get, save and delete must build the same name or they will not find each other's
            // entries; for example, Guid abc gives OfficeSuiteMail_abc.
            return "OfficeSuiteMail_" + accountGuid;
        }

        public NetworkCredential GetCredential(string accountGuid)
        {
            var credential = new OfficeSuite.WindowsCredentials.Credential
                                 {
                                     Target = this.GetTarget(accountGuid)
                                 };
            // A new NetworkCredential is always returned, built from whatever Username and
            // Password the credential holds after Load.
            credential.Load();
            return new NetworkCredential(credential.Username, credential.Password);            
        }

        public bool SaveCredential(string accountGuid, string userName, string password)
        {
            // Returns the bool from Save to the caller.
            return new OfficeSuite.WindowsCredentials.Credential(
                userName,
                password,
                GetTarget(accountGuid),
                OfficeSuite.WindowsCredentials.CredentialType.Generic)
                       {
                           PersistenceType = OfficeSuite.WindowsCredentials.PersistenceType.LocalComputer
                       }.Save();
        }

        public bool DeleteCredentials(string accountGuid)
        {
            return new OfficeSuite.WindowsCredentials.Credential
                       {
                           Target = this.GetTarget(accountGuid),
                           Type = OfficeSuite.WindowsCredentials.CredentialType.Generic,
                           PersistenceType = OfficeSuite.WindowsCredentials.PersistenceType.LocalComputer
                       }.Delete();
        }
    }
}
