using QuareFen.Configuration.LocalStorageSettings;

namespace OfficeSuite.Settings;

/// <summary>
/// The single sign-on settings store, told apart from the other settings repositories by its type.
/// </summary>
public interface ISingleSignOnSettingsRepository : ISettingsRepository
{
}
