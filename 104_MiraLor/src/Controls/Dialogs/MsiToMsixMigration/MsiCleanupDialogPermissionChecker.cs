/*
 * Decides whether the MSI cleanup dialog may be shown. ShouldDisplay requires three things: a
 * Microsoft Store deployment, an installation source that reads "migration", and an MSI install
 * that is still present. It then holds a named cross-process mutex while it compares a view cap
 * and a minimum interval from the cleanup config against stored display settings. This class only
 * reads those settings; the wizard view model raises the count and timestamp when the dialog
 * opens.
 */
using System;
using QuareFen.Configuration;
using QuareFen.Configuration.Installer;
using QuareFen.Constants.AppInfo;
using QuareFen.Core;
using QuareFen.Platform;
using QuareFen.Windows;
using MiraLor.Settings;
using MiraLor.TagManager.Providers;
using MiraLor.Utils;
using MiraLor.SingleSign;
using OfficeSuite.Settings;
using OfficeSuite.TagManager.MsiMigration;

namespace MiraLor.Controls.Dialogs.MsiToMsixMigration
{
    public class MsiCleanupDialogPermissionChecker
    {
        private readonly ISharedSettingsRepository appSettings;
        private readonly IInstallDataRegistries installDataRegistries;
        private readonly IMsiMigrationCleanupConfigProvider msiMigrationCleanupConfigProvider;
        private readonly IMsiInstallationChecker msiInstallationChecker;
        private readonly SynchronizationPrimitivesNames synchronizationPrimitivesNames;

        public MsiCleanupDialogPermissionChecker(ISharedSettingsRepository appSettings,
            IInstallDataRegistries installDataRegistries,
            IMsiMigrationCleanupConfigProvider msiMigrationCleanupConfigProvider,
            IMsiInstallationChecker msiInstallationChecker,
            SynchronizationPrimitivesNames synchronizationPrimitivesNames)
        {
            this.appSettings = appSettings;
            this.installDataRegistries = installDataRegistries;
            this.msiMigrationCleanupConfigProvider = msiMigrationCleanupConfigProvider;
            this.msiInstallationChecker = msiInstallationChecker;
            this.synchronizationPrimitivesNames = synchronizationPrimitivesNames;
        }

        public bool ShouldDisplay()
        {
            if (DeploymentTypeDetector.DeploymentType == DeploymentType.MicrosoftStore
                && installDataRegistries.ReadInstallationSource() == "migration"
                && msiInstallationChecker.IsInstalled())
            {
                // The mutex is disposed when the using block ends, so it guards only this check
                // and not the time the dialog stays open.
                using (var migrationMutex = new CrossProcessSynchronizationMutex(synchronizationPrimitivesNames.MsiMigrationCleanupDialogMutexName))
                {

                    // When the named mutex already exists, because another process holds it, the
                    // method falls through and returns false.
                    if (migrationMutex.CreatedNew)
                    {
                        var config = msiMigrationCleanupConfigProvider.GetMigrationCleanupConfig();
                        var msiMigrationDialogSettings = appSettings.Read<IMsiCleanupDialogSettings>();
                        // LastDisplayedUtc is compared with UtcNow. For example, a dialog last
                        // shown 90 minutes ago passes a DialogFrequencyInMinutes of 60 and fails
                        // one of 120.
                        var timeLapseFromLastView = DateTime.UtcNow - msiMigrationDialogSettings.LastDisplayedUtc;
                        // Both limits must hold. With DialogMaxViews 3, a DisplayCount of 2 still
                        // passes and a count of 3 does not.
                        return msiMigrationDialogSettings.DisplayCount < config.DialogMaxViews &&
                               timeLapseFromLastView.TotalMinutes >= config.DialogFrequencyInMinutes;
                    }
                }
            }

            return false;
        }
    }
}
