/*
 * Contract for bringing a settings repository up to date, stoppable through a cancellation token.
 */
using QuareFen.Configuration.LocalStorageSettings;
using System.Threading;

namespace OfficeSuite.Settings.Migrations
{
    public interface ISettingsMigrator
    {
        void MigrateSettingsIfNecessary(ISettingsRepository settingsRepository, CancellationToken cancellationToken);
    }
}
