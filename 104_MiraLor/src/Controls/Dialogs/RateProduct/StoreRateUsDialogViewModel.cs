/*
 * Shared base for the store rating view models. It loads the store rate-us configuration once, in
 * the constructor, and keeps rating state in IRateProductSettings. Subclasses supply only the
 * positive and negative URLs. Opening the dialog stamps LastDisplay, and rating sets a rated flag.
 */
using QuareFen.Configuration.LocalStorageSettings;
using MiraLor.Controls.Dialogs.RateUs;
using MiraLor.DialogServices;
using MiraLor.Feedback;
using MiraLor.RateService;
using MiraLor.TagManager.Providers.RateUs;
using MiraLor.Utils.Analytics;
using OfficeSuite.Settings;
using OfficeSuite.TagManager.RateUs;
using System;

namespace MiraLor.Controls.Dialogs.RateProduct
{
    public abstract class StoreRateUsDialogViewModel : RateUsDialogViewModel
    {
        /// <summary>
        /// Read once at construction and exposed to subclasses, which take their negative URL from
        /// it.
        /// </summary>
        protected readonly StoreRateUsConfiguration rateUsConfiguration;

        public StoreRateUsDialogViewModel(
            IStoreRateUsConfigurationProvider configProvider,
            IGA4Analytics ga4Analytics,
            ISharedSettingsRepository sharedSettingsRepository,
            IEngagementDialogsSessionState engagementDialogsSessionState,
            IRecordFeedbackDialogService recordFeedbackDialogService,
            IRecordFeedbackSession recordFeedbackSession) :
            base(ga4Analytics,
                sharedSettingsRepository,
                engagementDialogsSessionState,
                recordFeedbackDialogService,
                recordFeedbackSession)
        {
            rateUsConfiguration = configProvider.GetStoreRateUsConfig();
        }

        /// <summary>
        /// A single boolean marks the product as rated, with no survey version stored alongside it.
        /// </summary>
        protected override void UpdateSettingsOnRate()
        {
            sharedSettingsRepository.Write((IRateProductSettings settings) =>
            {
                settings.VersionAlreadyRated = true;
            });
        }

        protected override void UpdateSettingsOnOpen()
        {
            sharedSettingsRepository.Write((IRateProductSettings settings) =>
            {
                settings.LastDisplay = DateTime.UtcNow;
            });
        }
    }
}
