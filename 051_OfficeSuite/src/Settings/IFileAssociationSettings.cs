/*
 * Declares a settings contract with a flag that suppresses the file association prompt and a count
 * for DefaultAppBanderol.
 */
using QuareFen.Configuration.LocalStorageSettings;

namespace OfficeSuite.Settings
{
    [GenerateSettingsRepositoryExtensionMethods("IFileAssociationSettings")]
    public interface IFileAssociationSettings:ISettings
    {
        bool SuppressFileAssociationsPrompt { get; set; }

        int DefaultAppBanderolShownCount { get; set; }
    }
}
