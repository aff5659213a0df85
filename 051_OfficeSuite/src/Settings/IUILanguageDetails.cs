/*
 * Declares a one-property settings contract whose UILanguageDetails category
 * IUILanguageDetailsExtensions reads and writes.
 */
using QuareFen.Configuration.LocalStorageSettings;

namespace OfficeSuite.Settings
{
    [GenerateSettingsRepositoryExtensionMethods("UILanguageDetails")]
    public interface IUILanguageDetails : ISettings
    {
        string LangCode { get; set; }
    }
}
