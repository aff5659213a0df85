/*
 * Sets the ShouldShowCalendarPopup application setting to true when the application store migrates
 * across settings.InitialCalendarMigration. CanExecute needs a successful ApplicationStore
 * migration whose OldVersion is above 0 and below that threshold and whose NewVersion is at or
 * above it. Execute writes the single setting.
 */
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Storage.Enums;

namespace OfficeSuite.Organizer.Shell.MigrationActions
{
    internal class ApplicationFirstIntroductionOfCalendarMigrationActionHandler : IApplicationStoreMigrationActionHandler
    {
        private readonly IGlobalSettings settings;
        private readonly IApplicationSettingsService applicationSettingsService;

        public ApplicationFirstIntroductionOfCalendarMigrationActionHandler(IGlobalSettings settings, IApplicationSettingsService applicationSettingsService)
        {
            this.settings = settings;
            this.applicationSettingsService = applicationSettingsService;
        }
        public bool CanExecute(MigrationResult migrationResult)
        {
            var result = false;
            // If the threshold were 12, then 3 → 12 and 5 → 14 qualify. 0 → 12 and 12 → 13 do not,
            // so the popup is turned on only for stores upgraded across the threshold.
            if (migrationResult.IsSuccessful 
                && migrationResult.DatabaseType == DbContextType.ApplicationStore
                && migrationResult.OldVersion > 0
                && migrationResult.OldVersion < this.settings.InitialCalendarMigration
                && migrationResult.NewVersion >= this.settings.InitialCalendarMigration)
            {
                result = true;
            }
            return result;
        }
        public void Execute(MigrationResult migrationResult)
        {
            applicationSettingsService.SetValue(ApplicationSettingsDefinitions.ShouldShowCalendarPopup, true);
        }
    }
}
