/*
 * Persisted time the email consent check was last shown, kept as a string rather than a DateTime.
 */
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Settings
{
    [GenerateSettingsRepositoryExtensionMethods("IEmailConsentCheckPeriodSettings")]
    public interface IEmailConsentCheckPeriodSettings : ISettings
    {
        string LastShownUTC { get; set; }
    }
}
