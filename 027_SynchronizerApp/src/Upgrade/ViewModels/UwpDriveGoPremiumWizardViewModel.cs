/*
 * Drives the Microsoft Store upgrade wizard. OnWizardOpened copies the store product, language and
 * click origin from the parameters and always starts at the GoPremiumPrompt step.
 * CreateStepViewModel, overridden from WizardViewModel, turns each step id into its step view
 * model. The prompt and trial steps each get a fresh UwpUpgrader built from the store, BrivoVia,
 * telemetry and tracking services held by the constructor. Every step receives this wizard as its
 * first argument. The feature set and the in-app provider are created once per wizard and shared
 * by the steps built from it.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Cloud;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.Login.AssociateSubscription;
using MiraLor.Help;
using QuareFen.Telemetry;
using QuareFen.UetAnalytics;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.BrivoVia;
using MiraLor.BrivoVia.Features;
using MiraLor.OfficeSuiteUrl;
using MiraLor.Utils.Analytics;
using MiraLor.WindowsStore;
using MiraLor.WindowsStore.GoPremiumUWP;
using MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt;
using MiraLor.WindowsStore.GoPremiumUWP.UwpPurchase;
using MiraLor.WindowsStore.GoPremiumUWP.UwpTrial;
using OfficeSuite.BrivoVia.Contracts;
using SynchronizerApp.Dialogs.DialogParameters;
using System;
using System.Linq;
using Windows.Services.Store;

namespace SynchronizerApp.Upgrade.ViewModels
{
    public class UwpDriveGoPremiumWizardViewModel : WizardViewModel
    {
        private readonly IOfficeSuiteUrlBuilder urlBuilder;
        private readonly WindowsStoreConnect storeConnect;
        private readonly IMicrosoftStore windowsStore;
        private readonly IBrivoVia brivoViaApi;
        private readonly BrivoVia brivoVia;
        private readonly IProductId productId;
        private readonly IAnalytics analytics;
        private readonly ILogger logger;
        private readonly OfficeSuiteRelevantFeatures productFeatures;
        private readonly OfficeSuiteInAppProvider inAppProvider;
        private readonly IGA4Analytics ga4Analytics;
        private readonly ITelemetry telemetry;
        private readonly IUetTracker uetTracker;
        private readonly HelpCenter helpCenter;

        private StoreProduct storeProduct;
        private string language;
        /// <summary>
        /// Filled only when the parameters are UwpGoPremiumDialogParameters; otherwise the steps
        /// receive null here.
        /// </summary>
        private string clickedBy;

        public UwpDriveGoPremiumWizardViewModel(
            WindowsStoreConnect storeConnect,
            IMicrosoftStore windowsStore,
            IBrivoVia brivoViaApi,
            BrivoVia brivoVia,
            IOfficeSuiteUrlBuilder urlBuilder,
            IProductId productId,
            IAnalytics analytics,
            ILogger logger,
            IGA4Analytics ga4Analytics,
            ITelemetry telemetry,
            IUetTracker uetTracker,
            HelpCenter helpCenter)
        {
            this.urlBuilder = urlBuilder;
            this.storeConnect = storeConnect;
            this.windowsStore = windowsStore;
            this.brivoViaApi = brivoViaApi;
            this.brivoVia = brivoVia;
            this.productId = productId;
            this.analytics = analytics;
            this.logger = logger;
            this.ga4Analytics = ga4Analytics;
            this.telemetry = telemetry;
            this.uetTracker = uetTracker;
            this.helpCenter = helpCenter;
            productFeatures = new OfficeSuiteRelevantFeatures();
            // Created here rather than injected, so every wizard builds its own feature list and
            // in-app provider.
            inAppProvider = new OfficeSuiteInAppProvider();
        }

        public void OnWizardOpened(IDialogParameters parameters)
        {
            if (parameters is UwpGoPremiumDialogParameters uwpGoPremiumDialogParameters)
            {
                storeProduct = uwpGoPremiumDialogParameters.Product;
                language = uwpGoPremiumDialogParameters.Language;
                clickedBy = uwpGoPremiumDialogParameters.ClickedBy;
            }

            // Runs even when the parameters were of another type, so the prompt still opens with
            // null product data and a null click origin.
            InitializeFirstStep("GoPremiumPrompt");
        }

        protected override IWizardStep CreateStepViewModel(string stepId)
        {
            IWizardStep resultStep = null;

            // Ids are matched as exact, case-sensitive strings; a request for a misspelled id
            // reaches the default branch.
            switch (stepId)
            {
                case "GoPremiumPrompt":
                    UwpUpgrader upgrader = new UwpUpgrader(brivoVia, storeConnect, windowsStore, productFeatures, telemetry, logger, uetTracker);
                    // The prompt and the trial step sell the suite's one subscription (no multiple plans).
                    resultStep = new MicrosoftStoreGoPremiumPromptViewModel(this, null, upgrader, inAppProvider.Get(), ga4Analytics, new GeneralPremiumFeatures(), null, "Go Premium.{0}", clickedBy, false, GA4UserFlowData.GetEmpty(), brivoVia);
                    break;
                case "StartTrial":
                    upgrader = new UwpUpgrader(brivoVia, storeConnect, windowsStore, productFeatures, telemetry, logger, uetTracker);
                    // The trial step reports under Go Premium Trial.{0} where the prompt uses Go
                    // Premium.{0}, both with the same clickedBy.
                    resultStep = new MicrosoftStoreStartTrialViewModel(this, null, inAppProvider.Get(), upgrader, ga4Analytics, new GeneralPremiumFeatures(), null, "Go Premium Trial.{0}", clickedBy, false, GA4UserFlowData.GetEmpty());

                    break;
                // The remaining steps need no upgrader: each gets only the wizard, and the
                // subscription failure step also gets the logger and help center.
                case "UwpPurchaseSucceeded":
                    resultStep = new UwpDrivePurchaseSucceededViewModel(this, null);
                    break;
                case "AssociateSubscriptionFailed":
                    resultStep = new AssociateSubscriptionFailedViewModel(this, null, logger, helpCenter);
                    break;
                case "TrialStarted":
                    resultStep = new MicrosoftStoreTrialStartedViewModel(this, null);
                    break;

                default:
                    // Throws for any id not listed above, so adding a new step needs a case here.
                    throw new ArgumentException("Not supported Step");
            }

            return resultStep;
        }
    }
}
