/*
 * Gets, sets and removes settings, each typed by the setting definition that identifies it.
 */
namespace OfficeSuite.Organizer.Core.ServiceInterfaces
{
    public interface ISettingsService
    {
        T GetValue<T>(OfficeSuite.Organizer.Common.Configuration.SettingDefinition<T> definition);
        void SetValue<T>(OfficeSuite.Organizer.Common.Configuration.SettingDefinition<T> definition, T value);
        void RemoveValue<T>(OfficeSuite.Organizer.Common.Configuration.SettingDefinition<T> definition);
    }
}
