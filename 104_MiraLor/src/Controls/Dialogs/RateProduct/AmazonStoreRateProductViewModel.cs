/*
 * Store rating view model that reuses the rating flow of StoreRateUsDialogViewModel and supplies
 * only the two target URLs. The positive link is read from the BrivoVia service's current
 * ChannelProduct each time it is requested. The negative link comes from the store rate-us
 * configuration that the base class loads.
 */
using QuareFen.BrivoVia;
using MiraLor.DialogServices;
using MiraLor.Feedback;
using MiraLor.TagManager.Providers.RateUs;
using MiraLor.Utils.Analytics;
using OfficeSuite.Settings;

namespace MiraLor.Controls.Dialogs.RateProduct
{
    public class AmazonStoreRateProductViewModel : StoreRateUsDialogViewModel
    {
        private readonly IBrivoViaService brivoViaService;

        public AmazonStoreRateProductViewModel(
            IStoreRateUsConfigurationProvider configProvider,
            IGA4Analytics ga4Analytics,
            ISharedSettingsRepository sharedSettingsRepository,
            IBrivoViaService brivoViaService,
            IEngagementDialogsSessionState engagementDialogsSessionState,
            IRecordFeedbackDialogService recordFeedbackDialogService,
            IRecordFeedbackSession recordFeedbackSession) :
            base(configProvider,
                ga4Analytics,
                sharedSettingsRepository,
                engagementDialogsSessionState,
                recordFeedbackDialogService,
                recordFeedbackSession)
        {
            this.brivoViaService = brivoViaService;
        }

        protected override string PositiveRateApplicationUrl => GetRateApplicationUrl();

        protected override string NegativeRateApplicationUrl =>
            rateUsConfiguration.RateUsNegativeUrl;

        /// <summary>
        /// The value is not cached, so a change to ChannelProduct is seen on the next access.
        /// </summary>
        private string GetRateApplicationUrl()
        {
            return brivoViaService.ChannelProduct.RateProductUrl;
        }
    }
}
