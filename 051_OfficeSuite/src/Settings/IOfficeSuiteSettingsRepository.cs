using QuareFen.Configuration.LocalStorageSettings;

namespace OfficeSuite.Settings;

/// <summary>
/// The OfficeSuite settings store, told apart from the other settings repositories by its type.
/// </summary>
public interface IOfficeSuiteSettingsRepository : ISettingsRepository
{
}
