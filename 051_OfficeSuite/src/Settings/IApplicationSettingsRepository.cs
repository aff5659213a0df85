using QuareFen.Configuration.LocalStorageSettings;

namespace OfficeSuite.Settings;

/// <summary>
/// The application settings store, told apart from the other settings repositories by its type.
/// </summary>
public interface IApplicationSettingsRepository : ISettingsRepository
{
}
