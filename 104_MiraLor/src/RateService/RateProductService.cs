/*
 * Decides whether to show the product rating dialog and counts each display, under a cross-process
 * mutex. The constructor loads the configuration once, parses the running version, and records a
 * first-launch date and stored version if none exist. Each check may first reset all counters once
 * a forced version newer than the stored one is reached. It then requires that the version is not
 * yet rated, displays are below the maximum, launches and days since first launch meet their
 * minimums, and the dialog is enabled.
 */
using System;
using System.Windows;
using QuareFen.Core;
using MiraLor.Controls.Dialogs.RateProduct;
using MiraLor.Utils;
using OfficeSuite.TagManager.RateProduct;

namespace MiraLor.RateService
{
    public class RateProductService : IRateProductService
    {
        private readonly RateProductConfiguration config;
        private readonly Version currentAppVersion;
        private readonly IRateProductSettingsProvider settingsProvider;
        private readonly string uniqueId;

        public RateProductService(IRateProductConfigurationProvider configProvider,
            IRateProductSettingsProvider settingsProvider, string uniqueId)
        {
            config = configProvider.GetRateConfig();
            this.settingsProvider = settingsProvider;
            this.uniqueId = uniqueId;
            currentAppVersion = Version.Parse(ApplicationUtils.GetApplicationVersion());
            Initialize();
        }

        public void RateProductIfNeeded()
        {
            using (var mutex = new CrossProcessSynchronizationMutex(uniqueId))
            {
                // Another process already holds the mutex, so this call returns without showing a
                // second dialog.
                if (!mutex.CreatedNew)
                {
                    return;
                }

                if (ShouldRateProduct())
                {
                    // The counter is raised before the modal dialog opens, so a display counts
                    // even if it is closed without rating.
                    settingsProvider.RateDialogDisplays++;
                    var rateDialog = new RateProductDialog();
                    ((Window)rateDialog).ShowDialog();
                }
            }
        }


        protected virtual bool ShouldRateProduct()
        {
            RestartRateCountersIfNeeded();
            return !settingsProvider.VersionAlreadyRated &&
                   !RatingDialogViewsThresholdReached() &&
                   ProductLaunchesThresholdReached() &&
                   ProductInstalledForLongEnough() &&
                   config.RatingDialogEnabled;
        }

        private bool ProductLaunchesThresholdReached()
        {
            return config.MinNumberOfLaunches <= settingsProvider.ProductLaunches;
        }

        private bool ProductInstalledForLongEnough()
        {
            var firstDate = DateTime.UtcNow;
            // FirstLaunchDate is stored as UTC ticks; for example, a first launch ten days ago
            // against a minimum of 7 gives TotalDays of about 10, which passes.
            var secondDate = new DateTime(settingsProvider.FirstLaunchDate, DateTimeKind.Utc);

            return firstDate.Subtract(secondDate).TotalDays >= config.MinNumberOfDaysSinceFirstLaunch;
        }

        private bool RatingDialogViewsThresholdReached()
        {
            return settingsProvider.RateDialogDisplays >= config.MaxViews;
        }

        private void RestartRateCountersIfNeeded()
        {
            // Example: with stored 1.0, forced 2.0 and current 2.1, the counters reset and 2.1 is
            // stored; a later run finds 2.1 not below 2.0 and leaves them.
            if (config.RateDialogForcedVersion != null &&
                settingsProvider.LastStoredVersion < config.RateDialogForcedVersion &&
                config.RateDialogForcedVersion <= currentAppVersion)
            {
                settingsProvider.LastStoredVersion = currentAppVersion;
                RestartRateCounters();
            }
        }

        private void RestartRateCounters()
        {
            settingsProvider.ProductLaunches = 0;
            settingsProvider.RateDialogDisplays = 0;
            settingsProvider.FirstLaunchDate = DateTime.UtcNow.Ticks;
            settingsProvider.VersionAlreadyRated = false;
        }

        private void Initialize()
        {
            if (settingsProvider.FirstLaunchDate == 0)
            {
                settingsProvider.FirstLaunchDate = DateTime.UtcNow.Ticks;
            }

            if (settingsProvider.LastStoredVersion == null)
            {
                settingsProvider.LastStoredVersion = currentAppVersion;
            }
        }
    }
}
