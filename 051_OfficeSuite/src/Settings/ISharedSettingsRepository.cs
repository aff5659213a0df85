using QuareFen.Configuration.LocalStorageSettings;

namespace OfficeSuite.Settings;

/// <summary>
/// The shared settings store, told apart from the other settings repositories by its type.
/// </summary>
public interface ISharedSettingsRepository : ISettingsRepository
{
}
