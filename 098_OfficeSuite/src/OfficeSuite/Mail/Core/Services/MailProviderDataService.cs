/*
 * Supplies provider-specific settings for the configured mail account. It finds host data that
 * matches the account's mail address and exposes the excluded folders of the first match. The
 * lookup runs at most once per instance and the result is reused.
 */
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Mail.Core.Services
{
    internal class MailProviderDataService : IMailProviderDataService
    {
        private readonly IMailHostDataService mailHostDataService;
        private readonly IAccountSettingsService accountSettingsService;
        private Lazy<IEnumerable<MailHostData>> mailHostDataMatches;

        public MailProviderDataService(IMailHostDataService mailHostDataService, IAccountSettingsService accountSettingsService)
        {
            this.mailHostDataService = mailHostDataService;
            this.accountSettingsService = accountSettingsService;
            // The address is read and matched on the first call to GetMailProviderData, not at
            // construction. The result is then cached, so a later change to the address setting is
            // not seen by this instance.
            mailHostDataMatches = new Lazy<IEnumerable<MailHostData>>(() =>
            {
                return mailHostDataService.GetMailHostDataMatches(accountSettingsService.GetValue<string>(MailAccountSettingsDefinitions.MailAddress));
            });
        }

        public MailProviderData GetMailProviderData()
        {
            MailProviderData mailProviderData = null;
            // Only the first match is used. With no match, null is returned instead of an empty
            // provider data object.
            MailHostData mailHostData = mailHostDataMatches.Value.FirstOrDefault();
            if (mailHostData != null)
            {
                mailProviderData = new MailProviderData
                {
                    ExcludeFolders = mailHostData.ExcludeFolders
                };
            }

            return mailProviderData;
        }
    }
}
