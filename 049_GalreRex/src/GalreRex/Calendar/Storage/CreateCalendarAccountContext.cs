/*
 * Extends a general account-creation context with calendar-specific settings, sharing its OAuth
 * result with the wrapped context. GetConfigurations returns the wrapped context's configuration
 * list, with this calendar context appended when asked.
 */
using OfficeSuite.Calendar.Common.Enums;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.OAuth2;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Storage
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
        /// Reads and writes go straight to the wrapped context, so a value set here is seen through
        /// either object.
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

        public IList<IAccountConfigurationContext> GetConfigurations(bool includeSelf)
        {
            // Passing true makes the base context include its own entry; the list it returns is
            // then extended in place.
            IList<IAccountConfigurationContext> baseConfigs = baseAccountConfig.GetConfigurations(true);

            // With includeSelf false, the result is just the base context's list.
            if (includeSelf)
                baseConfigs.Add(this);

            return baseConfigs;
        }
    }
}
