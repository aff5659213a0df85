using System;
using System.Diagnostics;
using System.Linq;
using CommonServiceLocator;
using OfficeSuite.Settings;

namespace MiraLor.AutoUpdate
{
    /// <summary>
    /// The updater's state in the suite's shared settings (<see cref="IAutoUpdateSettings"/>), which every
    /// program of the suite reads and writes, and the signal that one of them is closing.
    /// </summary>
    public static class AutoUpdateSettings
    {
        private static IDisposable closingSubscription;
        private static ApplicationClosedDelegate applicationClosed;

        private static ISharedSettingsRepository Repository => ServiceLocator.Current.GetInstance<ISharedSettingsRepository>();

        /// <summary>
        /// Raised in every program that listens when a program of the suite calls NotifyApplicationClosing.
        /// </summary>
        public static event ApplicationClosedDelegate ApplicationClosed
        {
            add
            {
                if (closingSubscription == null)
                {
                    closingSubscription = Repository.SubscribeForNotifications<IAutoUpdateSettings>(names =>
                    {
                        if (names.Contains(nameof(IAutoUpdateSettings.ApplicationClosingProcessId)))
                        {
                            applicationClosed?.Invoke();
                        }
                    });
                }

                applicationClosed += value;
            }
            remove => applicationClosed -= value;
        }

        public static void NotifyApplicationClosing()
        {
            int processId = Process.GetCurrentProcess().Id;
            Write(settings => settings.ApplicationClosingProcessId = processId);
        }

        public static AutoUpdateType AutoInstallUpdatesType { get => Read().AutoInstallUpdatesType; set => Write(s => s.AutoInstallUpdatesType = value); }

        public static uint AutomaticUpdateFailuresCount { get => Read().AutomaticUpdateFailuresCount; set => Write(s => s.AutomaticUpdateFailuresCount = value); }

        public static string InstallingVersion { get => Read().InstallingVersion; set => Write(s => s.InstallingVersion = value); }

        public static bool IsManualUpdateForced { get => Read().IsManualUpdateForced; set => Write(s => s.IsManualUpdateForced = value); }

        public static DateTime LastCheckForUpdateUtc { get => Read().LastCheckForUpdateUtc; set => Write(s => s.LastCheckForUpdateUtc = value); }

        public static DateTime LastInstallTime { get => Read().LastInstallTime; set => Write(s => s.LastInstallTime = value); }

        public static bool PendingAutomaticUpdate { get => Read().PendingAutomaticUpdate; set => Write(s => s.PendingAutomaticUpdate = value); }

        public static string PendingUpdateVersion { get => Read().PendingUpdateVersion; set => Write(s => s.PendingUpdateVersion = value); }

        public static bool StartSynchronizerOnNextLaunch { get => Read().StartSynchronizerOnNextLaunch; set => Write(s => s.StartSynchronizerOnNextLaunch = value); }

        public static string VersionBeforeUpdate { get => Read().VersionBeforeUpdate; set => Write(s => s.VersionBeforeUpdate = value); }

        internal static string LatestSilentUpdateInfo { get => Read().LatestSilentUpdateInfo; set => Write(s => s.LatestSilentUpdateInfo = value); }

        private static IAutoUpdateSettings Read() => Repository.Read<IAutoUpdateSettings>();

        private static void Write(Action<IAutoUpdateSettings> change) => Repository.Write(change);
    }
}
