/*
 * Drives the Microsoft Store Go Premium wizard: it takes the opening parameters, picks a first
 * step, and builds the view model for each step id on request. OnDialogOpened stores the caller's
 * click source and analytics flow data. It then starts at the step the caller named, or else at
 * StartTrial when a trial is available and GoPremiumPrompt otherwise. CreateStepViewModel maps
 * step ids to view models and gives each one this wizard as its step transition, so steps move to
 * one another through this object. The multi-in-app configuration is read once at construction and
 * shared by the steps that need it.
 */
using System;
using MiraLor.AppMode;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.Login.AssociateSubscription;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.Localization;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt;
using MiraLor.WindowsStore.GoPremiumUWP.MultiplePlans;
using MiraLor.WindowsStore.GoPremiumUWP.UwpPurchase;
using MiraLor.WindowsStore.GoPremiumUWP.UwpTrial;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.BrivoVia;
using OfficeSuite.BrivoVia.Data.SavePayment;
using QuareFen.Telemetry;
using OfficeSuite.TagManager.StoreInApp;

namespace MiraLor.WindowsStore.GoPremiumUWP
{
    public class MicrosoftStoreGoPremiumWizardViewModel : WizardViewModel
    {
        private readonly IMicrosoftStore store;
        private readonly IBrivoViaService brivoViaService;
        private readonly ITelemetry telemetry;
        private readonly Help.HelpCenter helpCenter;
        private readonly IDialogsService dialogsService;
        private readonly IApplicationMode applicationMode;
        /// <summary>
        /// This is a snapshot taken in the constructor. The plans list and the HasMultiplePlans
        /// answer given to steps both come from this same object.
        /// </summary>
        private readonly MicrosoftStoreMultiInAppsConfiguration multiInAppsConfig;
        private readonly TagManager.Providers.ViewMode.IViewModeConfigurationProvider viewModeConfigProvider;
        private UwpUpgrader upgrader;
        private readonly Controls.Dialogs.GoPremium.Features.IGeneralPremiumFeatures generalPremiumFeatures;
        private readonly IGA4Analytics ga4Analytics;
        private readonly ILogger logger;
        private readonly TagManager.Providers.InApps.IFeaturedInApp featuredInApp;
        private readonly ITrialAvailability trialAvailability;
        /// <summary>
        /// These are set in OnDialogOpened and passed into steps when CreateStepViewModel builds
        /// them. A step built before the dialog opens would receive null for both.
        /// </summary>
        private string clickedBy;
        private GA4UserFlowData userFlowData;

        public MicrosoftStoreGoPremiumWizardViewModel(
            IGA4Analytics ga4Analytics,
            ILogger logger,
            TagManager.Providers.InApps.IMicrosoftStoreMultiInAppsConfigProvider uwpMultiInAppsConfigProvider,
            IMicrosoftStore store,
            IBrivoViaService brivoViaService,
            ITelemetry telemetry,
            UwpUpgrader microsoftStoreUpgrader,
            Controls.Dialogs.GoPremium.Features.IGeneralPremiumFeatures generalPremiumFeatures,
            TagManager.Providers.InApps.IFeaturedInApp featuredInApp,
            ITrialAvailability trialAvailability,
            IDialogsService dialogsService,
            TagManager.Providers.ViewMode.IViewModeConfigurationProvider viewModeConfigProvider,
            Help.HelpCenter helpCenter,
            IApplicationMode applicationMode)
        {
            this.ga4Analytics = ga4Analytics;
            this.logger = logger;
            this.store = store;
            this.brivoViaService = brivoViaService;
            this.telemetry = telemetry;
            this.upgrader = microsoftStoreUpgrader;
            this.generalPremiumFeatures = generalPremiumFeatures;
            this.featuredInApp = featuredInApp;
            this.trialAvailability = trialAvailability;
            this.dialogsService = dialogsService;
            this.viewModeConfigProvider = viewModeConfigProvider;
            this.helpCenter = helpCenter;
            this.applicationMode = applicationMode;
            // The provider is queried here only, not each time a step is created.
            this.multiInAppsConfig = uwpMultiInAppsConfigProvider.GetUwpMultiInAppsConfig();
        }

        #region Methods
        /// <summary>
        /// Any parameter object other than MicrosoftStoreGoPremiumParameters is rejected with an
        /// ArgumentException, so the stored fields are never filled from another type.
        /// </summary>
        public override void OnDialogOpened(IDialogParameters parameters)
        {
            if (parameters is MicrosoftStoreGoPremiumParameters microsoftStoreParameters)
            {
                clickedBy = microsoftStoreParameters.ClickedBy;
                userFlowData = microsoftStoreParameters.UserFlowData;

                // The caller's step is used only when the step id and its arguments are both
                // present; otherwise the step is chosen by trial availability. The early return
                // keeps the default step from being initialised as well.
                if (!string.IsNullOrEmpty(microsoftStoreParameters.FirstStep) && microsoftStoreParameters.UserFlowArgs != null)
                {
                    InitializeFirstStep(microsoftStoreParameters.FirstStep, microsoftStoreParameters.UserFlowArgs);
                    return;
                }

                var firstStep = GetFirstStep();
                InitializeFirstStep(firstStep);

            }
            else
            {
                throw new ArgumentException(nameof(parameters) + " argument must be from type '" + typeof(MicrosoftStoreGoPremiumParameters) + "'");
            }
        }
        #endregion

        /// <summary>
        /// Every step gets this wizard as its IStepTransition and no default back step. An id not
        /// listed below throws an ArgumentException.
        /// </summary>
        protected override IWizardStep CreateStepViewModel(string stepId)
        {
            IWizardStep step = null;

            switch (stepId)
            {
                case "GoPremiumPrompt":
                    step = new MicrosoftStoreGoPremiumPromptViewModel(
                       this,
                       defaultNavigateBackStep: null,
                       upgrader,
                       featuredInApp.GetFeaturedInApp(),
                       ga4Analytics,
                       generalPremiumFeatures,
                       ActivateWithKey,
                       "Go Premium.{0}",
                       clickedBy,
                       multiInAppsConfig.HasMultiplePlans(),
                       userFlowData,
                       brivoViaService);
                    break;
                case "StartTrial":
                    step = new MicrosoftStoreStartTrialViewModel(
                       this,
                       defaultNavigateBackStep: null,
                       featuredInApp.GetFeaturedInApp(),
                       upgrader,
                       ga4Analytics,
                       generalPremiumFeatures,
                       ActivateWithKey,
                       "Go Premium Trial.{0}",
                       clickedBy,
                       multiInAppsConfig.HasMultiplePlans(),
                       userFlowData);
                    break;
                // Trial availability is read when this step is built, so the plans step gets the
                // value at that moment rather than the one used to choose the first step.
                case "MultiplePlans":
                    step = new MicrosoftStoreMultiplePlansViewModel(
                       this,
                       defaultNavigateBackStep: null,
                       multiInAppsConfig.InApps,
                       store,
                       brivoViaService,
                       telemetry,
                       dialogsService,
                       ga4Analytics,
                       upgrader,
                       trialAvailability.IsTrialAvailable,
                       viewModeConfigProvider,
                       applicationMode);
                    break;
                case "UwpPurchaseSucceeded":
                    step = new MicrosoftStorePurchaseSucceededViewModel(this, defaultNavigateBackStep: null);
                    break;
                // Both failure ids map to the same view model type, created with the same
                // arguments.
                case "AssociateSubscriptionFailed":
                case "PurchaseAssociatedToAnotherUser":
                    step = new AssociateSubscriptionFailedViewModel(this, defaultNavigateBackStep: null, logger, helpCenter);
                    break;
                case "TrialStarted":
                    step = new MicrosoftStoreTrialStartedViewModel(this, defaultNavigateBackStep: null);
                    break;
                default:
                    throw new ArgumentException("Not supported Step");
            }

            return step;
        }

        /// <summary>
        /// Decides the default start: StartTrial when a trial is available, else GoPremiumPrompt.
        /// For example, an unavailable trial opens the plain purchase prompt.
        /// </summary>
        private string GetFirstStep()
        {
            if (trialAvailability.IsTrialAvailable)
            {
                return "StartTrial";
            }

            return "GoPremiumPrompt";
        }

        /// <summary>
        /// Given to the prompt and trial steps as a callback. They can open the activate-with-key
        /// dialog with their own click source without holding the dialogs service themselves.
        /// </summary>
        private void ActivateWithKey(string clickedBy)
        {
            var parameters = new ActivateKeyDialogParameters(clickedBy);
            dialogsService.ShowActivateWithKeyDialog(parameters);
        }
    }
}
