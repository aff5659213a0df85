namespace QuareFen.Configuration.LocalStorageSettings;

/// <summary>
/// Marks a settings interface whose properties are stored through an <see cref="ISettingsRepository"/>.
/// </summary>
public interface ISettings
{
}
