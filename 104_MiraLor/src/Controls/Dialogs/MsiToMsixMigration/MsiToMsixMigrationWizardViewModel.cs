/*
 * Drives the MSI-to-MSIX migration wizard. When the dialog opens, it picks the first step from
 * stored display counts and config and reports the offer to analytics under a per-instance
 * tracking id. It then atomically raises the display count and last-shown time, which the
 * permission checker reads the next time it decides. Steps are built on demand from their ids, and
 * the cleanup step receives the same tracking id, so its events tie back to this offer.
 */
using System;
using QuareFen.Constants.AppInfo;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Telemetry;
using MiraLor.Controls.Dialogs.MsiToMsixMigration.Cleanup;
using MiraLor.Controls.Dialogs.MsiToMsixMigration.Welcome;
using MiraLor.Controls.Dialogs.MsiToMsixMigration.WelcomeAnimation;
using MiraLor.Settings;
using MiraLor.TagManager.Providers;
using MiraLor.Utils.Analytics;
using OfficeSuite.Settings;

namespace MiraLor.Controls.Dialogs.MsiToMsixMigration
{
    internal class MsiToMsixMigrationWizardViewModel : WizardViewModel
    {
        private readonly ILogger logger;
        private readonly ITelemetry telemetry;
        private readonly ISharedSettingsRepository sharedSettingsRepository;
        private readonly BrivoViaAppInfo appInfo;
        private readonly IMsiMigrationCleanupConfigProvider msiMigrationCleanupConfigProvider;
        private readonly IGA4Analytics analytics;
        private readonly string trackingId;

        public MsiToMsixMigrationWizardViewModel(ILogger logger, ITelemetry telemetry,
            ISharedSettingsRepository sharedSettingsRepository, BrivoViaAppInfo appInfo,
            IMsiMigrationCleanupConfigProvider msiMigrationCleanupConfigProvider, IGA4Analytics analytics)
        {
            this.logger = logger;
            this.telemetry = telemetry;
            this.sharedSettingsRepository = sharedSettingsRepository;
            this.appInfo = appInfo;
            this.msiMigrationCleanupConfigProvider = msiMigrationCleanupConfigProvider;
            this.analytics = analytics;
            // One id per wizard instance, shared by the offer event and by the cleanup step.
            trackingId = Guid.NewGuid().ToString();
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            // The first step is chosen before the counters below are updated, so a DisplayCount of
            // 0 here still means this is the first showing.
            string firstStepId = GetFirstStepId();
            InitializeFirstStep(firstStepId);

            analytics.TrackMigrationCleanupOffer(trackingId, firstStepId);

            // The increment and the timestamp go through a single ReadWriteAtomic call; these are
            // the values ShouldDisplay compares against DialogMaxViews and
            // DialogFrequencyInMinutes.
            sharedSettingsRepository.ReadWriteAtomic((IMsiCleanupDialogSettings appSettings) =>
            {
                appSettings.DisplayCount++;
                appSettings.LastDisplayedUtc = DateTime.UtcNow;
            });
        }

        /// <summary>
        /// Builds a new view model for the given step id. The welcome video URL is read from config
        /// each time that step is built, and an unknown id throws ArgumentException.
        /// </summary>
        protected override IWizardStep CreateStepViewModel(string stepId) =>
            stepId switch
            {
                MsiToMsixMigrationWizardSteps.WelcomeAnimation => new MsixMigrationWelcomeAnimationViewModel(
                    this, appInfo, msiMigrationCleanupConfigProvider.GetMigrationCleanupConfig().WelcomeVideoUrl),
                MsiToMsixMigrationWizardSteps.Welcome => new MsixMigrationWelcomeViewModel(this, appInfo, sharedSettingsRepository),
                MsiToMsixMigrationWizardSteps.Cleanup => new MsixMigrationCleanupViewModel(this, logger, telemetry, appInfo, analytics, trackingId),
                _ => throw new ArgumentException($"Not supported Login Step")
            };

        /// <summary>
        /// A dialog that was never shown starts with the animation. Otherwise it starts on Welcome
        /// until WelcomeStepDisplayCount reaches WelcomeStepMaxViews, and then it goes straight to
        /// Cleanup. For example, with WelcomeStepMaxViews 2, a count of 1 gives Welcome and a count
        /// of 2 gives Cleanup. The welcome step raises that count itself on every visit, including
        /// a visit reached from the animation.
        /// </summary>
        private string GetFirstStepId()
        {
            var dialogSettings = sharedSettingsRepository.Read<IMsiCleanupDialogSettings>();
            var config = msiMigrationCleanupConfigProvider.GetMigrationCleanupConfig();

            if (dialogSettings.DisplayCount == 0)
            {
                return MsiToMsixMigrationWizardSteps.WelcomeAnimation;
            }

            if (dialogSettings.WelcomeStepDisplayCount < config.WelcomeStepMaxViews)
            {
                return MsiToMsixMigrationWizardSteps.Welcome;
            }

            return MsiToMsixMigrationWizardSteps.Cleanup;
        }
    }
}
