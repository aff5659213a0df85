using System;
using System.Threading.Tasks;
using System.Web;
using QuareFen.Telemetry;
using QuareFen.Windows.Threading;
using MiraLor.Cloud;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Controls.Dialogs.Login;
using MiraLor.Controls.Dialogs.Payment.Checkout;
using MiraLor.Controls.Dialogs.TransitionArguments;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Results;
using MiraLor.BrivoVia;
using QuareFen.BrivoVia;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.TagManager.Providers.ABTests;
using MiraLor.TagManager.Providers.AppLinks;
using MiraLor.Utils.Analytics;
using OfficeSuite.TagManager.AppLinks;

namespace MiraLor.Controls.Dialogs.Consumables
{
    /// <summary>
    /// Web checkout step for one consumable pack; the redirect after payment decides between the
    /// success step and ending the wizard.
    /// </summary>
    public class ConsumablesCheckoutViewModel : PaymentCheckoutViewModelBase
    {
        private readonly IBrivoViaService brivoViaService;
        private readonly IWebUrlBuilder webUrlBuilder;
        private readonly ICartLinksConfigProvider cartLinksConfigProvider;
        private readonly ConsumableID consumableID;
        private readonly ICrossProcessDataBroadcaster crossProcessDataBroadcaster;
        private readonly IABTestGroup abTestGroupProvider;

        private GA4UserFlowData userFlowData;
        private string inApp;
        private string title;
        private long numberOfTokens;

        private CartParams cartParams;

        public override string Id { get; } = "Checkout";

        public ConsumablesCheckoutViewModel(IStepTransition stepTransition, string defaultNavigateBackStep,
            Uri loadingAnimation, IGA4Analytics ga4Analytics, IBrivoViaService brivoViaService,
            IWebUrlBuilder webUrlBuilder, ICartLinksConfigProvider cartLinksConfigProvider, 
            IABTestGroup abTestGroupProvider, ConsumableID consumableID, ICrossProcessDataBroadcaster crossProcessDataBroadcaster)
            : base(stepTransition, defaultNavigateBackStep, loadingAnimation, ga4Analytics)
        {
            this.brivoViaService = brivoViaService;
            this.webUrlBuilder = webUrlBuilder;
            this.cartLinksConfigProvider = cartLinksConfigProvider;
            this.consumableID = consumableID;
            this.crossProcessDataBroadcaster = crossProcessDataBroadcaster;
            this.abTestGroupProvider = abTestGroupProvider;
        }

        /// <summary>
        /// Wrong arguments end the wizard; a failure while building the cart URL marks the load as
        /// failed instead.
        /// </summary>
        public override async void OnNavigatedTo(string navigateFrom, ITransitionArguments transitionArguments)
        {
            try
            {
                if (transitionArguments is ConsumableCartArguments consumableCartArguments)
                {
                    userFlowData = consumableCartArguments.UserFlowData;
                    inApp = consumableCartArguments.InApp;
                    title = consumableCartArguments.Title;
                    numberOfTokens = consumableCartArguments.NumberOfTokens;
                    cartParams = consumableCartArguments.CartParams;
                    await InitCartUrls(consumableCartArguments.ClickedBy);
                }
                else
                {
                    stepTransition.Finish();
                }
            }
            catch (Exception ex)
            {
                MsTelemetry.Instance.SendException(ex);
                IsLoadFailed = true;
            }
        }

        /// <summary>
        /// Only a redirect whose status query value is exactly "success" counts as a purchase; any
        /// other or missing status ends the wizard.
        /// </summary>
        protected override void Redirected(string url)
        {
            // Throws if the redirect is not an absolute URI.
            UriBuilder builder = new UriBuilder(new Uri(url).AbsoluteUri);
            string queryStatus = HttpUtility.ParseQueryString(builder.Query).Get("status");
            if (queryStatus == "success")
            {
                ga4Analytics.TrackPurchaseSuccess("upgrade", string.Empty,
                    cartParams.CartRedirectParams.PurchaseProduct, inApp, cartParams.CartRedirectParams.BillingPeriod,
                    cartParams.CartRedirectParams.TrialPeriod, cartParams.CartRedirectParams.Currency,
                    cartParams.CartRedirectParams.Price, 1, userFlowData, "add-on");
                BuyConsumablesSuccessArguments successDialogTransitionArguments = new BuyConsumablesSuccessArguments(title, numberOfTokens);
                // Other processes are told that credits changed before the result is set and the
                // success step is shown.
                crossProcessDataBroadcaster.Send(consumableID.ToCrossProcessEventType(), true);
                stepTransition.SetResult(new MiraLor.DialogServices.Results.ConsumablePurchaseResult(true));
                stepTransition.GoToState("Success", successDialogTransitionArguments);
            }
            else
            {
                stepTransition.Finish();
            }
        }

        /// <summary>
        /// Signed-in users get a cart URL carrying their account and token; others get an anonymous
        /// one. Both use the "upgrade" plan group.
        /// </summary>
        private async Task InitCartUrls(string clickedBy)
        {
            CartLinksConfig cartLinksConfig = cartLinksConfigProvider.GetConsumableCartLinksConfig();
            string cartUrl;
            Bag.User user = brivoViaService.User;
            if (user.IsLogged)
            {
                cartUrl = await webUrlBuilder.BuildCartUrl(user.Account, user.Token, cartLinksConfig.CartUrl, clickedBy, string.Empty, brivoViaService.DeviceId, abTestGroupProvider.ABTestGroup, inApp, false, showPlanGroup: "upgrade");
            }
            else
            {
                cartUrl = await webUrlBuilder.BuildCartUrl(cartLinksConfig.CartUrl, clickedBy, string.Empty, brivoViaService.DeviceId, abTestGroupProvider.ABTestGroup, inApp, false, showPlanGroup: "upgrade");
            }

            // The redirect address is set after the cart URL, once both come from the same config.
            CartUrl = cartUrl;
            RedirectAddress = cartLinksConfig.CartRedirect;
        }
    }
}
