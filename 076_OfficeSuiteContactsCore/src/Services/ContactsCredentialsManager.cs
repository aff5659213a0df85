/*
 * Reads, saves and deletes a contacts account's network credentials in a shared credential store.
 * All three calls build the same target name from the account identifier, so they address one
 * entry per account.
 */
using System.Net;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Credentials;

namespace OfficeSuite.Contacts.Core.Services;

internal class ContactsCredentialsManager : IContactsCredentialsManager
{
    private readonly ICredentialsStore credentialsStore;

    public ContactsCredentialsManager(ICredentialsStore credentialsStore)
    {
        this.credentialsStore = credentialsStore;
    }

    public NetworkCredential GetCredentials(string accountGuid)
    {
        return credentialsStore.GetCredentials(GetTarget(accountGuid));
    }

    public bool SaveCredentials(string accountGuid, string userName, string password)
    {
        return credentialsStore.SaveCredentials(userName, password, GetTarget(accountGuid));
    }

    public bool DeleteCredentials(string accountGuid)
    {
        return credentialsStore.DeleteCredentials(GetTarget(accountGuid));
    }

    /// <summary>
    /// The fixed prefix keeps these entries apart from others in the store. Changing it leaves
    /// credentials saved under the old name unreachable.
    /// </summary>
    private string GetTarget(string accountGuid) => "OfficeSuiteMail_Contacts_" + accountGuid;
}
