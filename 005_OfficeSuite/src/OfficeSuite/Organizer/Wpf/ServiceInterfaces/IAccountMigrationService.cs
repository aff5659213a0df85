/*
 * Declares asynchronous account setup steps: an attempt to migrate mail accounts, then configuring
 * a calendar account, or calendar and contacts accounts together, for an account view model using
 * a password or an OAuth result.
 */
using System.Threading.Tasks;
using OfficeSuite.Organizer.Wpf.ViewModels.AccountMigration;
using OfficeSuite.OAuth2;

namespace OfficeSuite.Organizer.Wpf.ServiceInterfaces
{
    public interface IAccountMigrationService
    {
        Task TryMigrateMailAccounts();

        /// <summary>
        /// oAuthResult defaults to null, so password-only callers can omit it.
        /// </summary>
        Task ConfigureCalendarAccount(OrganizerAccountViewModel account, string calendarHost, bool supportsFolderManipulation, string username, string password,
           OAuthResult oAuthResult = null);

        Task ConfigureCalendarAndContactsAccounts(OrganizerAccountViewModel account, string username, string password, OAuthResult oAuthResult, bool calendarSuccess, bool contactsSuccess);
    }
}
