/*
 * Persisted subscription id, stored as a long, for the subscription-created notification.
 */
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Settings;

[GenerateSettingsRepositoryExtensionMethods(nameof(ISubscriptionCreatedNotificationSettings))]
public interface ISubscriptionCreatedNotificationSettings : ISettings
{
    long SubscriptionId { get; set; }
}
