/*
 * Purchase wizard for consumables bought through the Microsoft Store. As in the web checkout
 * wizard, OnDialogOpened reads ConsumablesDialogParameters into fields and starts at BuyTokens,
 * and CreateStepViewModel builds steps by id. This wizard has only two steps, BuyTokens and
 * Success. Its purchase step receives the store, the UWP upgrader and the cross-process
 * broadcaster instead of the checkout services.
 */
using QuareFen.Framework.Wpf.DialogService;
using Prism.Mvvm;
using System;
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
using MiraLor.TagManager.Providers;
using MiraLor.WindowsStore;
using MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt;
using QuareFen.Windows.Threading;

namespace MiraLor.Controls.Dialogs.Consumables
{
    public class MicrosoftStoreConsumablesDialogWizardModel : WizardViewModel
    {
        private readonly IBrivoViaService brivoViaService;
        private readonly IGA4Analytics ga4Analytics;
        private readonly ITelemetry telemetry;
        private readonly IMicrosoftStore microsoftStore;
        private readonly UwpUpgrader upgrader;
        private readonly ICrossProcessDataBroadcaster crossProcessDataBroadcaster;
        /// <summary>
        /// Set by OnDialogOpened and passed by CreateStepViewModel to the BuyTokens step.
        /// </summary>
        private ConsumableID consumableID;
        /// <summary>
        /// Only the Success step reads this provider, calling it with the purchased token count.
        /// </summary>
        private IConsumableFeatures consumableFeatures;

        public MicrosoftStoreConsumablesDialogWizardModel(
            IBrivoViaService brivoViaService,
            IGA4Analytics ga4Analytics,
            ITelemetry telemetry,
            IMicrosoftStore microsoftStore,
            UwpUpgrader upgrader,
            ICrossProcessDataBroadcaster crossProcessDataBroadcaster)
        {
            this.brivoViaService = brivoViaService;
            this.ga4Analytics = ga4Analytics;
            this.telemetry = telemetry;
            this.microsoftStore = microsoftStore;
            this.upgrader = upgrader;
            this.crossProcessDataBroadcaster = crossProcessDataBroadcaster;
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            if (parameters is ConsumablesDialogParameters dialogParameters)
            {
                consumableID = dialogParameters.ConsumableID;
                // Stored ahead of InitializeFirstStep so that steps created from this point on see
                // them.
                consumableFeatures = dialogParameters.ConsumableFeatures;
                InitializeFirstStep("BuyTokens", dialogParameters);
            }
            else
            {
                // A null or differently typed parameter object throws, because no purchase step
                // can be built without a consumable id.
                throw new ArgumentException($"{nameof(parameters)} argument must be from type '{typeof(ConsumablesDialogParameters)}'");
            }
        }

        protected override IWizardStep CreateStepViewModel(string stepId)
        {
            IWizardStep viewModel = null;

            switch (stepId)
            {
                case "BuyTokens":
                    // Unlike the web checkout wizard, this one fetches the loading animation URI
                    // only for the purchase step.
                    var uri = new LoadingLogoAnimationProvider().Get();
                    viewModel = new BuyConsumablesFromMicrosoftStoreViewModel(
                                        this, 
                                        null, 
                                        consumableID, 
                                        brivoViaService, 
                                        uri, 
                                        ga4Analytics,
                                        telemetry,
                                        microsoftStore,
                                        upgrader,
                                        crossProcessDataBroadcaster);
                    break;
                case "Success":
                    // Null means the step has no default back-navigation step.
                    viewModel = new ConsumablesSuccessViewModel(this, null, consumableFeatures);
                    break;

                default:
                    // There is no Checkout case here, so navigating to Checkout in this wizard
                    // throws like any unknown id.
                    throw new ArgumentException("Not supported Step");
            }

            return viewModel;
        }

    }
}
