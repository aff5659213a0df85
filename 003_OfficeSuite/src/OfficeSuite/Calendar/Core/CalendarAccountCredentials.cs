/*
 * Gives access to one account's username and password through the credentials manager, using the
 * account's Guid as the key for reads, saves and deletes.
 */
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core.Credentials;
using OfficeSuite.Calendar.Core.ServiceInterfaces;

namespace OfficeSuite.Calendar.Core;

internal class CalendarAccountCredentials(Account account, ICalendarCredentialsManager credentialsManager)
    : ICalendarAccountCredentials, IAccountCredentials
{
    /// <summary>
    /// Each read asks the manager again, and a missing entry gives an empty string instead of null.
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
