/*
 * Gets, saves and deletes credentials keyed by an account guid; save and delete return a success
 * flag.
 */
using System.Net;

namespace OfficeSuite.Contacts.Core.Interfaces;

public interface IContactsCredentialsManager
{
    NetworkCredential GetCredentials(string accountGuid);

    bool SaveCredentials(string accountGuid, string userName, string password);

    bool DeleteCredentials(string accountGuid);
}
