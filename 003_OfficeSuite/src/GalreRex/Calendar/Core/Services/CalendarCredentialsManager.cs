/*
 * Reads, saves and deletes an account's login in a credentials store. The store key is built from
 * the account GUID, so a save, a later read and a delete for the same GUID all reach the same
 * entry. Each method passes the store's result straight through.
 */
using System.Net;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Credentials;

namespace OfficeSuite.Calendar.Core.Services;

internal class CalendarCredentialsManager : ICalendarCredentialsManager
{
    private readonly ICredentialsStore credentialsStore;

    public CalendarCredentialsManager(ICredentialsStore credentialsStore)
    {
        this.credentialsStore = credentialsStore;
    }

    public NetworkCredential GetCredentials(string accountGuid)
    {
        var target = GetTarget(accountGuid);
        return credentialsStore.GetCredentials(target);
    }

    public bool SaveCredentials(string accountGuid, string userName, string password)
    {
        var target = GetTarget(accountGuid);
        return credentialsStore.SaveCredentials(userName, password, target);
    }

    public bool DeleteCredentials(string accountGuid)
    {
        var target = GetTarget(accountGuid);
        return credentialsStore.DeleteCredentials(target);
    }

    /// <summary>
    /// The key is a fixed prefix followed by the GUID unchanged, so accounts with different GUIDs
    /// get separate entries.
    /// </summary>
    private string GetTarget(string accountGuid)
    {
        return "GalreRexMail_" + accountGuid;
    }
}
