using QuareFen.Configuration.LocalStorageSettings;

namespace OfficeSuite.Settings;

/// <summary>
/// The dialog settings store, told apart from the other settings repositories by its type.
/// </summary>
public interface IDialogSettingsRepository : ISettingsRepository
{
}
