/*
 * Saves, loads and deletes a user name and password for an account's calendar or contacts through
 * the Credential wrapper, with each entry keyed by a target string built from the account GUID.
 * The public methods only pick a Module value and pass it to three static helpers. All three
 * helpers build the key through GetTarget, so save, load and delete reach the same entry. No state
 * is kept between calls.
 */
using GalreRex.WindowsCredentials;
using System.Net;

namespace GalreRex.Organizer.Core.Credentials
{
    public interface ISingleCredentialsManager
    {
        NetworkCredential GetCalendarCredential(string accountGuid);
        bool SaveCalendarCredential(string accountGuid, string userName, string password);
        bool DeleteCalendarCredential(string accountGuid);

        NetworkCredential GetContactsCredential(string accountGuid);
        bool SaveContactsCredential(string accountGuid, string userName, string password);
        bool DeleteContactsCredential(string accountGuid);
    }

    /*
     * Calendar credentials target = GalreRexMail_{organizer_account_guid}
     * Contacts credentials target = GalreRexMail_Contacts_{organizer_account_guid}
     */
    internal class SingleCredentialsManager : ISingleCredentialsManager
    {
        /// <summary>
        /// Calendar keeps the bare prefix and other modules insert the enum name, so GUID "abc"
        /// gives "GalreRexMail_abc" for Calendar and "GalreRexMail_Contacts_abc" for Contacts.
        /// Entries are found only by this string, so changing the format leaves previously saved
        /// entries out of reach of Get and Delete.
        /// </summary>
        static string GetTarget(string accountGuid, Module module)
        {
            if (module == Module.Calendar)
                return $"GalreRexMail_{accountGuid}";
            else
                return $"GalreRexMail_{module}_{accountGuid}";
        }

        static NetworkCredential GetCredential(string accountGuid, Module module)
        {
            var credential = new Credential
            {
                Target = GetTarget(accountGuid, module),
            };
            // The result of Load is not checked, so the returned NetworkCredential is built from
            // whatever Username and Password hold afterwards.
            credential.Load();
            return new NetworkCredential(credential.Username, credential.Password);
        }

        public NetworkCredential GetCalendarCredential(string accountGuid)
        {
            return GetCredential(accountGuid, Module.Calendar);
        }

        public NetworkCredential GetContactsCredential(string accountGuid)
        {
            return GetCredential(accountGuid, Module.Contacts);
        }

        static bool SaveCredential(string accountGuid, string userName, string password, Module module)
        {
            // Entries are written as Generic with LocalMachine persistence; DeleteCredential sets
            // the same type and persistence when it targets an entry.
            var credential = new Credential(userName, password, GetTarget(accountGuid, module), CredentialType.Generic)
            {
                PersistenceType = PersistenceType.LocalMachine
            };
            return credential.Save();
        }

        public bool SaveCalendarCredential(string accountGuid, string userName, string password)
        {
            return SaveCredential(accountGuid, userName, password, Module.Calendar);
        }

        public bool SaveContactsCredential(string accountGuid, string userName, string password)
        {
            return SaveCredential(accountGuid, userName, password, Module.Contacts);
        }

        static bool DeleteCredential(string accountGuid, Module module)
        {
            var credential = new Credential()
            {
                Target = GetTarget(accountGuid, module),
                Type = CredentialType.Generic,
                PersistenceType = PersistenceType.LocalMachine
            };
            return credential.Delete();
        }

        public bool DeleteCalendarCredential(string accountGuid)
        {
            return DeleteCredential(accountGuid, Module.Calendar);
        }

        public bool DeleteContactsCredential(string accountGuid)
        {
            return DeleteCredential(accountGuid, Module.Contacts);
        }

        enum Module
        {
            /// <summary>
            /// Contacts is interpolated by name into its target, so renaming this member changes
            /// the stored key.
            /// </summary>
            Calendar,
            Contacts
        }
    }
}
