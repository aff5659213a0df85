/*
 * Applies a new account setup. It merges the account type into the stored settings, runs the
 * shared base configurator, and then hands each per-type configuration to the configurator
 * registered for that type.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Organizer.Core.Services
{
    internal class OrganizerAccountConfigurator : IOrganizerAccountConfigurator, IDisposable
    {
        private readonly IAccountSettingsService accountSettingsService;
        private readonly Dictionary<AccountType, IAccountConfigurator> accountConfiguratorsMap;
        private readonly BaseAccountConfigurator baseAccountConfigurator;
        private bool disposed;

        public OrganizerAccountConfigurator(
            IAccountSettingsService accountSettingsService,
            Dictionary<AccountType, IAccountConfigurator> accountConfiguratorsMap,
            BaseAccountConfigurator baseAccountConfigurator)
        {
            this.accountSettingsService = accountSettingsService;
            this.accountConfiguratorsMap = accountConfiguratorsMap;
            this.baseAccountConfigurator = baseAccountConfigurator;
        }

        public bool Configure(AccountConfigurationContext context)
        {
            var result = false;

            // A context with AccountType.None changes nothing and returns false.
            if (context.AccountType != AccountType.None)
            {
                var accountType = this.accountSettingsService.GetValue(AccountSettingsDefinitions.AccountType);
                // Account types are combined as flags, so a stored A plus a new B is saved as A |
                // B and earlier accounts are kept.
                this.accountSettingsService.SetValue(AccountSettingsDefinitions.AccountType, accountType | context.AccountType);
                this.baseAccountConfigurator.Configure(context.DisplayName, context.OAuthResult);
                foreach (var config in context.AccountConfigurations)
                {
                    // A configuration whose type has no entry in the map throws
                    // KeyNotFoundException, after the stored account type and the base
                    // configuration have already been updated.
                    this.accountConfiguratorsMap[config.AccountType].Configure(config);
                }
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Only records that disposal happened; there are no resources to release.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                this.disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
