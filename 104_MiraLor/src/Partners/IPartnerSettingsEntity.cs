/*
 * Stored partner settings: which partner, and whether it is activated.
 */
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Partners
{
    public interface IPartnerSettingsEntity : ISettings
    {
        PartnerName PartnerName { get; set; }
        bool IsActivated { get; set; }
    }
}
