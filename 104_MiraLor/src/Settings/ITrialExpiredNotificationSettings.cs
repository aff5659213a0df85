/*
 * Local-storage settings holding the trial-expired notification data as a single string.
 */
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Settings;

[GenerateSettingsRepositoryExtensionMethods("ITrialExpiredNotificationSettings")]
public interface ITrialExpiredNotificationSettings : ISettings
{
    string NotificationData { get; set; }
}
