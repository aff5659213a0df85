using System;
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Settings
{
    /// <summary>
    /// User activity tracking for time-based proactive trial-ending notification.
    /// </summary>
    [GenerateSettingsRepositoryExtensionMethods("IActivationNotificationSettings")]
    public interface IActivationNotificationSettings : ISettings
    {
        /// <summary>
        /// UTC time of the first activity tracking write on this device.
        /// </summary>
        DateTime TrackingStartedUtc { get; set; }

        /// <summary>
        /// True if this install detects pre-existing user activity.
        /// </summary>
        bool HadPriorHistory { get; set; }

        /// <summary>UTC time of the last app launch.</summary>
        DateTime LastAppLaunchedUtc { get; set; }

        /// <summary>UTC time of the last app close.</summary>
        DateTime LastAppClosedUtc { get; set; }

        /// <summary>UTC time of the last successful file open in the editing module.</summary>
        DateTime LastFileOpenedUtc { get; set; }

        /// <summary>UTC time of the last successful file save in the editing module.</summary>
        DateTime LastFileSavedUtc { get; set; }

        /// <summary>Last opened document path (file name or URL).</summary>
        string LastDocumentPath { get; set; }

        /// <summary>UTC time of the FileNeverOpened-path dialog last displayed.</summary>
        DateTime FileNeverOpenedLastShownUtc { get; set; }

        /// <summary>Number of times the FileNeverOpened-path dialog has been shown.</summary>
        int FileNeverOpenedShownCount { get; set; }

        /// <summary>UTC time of the FileNeverSaved-path dialog last displayed.</summary>
        DateTime FileNeverSavedLastShownUtc { get; set; }

        /// <summary>Number of times the FileNeverSaved-path dialog has been shown.</summary>
        int FileNeverSavedShownCount { get; set; }

        /// <summary>UTC time of the AppHabit-path dialog last displayed.</summary>
        DateTime HabitLastShownUtc { get; set; }

        /// <summary>Number of times the AppHabit-path dialog has been shown.</summary>
        int HabitShownCount { get; set; }
    }
}
