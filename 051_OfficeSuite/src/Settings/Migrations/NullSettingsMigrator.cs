/*
 * Migrator that does nothing, for places that need either migrator interface but should run no
 * settings migration.
 */
using QuareFen.Configuration.LocalStorageSettings;

namespace OfficeSuite.Settings.Migrations
{
    public class NullSettingsMigrator : IApplicationSettingsMigrator, ISettingsMigrator
    {
        public void MigrateSettingsIfNecessary(ISettingsRepository settingsRepository, System.Threading.CancellationToken cancellationToken)
        {
        }
    }
}
