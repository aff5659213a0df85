using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Settings
{
    /// <summary>
    /// Setting for displaying a custom promotion notification on app startup.
    /// </summary>
    [GenerateSettingsRepositoryExtensionMethods("CustomPromotionNotification")]
    public interface ICustomPromotionNotificationSettings : ISettings
    {
        /// <summary>
        /// Process ID that displayed the promotion.
        /// </summary>
        int CustomPromoProcessId { get; set; }

        /// <summary>
        /// Gets or sets custom GA4 tracking ID that should be used when displaying the notification.
        /// </summary>
        string CustomPromoGA4TrackingId { get; set; }
    }
}
