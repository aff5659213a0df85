/*
 * PDF Extra win-back settings: one expiration time and separate display counters for the dialog
 * and the banderol.
 */
namespace MiraLor.Settings
{
    public interface IOldPdfExtraWinBackSettings
    {
        long ExpirationTime { get; set; }
        IPdfExtraWinBackDisplaySettings DialogSettings { get; set; }
        IPdfExtraWinBackDisplaySettings BanderolSettings { get; set; }
    }
}
