/*
 * One migration step that changes stored settings through the given repository.
 */
using QuareFen.Configuration.LocalStorageSettings;

namespace OfficeSuite.Settings.Migrations
{
    public interface ISettingsMigration
    {
        void Execute(ISettingsRepository settingsRepository);
    }
}
