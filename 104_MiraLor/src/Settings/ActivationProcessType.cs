/*
 * Activation process kinds: license-extension notification or win-back promo notification.
 */
namespace MiraLor.Settings
{
    public enum ActivationProcessType
    {
        ExtendLicenseNotification,
        WinbackPromoNotification
    }
}
