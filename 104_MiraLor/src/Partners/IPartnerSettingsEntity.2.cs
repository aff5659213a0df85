/*
 * Persisted partner settings: which PartnerName applies and whether it has been activated.
 */
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Partners
{
    [GenerateSettingsRepositoryExtensionMethods("IPartnerSettings")]
    internal interface IPartnerSettingsEntity : ISettings
    {
        PartnerName PartnerName { get; set; }
        bool IsActivated { get; set; }
    }
}
