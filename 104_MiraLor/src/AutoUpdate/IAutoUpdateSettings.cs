/*
 * Declares the auto-update state kept in local-storage settings: check and install times,
 * downloaded, pending, installing and skipped versions, a failure count and the update mode. The
 * attribute's category string is the same one the implementation in IAutoUpdateSettingsExtensions
 * uses for every key.
 */
using QuareFen.Configuration.LocalStorageSettings;
using System.ComponentModel;

namespace MiraLor.AutoUpdate
{
    [GenerateSettingsRepositoryExtensionMethods("MiraLor.AutoUpdate.IAutoUpdateSettings")]
    public interface IAutoUpdateSettings : ISettings
    {
        /// <summary>
        /// This is the only property with a non-default initial value, and the implementation's
        /// defaultValues table repeats it.
        /// </summary>
        [DefaultValue(true)]
        bool CheckForUpdate { get; set; }

        System.DateTime LastCheckTime { get; set; }

        string SkipThisVersion { get; set; }

        bool DidRunOnce { get; set; }

        bool ShowDiagnosticWindow { get; set; }

        System.DateTime LastProfileUpdate { get; set; }

        string DownloadedUpdate { get; set; }

        string DownloadedVersion { get; set; }

        int ApplicationClosingProcessId { get; set; }

        /// <summary>
        /// The string property below is stored under a different key, so writing one never
        /// overwrites the other.
        /// </summary>
        [KeyName("LatestSilentUpdateInfo")]
        [System.Obsolete("This property is obsoleted, use LatestSilentUpdateInfo")]
        byte[] ObsoleteLatestSilentUpdateInfo { get; set; }

        [KeyName("LatestSilentUpdateInfo2")]
        string LatestSilentUpdateInfo { get; set; }

        System.DateTime LastCheckForUpdateUtc { get; set; }

        System.DateTime LastInstallTime { get; set; }

        uint AutomaticUpdateFailuresCount { get; set; }

        bool IsManualUpdateForced { get; set; }

        bool PendingAutomaticUpdate { get; set; }

        string PendingUpdateVersion { get; set; }

        string InstallingVersion { get; set; }

        string VersionBeforeUpdate { get; set; }

        bool StartSynchronizerOnNextLaunch { get; set; }

        AutoUpdateType AutoInstallUpdatesType { get; set; }
    }
}
