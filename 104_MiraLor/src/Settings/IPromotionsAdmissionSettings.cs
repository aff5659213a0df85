/*
 * Persisted version string for which promotions are allowed.
 */
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Settings
{
    [GenerateSettingsRepositoryExtensionMethods("IPromotionsAdmissionSettings")]
    public  interface IPromotionsAdmissionSettings : ISettings
    {
        string AllowForVersion { get; set; }
    }
}
