/*
 * Store rating view model whose positive link opens the Microsoft Store review page for the
 * running app, while the negative link comes from the store rate-us configuration loaded by the
 * base class.
 */
using MiraLor.DialogServices;
using MiraLor.Feedback;
using MiraLor.TagManager.Providers.RateUs;
using MiraLor.Utils.Analytics;
using OfficeSuite.Settings;
using System.Linq;
using Windows.ApplicationModel.Store;

namespace MiraLor.Controls.Dialogs.RateProduct
{
    public class MicrosoftStoreRateProductViewModel : StoreRateUsDialogViewModel
    {
        public MicrosoftStoreRateProductViewModel(
            IStoreRateUsConfigurationProvider configProvider,
            IGA4Analytics ga4Analytics,
            ISharedSettingsRepository sharedSettingsRepository,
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
        }

        /// <summary>
        /// The product id is the last path segment of CurrentApp.LinkUri, so a link ending in
        /// /abc123 gives ProductId=abc123; the string is rebuilt on every access.
        /// </summary>
        protected override string PositiveRateApplicationUrl => $"ms-windows-store://review/?ProductId={CurrentApp.LinkUri.Segments.Last()}";

        protected override string NegativeRateApplicationUrl =>
            rateUsConfiguration.RateUsNegativeUrl;
    }
}
