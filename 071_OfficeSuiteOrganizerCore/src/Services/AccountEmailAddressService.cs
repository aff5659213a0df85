/*
 * Reads the current account's email address and display name straight from the account settings
 * service, with no caching or fallback; each call returns whatever the MailAddress or
 * MailDisplayName setting holds at that moment.
 */
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Core.Services
{
    public class AccountEmailAddressService : IAccountEmailAddressService
    {
        private readonly IAccountSettingsService accountSettingsService;

        public AccountEmailAddressService(IAccountSettingsService accountSettingsService)
        {
            this.accountSettingsService = accountSettingsService;
        }

        public string GetCurrentAccountEmailAddress()
        {
            return accountSettingsService.GetValue(AccountSettingsDefinitions.MailAddress);
        }

        public string GetCurrentAccountDisplayName()
        {
            return accountSettingsService.GetValue(AccountSettingsDefinitions.MailDisplayName);
        }
    }
}
