/*
 * Hosts the Store subscription-expired wizard. The dialog's code-behind only loads its XAML, while
 * the wizard view model holds the services the steps need and builds each step from a string id.
 * The wizard starts at "SubscriptionExpired". The ids that step passes to GoToState
 * ("MultiplePlans", "TrialStarted", "UwpPurchaseSucceeded") must match cases in
 * CreateStepViewModel, or step creation throws. The multi-in-app configuration is read once in the
 * constructor and shared by the expired and plan-selection steps.
 */
using System.Windows;
using QuareFen.Telemetry;
using MiraLor.AppMode;
using MiraLor.Controls.Dialogs.SubscriptionExpired.Expired;
using MiraLor.DialogServices;
using MiraLor.Help;
using MiraLor.BrivoVia;
using MiraLor.TagManager.Providers.InApps;
using MiraLor.TagManager.Providers.ViewMode;
using Microsoft.Win32;
using MiraLor.WindowsStore;
using MiraLor.Logging;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.Controls.Dialogs.GoPremium;
using MiraLor.Controls.Dialogs.Login;
using MiraLor.Controls.Dialogs.Login.AssociateSubscription;
using MiraLor.WindowsStore.GoPremiumUWP;
using OfficeSuite.TagManager.StoreInApp;
using Windows.Services.Store;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.SubscriptionExpired;
using MiraLor.Utils.Analytics;
using MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt;
using MiraLor.WindowsStore.GoPremiumUWP.MultiplePlans;
using MiraLor.WindowsStore.GoPremiumUWP.UwpPurchase;
using MiraLor.WindowsStore.GoPremiumUWP.UwpTrial;

namespace MiraLor.Controls.Dialogs.SubscriptionExpired
{
    /// <summary>
    /// Interaction logic for MicrosoftStoreSubscriptionExpiredDialog.xaml
    /// </summary>
    public partial class MicrosoftStoreSubscriptionExpiredDialog : WizardDialogBase
    {
        /// <summary>
        /// Only loads the XAML markup; no view model is created or assigned in this constructor.
        /// </summary>
        public MicrosoftStoreSubscriptionExpiredDialog()
        {
            InitializeComponent();
        }
    }

    public sealed  class MicrosoftStoreSubscriptionExpiredWizardViewModel : WizardViewModel 
    {
        private readonly ITelemetry telemetry;
        private readonly MiraLor.TagManager.Providers.InApps.IFeaturedInApp featuredInApp;
        private readonly OfficeSuite.TagManager.StoreInApp.MicrosoftStoreMultiInAppsConfiguration multiInAppsConfig;
        private readonly MiraLor.WindowsStore.IMicrosoftStore store;
        private readonly MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt.UwpUpgrader upgrader;
        private readonly MiraLor.Controls.Dialogs.GoPremium.Features.IGeneralPremiumFeatures premiumFeatures;
        private readonly MiraLor.DialogServices.IDialogsService dialogsService;
        private readonly MiraLor.Utils.Analytics.IGA4Analytics ga4Analytics;
        private readonly QuareFen.BrivoVia.IBrivoViaService brivoViaService;
        private readonly MiraLor.Controls.Dialogs.Trial.TrialAvailability.ITrialAvailability trialAvailability;
        private readonly IViewModeConfigurationProvider viewModeConfigProvider;
        private readonly IApplicationMode applicationMode;
        private readonly MiraLor.Help.HelpCenter helpCenter;
        /// <summary>
        /// Created by the wizard itself rather than injected; only the failure step receives it.
        /// </summary>
        private readonly ILogger logger = new MiraLor.Logging.Logger();

        public MicrosoftStoreSubscriptionExpiredWizardViewModel(ITelemetry telemetry, MiraLor.TagManager.Providers.InApps.IFeaturedInApp featuredInApp, MiraLor.TagManager.Providers.InApps.IMicrosoftStoreMultiInAppsConfigProvider multiInAppsConfigProvider, MiraLor.WindowsStore.IMicrosoftStore store, MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt.UwpUpgrader upgrader, MiraLor.Controls.Dialogs.GoPremium.Features.IGeneralPremiumFeatures premiumFeatures, MiraLor.DialogServices.IDialogsService dialogsService, MiraLor.Utils.Analytics.IGA4Analytics ga4Analytics, QuareFen.BrivoVia.IBrivoViaService brivoViaService, MiraLor.Controls.Dialogs.Trial.TrialAvailability.ITrialAvailability trialAvailability, IViewModeConfigurationProvider viewModeConfigProvider, MiraLor.Help.HelpCenter helpCenter, IApplicationMode applicationMode)
        {
            this.telemetry = telemetry;
            this.featuredInApp = featuredInApp;
            // Read once here, so every step built by this wizard sees the same plan set and the
            // same HasMultiplePlans answer.
            this.multiInAppsConfig = multiInAppsConfigProvider.GetUwpMultiInAppsConfig();
            this.store = store;
            this.upgrader = upgrader;
            this.premiumFeatures = premiumFeatures;
            this.dialogsService = dialogsService;
            this.ga4Analytics = ga4Analytics;
            this.brivoViaService = brivoViaService;
            this.trialAvailability = trialAvailability;
            this.viewModeConfigProvider = viewModeConfigProvider;
            this.helpCenter = helpCenter;
            this.applicationMode = applicationMode;

            // Starts the wizard at the subscription-expired step, whose id matches the first case
            // in CreateStepViewModel.
            InitializeFirstStep("SubscriptionExpired");
        }

        /// <summary>
        /// Maps a step id to a view model. Each call builds a new instance, so no step state such
        /// as IsBusy or the creation time is kept between calls.
        /// </summary>
        protected override IWizardStep CreateStepViewModel(string stepId)
        {
            IWizardStep viewModel;

            switch (stepId)
            {
                case "SubscriptionExpired":
                {
                    // The featured in-app and the plan check are evaluated when the step is built,
                    // and they decide whether Upgrade routes to plan selection or buys directly.
                    viewModel = new MiraLor.Controls.Dialogs.SubscriptionExpired.Expired.MicrosoftStoreSubscriptionExpiredViewModel(
                        this,
                        defaultNavigateBackStep: null,
                        goPremiumFeatures: premiumFeatures,
                        ga4Analytics: ga4Analytics,
                        upgrader: upgrader,
                        hasMultiplePlans: multiInAppsConfig.HasMultiplePlans(),
                        inApp: featuredInApp.GetFeaturedInApp(),
                        dialogsService: dialogsService,
                        trialAvailability: trialAvailability,
                        brivoViaService: brivoViaService);
                    break;
                }
                case "MultiplePlans":
                    // Receives the same in-app list that the HasMultiplePlans check used, plus
                    // trial availability as a bool read at this moment instead of the service.
                    viewModel = new MiraLor.WindowsStore.GoPremiumUWP.MultiplePlans.MicrosoftStoreMultiplePlansViewModel(this, null, multiInAppsConfig.InApps, store, brivoViaService, telemetry, dialogsService, ga4Analytics, upgrader, trialAvailability.IsTrialAvailable, viewModeConfigProvider, applicationMode);
                    break;
                case "UwpPurchaseSucceeded":
                {
                    viewModel = new MiraLor.WindowsStore.GoPremiumUWP.UwpPurchase.MicrosoftStorePurchaseSucceededViewModel(this, null);
                    break;
                }
                // Both failure ids share one view model type, the only step that receives the
                // logger and help center.
                case "AssociateSubscriptionFailed":
                case "PurchaseAssociatedToAnotherUser":
                    viewModel = new AssociateSubscriptionFailedViewModel(this, null, logger, helpCenter);
                    break;
                case "TrialStarted":
                    viewModel = new MiraLor.WindowsStore.GoPremiumUWP.UwpTrial.MicrosoftStoreTrialStartedViewModel(this, null);
                    break;
                // Any id not listed, including a mistyped GoToState id, throws an
                // ArgumentException with a fixed message.
                default:
                    throw new System.ArgumentException("Not supported Login Step");
            }

            return viewModel;
        }
    }
}
