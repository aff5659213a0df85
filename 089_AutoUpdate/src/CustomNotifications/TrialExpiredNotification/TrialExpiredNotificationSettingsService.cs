using System.Collections.Generic;
using System.Text.Json;
using MiraLor.Settings;
using OfficeSuite.Settings;

namespace AutoUpdate.CustomNotifications.TrialExpiredNotification
{
    /// <summary>
    /// Keeps, per account, when the trial-expired notification was last shown and how often, in the
    /// shared settings, as TrialExpiredDialogSettingsService does for the apps' dialog.
    /// </summary>
    public class TrialExpiredNotificationSettingsService
    {
        private readonly ISharedSettingsRepository settingsRepository;

        public TrialExpiredNotificationSettingsService(ISharedSettingsRepository settingsRepository)
        {
            this.settingsRepository = settingsRepository;
        }

        /// <summary>
        /// False when nothing is stored for the account or the stored data cannot be read.
        /// </summary>
        public bool TryGetNotificationDataForUser(string accountId, out TrialExpiredDialogData notificationData)
        {
            notificationData = null;
            string json = settingsRepository.Read<ITrialExpiredNotificationSettings>().NotificationData;
            if (json == null)
            {
                return false;
            }

            try
            {
                var data = JsonSerializer.Deserialize<Dictionary<string, TrialExpiredDialogData>>(json);
                return data != null && data.TryGetValue(accountId, out notificationData);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Counts one more showing for the account, atomically, keeping the other accounts' entries.
        /// </summary>
        public void SaveNotificationShown(string accountId, System.DateTime shownUtc)
        {
            settingsRepository.ReadWriteAtomic((ITrialExpiredNotificationSettings settings) =>
            {
                Dictionary<string, TrialExpiredDialogData> data = null;
                if (settings.NotificationData != null)
                {
                    try
                    {
                        data = JsonSerializer.Deserialize<Dictionary<string, TrialExpiredDialogData>>(settings.NotificationData);
                    }
                    catch
                    {
                    }
                }

                data ??= new Dictionary<string, TrialExpiredDialogData>();
                data.TryGetValue(accountId, out TrialExpiredDialogData entry);
                data[accountId] = new TrialExpiredDialogData(shownUtc, (entry?.DisplayCount ?? 0) + 1);
                settings.NotificationData = JsonSerializer.Serialize(data);
            });
        }
    }
}
