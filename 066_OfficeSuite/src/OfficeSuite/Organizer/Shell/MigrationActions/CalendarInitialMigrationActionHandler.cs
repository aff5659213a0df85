/*
 * Stores the current UTC time as the account's AccountCreatedDateUTC setting when a mail account
 * store migrates across settings.InitialCalendarMigration. CanExecute needs success, the
 * MailAccountStore type, OldVersion below the threshold and NewVersion at or above it. There is no
 * OldVersion > 0 check, so a migration from version 0 qualifies too.
 */
using System;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Mail.Common;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Storage.Enums;

namespace OfficeSuite.Organizer.Shell.MigrationActions
{
    internal class CalendarInitialMigrationActionHandler : IAccountStoreMigrationActionHandler
    {
        private readonly IGlobalSettings settings;
        private readonly IAccountSettingsService accountSettingsService;

        public CalendarInitialMigrationActionHandler(IGlobalSettings settings, IAccountSettingsService accountSettingsService)
        {
            this.settings = settings;
            this.accountSettingsService = accountSettingsService;
        }

        public bool CanExecute(MigrationResult migrationResult)
        {
            var result = false;
            if (migrationResult.IsSuccessful 
                && migrationResult.DatabaseType == DbContextType.MailAccountStore
                && migrationResult.OldVersion < this.settings.InitialCalendarMigration
                && migrationResult.NewVersion >= this.settings.InitialCalendarMigration)
            {
                result = true;
            }
            return result;
        }
        public void Execute(MigrationResult migrationResult)
        {
            // The value is the moment Execute runs, so for an upgraded account it records the
            // upgrade time.
            accountSettingsService.SetValue(MailAccountSettingsDefinitions.AccountCreatedDateUTC, DateTime.UtcNow);
        }
    }
}
