using QuareFen.Framework.Wpf.DialogService;
using Prism.Mvvm;
using System;
using MiraLor.Cloud;
using MiraLor.Controls.Dialogs.TorlatixConsumables;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Controls.Dialogs.Consumables;
using MiraLor.Controls.Loading;
using MiraLor.DialogServices.Parameters;
using MiraLor.BrivoVia;
using QuareFen.BrivoVia;
using MiraLor.Utils.Analytics;
using MiraLor.WebServices;
using QuareFen.Telemetry;
using MiraLor.TagManager.Providers.AppLinks;
using MiraLor.TagManager.Providers.ABTests;
using QuareFen.Windows.Threading;

namespace MiraLor.Controls.Dialogs.Consumables
{
    /// <summary>
    /// Wizard for buying consumables through the web shop: a buy step, a checkout step and a
    /// success step, all tied to the consumable chosen when the dialog opens.
    /// </summary>
    public class ConsumablesDialogWizardViewModel : WizardViewModel
    {
        private readonly IBrivoViaService brivoViaService;
        private readonly IGA4Analytics ga4Analytics;
        private readonly ITelemetry telemetry;
        private readonly ICheckoutService checkoutService;
        private readonly ICartLinksConfigProvider cartLinksConfigProvider;
        private readonly IWebUrlBuilder webUrlBuilder;
        private readonly ICrossProcessDataBroadcaster crossProcessDataBroadcaster;
        private readonly IABTestGroup aBTestGroup;
        /// <summary>
        /// Set only in OnDialogOpened; steps created before that would receive the default value.
        /// </summary>
        private ConsumableID consumableID;
        private IConsumableFeatures consumableFeatures;

        public ConsumablesDialogWizardViewModel(
            IBrivoViaService brivoViaService,
            IGA4Analytics ga4Analytics,
            ITelemetry telemetry,
            ICheckoutService checkoutService,
            ICartLinksConfigProvider cartLinksConfigProvider,
            IWebUrlBuilder webUrlBuilder,
            ICrossProcessDataBroadcaster crossProcessDataBroadcaster,
            IABTestGroup aBTestGroup)
        {
            this.brivoViaService = brivoViaService;
            this.ga4Analytics = ga4Analytics;
            this.telemetry = telemetry;
            this.checkoutService = checkoutService;
            this.cartLinksConfigProvider = cartLinksConfigProvider;
            this.webUrlBuilder = webUrlBuilder;
            this.crossProcessDataBroadcaster = crossProcessDataBroadcaster;
            this.aBTestGroup = aBTestGroup;
        }

        /// <summary>
        /// Stores the consumable and its features before the first step is created, because
        /// CreateStepViewModel reads these fields.
        /// </summary>
        public override void OnDialogOpened(IDialogParameters parameters)
        {
            if (parameters is ConsumablesDialogParameters dialogParameters)
            {
                consumableID = dialogParameters.ConsumableID;
                consumableFeatures = dialogParameters.ConsumableFeatures;
                InitializeFirstStep("BuyTokens", dialogParameters);
            }
            else
            {
                // Any other parameter type is rejected outright rather than opening an empty
                // wizard.
                throw new ArgumentException($"{nameof(parameters)} argument must be from type '{typeof(ConsumablesDialogParameters)}'");
            }
        }

        /// <summary>
        /// Each step id maps to a new view model; the step ids used here must match those passed to
        /// InitializeFirstStep and to step navigation.
        /// </summary>
        protected override IWizardStep CreateStepViewModel(string stepId)
        {
            IWizardStep viewModel = null;
            // The loading animation is resolved for every step, including the success step that
            // does not use it.
            var uri = new LoadingLogoAnimationProvider().Get();

            switch (stepId)
            {
                case "BuyTokens":
                    // The null argument is the default navigate-back step, so the buy step has no
                    // step to go back to.
                    viewModel = new BuyConsumablesFromFennoVexViewModel(this, null, consumableID, brivoViaService, uri, ga4Analytics, telemetry, checkoutService);
                    break;
                case "Checkout":
                    viewModel = new ConsumablesCheckoutViewModel(
                                    this, null, uri, 
                                    ga4Analytics, 
                                    brivoViaService, 
                                    webUrlBuilder, 
                                    cartLinksConfigProvider, 
                                    aBTestGroup, 
                                    consumableID,
                                    crossProcessDataBroadcaster);
                    break;
                case "Success":
                    // The success step gets the features provider so it can list what the bought
                    // amount unlocks.
                    viewModel = new ConsumablesSuccessViewModel(this, null, consumableFeatures);
                    break;
                default:
                    // Unknown step ids fail loudly instead of showing a blank step.
                    throw new ArgumentException("Not supported Step");
            }

            return viewModel;
        }

    }
}
