/*
 * Generic contract that produces a new TSettings instance, limited to ISettings types.
 */
namespace QuareFen.Configuration.LocalStorageSettings;

public interface ISettingsFactory<TSettings> where TSettings : ISettings
{
    TSettings CreateSettings();
}
