/*
 * Holds the settings gathered while creating a calendar account and layers them over a shared base
 * account context. The OAuth result is read from and written to that base context, while the
 * calendar fields (server address, credentials, names and flags) are stored here. The account type
 * is fixed to Calendar.
 */
using OfficeSuite.Calendar.Common.Enums;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.OAuth2;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Core
{
    public class CreateCalendarAccountContext : IAccountConfigurationContext
    {
        private readonly CreateAccountContext baseAccountConfig;

        public CreateCalendarAccountContext(CreateAccountContext baseAccountConfiguration)
        {
            baseAccountConfig = baseAccountConfiguration;
        }

        public AccountType AccountType => AccountType.Calendar;

        /// <summary>
        /// Nothing is stored here: reads and writes go straight to the wrapped context, so both
        /// views share one OAuth result.
        /// </summary>
        public OAuthResult OAuthResult
        {
            get => baseAccountConfig.OAuthResult;
            set => baseAccountConfig.OAuthResult = value;
        }

        public CalendarAccountType CalendarAccountType { get; set; }

        public string Name { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string DisplayName { get; set; }

        public string CalendarServerAddress { get; set; }

        public bool CalendarServersSupportsFolderCreation { get; set; }

        public bool NeedsImportFromLocalAccount { get; set; }

        /// <summary>
        /// Asks the wrapped context for its list with includeSelf true, so the base context is
        /// included; when includeSelf is set, this context is appended after those entries and so
        /// ends up last in the list.
        /// </summary>
        public IList<IAccountConfigurationContext> GetConfigurations(bool includeSelf)
        {
            IList<IAccountConfigurationContext> configs = baseAccountConfig.GetConfigurations(true);

            if (includeSelf)
            {
                configs.Add(this);
            }

            return configs;
        }
    }
}
