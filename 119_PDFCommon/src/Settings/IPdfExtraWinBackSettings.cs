/*
 * Declares stored win-back values: an expiration time as a long, plus dialog and banner settings
 * as strings.
 */
using QuareFen.Configuration.LocalStorageSettings;

namespace PDFCommon.Settings
{
    [GenerateSettingsRepositoryExtensionMethods("IPdfExtraWinBackSettings")]
    public interface IPdfExtraWinBackSettings : ISettings
    {
        long ExpirationTime { get; set; }

        string DialogSettings { get; set; }

        string BanderolSettings { get; set; }
    }
}
