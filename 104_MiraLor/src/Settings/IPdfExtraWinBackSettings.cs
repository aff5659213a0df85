/*
 * Win-back settings: an expiration time stored as a long, plus separate display settings for the
 * dialog and the banderol.
 */
namespace MiraLor.Settings
{
    public interface IPdfExtraWinBackSettings
    {
        long ExpirationTime { get; set; }
        IPdfExtraWinBackDisplaySettings DialogSettings { get; set; }
        IPdfExtraWinBackDisplaySettings BanderolSettings { get; set; }
    }
}
