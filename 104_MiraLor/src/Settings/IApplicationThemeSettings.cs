/*
 * Persisted application theme preference, stored as a UserPreferenceThemeMode value.
 */
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Wpf.Themes;

namespace MiraLor.Settings
{
    [GenerateSettingsRepositoryExtensionMethods("IApplicationThemeSettings")]
    public interface IApplicationThemeSettings : ISettings
    {
        UserPreferenceThemeMode ApplicationTheme { get; set; }
    }
}
